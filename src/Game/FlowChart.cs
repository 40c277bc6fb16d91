/*
 * A loaded flow chart (conversation, quest or chatter): its nodes and links from the design data.
 * A player walks it: moving to a node runs the previous node's exit scripts and the new node's
 * enter scripts; each update runs the current node's update scripts. The next node is the target
 * of the first link whose conditionals, and whose target's conditionals, pass. Subclasses load
 * their own data and decide how nodes play (voice, cycles, random picks).
 */
using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Onyx;
using UnityEngine;

namespace Game
{
	public abstract class FlowChart : ScriptableObject
	{
		public static bool ShowDebugOutput;

		/// <summary>How many players have run this loaded chart (chatter files are shared between players).</summary>
		public int RefCount;

		protected FlowChartData Data;

		public virtual Guid ID { get { return Data != null ? Data.ID : Guid.Empty; } }
		public virtual string DebugName { get { return Filename; } }
		public string Filename { get { return Data != null ? Data.Filename : string.Empty; } }

		public void Load(Guid id) { OnLoad(id); }

		/// <summary>Loads the chart saved under its file name (ScriptableObjectConverter); no name leaves it as it is.</summary>
		public void Load(string filename)
		{
			if (string.IsNullOrEmpty(filename)) return;
			FlowChartData data = this is Chatter ? ResourceManager.ChatterDataManager.GetChatterData(filename)
				: this is Quest ? (FlowChartData)ResourceManager.QuestDataManager.GetQuestData(filename) : null;
			Load(data != null ? data.ID : ResourceManager.ConversationDataManager.FindConversationIDByName(System.IO.Path.GetFileNameWithoutExtension(filename)));
		}

		/// <summary>Hands the player, already placed on its first node, to this chart; a player already completed stays so.</summary>
		public FlowChartPlayer StartFlowChart(FlowChartPlayer player)
		{
			if (player != null && !player.Completed)
			{
				player.CurrentFlowChart = this;
				DebugOutput("Started at node " + player.CurrentNodeID + ".");
			}
			return player;
		}
		public void Unload() { OnUnload(); }

		protected abstract void OnLoad(Guid id);
		protected virtual void OnUnload() { }

		public FlowChartNode GetNode(int nodeID) { return Data != null ? Data.GetNodeByID(nodeID) : null; }

		public List<FlowChartNode> GetAllNodes() { return Data != null ? Data.Nodes : new List<FlowChartNode>(); }

		protected void DebugOutput(string message) { DebugOutput(message, 0); }

		protected void DebugOutput(string message, int indent)
		{
			if (ShowDebugOutput) Debug.Log(new string(' ', indent * 2) + DebugName + ": " + message);
		}

		protected virtual bool HasRandomCycleNodeBeenPlayed(int nodeID, int playedNodeID) { return false; }
		protected virtual void ClearPlayedRandomCycleNodes(int nodeID) { }
		protected virtual int GetLastPlayedRandomCycleNode(int nodeID) { return -1; }

		public virtual void UpdateFlowChart(FlowChartPlayer player)
		{
			FlowChartNode node = GetNode(player.CurrentNodeID);
			if (node != null) RunScripts(node.OnUpdateScripts, player);
		}

		public void TriggerOnExitScripts(FlowChartPlayer player)
		{
			FlowChartNode node = GetNode(player.CurrentNodeID);
			if (node != null) RunScripts(node.OnExitScripts, player);
		}

		void RunScripts(IList<ScriptCall> scripts, FlowChartPlayer player)
		{
			foreach (ScriptCall script in scripts) ScriptManager.ExecuteScript(script, this, player);
		}

		public bool PassesConditionals(ConditionalExpression conditionals, FlowChartPlayer player)
		{
			return conditionals == null || conditionals.Components.Count == 0 || ScriptManager.EvaluateExpression(conditionals, this, player, ExceptionMode.Catch);
		}

		public FlowChartNode GetNextNode(FlowChartPlayer player)
		{
			FlowChartNode node = GetNode(player.CurrentNodeID);
			return node != null ? GetNextNode(node.Links, player) : null;
		}

		protected virtual FlowChartNode GetNextNode(List<FlowChartLink> links, FlowChartPlayer player)
		{
			foreach (FlowChartLink link in links)
			{
				if (!PassesConditionals(link.Conditionals, player)) continue;
				FlowChartNode target = GetNode(link.ToNodeID);
				if (target != null && PassesConditionals(target.Conditionals, player)) return target;
			}
			return null;
		}

		public FlowChartPlayer MoveToNode(int nodeID, FlowChartPlayer player)
		{
			FlowChartNode previous = GetNode(player.CurrentNodeID);
			FlowChartNode next = GetNode(nodeID);
			if (previous != null) RunScripts(previous.OnExitScripts, player);
			player.CurrentNodeID = nodeID;
			DebugOutput("Moved to node " + nodeID + ".", 1);
			if (next != null)
			{
				TransitionToNode(previous, next, player);
				RunScripts(next.OnEnterScripts, player);
			}
			return player;
		}

		protected virtual void TransitionToNode(FlowChartNode previousNode, FlowChartNode currentNode, FlowChartPlayer player) { }
	}
}
