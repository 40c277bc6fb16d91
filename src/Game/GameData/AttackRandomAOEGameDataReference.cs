using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
/**
 * @class AttackRandomAOEGameDataReference
 * @brief Game data reference for the game data object AttackRandomAOE.
 */
[System.Serializable]
public class AttackRandomAOEGameDataReference : GameDataReference
{
	public AttackRandomAOEGameDataReference()
	{
	}

	//! class level access for the client.
	private AttackRandomAOEGameData m_data;

	//! Can convert data reference to data. Will lazily instantiate if the underlying reference is invalid.
	public static implicit operator AttackRandomAOEGameData(AttackRandomAOEGameDataReference reference)
	{
		return reference.Data;
	}

	//! The data type IDs that this game data reference can link to.
	private static Guid[] s_dataTypeIDs = {new Guid("582b0240-3cb5-4b48-9a12-9dbb81bcf1f2")};

	//! The data type IDs that this game data reference can link to.
	public override Guid[] GetDataTypes()
	{
		return s_dataTypeIDs;
	}

	//! The underlying game data.
	public AttackRandomAOEGameData Data
	{
		get	{
			if(m_data!=null)	{	return m_data;	}
			AssignReference();
			return m_data;
		}
	}

	protected override GameDataObject GetGameDataObject()
	{
		return Data;
	}

	//! Lazily assigns reference and instantiates game data object.
	public override void AssignReference()
	{
		base.AssignReference();
		m_data = ResourceManager.GetGameDataObject(ID) as AttackRandomAOEGameData;
		if (m_data == null)
		{
			m_data = AttackRandomAOEGameData.Empty;
			if (Application.isPlaying)
			{
				ID		=	System.Guid.Empty;
			}
		}
	}

	/*
	* Attack Base
	*/

	//! Accessor (and convenience) properties for fields in the AttackBaseComponent component.
	public AttackBaseComponent AttackBaseComponent { get{ return Data.AttackBaseComponent;} }

	/*
	* Attack AOE
	*/

	//! Accessor (and convenience) properties for fields in the AttackAOEComponent component.
	public AttackAOEComponent AttackAOEComponent { get{ return Data.AttackAOEComponent;} }

	/*
	* Attack Pulsed AOE
	*/

	//! Accessor (and convenience) properties for fields in the AttackPulsedAOEComponent component.
	public AttackPulsedAOEComponent AttackPulsedAOEComponent { get{ return Data.AttackPulsedAOEComponent;} }

	/*
	* Attack Ranged
	*/

	//! Accessor (and convenience) properties for fields in the AttackRangedComponent component.
	public AttackRangedComponent AttackRangedComponent { get{ return Data.AttackRangedComponent;} }

	/*
	* Attack Random AOE
	*/

	//! Accessor (and convenience) properties for fields in the AttackRandomAOEComponent component.
	public AttackRandomAOEComponent AttackRandomAOEComponent { get{ return Data.AttackRandomAOEComponent;} }
	public AttackBaseGameData RandomAttack {get{ return this.AttackRandomAOEComponent.RandomAttack; }}
	public Guid RandomAttackID {get{ return this.AttackRandomAOEComponent.RandomAttackID; }}
	public TargetStyle RandomTargetStyle {get{ return this.AttackRandomAOEComponent.RandomTargetStyle; }}
	public int NumHits {get{ return this.AttackRandomAOEComponent.NumHits; }}
	public int MaxHitsPerTarget {get{ return this.AttackRandomAOEComponent.MaxHitsPerTarget; }}

}

}
