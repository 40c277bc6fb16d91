/*
 * A serializable reference that resolves a stored quest ID lazily through the quest data manager
 * the first time Data is read. Until Data has been read, Name returns an empty string and ToString
 * reports that the reference is not set.
 */
using System;
using UnityEngine;
using OEIFormats.FlowCharts.Quests;
using Onyx;
using Game;

[Serializable]
public class QuestReference : DataReference {
	#region Accessors

	public QuestData Data {
		get {
			if ( m_data != null ) {
				return m_data;
			}

			// If the lookup fails, m_data stays null, so every later access repeats the lookup.
			AssignReference();

			return m_data;
		}
	}

	public string Name {
		get {
			if ( m_data != null ) {
				return m_data.Filename;
			}
			return String.Empty;
		}
	}

	#endregion

	#region AbstractDataReference Methods

	public override void AssignReference() {
		base.AssignReference();
		m_data = ResourceManager.QuestDataManager.GetQuestData( ID );
	}

	public override DataObjectType GetDataType() {
		return DataObjectType.Quest;
	}

	#endregion

	#region Methods

	public override string ToString() {
		if ( m_data != null ) {
			return m_data.ToString();
		}

		return "(Not Set)";
	}

	#endregion

	#region Variables

	QuestData m_data;

	#endregion

	#region Delegates

	public delegate QuestData GetQuestData( Guid id );

	#endregion
}
