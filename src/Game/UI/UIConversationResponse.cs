using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using System;
using TMPro;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	/// <summary>
	/// This represents a single paragraph of selectable response text shown to the player
	/// during a conversation
	/// </summary>
	public class UIConversationResponse : MonoBehaviour
	{
		#region Types
		/// <summary>
		/// The types of special repsonses that can be part of a conversation response control
		/// </summary>
		public enum SpecialResponse
		{
			/// <summary>
			/// A special response is not being displayed
			/// </summary>
			None,
			/// <summary>
			/// This is going to produce a response that will go and advance to the next node.
			/// </summary>
			Continue,
			/// <summary>
			/// This is going to produce a response that will go back to the previous node.
			/// </summary>
			Back,
			/// <summary>
			/// This is going to produce a response that will go and advance to the next node in a path towards ending, 
			/// but never actually make it to an end node because the conversation is 'faked' to be still going
			/// when no more responses are remaining.
			/// </summary>
			End,
		}
		#endregion
		#region Fields

		/// <summary>
		/// The label control for this response
		/// </summary>
		public TextMeshPro Label;

		[Tooltip("Anchor used to push the response up if it would be occluded by the party selection instruction box.")]
		public UIAnchorToMaximum MaxAnchor;

		[Tooltip("Link colors to use when the response is enabled.")]
		[SerializeField]
		private UIGlobalColor.LinkColors m_enabledLinkColors;

		[Tooltip("Link colors to use when the response is disabled.")]
		[SerializeField]
		private UIGlobalColor.LinkColors m_disabledLinkColors;

		#endregion
		#region Readonly Variables
		/// <summary>
		/// Broadcast an event when this button is hovered or unhovered
		/// </summary>
		public readonly OnyxEvent<UIConversationResponse, bool> OnHovered = new OnyxEvent<UIConversationResponse, bool>();
		#endregion
		#region Properties

		/// <summary>
		/// An index that can be given to this response that can be used to show an associated number for
		/// selection instead of the user clicking
		/// </summary>
		public int Index { get; private set; }

		public SpecialResponse SpecialResponseType { get { return m_specialType; } }

		/// <summary>
		/// Get the node used to produce this response
		/// </summary>
		public FlowChartNode Node { get { return m_responseNode; } }
		#endregion
		#region Privates
		private UIConversationResponses m_parent;
		private UIImageButtonRevised m_imageButton;
		private UIGlossaryEnabledLabel m_glossaryLabel;
		private SpecialResponse m_specialType;
		private FlowChartNode m_responseNode;

		private static readonly string s_shipActionFireCannonsSignature = ScriptManager.ConvertMethodInfoToString(typeof(Scripts).GetMethod("PlayerShipActionFireCannons"));
		private static readonly string s_shipActionReportSignature = ScriptManager.ConvertMethodInfoToString(typeof(Scripts).GetMethod("PlayerShipActionReport"));

		private static readonly string s_interactionSelectPartyMemberAbilitySignature = ScriptManager.ConvertMethodInfoToString(typeof(Conditionals).GetMethod("InteractionSelectPartyMemberAbility"));
		private static readonly string s_interactionSelectPartyMemberSignature = ScriptManager.ConvertMethodInfoToString(typeof(Scripts).GetMethod("InteractionSelectPartyMember"));
		private static readonly string s_interactionSelectPartyMemberClassSignature = ScriptManager.ConvertMethodInfoToString(typeof(Conditionals).GetMethod("InteractionSelectPartyMemberClass"));
		#endregion
		#region Functions

		/// <summary>
		/// Perform before the UI behavior is started.
		/// </summary>
		private void Awake()
		{
			m_parent = GetComponentInParent<UIConversationResponses>();
			m_imageButton = Label.GetComponent<UIImageButtonRevised>();
			m_glossaryLabel = Label.GetComponent<UIGlossaryEnabledLabel>();
		}

		/// <summary>
		/// Set this control up as a response to a special response type
		/// </summary>
		/// <param name="specialResponse">The type of special response this should answer to.</param>
		/// <param name="responseIndex">The index to associate with this special response</param>
		public void Set(SpecialResponse specialResponse, int responseIndex)
		{
			m_specialType = specialResponse;
			m_responseNode = null;

			Index = responseIndex;
			int responseNumber = Index + 1;
			string numberSeparator = GuiStringTable.GetText(1884);
			m_imageButton.NeutralColor = UIGlobalColor.Instance.Get(m_parent.Style, UIGlobalColor.ConversationResponseType.Response);
			m_imageButton.MousedColor = UIGlobalColor.Instance.Get(m_parent.Style, UIGlobalColor.ConversationResponseType.MouseOver);
			m_imageButton.OverrideDisabledColor = UIGlobalColor.Instance.Get(m_parent.Style, UIGlobalColor.ConversationResponseType.Invalid);
			m_imageButton.OverrideDisabled = true;

			string content;
			switch (specialResponse)
			{
				case SpecialResponse.Continue:
					content = GuiStringTable.GetText(27);
					break;
				case SpecialResponse.Back:
					content = "BACK";
					break;
				case SpecialResponse.End:
					if (m_parent.Parent is UIConversationManager)
					{
						content = GuiStringTable.GetText(28);
					}
					else
					{
						content = GuiStringTable.GetText(3290);
					}
					break;
				default:
					throw new NotSupportedException();
			}

			GameState.CountWords(content);
			Label.text = responseNumber.ToString() + numberSeparator + content;
			m_imageButton.SetEnabled(true);
			m_glossaryLabel.LinkColors = m_imageButton.enabled ? m_enabledLinkColors : m_disabledLinkColors;
		}

		/// <summary>
		/// Set this control up to be a new response, from the specified player response node
		/// </summary>
		/// <param name="responseNode">The player response node that is producing this response.</param>
		/// <param name="responseIndex">The index to associate with this response</param>
		public void Set(FlowChartNode responseNode, int responseIndex)
		{
			m_specialType = SpecialResponse.None;
			m_responseNode = responseNode;

			Index = responseIndex;
			int responseNumber = Index + 1;
			string numberSeparator = GuiStringTable.GetText(1884);

			if (MarkedAsRead(responseNode))
			{
				m_imageButton.NeutralColor = UIGlobalColor.Instance.Get(m_parent.Style, UIGlobalColor.ConversationResponseType.Read);
			}
			else
			{
				m_imageButton.NeutralColor = UIGlobalColor.Instance.Get(m_parent.Style, UIGlobalColor.ConversationResponseType.Response);
			}

			m_imageButton.MousedColor = UIGlobalColor.Instance.Get(m_parent.Style, UIGlobalColor.ConversationResponseType.MouseOver);
			m_imageButton.OverrideDisabledColor = UIGlobalColor.Instance.Get(m_parent.Style, UIGlobalColor.ConversationResponseType.Invalid);
			m_imageButton.OverrideDisabled = true;
			try
			{
				string content;
				if (m_parent.ActiveConversation.PassesConditionalsEx(responseNode, m_parent.ActiveFlowChart) || Conversation.LocalizationDebuggingEnabled)
				{
					content = m_parent.ActiveConversation.GetNodeText(m_parent.ActiveFlowChart, responseNode, Conversation.TextTagStyle.Beginning, true);
					m_imageButton.SetEnabled(true);
				}
				else if (m_parent.ActiveConversation.GetReponseNodeDisplayStyle(m_parent.ActiveFlowChart, responseNode)
					== Conversation.PlayerResponseDisplayStyle.WithQualifiersShowText)
				{
					content = m_parent.ActiveConversation.GetNodeText(m_parent.ActiveFlowChart, responseNode, Conversation.TextTagStyle.Beginning);
					m_imageButton.SetEnabled(false);
				}
				else
				{
					string qualifiers = m_parent.ActiveConversation.GetNodeQualifiers(responseNode, m_parent.ActiveFlowChart);
					content = qualifiers + " [" + GuiStringTable.GetText(1425) + "]";
					m_imageButton.SetEnabled(false);
				}

				GameState.CountWords(content);
				Label.text = responseNumber.ToString() + numberSeparator + content;
			}
			catch (Exception ex)
			{
				Label.text = responseNumber.ToString() + numberSeparator + "ERROR: " + ex.Message;
				UnityEngine.Debug.LogException(ex, this);
			}

			//if there are local conditionals on this node, check the conversation stat check tutorial
			if (responseNode.Conditionals.Components.Count > 0)
			{
				TutorialManager.STriggerTutorialsOfType(GameData.TutorialEventType.ConversationStatCheck);
			}

			m_glossaryLabel.LinkColors = m_imageButton.enabled ? m_enabledLinkColors : m_disabledLinkColors;
		}

		/// <summary>
		/// Hide this control
		/// </summary>
		public void Hide()
		{
			if (MaxAnchor)
				MaxAnchor.gameObject.SetActive(false);
		}

		/// <summary>
		/// Show this control.
		/// </summary>
		public void Show()
		{
			if (MaxAnchor)
				MaxAnchor.gameObject.SetActive(true);
		}

		/// <summary>
		/// When clicked in a conversation it will select the response
		/// </summary>
		void OnClick()
		{
			SelectResponse();
		}

		/// <summary>
		/// This is used when hovered to show tooltip information 
		/// </summary>
		/// <param name="over">True if hovering over the response, false if not</param>
		void OnHover(bool over)
		{
			OnHovered.Trigger(this, over);
		}

		/// <summary>
		/// Selects the response handled by this control instance.
		/// </summary>
		public void SelectResponse()
		{
			switch (m_specialType)
			{
				case SpecialResponse.End:
				case SpecialResponse.Continue:
					//track continue or end response controls selections, as those are automatically selected by the game.
					if (AnalyticsManager.Instance != null)
					{
						AnalyticsManager.Instance.ConversationResponse(
							m_parent.ActiveFlowChart.CurrentFlowChart.DebugName,
							m_parent.ActiveFlowChart.CurrentNodeID.ToString(),
							m_specialType.ToString());
					}

					m_parent.Parent.Continue();
					break;
				case SpecialResponse.Back:
					//back track a node
					m_parent.ActiveConversation.MoveToPreviousNode(m_parent.ActiveFlowChart);
					break;
				default:
					//If we're locked out from choosing this response, ignore.
					if (!m_parent.ActiveConversation.PassesConditionalsEx(m_responseNode, m_parent.ActiveFlowChart)
						&& !Conversation.LocalizationDebuggingEnabled)
					{
						return;
					}

					UIAudioManager.Instance.Play(GameData.UIAudioEventType.ConversationResponse);

					if (RunAdditionalInputScripts() == false)
					{
						//advance
						m_parent.Parent.AdvancePlayerResponse(m_responseNode.NodeID);
					}
					break;
			}
		}

		private bool RunAdditionalInputScripts()
		{
			if (m_parent.Style == UIConversationStyle.ScriptedInteraction)
			{
				//if were supposed to choose party member, and this is a party member response, show that instead of a confirm
				FlowChartPlayer player = m_parent.Parent.GetFlowChartPlayer();

				if (m_responseNode.HasConditional(s_interactionSelectPartyMemberAbilitySignature))
				{
					var call = m_responseNode.GetFirstConditionalOfType(s_interactionSelectPartyMemberAbilitySignature);
					int max = IntUtils.ParseInvariant(call.Data.Parameters[0]);

					var param = ResourceManager.GlobalScriptDataManager.GetGlobalExpressionData(ScriptManager.StringToGuid(call.Data.Parameters[1]));
					UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.RequirePartyMemberAndAbility(Index, m_responseNode.NodeID, max, param == null ? null : param.Expression);
					UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.LoadFutureStatChecks(m_responseNode, player);
					return true;
				}
				else if (m_responseNode.HasScript(s_interactionSelectPartyMemberSignature))
				{
					var call = m_responseNode.GetFirstOnEnterScriptOfType(s_interactionSelectPartyMemberSignature);
					int max = IntUtils.ParseInvariant(call.Data.Parameters[0]);

					UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.RequirePartyMember(Index, m_responseNode.NodeID, max);
					UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.LoadFutureStatChecks(m_responseNode, player);
					return true;
				}
				else if (m_responseNode.HasConditional(s_interactionSelectPartyMemberClassSignature))
				{
					var call = m_responseNode.GetFirstConditionalOfType(s_interactionSelectPartyMemberClassSignature);
					int max = IntUtils.ParseInvariant(call.Data.Parameters[0]);
					var param = ResourceManager.GetGameDataObject<GameData.CharacterClassGameData>(ScriptManager.StringToGuid(call.Data.Parameters[1]));
					UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.RequirePartyMemberAndClass(
						Index, 
						m_responseNode.NodeID, 
						max, 
						param);
					UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.LoadFutureStatChecks(m_responseNode, player);
					return true;
				}
				else if (player != null && player.FlowChartDisplayMode == FlowChartPlayer.DisplayMode.Interaction)
				{
					Conversation conversation = player.CurrentFlowChart as Conversation;

					if (conversation != null)
					{
						Guid targetID = conversation.GetFutureStatCheckPrimaryTarget(m_responseNode, player);

						//if this is a party members's test, ask if the player is sure they want to continue
						if (targetID != Guid.Empty && SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(InstanceID.GetObjectID(targetID)))
						{
							UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.RequireConfirmForced(Index, m_responseNode.NodeID, targetID);
							UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.LoadFutureStatChecks(m_responseNode, player);
							return true;
						}
					}
				}
			}

			if (m_responseNode.HasScript(s_shipActionFireCannonsSignature))
			{
				UISingletonHudWindow<UIShipStatusManager>.Instance.OnAccept.Subscribe(OnFireCannons);
				UISingletonHudWindow<UIShipStatusManager>.Instance.ShowWindow(UIShipStatusManager.ShipStatusMode.FireCannons);
				return true;
			}

			if (m_responseNode.HasScript(s_shipActionReportSignature))
			{
				UISingletonHudWindow<UIShipStatusManager>.Instance.OnAccept.Subscribe(OnReport);
				UISingletonHudWindow<UIShipStatusManager>.Instance.ShowWindow(UIShipStatusManager.ShipStatusMode.ReportCrew);
				return true;
			}
			return false;
		}

		//the cannons are being fired, advance the converastion
		private void OnFireCannons()
		{
			m_parent.Parent.AdvancePlayerResponse(m_responseNode.NodeID);
			UISingletonHudWindow<UIShipStatusManager>.Instance.OnAccept.UnsubscribeSafe(OnFireCannons);
		}

		//the crew have responded to the report, advance the conversation
		private void OnReport()
		{
			m_parent.Parent.AdvancePlayerResponse(m_responseNode.NodeID);
			UISingletonHudWindow<UIShipStatusManager>.Instance.OnAccept.UnsubscribeSafe(OnReport);
		}

		private bool MarkedAsRead(FlowChartNode responseNode)
		{
			PlayerResponseNode playerResponse = responseNode as PlayerResponseNode;

			return playerResponse != null
				&& playerResponse.Persistence == PersistenceType.Permanent
				&& SingletonBehavior<ConversationManager>.Instance.GetSubtreeRead(m_parent.ActiveConversation, responseNode.NodeID);
		}
		#endregion
	}
}
