/*
 * Lazily resolves a serialized ID into an ArenaEncounterManager and exposes its cached encounter
 * list. The first read of Data or of the component shortcut runs AssignReference. That call caches
 * the ResourceManager result, or the shared Empty object when the lookup gives nothing of this
 * type.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
	[Serializable]
	public class ArenaEncounterManagerReference : Onyx.GameDataReference
	{
		public ArenaEncounterManagerReference():
			base()
		{
		}

		
		/// This value is also stored in the (partial) ArenaEncounterManager 
		/// GameDataReference struct in ArenaEncounterManagerReferences.cs.
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("c8256a15-2aaf-43ac-8e3f-4463a8382ba0"),
		};

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private ArenaEncounterManager m_data;

		public ArenaEncounterManager Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}

				AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			

			m_data = ResourceManager.GetGameDataObject(ID) as ArenaEncounterManager;
		
			// Fallback to an empty game data if possible
			if (m_data == null)
			{
				m_data = ArenaEncounterManager.Empty;

				if (Application.isPlaying)
				{
					// The ID is cleared only while playing; outside play mode it stays as it was
					// set.
					ID = Guid.Empty;
				}
			}
		}


		public ArenaEncounterManagerComponent ArenaEncounterManagerComponent { get { if (m_data!=null) { return m_data.ArenaEncounterManagerComponent; } AssignReference(); return m_data.ArenaEncounterManagerComponent; } }

		/// <summary>
		/// This reads through the component shortcut, so it can trigger the lookup; after a
		/// fallback it returns the empty component's list.
		/// </summary>
		public System.Collections.Generic.List<WorldMapEncounterGameData> ArenaEncounterList { get { return ArenaEncounterManagerComponent.ArenaEncounterList; } }
	}
}
