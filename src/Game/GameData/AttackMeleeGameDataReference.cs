using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
/**
 * @class AttackMeleeGameDataReference
 * @brief Game data reference for the game data object AttackMelee.
 */
[System.Serializable]
public class AttackMeleeGameDataReference : GameDataReference
{
	public AttackMeleeGameDataReference()
	{
	}

	//! class level access for the client.
	private AttackMeleeGameData m_data;

	//! Can convert data reference to data. Will lazily instantiate if the underlying reference is invalid.
	public static implicit operator AttackMeleeGameData(AttackMeleeGameDataReference reference)
	{
		return reference.Data;
	}

	//! The data type IDs that this game data reference can link to.
	private static Guid[] s_dataTypeIDs = {new Guid("b0e1f51f-b146-42bf-bba4-b9c7b58e1571"), new Guid("74b69548-1ef2-46c1-a551-2d988c006eb3")};

	//! The data type IDs that this game data reference can link to.
	public override Guid[] GetDataTypes()
	{
		return s_dataTypeIDs;
	}

	//! The underlying game data.
	public AttackMeleeGameData Data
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
		m_data = ResourceManager.GetGameDataObject(ID) as AttackMeleeGameData;
		if (m_data == null)
		{
			m_data = AttackMeleeGameData.Empty;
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
	* Attack Melee
	*/

	//! Accessor (and convenience) properties for fields in the AttackMeleeComponent component.
	public AttackMeleeComponent AttackMeleeComponent { get{ return Data.AttackMeleeComponent;} }
	public float EngagementRadius {get{ return this.AttackMeleeComponent.EngagementRadius; }}
	public bool IsUnarmed {get{ return this.AttackMeleeComponent.IsUnarmed; }}

}

}
