/*
 * Keeps every loaded quest definition in one dictionary keyed by its identifier. A reload clears
 * the dictionary, then passes each quest bundle file found to the loader, which adds its quests.
 * Lookups go by identifier, by exact filename, or by short name ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OEIFormats.FlowCharts.Quests;
using Onyx;

namespace Game {

	public class QuestDataManager {
		#region Methods

		public void ReloadQuestData() {
			// Clearing first means quests from bundles that are no longer found do not survive a
			// reload.
			m_questLookup.Clear();

			ResourceManager.LoadBundles( "design/quests", "*.questbundle", "Quests", LoadQuestBundle, null );
		}

		void LoadQuestBundle( string filename ) {
			QuestBundle bundle = QuestBundle.LoadJson( filename );
			AddQuestData( bundle.DataObjects );
		}

		public void AddQuestData( List<QuestData> quests ) {
			if ( quests == null ) {
				return;
			}

			foreach ( QuestData quest in quests ) {
				// A repeated ID overwrites the stored quest, so the last bundle loaded wins.
				if ( m_questLookup.ContainsKey( quest.ID ) ) {
					m_questLookup[quest.ID] = quest;
				}
				else {
					m_questLookup.Add( quest.ID, quest );
				}
			}
		}

		public void OverrideQuestObjects( List<QuestData> quests ) {
			for ( int i = 0; i < quests.Count; ++i ) {
				QuestData quest = quests[i];

				if ( m_questLookup.ContainsKey( quest.ID ) ) {
					m_questLookup[quest.ID] = quest;
				}
				else {
					m_questLookup.Add( quest.ID, quest );
				}
			}

			// Overrides also reach the running quest manager when one exists.
			if ( QuestManager.Instance != null ) {
				QuestManager.Instance.OverrideQuestObjects( quests );
			}
		}

		public QuestData GetQuestData( Guid id ) {
			QuestData data = null;

			m_questLookup.TryGetValue( id, out data );

			return data;
		}

		public QuestData GetQuestData( string filename ) {
			foreach ( KeyValuePair<Guid, QuestData> kvp in m_questLookup ) {
				// The filename must match exactly, including case, and every entry is scanned,
				// unlike the ID lookup.
				if ( String.Compare( kvp.Value.Filename, filename ) == 0 ) {
					return kvp.Value;
				}
			}

			return null;
		}

		public IEnumerable<QuestData> GetAllQuests() {
			foreach ( QuestData quest in m_questLookup.Values ) {
				yield return quest;
			}
		}

		public QuestData FindQuestByName( string name ) {
			foreach ( KeyValuePair<Guid, QuestData> kvp in m_questLookup ) {
				// Only the name without folder or extension is compared, ignoring case, so
				// "quests/Intro.quest" matches "intro".
				if ( StringUtility.CompareOrdinal( Path.GetFileNameWithoutExtension( kvp.Value.Filename ), name, true ) == 0 ) {
					return kvp.Value;
				}
			}

			return null;
		}

		#endregion

		#region Variables

		Dictionary<Guid, QuestData> m_questLookup = new Dictionary<Guid, QuestData>();

		#endregion
	}

}
