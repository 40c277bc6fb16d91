using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
/**
 * @class AttackPulsedAOEGameDataReference
 * @brief Game data reference for the game data object AttackPulsedAOE.
 */
[System.Serializable]
public class AttackPulsedAOEGameDataReference : GameDataReference
{
	public AttackPulsedAOEGameDataReference()
	{
	}

	//! class level access for the client.
	private AttackPulsedAOEGameData m_data;

	//! Can convert data reference to data. Will lazily instantiate if the underlying reference is invalid.
	public static implicit operator AttackPulsedAOEGameData(AttackPulsedAOEGameDataReference reference)
	{
		return reference.Data;
	}

	//! The data type IDs that this game data reference can link to.
	private static Guid[] s_dataTypeIDs = {new Guid("3a5027b5-a8e7-40b6-8366-de4c97c9ba14"), new Guid("582b0240-3cb5-4b48-9a12-9dbb81bcf1f2")};

	//! The data type IDs that this game data reference can link to.
	public override Guid[] GetDataTypes()
	{
		return s_dataTypeIDs;
	}

	//! The underlying game data.
	public AttackPulsedAOEGameData Data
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
		m_data = ResourceManager.GetGameDataObject(ID) as AttackPulsedAOEGameData;
		if (m_data == null)
		{
			m_data = AttackPulsedAOEGameData.Empty;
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
	public float Duration {get{ return this.AttackPulsedAOEComponent.Duration; }}
	public float PulseIntervalRate {get{ return this.AttackPulsedAOEComponent.PulseIntervalRate; }}
	public bool OneValidTargetPerPulse {get{ return this.AttackPulsedAOEComponent.OneValidTargetPerPulse; }}
	public string PulsedVisualEffect {get{ return this.AttackPulsedAOEComponent.PulsedVisualEffect; }}
	public string LingerVisualEffect {get{ return this.AttackPulsedAOEComponent.LingerVisualEffect; }}
	public EffectAttachMode LingerEffectAttachMode {get{ return this.AttackPulsedAOEComponent.LingerEffectAttachMode; }}
	public EffectAttachType LingerEffectAttachPoint {get{ return this.AttackPulsedAOEComponent.LingerEffectAttachPoint; }}
	public bool Scale {get{ return this.AttackPulsedAOEComponent.Scale; }}

	/*
	* Attack Ranged
	*/

	//! Accessor (and convenience) properties for fields in the AttackRangedComponent component.
	public AttackRangedComponent AttackRangedComponent { get{ return Data.AttackRangedComponent;} }

}

}
