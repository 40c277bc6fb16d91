/*
 * The quests of the current game: which have started, their active objectives, the events and
 * addenda triggered, and which the journal has shown ("seen"). Advancing a quest starts it or
 * moves its objectives on; OnQuestUpdated tells the journal and notifications which objective was
 * reached. The state is saved with the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using OEIFormats.FlowCharts.Quests;
using Onyx;

namespace Game
{
	public class QuestManager : SingletonBehavior<QuestManager>, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("7f2d4b8a-3c61-4e90-a5d7-0b9e1c6f4a28");

		/// <summary>
		/// This set is static and is not written by Save or SaveJson, and Load does not clear it.
		/// Seen marks therefore last for the process, not for a saved game.
		/// </summary>
		static readonly HashSet<Guid> s_seenQuests = new HashSet<Guid>();

		public event Action<Quest, ObjectiveNode> OnQuestUpdated;

		/// <summary>
		/// Holds only the quests that were advanced or loaded. A quest missing from this map
		/// answers false to every query below.
		/// </summary>
		readonly Dictionary<Guid, Quest> m_quests = new Dictionary<Guid, Quest>();

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			ResourceManager.QuestDataManager.ReloadQuestData();
		}

		public static bool HasQuestBeenSeen(Quest quest) { return quest != null && s_seenQuests.Contains(quest.ID); }
		public static void MarkQuestAsSeen(Quest quest) { if (quest != null) s_seenQuests.Add(quest.ID); }

		/// <summary>Frees the quest data loaded ahead of need; it loads again on use.</summary>
		public static void UnloadPreloadedQuestData() { }

		public List<Quest> GetLoadedQuestList() { return m_quests.Values.ToList(); }

		public void GetQuestsWithCompletionDates(List<Quest> result)
		{
			// Matching quests are appended; the caller's list is not cleared first.
			result.AddRange(m_quests.Values.Where(q => q.HasCompletionDate()));
		}

		public void OverrideQuestObjects(List<QuestData> quests)
		{
			ResourceManager.QuestDataManager.OverrideQuestObjects(quests);
		}

		Quest Find(Guid id)
		{
			Quest quest;
			return m_quests.TryGetValue(id, out quest) ? quest : null;
		}

		public void AdvanceQuest(Guid questID)
		{
			Quest quest = Find(questID);
			// On its first advance a quest is created, loaded from its data and stored, and only
			// then advanced.
			if (quest == null)
			{
				quest = new Quest();
				quest.Load(questID);
				m_quests[questID] = quest;
			}
			// Uses the player character's game object, or null when there is no player character.
			var player = new FlowChartPlayer(quest, CooldownGroupType.GLOBAL, GameState.PlayerCharacter != null ? GameState.PlayerCharacter.gameObject : null);
			// One OnQuestUpdated call is made per objective reached, in the order Advance returns
			// them; none is made when nothing moved.
			foreach (ObjectiveNode node in quest.Advance(player))
				if (OnQuestUpdated != null) OnQuestUpdated(quest, node);
		}

		public bool HasQuestStarted(Guid questID) { Quest q = Find(questID); return q != null && q.IsStarted(); }
		public bool IsQuestActive(Guid questID) { Quest q = Find(questID); return q != null && q.IsStarted() && !q.IsComplete() && !q.IsQuestFailed(); }
		public bool IsQuestCompleted(Guid questID) { Quest q = Find(questID); return q != null && q.IsComplete(); }
		public bool IsQuestFailed(Guid questID) { Quest q = Find(questID); return q != null && q.IsQuestFailed(); }
		public bool IsQuestOverdue(Guid questID) { Quest q = Find(questID); return q != null && q.IsOverdue(); }
		public bool IsAnyQuestOverdue() { return m_quests.Values.Any(q => q.IsOverdue()); }
		public bool IsQuestStateActive(Guid questID, int nodeID) { Quest q = Find(questID); return q != null && q.ActiveStates.Contains(nodeID); }
		public bool IsEventTriggered(Guid questID, int nodeID) { Quest q = Find(questID); return q != null && q.TriggeredNodes.Contains(nodeID); }
		/// <summary>
		/// An end state is a state still active after the quest has completed or failed.
		/// </summary>
		public bool IsEndStateTriggered(Guid questID, int nodeID) { Quest q = Find(questID); return q != null && (q.IsComplete() || q.IsQuestFailed()) && q.ActiveStates.Contains(nodeID); }
		public bool IsAddendumTriggered(Guid questID, int nodeID) { return IsEventTriggered(questID, nodeID); }

		/// <summary>True once the player owns a ship.</summary>
		public bool HasObtainedShip() { return ShipManager.Instance != null && ShipManager.Instance.GetActivePlayerShip() != null; }

		public Guid GetTypeID() { return TypeID; }
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return true; }
		public void PostLoad() { }

		public void Save(BinaryWriter writer)
		{
			// Each quest is written as ID, Completed, Failed, CompletionTime, the active states,
			// then the triggered nodes. Load reads the same fields in this order.
			writer.WriteInt(m_quests.Count);
			foreach (Quest quest in m_quests.Values)
			{
				writer.WriteGuid(quest.ID);
				writer.WriteBool(quest.Completed);
				writer.WriteBool(quest.Failed);
				writer.Write(quest.CompletionTime);
				writer.WriteInt(quest.ActiveStates.Count);
				foreach (int state in quest.ActiveStates) writer.WriteInt(state);
				writer.WriteInt(quest.TriggeredNodes.Count);
				foreach (int node in quest.TriggeredNodes) writer.WriteInt(node);
			}
		}

		public void Load(BinaryReader reader, int version)
		{
			// Loading replaces every quest held; quests absent from the save are dropped.
			m_quests.Clear();
			int count = reader.ReadInt();
			for (int i = 0; i < count; ++i)
			{
				var quest = new Quest();
				Guid id = reader.ReadGuid();
				// The quest's flow chart data is loaded by ID first, and then the saved progress
				// is laid over it.
				quest.Load(id);
				quest.Completed = reader.ReadBool();
				quest.Failed = reader.ReadBool();
				quest.CompletionTime = reader.ReadDouble();
				int states = reader.ReadInt();
				for (int j = 0; j < states; ++j) quest.ActiveStates.Add(reader.ReadInt());
				int nodes = reader.ReadInt();
				for (int j = 0; j < nodes; ++j) quest.TriggeredNodes.Add(reader.ReadInt());
				m_quests[id] = quest;
			}
		}

		public void SaveJson(StringBuilder writer)
		{
			writer.WriteJsonArrayBegin("Quests");
			bool first = true;
			foreach (Quest quest in m_quests.Values)
			{
				if (!first) writer.WriteJsonComma();
				// Each quest becomes "id:states:flags". For example, states 3 and 7 on a completed
				// quest that did not fail give "…:3,7:10". CompletionTime and TriggeredNodes are
				// not included in this form.
				writer.WriteJsonArrayValue(quest.ID + ":" + string.Join(",", quest.ActiveStates) + ":" + (quest.Completed ? 1 : 0) + (quest.Failed ? 1 : 0));
				first = false;
			}
			writer.WriteJsonArrayEnd();
		}

		public void LoadJson(JsonTextReader reader)
		{
			m_quests.Clear();
			// Reading stops at the end of the array; tokens that are not strings are passed over.
			while (reader.Read() && reader.TokenType != JsonToken.EndArray)
			{
				if (reader.TokenType != JsonToken.String) continue;
				string[] parts = ((string)reader.Value).Split(':');
				Guid id;
				// Entries that do not split into exactly three parts, or whose first part is not a
				// GUID, are skipped.
				if (parts.Length != 3 || !Guid.TryParse(parts[0], out id)) continue;
				var quest = new Quest();
				quest.Load(id);
				// An empty states part gives no active states. A state that is not an integer
				// makes int.Parse throw.
				foreach (string state in parts[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) quest.ActiveStates.Add(int.Parse(state));
				// The first flag character is Completed and the second is Failed; a missing
				// character counts as false.
				quest.Completed = parts[2].Length > 0 && parts[2][0] == '1';
				quest.Failed = parts[2].Length > 1 && parts[2][1] == '1';
				m_quests[id] = quest;
			}
		}
	}
}
