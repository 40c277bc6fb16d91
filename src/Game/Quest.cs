/*
 * A quest: a flow chart whose objective nodes are its states. The active states are the
 * objectives the player is working on; advancing moves from each active state to the states its
 * links lead to when their conditionals pass. A state with no way on ends the quest: completed,
 * or failed when the link into it fails the objective. The title and description come from the
 * quest's string table. A timed quest has a completion date, the deadline by which it must be
 * completed; a started quest still open when the world's time reaches it is overdue. No quest
 * data of the game names a deadline, so CompletionTime stays -1 (no date) until something sets it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.GameData;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Quests;

namespace Game
{
	public class Quest : FlowChart, ITreeListContent
	{
		public List<int> ActiveStates = new List<int>();
		public int QuestDescriptionID;
		public QuestType QuestType = QuestType.Quest;

		/// <summary>Events and addenda that have fired, by node ID.</summary>
		public readonly HashSet<int> TriggeredNodes = new HashSet<int>();
		public bool Completed;
		public bool Failed;
		/// <summary>Game time in seconds by which the quest must be completed, or -1 when it has no deadline.</summary>
		public double CompletionTime = -1;

		public override string DebugName { get { return Path.GetFileNameWithoutExtension(Filename); } }

		protected override void OnLoad(Guid id)
		{
			Data = ResourceManager.QuestDataManager.GetQuestData(id) ?? new QuestData();
		}

		public string StringTableName
		{
			get { return FileUtility.CombinePath("Text", "Quests", Path.GetFileNameWithoutExtension(Filename) + ".stringtable"); }
		}

		public string GetQuestTitle() { return StringTableManager.GetText(StringTableName, 0); }

		/// <summary>The journal's quest list shows a quest by its title.</summary>
		public string GetTreeListDisplayName() { return GetQuestTitle(); }

		public QuestType GetQuestType() { return QuestType; }

		public bool IsStarted() { return ActiveStates.Count > 0 || Completed || Failed; }
		public bool IsComplete() { return Completed; }
		public bool IsQuestFailed() { return Failed; }
		public bool IsOverdue()
		{
			return IsStarted() && !Completed && !Failed && HasCompletionDate() && WorldTime.Instance != null && WorldTime.Instance.CurrentTime.GetTotalSeconds() >= CompletionTime;
		}
		public bool HasCompletionDate() { return CompletionTime >= 0; }

		/// <summary>Difficulty icons of the quest; quests carry none of their own.</summary>
		public LevelDifficultyIcons GetDifficultyInfo() { return null; }

		public int GetHighestNodeID()
		{
			int highest = 0;
			foreach (FlowChartNode node in GetAllNodes()) highest = Math.Max(highest, node.NodeID);
			return highest;
		}

		public int GetHighestAddendumID() { return GetHighestNodeID(); }

		/// <summary>Latest deadline first; quests without a date last.</summary>
		public static int CompareCompletionDatesDesc(Quest a, Quest b) { return b.CompletionTime.CompareTo(a.CompletionTime); }

		/// <summary>Starts the quest, or moves each active state on; answers the states newly reached.</summary>
		public List<ObjectiveNode> Advance(FlowChartPlayer player)
		{
			var reached = new List<ObjectiveNode>();
			if (Completed || Failed) return reached;
			if (ActiveStates.Count == 0)
			{
				foreach (FlowChartNode node in GetAllNodes())
					if (node is QuestNode) { ActiveStates.Add(node.NodeID); break; }
			}
			var next = new List<int>();
			foreach (int state in ActiveStates)
			{
				FlowChartNode node = GetNode(state);
				bool moved = false;
				if (node != null)
					foreach (FlowChartLink link in node.Links)
					{
						FlowChartNode target = GetNode(link.ToNodeID);
						if (target == null || !PassesConditionals(link.Conditionals, player) || !PassesConditionals(target.Conditionals, player)) continue;
						player.CurrentNodeID = state;
						MoveToNode(target.NodeID, player);
						moved = true;
						QuestLink questLink = link as QuestLink;
						if (questLink != null && questLink.FailObjective) Failed = true;
						if (target is ObjectiveNode) { next.Add(target.NodeID); reached.Add((ObjectiveNode)target); }
						else TriggeredNodes.Add(target.NodeID);
					}
				if (!moved) next.Add(state);
			}
			ActiveStates = next;
			bool anyWayOn = false;
			foreach (int state in ActiveStates)
			{
				FlowChartNode node = GetNode(state);
				if (node != null && node.Links.Count > 0) anyWayOn = true;
			}
			if (!anyWayOn && reached.Count > 0 && !Failed) Completed = true;
			return reached;
		}
	}
}
