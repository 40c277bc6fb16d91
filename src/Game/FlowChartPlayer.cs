/*
 * One run through a flow chart: the chart, the node it is on, the object that owns the run (the
 * speaker), the time left on the current line, how the conversation is shown, and the voice
 * event playing for it.
 */
using OEIFormats.FlowCharts;
using Game.GameData;
using UnityEngine;

namespace Game
{
	public class FlowChartPlayer
	{
		public enum DisplayMode
		{
			Conversation,
			RegularConversation,
			Interaction,
			SuperInteraction,
			Interact,
			ShipDuel,
		}

		public FlowChart CurrentFlowChart;
		public int CurrentNodeID;
		public GameObject OwnerObject;
		public CooldownGroupType CooldownGroupType;
		public DisplayMode FlowChartDisplayMode = DisplayMode.Conversation;
		/// <summary>Seconds left on the current node's line.</summary>
		public float Timer;
		public bool Completed;
		public bool DisableVO;
		public bool FadeFromBlackOnExit;
		public ChatterManager.WwiseChatterEvent UsedChatterEvent;
		public string PreviousVOEvent;
		public GameObject PreviousVOObject;

		public FlowChartPlayer(FlowChart flowChart, CooldownGroupType cooldownGroup, GameObject ownerObject)
		{
			CurrentFlowChart = flowChart;
			CooldownGroupType = cooldownGroup;
			OwnerObject = ownerObject;
		}

		/// <summary>The owner's voice set: a character's speaker, else a talking item's.</summary>
		public SpeakerGameData OwnerSpeaker
		{
			get
			{
				CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(OwnerObject);
				if (stats != null) return stats.Speaker;
				TalkingItem item = ComponentUtils.GetComponent<TalkingItem>(OwnerObject);
				return item != null ? item.GameData.Speaker : null;
			}
		}

		public void SetComplete() { Completed = true; }

		public FlowChartNode GetNode(int nodeID) { return CurrentFlowChart != null ? CurrentFlowChart.GetNode(nodeID) : null; }

		public FlowChartNode GetCurrentNode() { return GetNode(CurrentNodeID); }
	}
}
