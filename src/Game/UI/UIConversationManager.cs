using System.Collections.Generic;
using OEIFormats.FlowCharts.Conversations;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	/// <summary>
	/// The manager for the conversation UI.
	/// </summary>
	[ScriptEventType(ScriptEvent.ScriptEvents.OnConversationClosed)]
	public class UIConversationManager : UIBaseConversationWindow<UIConversationManager>
	{
		#region Fields
		/// <summary>
		/// The Style text color of the name of the speaking player character, if the conversation is for the entire party.
		/// </summary>
		public Color ConversationPlayerNameColor;

		/// <summary>
		/// The hud for the Speaker box in the conversation
		/// </summary>
		public UIConversationBox SpeakerBox;

		/// <summary>
		/// The hud for the Response box in the conversation
		/// </summary>
		public UIConversationBox ResponseBox;

		/// <summary>
		/// Game objects that we want to tween on or off for when the conversation window gets shown or hidden. 
		/// </summary>
		public GameObject[] TweenOnShowHide;

		/// <summary>
		/// Background displayed under the responses and speaker.
		/// </summary>
		public GameObject ConversationBox;

		/// <summary>
		/// Background displayed under Speaker and Response boxes. Only used for PartyConversation.
		/// </summary>
		public UISprite Background;

		/// <summary>
		/// Panel that history is displayed in.
		/// </summary>
		public UIConversationHistory HistoryPanel;

		/// <summary>
		/// Button to show conversation history.
		/// </summary>
		public UIMultiSpriteImageButton HistoryButton;
		#endregion
		#region Readonly Variables

		public static bool IsAnyConversationWindowActive
		{
			get
			{
				return (UISingletonHudWindow<UIConversationManager>.Instance != null && UISingletonHudWindow<UIConversationManager>.Instance.WindowActive())
					|| (UISingletonHudWindow<UIScriptedInteractionManager>.Instance != null && UISingletonHudWindow<UIScriptedInteractionManager>.Instance.WindowActive());
			}
		}
		#endregion
		#region Privates
		private Faction m_pulsingSpeaker; //if not null it is pulsing
		private Vector3 m_lastSpeakerPos;
		private List<Timer> m_pausedTimers = new List<Timer>(); //timers disabled for the conversation
		#endregion

		#region Functions

		protected override Conversation.TextTagStyle TextTagStyle { get { return Conversation.TextTagStyle.Beginning; } }
		protected override bool AllowSpeakerTags { get { return true; } }

		/// <summary>
		/// Initialize this control instance. This occurs after all other objects have been initialized, so it is safe to find and reference objects.
		/// </summary>
		protected override void OnyxStart()
		{
			base.OnyxStart();

			if (HistoryButton)
			{
				HistoryButton.onClick += OnHistoryButton;
			}
		}


		protected override void OnyxDestroy()
		{
			if (HistoryButton)
			{
				HistoryButton.onClick -= OnHistoryButton;
			}

			base.OnyxDestroy();
		}

		/// <summary>
		/// Handle input for the conversation dialogue
		/// </summary>
		public override void HandleInput()
		{
			if (m_activeFlowChart != null)
			{
				SpeakerBox.HandleInput();
				ResponseBox.HandleInput();
			}
			base.HandleInput();
		}

		protected override bool AcceptsDisplayMode(FlowChartPlayer.DisplayMode mode)
		{
			return mode == FlowChartPlayer.DisplayMode.Conversation;
		}

		protected override void CheckRebuildContent()
		{
			//clear the old responses
			if (ResponseBox) { ResponseBox.Clear(); }

			//turn off pulsing for current speaker
			if (m_pulsingSpeaker != null)
			{
				m_pulsingSpeaker.NotifyBeginSpeaking(null, false);
				m_pulsingSpeaker = null;
			}

			//find new speaker
			GameObject speaker = ActiveSpeaker;
			bool isActivePartyMember = Onyx.SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(speaker);
			bool isNarrator = false;
			if (speaker)
			{
				CharacterStats speakerStats = speaker.GetComponent<CharacterStats>();
				if (speakerStats && speakerStats.IsNarrator())
				{
					isNarrator = true;
				}
			}
			
			//turn on pulsing for new speaker
			if (speaker != null)
			{
				m_pulsingSpeaker = speaker.GetComponent<Faction>();
				if (m_pulsingSpeaker)
				{
					m_pulsingSpeaker.NotifyBeginSpeaking(m_activeFlowChart.CurrentFlowChart as Conversation, true);
				}
			}

			//move camera to speaker
			//the narrator shouldn't trigger a camera movement, just the question.
			if (speaker != null && isNarrator == false && m_lastSpeakerPos != speaker.transform.position)
			{
				m_lastSpeakerPos = speaker.transform.position;

				if (isActivePartyMember)
				{
					Onyx.SingletonBehavior<CameraControl>.Instance.FocusOnObjectLimited(
						speaker,
						0.6f,
						Onyx.SingletonBehavior<CameraControl>.Instance.DefaultSpeakerCameraOffset,
						15f);
				}
				else
				{
					Onyx.SingletonBehavior<CameraControl>.Instance.FocusOnObject(
						speaker,
						0.6f,
						Onyx.SingletonBehavior<CameraControl>.Instance.DefaultSpeakerCameraOffset);
				}
			}

			//fill new content using current conversation state
			SpeakerBox.FillContent(m_activeFlowChart);
			ResponseBox.FillContent(m_activeFlowChart);

			//reset the positions of the boxes
			SpeakerBox.ResetPosition();
			ResponseBox.ResetPosition();

			m_forceRefresh = false;
		}

		/// <summary>
		/// Forces the player response list to rebuild
		/// </summary>
		public void RefreshPlayerResponses()
		{
			CheckRebuildContent();
		}

		/// <summary>
		/// Performs the show effect for this control
		/// </summary>
		protected override void Show()
		{
			//turn off barks when conversation starts
			UIBarkstringManager.Instance.gameObject.SetActive(false);

			//play tweens for showing
			foreach (GameObject tweenObject in TweenOnShowHide)
			{
				foreach (UITweener tweener in tweenObject.GetComponents<UITweener>())
				{
					tweener.Play(true);
				}
			}

			PauseWorldForConversation();

			HistoryPanel.Clear();
			ToggleHistoryPanel(false);
			HistoryButton.gameObject.SetActive(false);

			base.Show();
		}

		/// <summary>
		/// Performs the hide effect for this control 
		/// </summary>
		/// <returns>True if hide was successful, false if not</returns>
		protected override bool Hide(bool forced)
		{
			//turn barks back on.
			UIBarkstringManager.Instance.gameObject.SetActive(true);

			//turn off pulsing
			if (m_pulsingSpeaker != null)
			{
				m_pulsingSpeaker.NotifyBeginSpeaking(null, false);
				m_pulsingSpeaker = null;
			}

			//play tweens for hiding
			foreach (GameObject tweenObject in TweenOnShowHide)
			{
				foreach (UITweener tweener in tweenObject.GetComponents<UITweener>())
				{
					tweener.Play(false);
				}
			}
			UnpauseWorldForConversation();

			//hide the watcher interface as well.
			if (UIConversationWatcherMovie.Instance != null)
			{
				UIConversationWatcherMovie.Instance.Hide();
			}

			if (Onyx.SingletonBehavior<PartyManager>.Instance != null)
			{
				Onyx.SingletonBehavior<PartyManager>.Instance.TriggerPendingConversations();
			}

			m_lastSpeakerPos = Vector3.zero;
			ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnConversationClosed);

			return base.Hide(forced);
		}

		private void PauseWorldForConversation()
		{
			//turn off combat to allow for safe conversations
			for (int i = 0; i < Faction.ActiveFactionComponents.Count; i++)
			{
				Faction faction = Faction.ActiveFactionComponents[i];
				AIController aiControl = faction.GetComponent<AIController>();

				if (aiControl != null && faction.GetRelationshipToPlayer() == GameData.Relationship.Hostile)
				{
					//hostile characters return to idle, so they don't run around
					AIBehavior idle = AIBehaviorManager.AllocateCinematicIdleBehavior();
					aiControl.BehaviorStack.PushBehavior(idle, false);
				}
			}

			//destroy all projectiles
			Projectile.DestroyAllProjectiles();

			//disable timers, esp. timers that spawn stuff
			RootObjectContainer scene = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene);
			if (scene)
			{
				Timer[] timers = scene.GetComponentsInChildren<Timer>();
				foreach (Timer timer in timers)
				{
					if (timer.enabled) { m_pausedTimers.Add(timer); }
					timer.enabled = false;
				}
			}
		}

		private void UnpauseWorldForConversation()
		{
			for (int i = 0; i < Faction.ActiveFactionComponents.Count; i++)
			{
				Faction faction = Faction.ActiveFactionComponents[i];
				AIController aiControl = faction.GetComponent<AIController>();

				if (aiControl && faction.GetRelationshipToPlayer() == GameData.Relationship.Hostile)
				{
					//remove behavior put onto the stack.
					aiControl.PopAllBehaviorsOfType(GameData.AIBehaviorType.CinematicIdle);
				}
			}

			//enable timers, esp. timers that spawn stuff
			RootObjectContainer scene = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene);
			if (scene)
			{
				Timer[] timers = scene.GetComponentsInChildren<Timer>();
				foreach (Timer timer in timers)
				{
					if (m_pausedTimers.Contains(timer)) { timer.enabled = true; }
				}
			}
			m_pausedTimers.Clear();
		}

		protected override void OnWillAdvanceToPlayerResponse(string processedText)
		{
			AddCurrentNodeToHistory();

			if (HistoryPanel != null)
			{
				HistoryPanel.AddHistoryNode(processedText);

				if (!HistoryPanel.gameObject.activeSelf)
				{
					HistoryButton.gameObject.SetActive(true);
				}
			}

			base.OnWillAdvanceToPlayerResponse(processedText);
		}

		protected override void OnWillContinue()
		{
			AddCurrentNodeToHistory();
			base.OnWillContinue();
		}

		public void AddCurrentNodeToHistory()
		{
			if (HistoryPanel != null)
			{
				HistoryPanel.AddHistoryNode(SpeakerBox);

				if (!HistoryPanel.gameObject.activeSelf)
				{
					HistoryButton.gameObject.SetActive(true);
				}
			}
		}

		private void OnHistoryButton(GameObject go)
		{
			ToggleHistoryPanel(true);
		}

		public void ToggleHistoryPanel(bool show)
		{
			if (HistoryPanel != null)
			{
				HistoryPanel.gameObject.SetActive(show);

				HistoryButton.gameObject.SetActive(!show);

				if (HistoryPanel.TweenOnShowHide != null)
				{
					HistoryPanel.TweenOnShowHide.Play(show);
				}
			}
		}
		#endregion
	}
}
