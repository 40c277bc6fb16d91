/*
 * A serializable reference that resolves its stored ID into a ShieldAudioEventListGameData the
 * first time Data or a component getter is read, then caches the result. AssignReference uses
 * ResourceManager and falls back to the type's Empty object, clearing ID only in play mode. The
 * three event properties forward through ShieldAudioEventListComponent.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShieldAudioEventListGameDataReference : GameDataReference 
	{
      	public ShieldAudioEventListGameDataReference() : base() { }
      	
		/// <summary>
		/// Matches ShieldAudioEventListGameData.DataTypeID and is returned as the same array on
		/// every call.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("24529ab9-3ea6-47a2-a28a-2574a07290b4") };

		public override Guid[] GetDataTypes()
		{ 
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private ShieldAudioEventListGameData m_data;
		
		/// <summary>
		/// Resolves on the first read. After that it returns the cache, which is never null.
		/// </summary>
		public ShieldAudioEventListGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				else
				{
					AssignReference();
					return m_data;
				}
			}
		}

		/// <summary>
		/// For example, if ID refers to an AudioEventListGameData that is not this shield subtype,
		/// the as-cast gives null and Empty is used instead.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as ShieldAudioEventListGameData;
			if (m_data == null)
			{
				m_data = ShieldAudioEventListGameData.Empty;
				if (Application.isPlaying) { ID = Guid.Empty; }
			}
		}
		
		public ShieldAudioEventListComponent ShieldAudioEventListComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ShieldAudioEventListComponent;
				}
				else
				{
					AssignReference();
					return m_data.ShieldAudioEventListComponent;
				}
			}
		}
		
		/// <summary>
		/// Reads the base class's AudioEventListComponent from the same cached data object.
		/// </summary>
		public AudioEventListComponent AudioEventListComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AudioEventListComponent;
				}
				else
				{
					AssignReference();
					return m_data.AudioEventListComponent;
				}
			}
		}

		public String SwitchAudioEvent
		{
			get
			{
				return ShieldAudioEventListComponent.SwitchAudioEvent;
			}
		}

		public String EquipAudioEvent
		{
			get
			{
				return ShieldAudioEventListComponent.EquipAudioEvent;
			}
		}

		public String HolsterAudioEvent
		{
			get
			{
				return ShieldAudioEventListComponent.HolsterAudioEvent;
			}
		}
 
	}
} // namespace Game.GameData
