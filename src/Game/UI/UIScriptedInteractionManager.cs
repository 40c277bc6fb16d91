/*
 * Runs a scripted story scene in a full-screen window. StartScriptedInteraction stores the
 * conversation, start node and display mode in static fields, pauses UI time, optionally pushes
 * music and fades to black. StartSIPostFade and the StartSI coroutine then wait, restore camera,
 * HUD and cursor, and start the conversation. CheckRebuildContent writes each dialogue node's text
 * into CapitularLabel and steps past player-response nodes. Closing takes two passes: a normal
 * Hide sets m_fadeMode to 1 and fades out, then HandleFadeOut ends the conversation, hides again
 * with m_fadeMode 2 and fades back in.
 */
using UnityEngine;
using System.Collections;
using Onyx;
using Game;
using Game.GameData;
using static Game.Conversation;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;

namespace Game.UI
{
	public class UIScriptedInteractionManager : UIBaseConversationWindow<UIScriptedInteractionManager> 
	{
		public UIInteractionManager InteractionManager; //turns the selectable icons on and off
		public UIStretch TextContainer;
		public UIConversationResponses Responses;
		public UICapitularLabel CapitularLabel;
		private Vector3 m_interactionTextInitialTransform;
		/// <summary>
		/// 0 means idle, 1 means the closing fade to black is running and Hide refuses, 2 means
		/// that fade finished and Hide may complete; OnHideAlways resets it to 0.
		/// </summary>
		private int m_fadeMode;
		/// <summary>
		/// True only while music pushed by StartScriptedInteraction is outstanding, so Hide pops it
		/// exactly once.
		/// </summary>
		private bool m_pushedMusic;
		/// <summary>
		/// Last node whose text was written; repeated rebuilds for the same node neither rewrite
		/// nor re-append text. Hide clears it so the next scene starts fresh.
		/// </summary>
		private FlowChartNode m_currentDisplayedNode;
		
		static private System.Guid s_conversationIDForSIStart;
		static private int s_startNode;
		static private FlowChartPlayer.DisplayMode s_displayMode;

		public void SetPartyPortraitsEnabled(bool enabled)
		{
			InteractionManager.SelectionPopulator.gameObject.SetActive(enabled);
		}

		protected override Game.Conversation.TextTagStyle TextTagStyle
		{
		    get { return Game.Conversation.TextTagStyle.End; }
		}

		protected override bool AllowSpeakerTags 
		{
			get { return false; }
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			// Captured once and restored each time a new node's text is shown.
			m_interactionTextInitialTransform = CapitularLabel.transform.localPosition;
		}

		public override void HandleInput()
		{
			// if we have a conversation running
			if (m_activeFlowChart != null)
			{
				// Responses take input only while a flow chart is running.
				Responses.HandleInput();
			}

			base.HandleInput();
		}

		protected override bool AcceptsDisplayMode(FlowChartPlayer.DisplayMode mode)
		{
			return (mode == FlowChartPlayer.DisplayMode.Interaction || mode == FlowChartPlayer.DisplayMode.SuperInteraction || mode == FlowChartPlayer.DisplayMode.ShipDuel);
		}

		protected override void CheckRebuildContent()
		{
            // we are not parsing a dialogue node, we are parsing a response node
			if(m_activeFlowChart.GetCurrentNode() is PlayerResponseNode)
			{
				if (Responses)
				{
					Responses.Clear();
				}	
				
				// Response nodes are never displayed: responses are cleared and the player moves
				// straight to the following node, or the conversation ends when there is none.
				FlowChartNode nextNode = ActiveConversation.GetNextNode(m_activeFlowChart);
                if (nextNode != null)
                {
                    MoveToNode(nextNode.NodeID);
                }
                else
                {
                    End();
                }
                return;
                
			}
			
			FlowChartNode node = ActiveConversation.GetNode(m_currentNodeId);
			if (node != m_currentDisplayedNode)
			{
				m_currentDisplayedNode = node;
				
				// When the node's DoNotClearText property is "true", its text is appended after a
				// blank line; otherwise it replaces the label's text.
				if (StringUtility.EqualOrdinal(node.ClassExtender.GetExtendedPropertyValue("DoNotClearText"), "true", true))
				{
					string text = BuildTextForActiveNode(false, false);
					GameState.CountWords(text);
					CapitularLabel.text += "\n\n" + text;
				}
				else
				{
					string text = BuildTextForActiveNode(false, true);
					GameState.CountWords(text);
					CapitularLabel.text = text;
				}

				if (Responses)
				{
					Responses.Set(m_activeFlowChart);
				}

				CapitularLabel.transform.localPosition = m_interactionTextInitialTransform;
			}
			else if (m_forceRefresh)
			{
				// Same node with a forced refresh: only the responses are rebuilt and the text
				// stays.
				if (Responses)
				{
					Responses.Set(m_activeFlowChart);
				}
			}

			m_forceRefresh = false;
		}

		protected override void Show()
		{
			CapitularLabel.text = string.Empty;
			// Goes black instantly (speed 0) unless the screen is already fully black, so the
			// window appears under a black screen.
			if (FadeManager.Instance.GetCurrentFadeState() != FadeManager.FadeState.Full)
			{
				FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script, fadeSpeed: 0f, audioFadeMode: AudioFadeMode.None);
			}

			Responses.ShowAll();
			InteractionManager.Show();

			// StartFade waits one real-time second, which still passes while UI time is paused,
			// then fades in over 0.75.
			StartCoroutine(StartFade());

			if (CapitularLabel != null)
			{
				if (s_displayMode == FlowChartPlayer.DisplayMode.SuperInteraction)
				{
					CapitularLabel.SetPreset(UIDynamicFontSize.FontPreset.InteractionCapitularSuper, UIDynamicFontSize.FontPreset.BlockTextSuper);
				}
				else
				{
					CapitularLabel.SetPreset(UIDynamicFontSize.FontPreset.InteractionCapitularNormal, UIDynamicFontSize.FontPreset.BlockText);
				}
			}

			base.Show();
		}

		IEnumerator StartFade()
		{
			yield return new WaitForSecondsRealtime(1f);
            // do time sensitive stuff here
			FadeManager.Instance.FadeFromBlack(FadeManager.FadeType.Script, fadeSpeed: 0.75f, audioFadeMode: AudioFadeMode.None);
		}

		protected override bool Hide(bool forced)
		{
			m_currentDisplayedNode = null;

			// Music is popped before any early return, so even a refused hide releases it.
			if (m_pushedMusic)
			{
				Scripts.PopScriptedMusic(0f);
				m_pushedMusic = false;
			}

			if (!forced && GameState.GameOver)
			{
				return false;
			}

			// A closing fade is already running; HandleFadeOut will finish the hide.
			if (m_fadeMode == 1)
			{
				return false;
			}

			// First normal hide: refuse for now and fade to black. If a fade is already active, no
			// new one starts and that fade's end triggers HandleFadeOut.
			if (m_fadeMode == 0 && !forced)
			{
				m_fadeMode = 1;

				FadeManager.Instance.OnFadeEnded += HandleFadeOut;
				if (!FadeManager.Instance.IsFadeActive())
				{
					FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script, fadeSpeed: 0.75f, audioFadeMode: AudioFadeMode.None);
				}
				return false;
			}

			// Reached only when forced or when m_fadeMode is 2.
			if (TimeController.Instance)
			{
				TimeController.Instance.IsUiPaused = false;
			}

			OnHideAlways();
			return base.Hide(forced);
		}

		protected override void OnPostMoveToNode()
		{
			//Refresh specials on player portraits
			InteractionManager.Reload();
			base.OnPostMoveToNode();
		}

		void HandleFadeOut()
		{
			// Unsubscribed first so it runs for one fade end only.
			FadeManager.Instance.OnFadeEnded -= HandleFadeOut;
			bool fadeFromBlack = true;
			FlowChartPlayer closingConversation = m_activeFlowChart;
			
			// Mode 2 lets the Hide call below pass its fade checks and complete.
			m_fadeMode = 2;
			HideWindow(forced: false);

			if (closingConversation != null)
			{
				fadeFromBlack = closingConversation.FadeFromBlackOnExit;
				ConversationManager.Instance.EndConversation(closingConversation);
			}

			if (SceneLoadManager.Instance)
			{
				if (fadeFromBlack)
				{
					// No fade back in while a scene switch is under way, or when the conversation
					// asked not to.
					fadeFromBlack = !SceneLoadManager.Instance.IsSwitchingScenes();
				}
			}

			if (fadeFromBlack)
			{
				FadeManager.Instance.FadeFromBlack(FadeManager.FadeType.Script, fadeSpeed: 0.75f, audioFadeMode: AudioFadeMode.None);
			}

			OnHideAlways();
		}

		void OnHideAlways()
		{
			if (PartyManager.Instance)
			{
				foreach (PartyMember member in PartyManager.Instance.GetActivePartyMembers())
				{
					member.IsBusyInScriptedInteraction = false;
				}
			}

			m_fadeMode = 0;
			InteractionManager.RequireNothing();
			SetPartyPortraitsEnabled(true);
		}

		/// <summary>
		/// Static so a scene can start before the window is shown; the request waits in static
		/// fields until StartSI uses it.
		/// </summary>
		public static void StartScriptedInteraction(System.Guid conversationId, string scriptedMusic, FlowChartPlayer.DisplayMode displayMode, int startNode = 0)
		{
			s_conversationIDForSIStart = conversationId;
			s_startNode = startNode;
			s_displayMode = displayMode;
			
			if (TimeController.Instance)
			{
				TimeController.Instance.IsUiPaused = true;
			}

			ConversationManager.Instance.KillAllBarkStrings();
			
			if (!string.IsNullOrEmpty(scriptedMusic))
			{
				Scripts.PushScriptedMusic(scriptedMusic, 0f);
				Instance.m_pushedMusic = true;
			}
			else
			{
				Instance.m_pushedMusic = false;
			}
			
			// Three cases: normally controls, cursor and HUD are turned off and StartSI runs after
			// a 0.75 fade; over the city map the screen goes black instantly and it starts at
			// once; if a fade is already active it starts at once with no new fade.
			if (!FadeManager.Instance.IsFadeActive() && !UICityMapManager.IsCityMapShowing)
			{
				CameraControl.Instance.EnablePlayerControl(false);
				CameraControl.Instance.EnablePlayerScroll(false);

				if (GameCursor.Instance)
				{
					GameCursor.Instance.SetShowCursor(FadeManager.Instance, false);
				}

				if (!WorldMapGlobal.Instance)
				{
					InGameHUD.Instance.ShowHUD = false;
				}


				// Subscribed before the fade begins so its end is not missed.
				FadeManager.Instance.OnFadeEnded += StartSIPostFade;
				FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script, fadeSpeed: 0.75f, audioFadeMode: AudioFadeMode.Fx);
			}
			else if (UICityMapManager.IsCityMapShowing)
			{
				FadeManager.Instance.FadeToBlack(FadeManager.FadeType.Script, fadeSpeed: 0f, audioFadeMode: AudioFadeMode.Fx);

				StartSIPostFade();
			}
			else
			{
				StartSIPostFade();
			}
		}
		
		static void StartSIPostFade()
		{
			// Unsubscribed so later fades don't restart the scene.
			FadeManager.Instance.OnFadeEnded -= StartSIPostFade;
			Instance.StartCoroutine(StartSI());
		}
			
		static IEnumerator StartSI()
		{
			// Waits 2 real-time seconds when music was pushed or the mode is SuperInteraction,
			// otherwise 0.5.
			if (Instance.m_pushedMusic || s_displayMode == FlowChartPlayer.DisplayMode.SuperInteraction)
			{
				yield return new WaitForSecondsRealtime(2f);
			}
			else
			{
				yield return new WaitForSecondsRealtime(0.5f);
			}

			if (!WorldMapGlobal.Instance)
			{
				InGameHUD.Instance.ShowHUD = true;
			}
			CameraControl.Instance.EnablePlayerControl(true);
			CameraControl.Instance.EnablePlayerScroll(true);

			if (GameCursor.Instance)
			{
				GameCursor.Instance.SetShowCursor(FadeManager.Instance, true);
			}

			ConversationManager.Instance.StartConversation(s_conversationIDForSIStart, s_startNode, GameState.PlayerCharacter.gameObject);

			yield return null;
		}
	}
}
