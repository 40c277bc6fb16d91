/*
 * Builds and drives the list of reply choices for the active conversation, or a single
 * Continue/End control when the player has nothing to choose. Set stores the flow chart player and
 * rebuilds the list through DrawResponses, or through DrawResponsesDebug when localization
 * debugging is on. Both start from Clear and finish by recording the active clone count and
 * resetting the drag panel. HandleInput turns arrow, continue and number keys into actions against
 * the clones that the last draw produced. Hover events from each clone are re-raised on an
 * instance event and on a static one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using Game.GameData;
using System.Linq;
using TMPro;

namespace Game.UI
{
	public class UIConversationResponses : UIPopulator
	{
		public UIMultiSpriteImageButton ContinueButton;
		public UIConversationStyle Style;

		/// <summary>
		/// Number of active clones after the last draw, used as the wrap bound for the controller
		/// selection: with 3 entries, pressing up at 0 moves to 2 and pressing down at 2 moves to
		/// 0.
		/// </summary>
		private int m_OutstandingResponses;

		private int m_ControllerSelection = -1;
		private int m_MouseSelection = -1;

		private IBaseConversationWindow m_parent;
		private UIDraggablePanel m_dragPanel;

		public readonly OnyxEvent<FlowChartNode, bool> OnResponseHovered = new OnyxEvent<FlowChartNode, bool>();
		public static readonly OnyxEvent<FlowChartNode, bool> OnAnyResponseHovered = new OnyxEvent<FlowChartNode, bool>();

		public IBaseConversationWindow Parent
		{
			get { return m_parent; }
		}

		public FlowChartPlayer ActiveFlowChart { get; private set;}
		public Conversation ActiveConversation
		{
			get
			{
				return ActiveFlowChart != null ? ActiveFlowChart.CurrentFlowChart as Conversation : null;
			}
		}

		public UITable Table { get; private set;}

		/// <summary>
		/// The parent window and drag panel are looked up once here; DrawResponses and
		/// OnContinueButton use them without further null checks.
		/// </summary>
		protected override void OnyxAwake()
		{
			Table = GetComponent<UITable>();
			m_parent = GetComponentInParent<IBaseConversationWindow>();
			m_dragPanel = GetComponentInParent<UIDraggablePanel>();

			base.OnyxAwake();
		}

		protected override void OnyxStart()
		{
			if(ContinueButton != null)
			{
				ContinueButton.onClick += OnContinueButton;
			}

			base.OnyxStart();
		}

		protected override void OnyxDestroy()
		{
			if(ContinueButton != null)
			{
				ContinueButton.onClick -= OnContinueButton;
			}

			base.OnyxDestroy();
		}

		/// <summary>
		/// Logs an error and ends the conversation when there is no flow chart or it is not a
		/// Conversation. Otherwise it acts only when no player responses are pending or the parent
		/// has a procedural node, so Continue does nothing while choices are listed. In
		/// localization debugging it ends rather than advancing.
		/// </summary>
		private void OnContinueButton(GameObject go)
		{
			if (ActiveFlowChart == null)
			{
				UnityEngine.Debug.LogError("ActiveFlowChart is null.", this);

				m_parent.End();
				return;
			}

			if (ActiveConversation == null)
			{
				UnityEngine.Debug.LogError("ActiveFlowChart.CurrentFlowChart is null or not a Conversation.", this);

				m_parent.End();
				return;
			}

			// The primary thing the Continue button does is exit out. If we have responses, the player didn't really finish reading.
			List<PlayerResponseNode> responses = ActiveConversation.GetResponseNodes(ActiveFlowChart, true);
			if(responses.Count == 0 || Parent.HasProceduralNode())
			{
				if (Conversation.LocalizationDebuggingEnabled)
				{
					m_parent.End();
				}
				else
				{
					m_parent.Continue();
				}
			}
		}

		/// <summary>
		/// Returns at once while this component is not active and enabled, so a hidden panel
		/// ignores input.
		/// </summary>
		public void HandleInput()
		{
			if(isActiveAndEnabled == false)
			{
				return;
			}

			int lastHeldSelection = m_MouseSelection;

			if(GameInput.GetControlDownWithRepeat(MappedControl.UI_UP, checkMouseHeld: true))
			{
				--m_ControllerSelection;
				if(m_ControllerSelection < 0)
				{
					m_ControllerSelection = m_OutstandingResponses - 1;
				}
			}
			else if(GameInput.GetControlDownWithRepeat(MappedControl.UI_DOWN, checkMouseHeld: true))
			{
				++m_ControllerSelection;
				if(m_ControllerSelection >= m_OutstandingResponses)
				{
					m_ControllerSelection = 0;
				}
			}

			if (m_MouseSelection != lastHeldSelection)
			{
				m_ControllerSelection = -1;
			}

			// Continue keys count only when no ordinary reply is showing. The button is drawn
			// pressed on key down, the continue action fires on key up, and the pressed look is
			// then released.
			bool continuing = !HasNumberedResponses();

			// It would be slightly cleaner to have the button's activated function check CONV_CONTINUE, but it gets clunky passing the correct 'mouse held' option through ContinueButton.Activate.
			if(continuing && GameInput.GetControlDown(MappedControl.CONV_CONTINUE, checkMouseHeld: true) && ContinueButton)
			{
				ContinueButton.SetOverridePressed(true, true);
			}
			if(continuing && GameInput.GetControlUp(MappedControl.CONV_CONTINUE, checkMouseHeld: true))
			{
				OnContinueButton(null);
				if(ContinueButton)
				{
					ContinueButton.SetOverridePressed(false, true);
				}
			}
			else if(GameInput.NumberPressed > 0 && UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.RequirementMode == UIInteractionManager.RequirementType.None)
			{
				PlayerKeyInput(GameInput.NumberPressed - 1);
				GameInput.HandleNumberPressed();
			}
		}

		/// <summary>
		/// True when any active clone is an ordinary reply rather than a special entry; a list
		/// holding only Continue, End or Back entries counts as nothing to choose.
		/// </summary>
		public bool HasNumberedResponses()
		{
			for(int i = 0; i < m_clones.Count; ++i)
			{
				if(m_clones[i].activeSelf)
				{
					UIConversationResponse response = m_clones[i].GetComponent<UIConversationResponse>();
					if(response.SpecialResponseType == UIConversationResponse.SpecialResponse.None)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// When player responses are not due, only index 0 is accepted, which is the single
		/// Continue or End clone DrawResponses adds when there is no button. PlayerInput's bounds
		/// and active checks turn any other number into a no-op.
		/// </summary>
		private void PlayerKeyInput(int number)
		{
			if(ActiveFlowChart != null)
			{
				if(ActiveConversation.ShouldShowPlayerResponses(ActiveFlowChart) || number == 0)
				{
					PlayerInput(number);
				}
			}
		}

		private void PlayerInput(int number)
		{
			if(number >= 0 && number < m_clones.Count && m_clones[number].activeSelf)
			{
				m_clones[number].GetComponent<UIConversationResponse>().SelectResponse();
			}
		}

		/// <summary>
		/// Freezes the table layout, pins the response whose Index matches by enabling its
		/// MaxAnchor, and hides every other active response; ShowAll undoes this.
		/// </summary>
		public void HideExcept(int number)
		{
			Table.enabled = false;

			foreach(GameObject obj in ActiveChildren)
			{
				UIConversationResponse response = ComponentUtils.GetComponent<UIConversationResponse>(obj);
				if(response != null)
				{
					if(response.Index == number)
					{
						response.MaxAnchor.enabled = true;
					}
					else
					{
						response.Hide();
					}
				}
			}
		}

		/// <summary>
		/// Re-enables the table and moves each anchor back to the origin before showing, so a
		/// response pinned by HideExcept returns to its laid-out place.
		/// </summary>
		public void ShowAll()
		{
			Table.enabled = true;

			foreach(GameObject obj in m_clones)
			{
				UIConversationResponse response = ComponentUtils.GetComponent<UIConversationResponse>(obj);
				if(response != null)
				{
					response.MaxAnchor.enabled = false;
					response.MaxAnchor.transform.localPosition = Vector3.zero;
					IUILayoutExtender.SetDirty(response.Label, 0, DependencyTypeFlags.Position, true, null); // Required to prime the layout, because we will get Position method calls for enabling both background and text.
					response.Show();
				}
			}
		}

		public void Set(FlowChartPlayer flowChart)
		{
			ActiveFlowChart = flowChart;

			if (Conversation.LocalizationDebuggingEnabled)
			{
				DrawResponsesDebug();
			}
			else
			{
				DrawResponses();
			}
		}

		/// <summary>
		/// Rebuilds from scratch, showing player responses if they are due and otherwise a Continue
		/// or End control.
		/// </summary>
		private void DrawResponses()
		{
			Clear();

			// First we check if there's a player response and we don't have a procedural node, meaning Uni's response is ready for a player response.
			bool showPlayerResponses = ActiveConversation.ShouldShowPlayerResponses(ActiveFlowChart) && !Parent.HasProceduralNode();
			if (showPlayerResponses)
			{
				List<PlayerResponseNode> responseNodes = ActiveConversation.GetResponseNodes(ActiveFlowChart);

				// If any responses are not eligible, they will not display and will not be counted toward response indices.
				if(responseNodes.Any(re => ActiveConversation.PassesConditionalsEx(re, ActiveFlowChart)))
				{
					foreach(PlayerResponseNode response in responseNodes)
					{
						PopulateResponse(response);
					}
				}
			}
			else // No player response, there will be a Continue/End button.
			{
				// The next node decides between End and Continue. No node means end. A dialogue
				// tree ends when its container has no links, or when it has none itself if it is
				// not contained. Plain dialogue continues, any other dialogue display type ends,
				// and a non-dialogue node continues.
				FlowChartNode nextNode = ActiveConversation.GetNextNode(ActiveFlowChart);

				bool end = false;

				if (nextNode == null)
				{
					end = true;
				}
				else
				{
					DialogueNode dialogueNode = nextNode as DialogueNode;

					// If the next node is a dialogue node of type 'DialogueTree', the Continue/End button will display after all contained nodes are read.
					if (dialogueNode != null)
					{
						if (dialogueNode.DisplayType == DisplayType.DialogueTree)
						{
							if (nextNode.IsInContainer)
							{
								FlowChartNode containingNode = ActiveConversation.GetNode(nextNode.ContainerNodeID);
								end = containingNode.Links.Count <= 0;
							}
							else
							{
								if (nextNode.Links.Count <= 0)
								{
									end = true;
								}
							}
						}
						else if (dialogueNode.DisplayType == DisplayType.Dialogue)
						{
							// It's just plain dialogue. We'll wait until we have to show a player response, multiple lines is fine.
						}
						else
						{
							// End node or other special node
							end = true;
						}
					}
				}

				// A procedural node on the parent always turns End into Continue.
				end = end && !Parent.HasProceduralNode();

				// Without a dedicated button, the choice is added as a special response clone, so
				// number key 1 can also pick it.
				if (ContinueButton == null)
				{
					if(end)
					{
						PopulateSpecialResponse(UIConversationResponse.SpecialResponse.End);
					}
					else
					{
						PopulateSpecialResponse(UIConversationResponse.SpecialResponse.Continue);
					}
				}
				else
				{
					// Both branches show the button and differ only in the string table entry used
					// for its label.
					if (end)
					{
						ContinueButton.gameObject.SetActive(true);

						ContinueButton.TextLabel.text = GuiStringTable.GetText(28).ToUpper(TextUtils.CurrentCulture);
					}
					else
					{
						ContinueButton.gameObject.SetActive(true);

						ContinueButton.TextLabel.text = GuiStringTable.GetText(27).ToUpper(TextUtils.CurrentCulture);
					}
				}
			}

			// Counted after population so that the controller wrap matches what is on screen.
			m_OutstandingResponses = ActiveChildren.Count();
			
			m_dragPanel.ResetPosition();
			m_dragPanel.RestrictWithinBounds(true);
		}

		/// <summary>
		/// Lists every node returned for the active node, then a Back entry, then End, either on
		/// the button's TextMeshPro child or as a special clone.
		/// </summary>
		private void DrawResponsesDebug()
		{
			Clear();

			List<FlowChartNode> nodes = ActiveConversation.GetAllNodesFromActiveNode(ActiveFlowChart);

			for(int i = 0; i < nodes.Count; i++)
			{
				PopulateResponse(nodes[i]);
			}

			// Special "Back" button for the player to go back a node.
			PopulateSpecialResponse(UIConversationResponse.SpecialResponse.Back);

			if (ContinueButton != null)
			{
				ContinueButton.gameObject.SetActive(true);

				TextMeshPro lbl = ContinueButton.GetComponentInChildren<TextMeshPro>();
				lbl.text = GuiStringTable.GetText(28).ToUpper(TextUtils.CurrentCulture);
			}
			else
			{ 
				PopulateSpecialResponse(UIConversationResponse.SpecialResponse.End);
			}


			m_OutstandingResponses = ActiveChildren.Count();
			
			m_dragPanel.ResetPosition();
			m_dragPanel.RestrictWithinBounds(true);
		}

		/// <summary>
		/// Each clone's hover event is subscribed here and unsubscribed in DeinitClone, so handlers
		/// stay paired with clone setup and teardown.
		/// </summary>
		protected override void InitClone(GameObject clone)
		{
			base.InitClone(clone);

			UIConversationResponse clip = clone.GetComponent<UIConversationResponse>();
			clip.OnHovered.Subscribe(OnResponseChildHovered);
		}

		protected override void DeinitClone(GameObject clone)
		{
			base.DeinitClone(clone);

			UIConversationResponse clip = clone.GetComponent<UIConversationResponse>();
			if(clip)
			{
				OnyxEventUtility.UnsubscribeSafe<Action<UIConversationResponse, bool>>(clip.OnHovered, OnResponseChildHovered);
			}
		}

		/// <summary>
		/// Forwards the hover to listeners on this panel and to the static event that listeners
		/// share across all panels.
		/// </summary>
		void OnResponseChildHovered(UIConversationResponse sender, bool over)
		{
			OnResponseHovered.Trigger(sender.Node, over);
			OnAnyResponseHovered.Trigger(sender.Node, over);
		}

		/// <summary>
		/// The clone index becomes the response's Index, which HideExcept matches against.
		/// </summary>
		private void PopulateResponse(FlowChartNode responseNode)
		{
			UIConversationResponse temp = ActivateClone<UIConversationResponse>();
			temp.Set(responseNode, GetCloneIndex(temp.gameObject));
		}

		private void PopulateSpecialResponse(UIConversationResponse.SpecialResponse specialType)
		{
			UIConversationResponse temp = ActivateClone<UIConversationResponse>();
			temp.Set(specialType, GetCloneIndex(temp.gameObject));
		}

		/// <summary>
		/// Populating zero clones empties the list. Selections are reset and the button is hidden,
		/// so each draw turns it back on only when it is needed. The hover object is reset because
		/// the hovered clone may no longer be shown.
		/// </summary>
		public void Clear()
		{
			Populate(0);

			m_ControllerSelection = -1;
			m_MouseSelection = -1;

			if(ContinueButton)
			{
				ContinueButton.gameObject.SetActive(false);
			}

			InGameUIManager.UICamera.ResetHoverObject();
		}
	}
}
