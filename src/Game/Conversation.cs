/*
 * A conversation: a flow chart of talk nodes (lines a speaker says) and player response nodes
 * (choices), loaded from the conversation data. A node's text comes from the conversation's own
 * string table (its file name under Text/Conversations), by node ID, with the player's tokens
 * ([Player Name], ...) filled in. Responses whose conditionals fail are hidden, or shown with
 * their requirement tags when the requirement asks to be shown; those tags come from the
 * display attributes of the conditional functions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using Onyx;
using UnityEngine;

namespace Game
{
	public class Conversation : FlowChart
	{
		public enum TextTagStyle
		{
			None,
			Beginning,
			End,
		}

		public enum PlayerResponseDisplayStyle
		{
			Standard,
			WithQualifiersShowText,
			WithQualifiersHideText,
		}

		/// <summary>Shows every response, passing or not, and the raw text IDs.</summary>
		public static bool LocalizationDebuggingEnabled;
		public static bool ShowVOIcons;

		ConversationData m_data;
		readonly Stack<int> m_history = new Stack<int>();

		/// <summary>The last talk node a speaker said, before the current one.</summary>
		public DialogueNode PreviousDialogueNode { get; private set; }

		protected override void OnLoad(Guid id)
		{
			m_data = ResourceManager.ConversationDataManager.LoadConversationData(id) ?? new ConversationData();
			Data = m_data;
			StringTableManager.LoadStringTable(GetStringTableName(m_data));
		}

		protected override void OnUnload()
		{
			StringTableManager.UnloadStringTable(GetStringTableName(m_data));
			ResourceManager.ConversationDataManager.FreeConversationData(ID);
		}

		public static string GetStringTableName(ConversationData data)
		{
			if (data == null || string.IsNullOrEmpty(data.Filename)) return string.Empty;
			string name = data.Filename.Replace('\\', '/');
			int index = name.IndexOf("conversations/", StringComparison.OrdinalIgnoreCase);
			if (index >= 0) name = name.Substring(index + "conversations/".Length);
			return FileUtility.CombinePath("Text", "Conversations", Path.ChangeExtension(name, ".stringtable"));
		}

		/// <summary>Fills in the player's tokens: [Player Name].</summary>
		public static string ReplacePlayerTokens(string text)
		{
			if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0) return text;
			string name = GameState.PlayerCharacter != null ? CharacterStatsUtility.Name(GameState.PlayerCharacter.gameObject) : string.Empty;
			return text.Replace("[Player Name]", name);
		}

		/// <summary>The tags of the conditionals that want to be shown, e.g. "[Might 15]".</summary>
		public static string GetConditionalExpressionTag(ConditionalExpression expression, ConditionalExpressionTagFormat tagFormat)
		{
			if (expression == null) return string.Empty;
			var tags = new List<string>();
			foreach (ExpressionComponent component in expression.Components)
			{
				ConditionalCall call = component as ConditionalCall;
				if (call == null)
				{
					string nested = GetConditionalExpressionTag(component as ConditionalExpression, tagFormat);
					if (nested.Length > 0) tags.Add(nested);
					continue;
				}
				ScriptManager.ScriptMethodData method = ScriptManager.GetMethodData(call);
				if (method.AllCustomAttributes == null) continue;
				foreach (object attribute in method.AllCustomAttributes)
				{
					ConditionalDisplayAttribute display = attribute as ConditionalDisplayAttribute;
					if (display != null && display.GetShouldDisplay(call))
					{
						string tag = display.GetTag(call, tagFormat);
						if (!string.IsNullOrEmpty(tag)) tags.Add(tag);
					}
				}
			}
			return string.Join(" ", tags.ToArray());
		}

		public static GameObject GetSpeaker(FlowChartPlayer player) { return GetSpeaker(player, false); }

		public static GameObject GetSpeaker(FlowChartPlayer player, bool allowPlayer)
		{
			return player == null ? null : GetSpeaker(player, player.CurrentNodeID, allowPlayer);
		}

		/// <summary>Who says the node: its speaker, else the conversation's owner; the player for responses when allowed.</summary>
		public static GameObject GetSpeaker(FlowChartPlayer player, int nodeID, bool allowPlayer)
		{
			if (player == null) return null;
			FlowChartNode node = player.GetNode(nodeID);
			if (node is PlayerResponseNode) return allowPlayer && GameState.PlayerCharacter != null ? GameState.PlayerCharacter.gameObject : null;
			Guid speaker = node != null ? node.GetSpeakerGuid() : Guid.Empty;
			GameObject obj = speaker != Guid.Empty ? InstanceID.GetObjectByID(speaker) : null;
			return obj != null ? obj : player.OwnerObject;
		}

		/// <summary>The character the node names as its speaker, or null.</summary>
		public GameObject GetSpeaker(FlowChartNode node)
		{
			Guid speaker = node != null ? node.GetSpeakerGuid() : Guid.Empty;
			return speaker != Guid.Empty ? InstanceID.GetObjectByID(speaker) : null;
		}

		public GameObject GetSpeakerOrPlayer(FlowChartPlayer player)
		{
			return GetSpeaker(player, true) ?? (GameState.PlayerCharacter != null ? GameState.PlayerCharacter.gameObject : null);
		}

		public FlowChartNode GetActiveNode(FlowChartPlayer player) { return GetNode(player.CurrentNodeID); }

		public bool IsSpeakerNameOfActiveNodeHidden(FlowChartPlayer player)
		{
			DialogueNode node = GetActiveNode(player) as DialogueNode;
			return node != null && node.HideSpeaker;
		}

		public string GetActiveNodeText(FlowChartPlayer player, TextTagStyle style, bool? passing = null) { return GetNodeText(player, GetActiveNode(player), style, passing); }

		/// <summary>passing: how the requirement tags show (null: as the node's conditionals now evaluate).</summary>
		public string GetNodeText(FlowChartPlayer player, FlowChartNode node, TextTagStyle style, bool? passing = null)
		{
			if (node == null) return string.Empty;
			GameObject speaker = GetSpeaker(player, node.NodeID, true);
			CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(speaker);
			Gender gender = node is PlayerResponseNode ? StringTableManager.PlayerGender : stats != null ? stats.Gender : Gender.Neuter;
			string text = ReplacePlayerTokens(StringTableManager.GetText(GetStringTableName(m_data), node.NodeID, gender));
			if (LocalizationDebuggingEnabled) text = "(" + node.NodeID + ") " + text;
			string tag = style == TextTagStyle.None ? string.Empty : GetNodeQualifiers(node, player, passing);
			if (tag.Length == 0) return text;
			return style == TextTagStyle.Beginning ? tag + " " + text : text + " " + tag;
		}

		public string GetNodeQualifiers(FlowChartNode node, FlowChartPlayer player, bool? passing = null)
		{
			var format = new ConditionalExpressionTagFormat(passing ?? PassesConditionals(node.Conditionals, player));
			format.OwnerFlowChart = this;
			format.OwnerFlowChartPlayer = player;
			return GetConditionalExpressionTag(node.Conditionals, format);
		}

		public PlayerResponseDisplayStyle GetReponseNodeDisplayStyle(FlowChartPlayer player, FlowChartNode node)
		{
			PlayerResponseDisplayStyle style = PlayerResponseDisplayStyle.Standard;
			foreach (ExpressionComponent component in node.Conditionals.Components)
			{
				ConditionalCall call = component as ConditionalCall;
				if (call == null) continue;
				object[] attributes = ScriptManager.GetMethodData(call).AllCustomAttributes;
				if (attributes == null) continue;
				foreach (object attribute in attributes)
				{
					ConditionalDisplayAttribute display = attribute as ConditionalDisplayAttribute;
					if (display != null && display.GetShouldDisplay(call)) style = display.GetResponseTextDisplayStyle();
				}
			}
			return style;
		}

		/// <summary>A response passes when its conditionals pass, or it is always shown unqualified.</summary>
		public bool PassesConditionalsEx(FlowChartNode node, FlowChartPlayer player)
		{
			return node != null && PassesConditionals(node.Conditionals, player);
		}

		/// <summary>The responses linked from the active node; includeUnavailable keeps those whose conditionals fail.</summary>
		public List<PlayerResponseNode> GetResponseNodes(FlowChartPlayer player, bool includeUnavailable = false)
		{
			var result = new List<PlayerResponseNode>();
			FlowChartNode node = GetActiveNode(player);
			if (node == null) return result;
			foreach (FlowChartLink link in node.Links)
			{
				PlayerResponseNode response = GetNode(link.ToNodeID) as PlayerResponseNode;
				if (response != null && (includeUnavailable || LocalizationDebuggingEnabled || (PassesConditionals(link.Conditionals, player) && PassesConditionalsEx(response, player)))) result.Add(response);
			}
			return result;
		}

		public bool ShouldShowPlayerResponses(FlowChartPlayer player) { return GetResponseNodes(player).Count > 0; }

		/// <summary>The active node and every node it links to.</summary>
		public List<FlowChartNode> GetAllNodesFromActiveNode(FlowChartPlayer player)
		{
			var nodes = new List<FlowChartNode>();
			FlowChartNode node = GetActiveNode(player);
			if (node == null) return nodes;
			nodes.Add(node);
			foreach (FlowChartLink link in node.Links)
			{
				FlowChartNode target = GetNode(link.ToNodeID);
				if (target != null) nodes.Add(target);
			}
			return nodes;
		}

		protected override void TransitionToNode(FlowChartNode previousNode, FlowChartNode currentNode, FlowChartPlayer player)
		{
			if (previousNode != null)
			{
				m_history.Push(previousNode.NodeID);
				if (previousNode is TalkNode) PreviousDialogueNode = (DialogueNode)previousNode;
			}
			if (SingletonBehavior<ConversationManager>.Instance != null) ConversationManager.Instance.MarkNodeRead(this, currentNode.NodeID);
		}

		public void MoveToPreviousNode(FlowChartPlayer player)
		{
			if (m_history.Count > 0) player.CurrentNodeID = m_history.Pop();
		}

		/// <summary>The stats that the nodes ahead check (from their requirement tags' parameters).</summary>
		public HashSet<object> GetFutureStatCheckTypes(FlowChartNode node, FlowChartPlayer player)
		{
			var stats = new HashSet<object>();
			if (node == null) return stats;
			foreach (FlowChartLink link in node.Links)
			{
				FlowChartNode target = GetNode(link.ToNodeID);
				if (target == null) continue;
				foreach (ExpressionComponent component in target.Conditionals.Components)
				{
					ConditionalCall call = component as ConditionalCall;
					if (call == null) continue;
					ScriptManager.ScriptMethodData method = ScriptManager.GetMethodData(call);
					if (method.AllCustomAttributes == null) continue;
					foreach (object attribute in method.AllCustomAttributes)
					{
						StatRequirementAttribute stat = attribute as StatRequirementAttribute;
						if (stat == null) continue;
						int index = ScriptManager.GetIndexOfParameter(call, stat.ParamTypeName);
						if (index >= 0) stats.Add(ScriptManager.GetParameterValue(call, index));
					}
				}
			}
			return stats;
		}

		/// <summary>The character whose stats the response's checks read: the first object parameter, else the player.</summary>
		public Guid GetFutureStatCheckPrimaryTarget(FlowChartNode node, FlowChartPlayer player)
		{
			if (node != null)
				foreach (ExpressionComponent component in node.Conditionals.Components)
				{
					ConditionalCall call = component as ConditionalCall;
					if (call == null) continue;
					foreach (string parameter in call.Data.Parameters)
					{
						Guid id;
						if (Guid.TryParse(parameter, out id) && id != Guid.Empty) return id;
					}
				}
			return GameState.PlayerCharacter != null ? GameState.PlayerCharacter.SessionID : Guid.Empty;
		}
	}
}
