// Stands in for the maker's OEIFormats.FlowCharts.Conversations: conversation files and their dialogue nodes and links.
using System;
using System.Collections.Generic;

namespace OEIFormats.FlowCharts.Conversations
{
	public enum DisplayType
	{
		Dialogue,
		DialogueTree,
		Overheard,
		Understood,
		Subtitles,
		Flashback
	}

	public enum VOPositioningType
	{
		Node,
		Side,
		Constant
	}

	/// <summary>A node that shows a line of text (spoken, answered or silent).</summary>
	public abstract class DialogueNode : FlowChartNode
	{
		public bool NotSkippable { get; set; }
		public bool IsQuestionNode { get; set; }
		public bool HideSpeaker { get; set; }
		public bool IsTempText { get; set; }
		public bool PlayVOAs3DSound { get; set; }
		public PlayType PlayType { get; set; }
		public PersistenceType Persistence { get; set; }
		public DisplayType DisplayType { get; set; }
		public VOPositioningType VOPositioning { get; set; }
		/// <summary>Weight of playing no link at all when PlayType is Random.</summary>
		public uint NoPlayRandomWeight { get; set; }
	}

	/// <summary>A line spoken by an NPC (SpeakerGuid) to a listener.</summary>
	public class TalkNode : DialogueNode
	{
		public Guid SpeakerGuid { get; set; }
		public Guid ListenerGuid { get; set; }
		public string ExternalVO { get; set; } = string.Empty;
		public bool HasVO { get; set; }

		public override Guid GetSpeakerGuid()
		{
			return SpeakerGuid;
		}

		public override Guid GetListenerGuid()
		{
			return ListenerGuid;
		}
	}

	/// <summary>A line the player can choose.</summary>
	public class PlayerResponseNode : DialogueNode
	{
	}

	/// <summary>A node that only runs its scripts and moves on.</summary>
	public class ScriptNode : DialogueNode
	{
		public bool RequiresValidChildNode { get; set; }
	}

	/// <summary>A node that jumps into another conversation, at StartNodeID.</summary>
	public class TriggerConversationNode : DialogueNode
	{
		public Guid ConversationGuid { get; set; }
		public int StartNodeID { get; set; }
	}

	public class DialogueLink : FlowChartLink
	{
		public enum QuestionNodeDisplayType
		{
			ShowOnce,
			ShowAlways,
			ShowNever
		}

		public int RandomWeight { get; set; } = 1;
		public bool PlayQuestionNodeVO { get; set; }
		public QuestionNodeDisplayType QuestionNodeTextDisplay { get; set; }
	}

	public class ConversationData : FlowChartData
	{
		/// <summary>Ties a speaker Guid used in the conversation to a character's instance tag.</summary>
		public class CharacterMapping
		{
			public Guid Guid { get; set; }
			public string InstanceTag { get; set; } = string.Empty;
		}

		/// <summary>Scripts of the conversation as a whole.</summary>
		public ScriptNode ConversationScriptNode { get; set; } = new ScriptNode();
		public List<CharacterMapping> CharacterMappings { get; set; } = new List<CharacterMapping>();
		public ClassExtender ClassExtender { get; set; } = new ClassExtender();

		/// <summary>Reads one conversation source file; null when it is missing.</summary>
		public static ConversationData Load(string filename)
		{
			return FormatJson.Load<ConversationData>(filename);
		}
	}
}

namespace OEIFormats.FlowCharts.Quests
{
	/// <summary>The quest's start node (NodeID 0), holding its experience and package settings.</summary>
	public class QuestNode : FlowChartNode
	{
	}

	/// <summary>One objective of the quest.</summary>
	public class ObjectiveNode : FlowChartNode
	{
	}

	public class QuestLink : FlowChartLink
	{
		public bool RequiredToExitObjective { get; set; }
		public bool FailObjective { get; set; }
	}

	public class QuestData : FlowChartData
	{
		public static QuestData Load(string filename)
		{
			return FormatJson.Load<QuestData>(filename);
		}
	}

	public static class QuestDataExtensions
	{
		/// <summary>True for a missing quest or one without an ID.</summary>
		public static bool IsNullOrEmpty(this QuestData data)
		{
			return data == null || data.ID == Guid.Empty;
		}
	}
}
