/*
 * Runs one chatter flow chart. On load it fetches the chatter data by ID, requests its dialogue
 * audio and caches its event nodes. StartChatter finds the event node for an event type and moves
 * the player to the first node reachable from it. UpdateFlowChart then counts the player's timer
 * down each frame, advancing or ending the chatter once the timer runs out. Each transition
 * records cycle or random progress with ChatterManager, stops the previous voice-over and starts
 * the next one, whose reported duration replaces the default timer. GetNextNode overrides link
 * selection for random, cycle and limited-cycle nodes.
 */
using Onyx;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Chatter;
using OEIFormats.FlowCharts.Conversations;
using Game.GameData;
using OEIFormats.FlowCharts.Verbs;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using OEICommon;

namespace Game
{
	public class Chatter : FlowChart
	{
		// VO Player Callback Properties
		private ChatterData m_chatterData;
		/// <summary>
		/// Holds the player that last started VO. VODurationCallback writes the clip length into
		/// this player's timer, so a later transition on another player redirects pending callbacks
		/// to that player.
		/// </summary>
		private FlowChartPlayer m_callbackPlayer;

		// Cache our chatter event nodes so we can iterate on this list every frame without searching all nodes
		private List<ChatterEventData> m_chatterEvents = new List<ChatterEventData>();

		// Display parameters
		private const string ChatterPath = "chatter/";
		/// <summary>
		/// Gap added after each clip's duration, so a 2000 ms clip gives a 2.05 s timer.
		/// </summary>
		private const float VODelayBetweenLines = 0.05f;
		private const float VOFadeOutDuration = 0.25f;
		private const float BarkStringFadeOut = 1.0f;

		/// <summary>
		/// When set, PlayVO and StopVO pass the node's VOEventOverride property to ChatterManager
		/// when allocating and freeing Wwise events.
		/// </summary>
		public static bool ExtraChatterPoolDebug = false;

		public override string DebugName { get { return Path.GetFileNameWithoutExtension(m_chatterData.Filename); } }
		public override Guid ID { get { return m_chatterData.ID; } }

		/// <summary>
		/// Random-cycle play history is kept in ChatterManager per chart, not on the chart itself.
		/// </summary>
		protected override bool HasRandomCycleNodeBeenPlayed(int nodeID, int playedNodeID) { return ChatterManager.Instance.HasRandomCycleNodeBeenPlayed(this, nodeID, playedNodeID); }
		protected override void ClearPlayedRandomCycleNodes(int nodeID) { ChatterManager.Instance.ClearPlayedRandomCycleNodes(this, nodeID); }

		protected override void OnLoad(Guid id)
		{
			m_chatterData = ResourceManager.ChatterDataManager.GetChatterData(id);

			// An unknown ID still gets an empty chart so Data is never null. No event nodes are
			// cached, so StartChatter will find none and end the chatter.
			if (m_chatterData == null)
			{
				Debug.LogWarning("Failed to load chatter file " + id.ToString() + ".");
				m_chatterData = new ChatterData();
				Data = m_chatterData;
				return;
			}

			// Dialogue audio is requested by the chatter file's name without its directory.
			GameResources.LoadDialogueAudio(Path.GetFileName(m_chatterData.Filename));

			// Get all relevant chatter
			Data = m_chatterData;
			for (int i = 0; i < m_chatterData.Nodes.Count; i++)
			{
				// Only ChatterEventData nodes are kept, so GetStartEvent scans just these each
				// time chatter starts.
				ChatterEventData data = m_chatterData.Nodes[i] as ChatterEventData;
				if (data != null)
					m_chatterEvents.Add(data);
			}
		}

		protected override void OnUnload()
		{

		}

		/// <summary>
		/// Returns the first cached event node whose overrides component has the requested type, or
		/// null when none match or a node lacks that component.
		/// </summary>
		public ChatterEventData GetStartEvent(ChatterEventType chatterEventType)
		{
			for (int i = 0; i < m_chatterEvents.Count; i++)
			{
				ChatterEventOverridesComponent chatterEventOverrideComponent = m_chatterEvents[i].Component as ChatterEventOverridesComponent;
				if (chatterEventOverrideComponent != null && chatterEventOverrideComponent.Overrides.EventType == chatterEventType)
					return m_chatterEvents[i];
			}
			return null;
		}

		// Launch chatter associated by finding the ChatterEventOverrides associated with the chatter event type provided 
		public void StartChatter(ChatterPlayer player, ChatterEventType chatterEventType)
		{
			DebugOutput("Chatter Started");

			ChatterEventData eventNode = GetStartEvent(chatterEventType);

			// Could not find the correct event to start on - abort 
			if (eventNode == null)
			{
				DebugOutput("Could not find chatter event node " + chatterEventType.ToString() + ".");
				ChatterManager.Instance.EndChatter(player);
				return;
			}

			// Set the player to be on that node 
			player.CurrentNodeID = eventNode.NodeID;

			// If it does have the chatter event component move to the next node 
			FlowChartNode nextNode = GetNextNode(player);
			if (nextNode != null)
			{
				DebugOutput("Automatically advance chatter event node.", 1);
				// ActiveSpeaker is updated to this player's owner before the transition runs.
				ChatterManager.Instance.ActiveSpeaker = player.OwnerObject;
				player = MoveToNode(nextNode.NodeID, player) as ChatterPlayer;
			}
			else
			{
				DebugOutput("Could not advance chatter event node because no nodes met conditionals.", 1);
				ChatterManager.Instance.EndChatter(player);
			}
		}

		public override void UpdateFlowChart(FlowChartPlayer player)
		{
			base.UpdateFlowChart(player);

			// Counts down with TimeController.NotSpedUpDeltaTime. Once the timer is zero or below,
			// the current line counts as finished and the chart advances on this same call.
			player.Timer -= TimeController.NotSpedUpDeltaTime;
			if (!IsVOPlaying(player))
			{
				FlowChartNode nextNode = GetNextNode(player);
				// A null next node means no link qualified, so ChatterManager ends this player's
				// chatter.
				if (nextNode == null)
				{
					ChatterManager.Instance.EndChatter(player as ChatterPlayer);
				}
				else
				{
					ChatterManager.Instance.ActiveSpeaker = player.OwnerObject;
					MoveToNode(nextNode.NodeID, player);
				}
			}
		}

		
		/// <summary>
		/// Maps a chatter file path to its string table path. The part after "chatter/" (or after
		/// the override path when that is absent) becomes "Text/Chatter/&lt;rest&gt;.stringtable",
		/// so "design/chatter/town/a.chatter" gives "Text/Chatter/town/a.stringtable". Both
		/// searches ignore case, and the method returns empty when neither folder appears.
		/// </summary>
		private string GetStringTableName(string filename)
		{
			string chatterPath = ChatterPath;
			int chatterPathIndex = filename.IndexOf(chatterPath, StringComparison.OrdinalIgnoreCase);
			if (chatterPathIndex < 0)
			{
				chatterPathIndex = filename.IndexOf(GameResources.OverridePath, StringComparison.OrdinalIgnoreCase);
				chatterPath = GameResources.OverridePath;
			}
			if (chatterPathIndex < 0)
				return string.Empty;

			string stringTableName = FileUtility.CombinePath(FileUtility.CombinePath("Text", "Chatter"),
				Path.ChangeExtension(filename.Substring(chatterPathIndex + chatterPath.Length), ".stringtable"));

			return stringTableName;
		}

		protected override void TransitionToNode(FlowChartNode previousNode, FlowChartNode currentNode, FlowChartPlayer player)
		{
			DialogueNode currentDialogueNode = currentNode as DialogueNode;
			if (currentDialogueNode != null)
			{
				DialogueNode previousDialogueNode = previousNode as DialogueNode;
				// After leaving a cycle node, the index of the link that was taken is stored so
				// the next visit continues after it. If no link leads to the new node, the stored
				// index equals the link count.
				if (previousDialogueNode != null && (previousDialogueNode.PlayType == PlayType.Cycle || previousDialogueNode.PlayType == PlayType.CycleLimited))
				{
					int index = 0;
					foreach (FlowChartLink link in previousDialogueNode.Links)
					{
						if (link.ToNodeID == currentDialogueNode.NodeID)
							break;
						index++;
					}
					ChatterManager.Instance.SetNodeCyclePosition(this, previousDialogueNode.NodeID, index);
				}
				else if (previousDialogueNode != null && previousDialogueNode.PlayType == PlayType.Random)
					ChatterManager.Instance.AddPlayedRandomCycleNode(this, previousDialogueNode.NodeID, currentDialogueNode.NodeID);
			}

			// The previous VO is stopped and its Wwise event freed before PlayVO allocates a new
			// one.
			StopVO(player);
			// Default display time. When VO plays, VODurationCallback replaces it with the clip
			// length; if VO is disabled or cannot start, the line lasts the full 6 seconds.
			player.Timer = 6.0f;

			if (!player.DisableVO)
			{
				// Set before PlayVO so the duration callback it registers updates this player.
				m_callbackPlayer = player;
				PlayVO(currentNode, player);
			}
		}

		private void VODurationCallback(object cookie, AkCallbackType type, object info)
		{
			// Only duration callbacks matter. fDuration is in milliseconds, so 1500 gives 1.5 +
			// 0.05 = 1.55 s.
			if (type != AkCallbackType.AK_Duration || m_callbackPlayer == null)
				return;

			AkCallbackManager.AkDurationCallbackInfo cookieInfo = (AkCallbackManager.AkDurationCallbackInfo)info;
			m_callbackPlayer.Timer = (cookieInfo.fDuration * .001f) + VODelayBetweenLines;
		}

		public string GetNodeText(FlowChartPlayer player, FlowChartNode node)
		{
			// Male is used when the owner has no CharacterStats.
			Gender gender = Gender.Male;
			// Node IDs encode both table and entry: ID 30042 reads entry 42 of string table 3, and
			// IDs below 10000 use table 0. A table index beyond the list returns empty.
			int textID = node.NodeID % 10000;
			int stringTableID = 0;
			if (node.NodeID >= 10000)
				stringTableID = node.NodeID / 10000;

			if (stringTableID < m_chatterData.StringTableFilenames.Count)
			{
				string stringTableFilename = GetStringTableName(m_chatterData.StringTableFilenames[stringTableID]);

				// Gender
				CharacterStats stats = player.OwnerObject.GetComponent<CharacterStats>();
				if (stats != null)
					gender = stats.Gender;

				// The string table is loaded before every text read.
				StringTableManager.LoadStringTable(stringTableFilename);
				string text = StringTableManager.GetText(stringTableFilename, textID, gender);

				text = Conversation.ReplacePlayerTokens(text);
				return text;
			}
			return string.Empty;
		}

		protected override int GetLastPlayedRandomCycleNode(int nodeID)
		{
			return ChatterManager.Instance.GetLastPlayedRandomCycleNode(this, nodeID);
		}

		/// <summary>
		/// Returns true only when a voice filename was built and a Wwise event was allocated for
		/// it.
		/// </summary>
		private bool PlayVO(FlowChartNode currentNode, FlowChartPlayer player)
		{
			// Determine whether VO should be on this node, or tied to the non-dialogue nodes
			bool useVOOnThisNode = false;
			DialogueNode dialogueNode = currentNode as DialogueNode;
			if (dialogueNode != null)
			{
				// Side puts VO on this node only for subtitle or flashback display, Constant never
				// does, and Node always does. Non-dialogue nodes and other values leave it false.
				switch (dialogueNode.VOPositioning)
				{
					case VOPositioningType.Side:
						useVOOnThisNode = (dialogueNode.DisplayType == DisplayType.Subtitles || dialogueNode.DisplayType == DisplayType.Flashback);
						break;
					case VOPositioningType.Constant:
						useVOOnThisNode = false;
						break;
					case VOPositioningType.Node:
						useVOOnThisNode = true;
						break;
				}
			}

			string voFilename = string.Empty;

			GameObject speakerObject = null;
			ChatterNode node = currentNode as ChatterNode;
			if (node != null)
			{
				SpeakerGameData speaker = player.OwnerSpeaker;
				if (speaker != null)
				{
					// A speaker with no chatter file of its own uses the voice settings of its
					// ExternalChatterVO.
					if (speaker.ChatterFile == Guid.Empty)
					{
						speaker = speaker.ExternalChatterVO;
					}

					if (speaker == null || string.IsNullOrEmpty(speaker.ChatterPrefix))
						return false;

					string chatterIndex = string.Empty;
					// Nodes without an audio index in the chatter data play no VO.
					if (!m_chatterData.AudioLookup.TryGetValue(node.NodeID, out chatterIndex))
						return false;

					speakerObject = player.OwnerObject;
					// Builds "<prefix><separator>ch_<prefix>_<index>", with an optional "_vN"
					// suffix. The variant lookup uses the original case, and only the file part is
					// lowercased afterward: prefix "Ab" and index "12" give "Ab/ch_ab_12".
					voFilename = speaker.ChatterPrefix + "" + Path.DirectorySeparatorChar
						+ ResourceManager.ChatterDataManager.GetRandomChatterVariantFilename("ch_" + speaker.ChatterPrefix + "_" + chatterIndex).ToLower();
				}
			}

			if (string.IsNullOrEmpty(voFilename))
				return false;

			if (ExtraChatterPoolDebug)
			{
				string chatterVOEvent = GetChatterVOEvent(player, currentNode.NodeID);
				player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent(chatterVOEvent);
			}
			else
			{ 
				player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent();
			}
			
			// With no free Wwise event the line plays silently on the default timer.
			if (player.UsedChatterEvent == null)
			{
				return false;
			}

			ConversationAudioManager.Instance.PlayChatterVO(player, speakerObject, voFilename, useVOOnThisNode, player.UsedChatterEvent.Event, player.UsedChatterEvent.Voice, VODurationCallback);
			return true;
		}

		private void OnVOClipLoaded(AudioClip clip, object tag)
		{
			if (clip == null)
				return;

			FlowChartPlayer m_player = tag as FlowChartPlayer;
			if (m_player == null)
				return;

			// Sets the timer from the clip length plus the gap when the tag is a player and the
			// clip has a positive length.
			if (m_player != null && clip.length > 0)
				m_player.Timer = clip.length + VODelayBetweenLines;
		}

		public bool IsVOPlaying(FlowChartPlayer player)
		{
			// VO counts as playing while the timer is positive, whatever the audio is actually
			// doing.
			if (player.Timer > 0)
				return true;
			return false;
		}

		public void StopVO(FlowChartPlayer player)
		{
			// Stop the previous VO, even if it's done - causes it to fadeout.
			if (player != null)
			{
				// The previous event is faded out even if it already finished.
				GlobalAudioManager.Instance.StopEvent(player.PreviousVOEvent, VOFadeOutDuration, player.PreviousVOObject);

				// Also make sure to remove this player's event from the list of used wwise events
				if (player.UsedChatterEvent != null)
				{
					// Debug ChatterPool
					if (ExtraChatterPoolDebug)
					{ 
						string chatterVOEvent = GetChatterVOEvent(player, player.CurrentNodeID);
						ChatterManager.Instance.FreeWwiseEvent(chatterVOEvent, player.UsedChatterEvent);
					}
					else
					{ 
						ChatterManager.Instance.FreeWwiseEvent(player.UsedChatterEvent);
					}

					player.UsedChatterEvent = null;
				}
			}
		}

		public FlowChartNode GetActiveNode(FlowChartPlayer player)
		{
			if (Data != null)
				return Data.GetNodeByID(player.CurrentNodeID);
			return null;
		}

		/// <summary>
		/// Random and CycleRandom nodes make a weighted pick among links whose targets pass the
		/// base check. Cycle and CycleLimited nodes reorder or trim the links before passing them
		/// to the base method, and Optional nodes use the base behavior unchanged.
		/// </summary>
		protected override FlowChartNode GetNextNode(List<FlowChartLink> links, FlowChartPlayer player)
		{
			if (links.Count <= 0)
				return null;

			// We are only special when we hit a Cycle or Random node
			DialogueNode currentNode = GetNode(player.CurrentNodeID) as DialogueNode;
			List<FlowChartLink> tempLinks = new List<FlowChartLink>();
			if (currentNode.PlayType == PlayType.Random || currentNode.PlayType == PlayType.CycleRandom)
			{
				List<FlowChartNode> nodes = new List<FlowChartNode>();
				List<ChatterLink> chatterLinks = new List<ChatterLink>();
				int weight = 0;
				foreach (FlowChartLink link in links)
				{
					ChatterLink chatterLink = link as ChatterLink;
					if (chatterLink != null)
					{
						tempLinks.Add(chatterLink);
						FlowChartNode node = base.GetNextNode(tempLinks, player);
						if (node != null)
						{
							nodes.Add(node);
							chatterLinks.Add(chatterLink);
							weight += chatterLink.RandomWeight;
						}
						tempLinks.Clear();
					}
				}
				if (nodes.Count > 0)
				{
					// Random nodes drop children that have already played. If that empties the
					// list, the history is cleared and every child returns, except that with two
					// or more the last one played is removed so it cannot repeat at once.
					if (currentNode.PlayType == PlayType.Random)
					{
						// Eliminate nodes that have already been played
						List<FlowChartNode> savedNodes = new List<FlowChartNode>(nodes);
						List<ChatterLink> savedChatterLinks = new List<ChatterLink>(chatterLinks);
						int originalWeight = weight;
						for (int i = nodes.Count - 1; i >= 0; i--)
						{
							if (ChatterManager.Instance.HasRandomCycleNodeBeenPlayed(this, currentNode.NodeID, nodes[i].NodeID))
							{
								weight -= chatterLinks[i].RandomWeight;
								chatterLinks.RemoveAt(i);
								nodes.RemoveAt(i);
							}
						}
						// If all nodes have been played, clear and reset
						if (nodes.Count <= 0)
						{
							ChatterManager.Instance.ClearPlayedRandomCycleNodes(this, currentNode.NodeID);
							chatterLinks.AddRange(savedChatterLinks);
							nodes.AddRange(savedNodes);
							weight += originalWeight;
							if (nodes.Count > 1)
							{
								// Do not choose the last chosen
								int lastPlayedNodeID = GetLastPlayedRandomCycleNode(currentNode.NodeID);
								for (int i = 0; i < nodes.Count; i++)
								{
									if (nodes[i].NodeID == lastPlayedNodeID)
									{
										weight -= chatterLinks[i].RandomWeight;
										nodes.RemoveAt(i);
										chatterLinks.RemoveAt(i);
										break;
									}
								}
							}
						}
					}

					// For Cycle Random, always use the noplayweight.
					weight += (int)currentNode.NoPlayRandomWeight;
					// The no-play weight widens the range with no node behind it, so a roll past
					// the link weights returns null. Links weighted 3 and 2 with no-play 5 give a
					// roll of 0-9: 0-2 picks the first, 3-4 the second, and 5-9 nothing.
					int randomValue = OEIRandom.Range(0, weight);
					int currentAggregate = 0;
					for (int i = 0; i < nodes.Count; i++)
					{
						if (currentAggregate + chatterLinks[i].RandomWeight - 1 >= randomValue)
						{
							return nodes[i];
						}
						currentAggregate += chatterLinks[i].RandomWeight;
					}
				} 
				return null;
			}
			else if (currentNode.PlayType == PlayType.Optional)
			{
				return base.GetNextNode(links, player);
			}
			else if (currentNode.PlayType == PlayType.CycleLimited)
			{
				// CycleLimited offers only the links after the stored position, so with 3 links
				// and position 0 it offers links 1 and 2. Once the last link has been reached,
				// only that link is offered, and it repeats from then on.
				int nodeCyclePosition = ChatterManager.Instance.GetNodeCyclePosition(this, currentNode.NodeID);
				if (nodeCyclePosition >= links.Count - 1)
					tempLinks.Add(links[links.Count - 1]);
				else
				{
					for (int i = nodeCyclePosition + 1; i < links.Count; i++)
						tempLinks.Add(links[i]);
				}
				
			}
			else if (currentNode.PlayType == PlayType.Cycle)
			{
				// Cycle rotates the list to start after the stored position and wraps: with 3
				// links, position 1 orders them 2, 0, 1, and position 2 wraps to 0, 1, 2.
				int nodeCyclePosition = ChatterManager.Instance.GetNodeCyclePosition(this, currentNode.NodeID);
				if (nodeCyclePosition >= links.Count - 1)
					nodeCyclePosition = -1;
				nodeCyclePosition++;
				for (int i = nodeCyclePosition; i < links.Count; i++)
					tempLinks.Add(links[i]);
				for (int i = 0; i < nodeCyclePosition; i++)
					tempLinks.Add(links[i]);
			}

			return base.GetNextNode(tempLinks, player);
		}

		/// <summary>
		/// Returns the node's VOEventOverride extended property, or "None" when the player, node or
		/// extender is missing.
		/// </summary>
		private string GetChatterVOEvent(FlowChartPlayer player, int chatterNodeID)
		{
			string result = "None";

			if (player == null)
			{
				return result;
			}

			FlowChartNode node = player.GetNode(chatterNodeID);
			if (node == null)
			{
				return result;
			}

			if (node.ClassExtender != null)
			{
				result = node.ClassExtender.GetExtendedPropertyValue("VOEventOverride");
			}

			return result;
		}
	}
}
