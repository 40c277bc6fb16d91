/*
 * Runs the conversations in progress: starting one loads its data and places a player on its
 * start node (or a given node), ending one unloads it. It remembers which nodes the player has
 * read (saved with the game) and which speakers each conversation's characters resolve to. The
 * display mode of a conversation (regular, interaction, ship duel) is read from its data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using Onyx;
using UnityEngine;

namespace Game
{
	public class ConversationManager : SingletonBehavior<ConversationManager>, IPersistentData, IPersistentDataJson
	{
		/// <summary>
		/// GetTypeID returns this identifier, so the saved read-node data is filed under it.
		/// </summary>
		public static readonly Guid TypeID = new Guid("e4a9c7b2-1d36-4f08-9b5e-6a2f8c0d3e71");

		/// <summary>
		/// Shared by every instance because it is static. Lists are created on first add and are
		/// not dropped when emptied. Adding the same object twice to one speaker keeps a single
		/// entry.
		/// </summary>
		static readonly Dictionary<Guid, List<GameObject>> s_activeSpeakers = new Dictionary<Guid, List<GameObject>>();

		/// <summary>
		/// Players in the order they started, newest last. The HUD lookup relies on this order when
		/// it scans from the end.
		/// </summary>
		readonly List<FlowChartPlayer> m_active = new List<FlowChartPlayer>();
		/// <summary>
		/// Node IDs read so far, keyed by conversation ID. This is the only state Save, Load,
		/// SaveJson and LoadJson touch.
		/// </summary>
		readonly Dictionary<Guid, HashSet<int>> m_readNodes = new Dictionary<Guid, HashSet<int>>();

		public static void AddObjectToActiveSpeakerGuidCache(Guid speaker, GameObject obj)
		{
			List<GameObject> list;
			if (!s_activeSpeakers.TryGetValue(speaker, out list)) s_activeSpeakers[speaker] = list = new List<GameObject>();
			if (!list.Contains(obj)) list.Add(obj);
		}

		public static void RemoveObjectFromActiveSpeakerGuidCache(Guid speaker, GameObject obj)
		{
			List<GameObject> list;
			if (s_activeSpeakers.TryGetValue(speaker, out list)) list.Remove(obj);
		}

		/// <summary>How the conversation shows: the data's "DisplayMode" extended property, else as a regular conversation.</summary>
		public static FlowChartPlayer.DisplayMode GetConversationDisplayMode(Guid conversationID)
		{
			ConversationData data = ResourceManager.ConversationDataManager.LoadConversationData(conversationID);
			// Stays Conversation when the data or its class extender is missing.
			FlowChartPlayer.DisplayMode mode = FlowChartPlayer.DisplayMode.Conversation;
			if (data != null && data.ClassExtender != null)
				Enum.TryParse(data.ClassExtender.GetExtendedPropertyValue("DisplayMode"), out mode);
			return mode;
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// Initialises the conversation data store on awake, before any StartConversation call
			// asks it whether a conversation exists.
			ResourceManager.ConversationDataManager.Init();
		}

		public event Action<FlowChartPlayer> FlowChartPlayerAdded;
		public event Action<FlowChartPlayer> FlowChartPlayerRemoved;

		public FlowChartPlayer StartConversation(Guid conversationID, GameObject owner)
		{
			return StartConversation(conversationID, 0, owner, false);
		}

		public FlowChartPlayer StartConversation(Guid conversationID, GameObject owner, bool disableVO)
		{
			return StartConversation(conversationID, 0, owner, disableVO);
		}

		public FlowChartPlayer StartConversation(Guid conversationID, int startNodeID, GameObject owner)
		{
			return StartConversation(conversationID, startNodeID, owner, false);
		}

		/// <summary>
		/// The overloads without a start node pass 0, and those without disableVO pass false. A
		/// start node of 0, or one the conversation lacks, falls back to GetNextNode. If that also
		/// yields nothing, the player stays registered without ever moving to a node. Returns null
		/// only when the conversation ID is unknown.
		/// </summary>
		public FlowChartPlayer StartConversation(Guid conversationID, int startNodeID, GameObject owner, bool disableVO)
		{
			if (!ResourceManager.ConversationDataManager.DoesConversationExist(conversationID)) return null;
			var conversation = ScriptableObject.CreateInstance<Conversation>();
			conversation.Load(conversationID);
			var player = new FlowChartPlayer(conversation, CooldownGroupType.GLOBAL, owner);
			player.DisableVO = disableVO;
			player.FlowChartDisplayMode = GetConversationDisplayMode(conversationID);
			m_active.Add(player);
			// Listeners get the player before it moves to its first node, so they see it before
			// that node runs.
			if (FlowChartPlayerAdded != null) FlowChartPlayerAdded(player);
			if (startNodeID != 0 && conversation.GetNode(startNodeID) != null) conversation.MoveToNode(startNodeID, player);
			else
			{
				FlowChartNode next = conversation.GetNextNode(player);
				if (next != null) conversation.MoveToNode(next.NodeID, player);
			}
			return player;
		}

		public void EndConversation(FlowChartPlayer player)
		{
			// Remove fails for a player that was never started or has already ended. A second
			// EndConversation is therefore a no-op and never fires the exit scripts or the event
			// twice.
			if (player == null || !m_active.Remove(player)) return;
			if (player.CurrentFlowChart != null)
			{
				// Exit scripts run while the flow chart is still loaded; it is unloaded and
				// destroyed only afterwards.
				player.CurrentFlowChart.TriggerOnExitScripts(player);
				player.CurrentFlowChart.Unload();
				ResourceManager.DestroyScriptableObject(player.CurrentFlowChart);
			}
			player.Completed = true;
			if (FlowChartPlayerRemoved != null) FlowChartPlayerRemoved(player);
		}

		/// <summary>The conversation the HUD shows: the newest one not shown as an overheard bark.</summary>
		public FlowChartPlayer GetActiveConversationForHUD()
		{
			// Scans newest first, so the most recently started non-bark conversation wins.
			for (int i = m_active.Count - 1; i >= 0; --i)
				if (!IsBarkString(m_active[i])) return m_active[i];
			return null;
		}

		static bool IsBarkString(FlowChartPlayer player)
		{
			Conversation conversation = player.CurrentFlowChart as Conversation;
			DialogueNode node = conversation != null ? conversation.GetActiveNode(player) as DialogueNode : null;
			return node != null && node.DisplayType == DisplayType.Overheard;
		}

		public void KillAllBarkStrings()
		{
			// Iterates backwards because EndConversation removes the entry from m_active, which
			// would shift the indices of a forward scan.
			for (int i = m_active.Count - 1; i >= 0; --i)
				if (IsBarkString(m_active[i])) EndConversation(m_active[i]);
		}

		public bool HasConversationNodeBeenPlayed(Guid conversationID, int nodeID)
		{
			HashSet<int> read;
			return m_readNodes.TryGetValue(conversationID, out read) && read.Contains(nodeID);
		}

		public void KillAll()
		{
			for (int i = m_active.Count - 1; i >= 0; --i) EndConversation(m_active[i]);
		}

		public bool IsConversationActive(FlowChartPlayer player) { return player != null && m_active.Contains(player); }

		/// <summary>
		/// Counts every active player, barks included.
		/// </summary>
		public bool IsConversationOrSIRunning() { return m_active.Count > 0; }

		void Update()
		{
			// The bounds check guards against UpdateFlowChart ending conversations itself. When
			// more than one entry is removed, i can point past the shortened list.
			for (int i = m_active.Count - 1; i >= 0; --i)
				if (i < m_active.Count && m_active[i].CurrentFlowChart != null) m_active[i].CurrentFlowChart.UpdateFlowChart(m_active[i]);
		}

		public void MarkNodeRead(Conversation conversation, int nodeID)
		{
			HashSet<int> read;
			// conversation.ID is read directly, so the conversation must not be null.
			if (!m_readNodes.TryGetValue(conversation.ID, out read)) m_readNodes[conversation.ID] = read = new HashSet<int>();
			read.Add(nodeID);
		}

		/// <summary>True when the node and every node it leads to have been read.</summary>
		public bool GetSubtreeRead(Conversation conversation, int nodeID)
		{
			// With no read entry for the conversation at all, the answer is false.
			HashSet<int> read;
			if (conversation == null || !m_readNodes.TryGetValue(conversation.ID, out read)) return false;
			// The seen set stops cycles between nodes from looping forever. For example, with
			// links 1→2, 1→3 and read = {1, 2}, the walk pops 3, finds it unread and returns
			// false.
			var seen = new HashSet<int>();
			var open = new Stack<int>();
			open.Push(nodeID);
			while (open.Count > 0)
			{
				int id = open.Pop();
				if (!seen.Add(id)) continue;
				if (!read.Contains(id)) return false;
				FlowChartNode node = conversation.GetNode(id);
				// A node ID that the conversation cannot resolve still has to be in the read set,
				// but it has no links to follow.
				if (node != null) foreach (FlowChartLink link in node.Links) open.Push(link.ToNodeID);
			}
			return true;
		}

		public Guid GetTypeID() { return TypeID; }
		/// <summary>
		/// Load takes the version but reads every save in this one format.
		/// </summary>
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return true; }
		public void PostLoad() { }

		public void Save(BinaryWriter writer)
		{
			// Layout is the conversation count, then for each conversation its GUID, its node
			// count and its node IDs.
			writer.WriteInt(m_readNodes.Count);
			foreach (KeyValuePair<Guid, HashSet<int>> pair in m_readNodes)
			{
				writer.WriteGuid(pair.Key);
				writer.WriteInt(pair.Value.Count);
				foreach (int id in pair.Value) writer.WriteInt(id);
			}
		}

		public void Load(BinaryReader reader, int version)
		{
			// Cleared first, so nodes read before loading do not merge with the loaded set.
			m_readNodes.Clear();
			int count = reader.ReadInt();
			for (int i = 0; i < count; ++i)
			{
				var read = new HashSet<int>();
				// If a GUID appears twice, the later set replaces the earlier one.
				m_readNodes[reader.ReadGuid()] = read;
				int nodes = reader.ReadInt();
				for (int j = 0; j < nodes; ++j) read.Add(reader.ReadInt());
			}
		}

		public void SaveJson(StringBuilder writer)
		{
			writer.WriteJsonArrayBegin("ReadNodes");
			bool first = true;
			foreach (KeyValuePair<Guid, HashSet<int>> pair in m_readNodes)
				foreach (int id in pair.Value)
				{
					if (!first) writer.WriteJsonComma();
					// Flattens the data to one "guid:node" string per read node. A GUID's default
					// text form has hyphens and no colons, so LoadJson's split yields exactly two
					// parts.
					writer.WriteJsonArrayValue(pair.Key + ":" + id);
					first = false;
				}
			writer.WriteJsonArrayEnd();
		}

		public void LoadJson(JsonTextReader reader)
		{
			m_readNodes.Clear();
			// Reads tokens until the array ends. The opening array token and any non-string token
			// are skipped, and strings that do not split into a parsable GUID and int are dropped
			// without error.
			while (reader.Read() && reader.TokenType != JsonToken.EndArray)
			{
				if (reader.TokenType != JsonToken.String) continue;
				string[] parts = ((string)reader.Value).Split(':');
				Guid id;
				int node;
				if (parts.Length != 2 || !Guid.TryParse(parts[0], out id) || !int.TryParse(parts[1], out node)) continue;
				HashSet<int> read;
				if (!m_readNodes.TryGetValue(id, out read)) m_readNodes[id] = read = new HashSet<int>();
				read.Add(node);
			}
		}
	}
}
