/*
 * Base of every data definition the game loads (game data objects, and the references that
 * point at data): an ID and a debug name. The "Empty" objects that stand in for missing data have
 * the empty ID, so IsNullOrEmpty answers for both.
 */
using System;
using OEIFormats;
using OEIFormats.FlowCharts.Chatter;
using OEIFormats.FlowCharts.Conversations;
using OEIFormats.FlowCharts.Quests;
using OEIFormats.GlobalScripts;
using UnityEngine;

namespace Onyx
{
	[Serializable]
	public abstract class DataObject : IDataObject
	{
		// Serialized, so a reference set on a component survives the component being copied.
		[SerializeField]
		private Guid m_id;

		public Guid ID
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public string DebugName { get; set; }

		public abstract DataObjectType GetDataType();

		/// <summary>
		/// True for an object that exists, as in "if (!m_data) m_data = Empty".
		/// </summary>
		public static implicit operator bool(DataObject dataObject)
		{
			return !ReferenceEquals(dataObject, null);
		}

		public static bool IsNullOrEmpty(IDataObject dataObject)
		{
			return dataObject == null || dataObject.ID == Guid.Empty;
		}

		public bool IsEmpty()
		{
			return ID == Guid.Empty;
		}

		/// <summary>
		/// The kind of any loaded data, including the flow charts and global scripts that the
		/// maker's formats define.
		/// </summary>
		public static DataObjectType GetDataType(IDataObject dataObject)
		{
			DataObject onyxDataObject = dataObject as DataObject;
			if (onyxDataObject != null)
			{
				return onyxDataObject.GetDataType();
			}
			if (dataObject is AIDecisionTreeData)
			{
				return DataObjectType.DecisionTree;
			}
			if (dataObject is ConversationData)
			{
				return DataObjectType.Conversation;
			}
			if (dataObject is QuestData)
			{
				return DataObjectType.Quest;
			}
			if (dataObject is ChatterData)
			{
				return DataObjectType.Chatter;
			}
			if (dataObject is GlobalScriptData)
			{
				return DataObjectType.GlobalScript;
			}
			if (dataObject is GlobalExpressionData)
			{
				return DataObjectType.GlobalExpression;
			}
			if (dataObject is GlobalPreferenceData)
			{
				return DataObjectType.GlobalPreference;
			}
			return DataObjectType.None;
		}
	}
}

// Outside the namespace, as the game's other extenders are: its callers are in every namespace.
public static class DataObjectExtender
{
	/// <summary>
	/// True for null, an "Empty" stand-in, or a reference that points at nothing; callers call it on
	/// data that may be null, as on a slot beyond its default items.
	/// </summary>
	public static bool IsNullOrEmpty(this Onyx.DataObject dataObject)
	{
		return Onyx.DataObject.IsNullOrEmpty(dataObject);
	}
}
