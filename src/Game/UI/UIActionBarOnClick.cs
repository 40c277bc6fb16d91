/*
 * Turns one HUD button into a trigger for a single party-wide command, chosen by the serialized
 * ActionType. Each frame OnyxUpdate enables or disables the button through IsActionValid, fires
 * DoAction when the hotkey is pressed, and mirrors TimeController's pause, slow and fast flags
 * onto toggle buttons. Mouse clicks arrive through OnClick and tooltips through OnTooltip.
 * IsActionValid and DoAction are parallel switches over the same enum, each dispatching to a
 * matching HandleX and XIsValid pair. UIHudAlerts broadcasts alerts, which flash AlertTarget with
 * a ping-pong colour tween until the alert ends or the game state resets.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using Onyx;
using Game.GameData;

namespace Game.UI
{
    public class UIActionBarOnClick : OnyxBehavior
    {
        /// <summary>
        /// Unity stores this enum by its integer value in m_action, so the obsolete entries keep
        /// their slots and every later value keeps its number; inserting or reordering entries
        /// would change the action of existing buttons.
        /// </summary>
        public enum ActionType
        {
            [System.Obsolete]
            OBSOLETE02,
            Attack,
            Cancel,
            Stealth,
            [System.Obsolete]
            OBSOLETE01,
            Formation,
            SelectAll,
            Inventory,
            Journal,
            Map,
            Pause,
            Options,
            Character,
            ResetCamera,
            ShipManagement,
            SlowMo,
            RestOrWait,
            FastMo,
            Party,
        }


        /// <summary>
        /// MappedControl.NONE turns off both the hotkey trigger and the key hint in the tooltip.
        /// </summary>
        [Tooltip("The control that can also trigger this action.")]
        public MappedControl Hotkey;
        [Tooltip("String to show on tooltip over this button.")]
        public GUIDatabaseString TooltipName;
        /// <summary>
        /// When left unset, the button never subscribes to alerts and no tween is created, so it
        /// cannot flash.
        /// </summary>
        public GameObject AlertTarget;
		[Tooltip("Optional reference for specific action buttons to change icons. Currently used for Rest/Wait.")]
        public UIImageButtonRevised IconButton;

        /// <summary>
        /// Added to AlertTarget at start and configured there; stays null when there is no
        /// AlertTarget.
        /// </summary>
        private TweenColor m_Alerter;

        /// <summary>
        /// Designer controls
        /// </summary>
        [Tooltip("The action this button triggers.")]
        [SerializeField]
        [FormerlySerializedAs("action")]
        private ActionType m_action = ActionType.Pause;
        [Tooltip("Set to false if the actual hotkey needs to be detected elsewhere. That means it will be displayed here but not triggered.")]
        public bool TriggerByHotkey = true;

        // Button states
        private UIIsButton m_button;


        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // This may be null, so OnyxUpdate checks it before it sets the enabled state.
            m_button = GetComponent<UIIsButton>();
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            if (AlertTarget)
            {
                UIHudAlerts.OnAlertStart += OnAlert;
                UIHudAlerts.OnAlertEnd += OnAlertCancel;

                // The tween is set to cycle from white to black and back every 0.4 seconds. It is
                // reset and disabled at once so that nothing flashes until OnAlert plays it.
                m_Alerter = ResourceManager.AddComponent<TweenColor>(AlertTarget);
                m_Alerter.from = Color.white;
                m_Alerter.to = Color.black;
                m_Alerter.style = UITweener.Style.PingPong;
                m_Alerter.duration = 0.4f;
                m_Alerter.ResetToStart();
                m_Alerter.enabled = false;
            }

            // A level load refreshes the rest or wait icon, and a reset clears any flashing alert.
            GameState.OnLevelLoaded.Subscribe(OnLevelLoaded);
            GameState.OnReset.Subscribe(OnGameStateReset);
        }

        protected override void OnyxDestroy()
        {
            // In C#, removing a handler that was never added has no effect, so these lines run
            // even when OnyxStart skipped the alert subscription.
            UIHudAlerts.OnAlertStart -= OnAlert;
            UIHudAlerts.OnAlertEnd -= OnAlertCancel;
            OnyxEventUtility.UnsubscribeSafe(GameState.OnLevelLoaded, OnLevelLoaded);
            OnyxEventUtility.UnsubscribeSafe(GameState.OnReset, OnGameStateReset);
            base.OnyxDestroy(); // always do base destroy after the unsub above
        }

        private void OnAlert(ActionType type)
        {
            // Every action button receives every alert, so each one reacts only to its own
            // ActionType.
            if (type == m_action && m_Alerter)
            {
                // With PingPong style the tween keeps cycling after it starts, until ClearAlert
                // disables it.
                m_Alerter.Play(true);
            }
        }

        private void OnAlertCancel(ActionType type)
        {
            if (type == m_action)
            {
                ClearAlert();
            }
        }

        private void ClearAlert()
        {
            if (m_Alerter)
            {
                // The tween is rewound and stopped, and then the widget is left showing the
                // tween's start colour.
                m_Alerter.ResetToStart();
                m_Alerter.enabled = false;
                m_Alerter.GetComponent<UIWidget>().color = m_Alerter.from;
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if(m_button != null)
            {
                // The enabled state is recomputed every frame, so the button follows game state
                // without needing change events.
                m_button.SetEnabled(IsActionValid());
            }

            // If our hotkey is pressed
            // And we are not loading the level (don't take any input while loading)
            // Ignore hotkeys if the mouse is not actually on top of one of our windows
            if (!GameState.IsLoading && Hotkey != MappedControl.NONE && TriggerByHotkey && GameInput.GetControlDown(Hotkey, true) && UIWindowManager.KeyInputAvailable && IsActionValid())
            {
                // Unlike OnClick, the hotkey path does not cancel the player's modes. It also
                // plays a hotkey sound.
                DoAction();
                UIAudioManager.Instance.Play(UIAudioEventType.ActionBarHotkeyUsed);
            }

            // The SetToggleStateNoCallback calls change only how the button looks. Changing the
            // look through the normal callback would fire the action again every frame.
            if (SingletonBehavior<TimeController>.Instance)
            {
                if (m_action == ActionType.FastMo)
                {
                    UIMultiSpriteImageButton btn = m_button as UIMultiSpriteImageButton;
                    if (btn)
                    {
                        btn.SetToggleStateNoCallback(SingletonBehavior<TimeController>.Instance.Fast);
                    }
                }
                else if (m_action == ActionType.SlowMo)
                {
                    UIMultiSpriteImageButton btn = m_button as UIMultiSpriteImageButton;
                    if (btn)
                    {
                        btn.SetToggleStateNoCallback(SingletonBehavior<TimeController>.Instance.Slow);
                    }
                }
                // This is a separate if rather than an else-if, but m_action holds a single value,
                // so only one of the three branches can match.
                if (m_action == ActionType.Pause)
                {
                    UIMultiSpriteImageButton btn = m_button as UIMultiSpriteImageButton;
                    if (btn)
                    {
                        btn.SetToggleStateNoCallback(SingletonBehavior<TimeController>.Instance.IsPaused);
                    }
                }
            }
        }

        /// <summary>
        /// NGUI sends this message to the GameObject when it is clicked. It has no effect when
        /// IsActionValid is false.
        /// </summary>
        private void OnClick()
        {
            // if our button is in a clickable state - aka it can be clicked
            if (IsActionValid())
            {
                // Fixes clicking attack and then clicking rest. Resting over ranges units to attack.
                if (m_action != ActionType.Pause && GameState.PlayerCharacter)
                {
                    GameState.PlayerCharacter.CancelModes(true);
                }
                DoAction();
            }
        }

        /// <summary>
        /// OnTooltip event handler - shows button tooltips when the mouse hovers over them
        /// </summary>
        /// <param name="bShow"></param>
        private void OnTooltip(bool bShow)
        {
            if (bShow)
            {
                string hotkeyString = string.Empty;
                // The key hint is added only when the action is usable and the hotkey is bound,
                // giving tooltip text of the form "Name [Key]".
                if (IsActionValid() && Hotkey != MappedControl.NONE && !GameState.Controls.ControlEmpty(Hotkey))
                {
                    hotkeyString = " [" + GameState.Controls.GetControlString(Hotkey) + "]";
                }

                // When the rest icon is not shown, the button works as Wait, so a fixed
                // string-table entry replaces TooltipName.
                if ( m_action == ActionType.RestOrWait && !Resting.ShouldShowRestIcon() )
                {
                    UIActionBarTooltip.GlobalShow(GetComponentInChildren<UIWidget>(), GuiStringTable.GetText(2878) + hotkeyString);
                }
                else
                {
                    UIActionBarTooltip.GlobalShow(GetComponentInChildren<UIWidget>(), TooltipName.GetText() + hotkeyString);
                }
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        void OnLevelLoaded(string sceneName)
        {
            // UpdateIcon runs only on level load, so the rest or wait sprite changes only when a
            // level loads.
            UpdateIcon();
        }


		void UpdateIcon()
		{
			// IconButton is needed only for RestOrWait. Other actions, or a missing reference,
			// skip the icon swap.
			if(m_action == ActionType.RestOrWait &&  IconButton != null)
			{
				if(Resting.ShouldShowRestIcon())
				{
					IconButton.ChangeNormalSprite("ICO_rest");
				}
				else
				{
					IconButton.ChangeNormalSprite("ICO_wait");
				}
			}
		}

        void OnGameStateReset(GameState.ResetStyle resetStyle)
        {
            ClearAlert();
        }


        // Performs the job of this button
        private void DoAction()
        {
            // The obsolete values have no case here and do nothing. IsActionValid returns false
            // for them, so neither a click nor a hotkey reaches this method for them.
            switch (m_action)
            {
                case ActionType.Attack:
                    HandleAttack();
                    break;
                case ActionType.Cancel:
                    HandleCancel();
                    break;
                case ActionType.Stealth:
                    HandleStealth();
                    break;
                case ActionType.Formation:
                    HandleFormation();
                    break;
                case ActionType.SelectAll:
                    HandleSelectAll();
                    break;
                case ActionType.Inventory:
                    HandleInventory();
                    break;
                case ActionType.Journal:
                    HandleJournal();
                    break;
                case ActionType.Map:
                    HandleMap();
                    break;
                case ActionType.Pause:
                    HandlePause();
                    break;
                case ActionType.Options:
                    HandleOptions();
                    break;
                case ActionType.Character:
                    HandleCharacter();
                    break;
                case ActionType.ResetCamera:
                    HandleResetCamera();
                    break;
                case ActionType.ShipManagement:
                    HandleShipManagement();
                    break;
                case ActionType.SlowMo:
                    HandleSlowMo();
                    break;
                case ActionType.RestOrWait:
                    HandleRestOrWait();
                    break;
                case ActionType.FastMo:
                    HandleFastMo();
                    break;
                case ActionType.Party:
                    HandleParty();
                    break;
            }
        }
        
        // Determines if the button can be clicked
        private bool IsActionValid()
        {
            // Each case must stay paired with the same case in DoAction. A value missing here
            // falls to default, which disables the button.
            switch (m_action)
            {
                case ActionType.Attack:
                    return AttackIsValid();
                case ActionType.Cancel:
                    return CancelIsValid();
                case ActionType.Stealth:
                    return StealthIsValid();
                case ActionType.Formation:
                    return FormationIsValid();
                case ActionType.SelectAll:
                    return SelectAllIsValid();
                case ActionType.Inventory:
                    return InventoryIsValid();
                case ActionType.Journal:
                    return JournalIsValid();
                case ActionType.Map:
                    return MapIsValid();
                case ActionType.Pause:
                    return PauseIsValid();
                case ActionType.Options:
                    return OptionsIsValid();
                case ActionType.Character:
                    return CharacterIsValid();
                case ActionType.ResetCamera:
                    return ResetCameraIsValid();
                case ActionType.ShipManagement:
                    return ShipManagementIsValid();
                case ActionType.SlowMo:
                    return SlowMoIsValid();
                case ActionType.RestOrWait:
                    return RestOrWaitIsValid();
                case ActionType.FastMo:
                    return FastMoIsValid();
                case ActionType.Party:
                    return PartyIsValid();
                default:
                    return false;
            }
        }
    
        private void HandleAttack()
        {
            // Force-attack mode is entered only while a party member is selected; otherwise the
            // click does nothing.
            if (SingletonBehavior<PartyManager>.Instance.IsPartyMemberSelected())
            {
                GameState.PlayerCharacter.IsInForceAttackMode = true;
            }
        }

        private bool AttackIsValid()
        {
            // The attack button is disabled while the HUD's minimal UI state is active.
            return !SingletonBehavior<InGameHUD>.Instance.GetMinimalUIStateActivate();
        }

        private void HandleCancel()
        {
            GameState.PlayerCharacter.CancelAllActions();
        }

        private bool CancelIsValid()
        {
            return true;
        }


        private void HandleStealth()
        {
            // The selected members are copied into a new list before any of them is changed.
            List<GameObject> characters = new List<GameObject>(SingletonBehavior<PartyManager>.Instance.GetSelectedPartyMemberGameObjects());
            // The first selected member decides the direction. If that member is stealthed, every
            // selected member leaves stealth; otherwise all of them enter it. A mixed selection
            // therefore ends up uniform, and an empty selection does nothing.
            bool inStealthMode = (characters.Count > 0) && Stealth.IsInStealthMode(characters[0], false);

            foreach (var character in characters)
            {
                Stealth.SetInStealthMode(character, !inStealthMode, false);
            }
        }

        private bool StealthIsValid()
        {
            return true;
        }


        private void HandleFormation()
        {
            UIFormationSet.Instance.Toggle();
        }

        private bool FormationIsValid()
        {
            return true;
        }


        private void HandleSelectAll()
        {
            SingletonBehavior<PartyManager>.Instance.SelectAllPartyMembers();
        }

        private bool SelectAllIsValid()
        {
            return true;
        }


        private void HandleInventory()
        {
            UISingletonHudWindow<UIInventoryManager>.Instance.Toggle();
        }

        private bool InventoryIsValid()
        {
            return UISingletonHudWindow<UIInventoryManager>.Instance.CanToggle();
        }


        void HandleJournal()
        {
            UISingletonHudWindow<UIJournalManager>.Instance.Toggle();
        }
      
        private bool JournalIsValid()
        {
            return UISingletonHudWindow<UIJournalManager>.Instance.CanToggle();
        }


        void HandleMap()
        {
            // When a world map controller exists, the world overview map is toggled; otherwise the
            // area map is. MapIsValid makes the same choice, so the enabled state always matches
            // the window that would open.
            if (SingletonBehavior<WorldMapController>.Instance != null)
            {
                UISingletonHudWindow<UIWorldMapOverviewManager>.Instance.Toggle();
            }
            else
            {
                UISingletonHudWindow<UIAreaMapManager>.Instance.Toggle();
            }
        }

        private bool MapIsValid()
        {
            if (SingletonBehavior<WorldMapController>.Instance != null)
            {
                return UISingletonHudWindow<UIWorldMapOverviewManager>.Instance.CanToggle();
            }
            else
            {
                return UISingletonHudWindow<UIAreaMapManager>.Instance.CanToggle();
            }
        }


        private void HandlePause()
        {
            if(SingletonBehavior<TimeController>.Instance != null)
            {
                // Setting the safe-pause flag to the opposite of the current pause state makes
                // this a toggle.
                SingletonBehavior<TimeController>.Instance.IsSafePaused = !SingletonBehavior<TimeController>.Instance.IsPaused;
            }
        }

        private bool PauseIsValid()
        {
            // Whether the player may pause is decided by TimeController, not by this button.
            return TimeController.IsPlayerPauseAllowed;
        }


        void HandleOptions()
        {
            UISingletonHudWindow<UIOptionsManager>.Instance.Toggle();
        }

        private bool OptionsIsValid()
        {
            return UISingletonHudWindow<UIOptionsManager>.Instance.CanToggle();
        }


        private void HandleCharacter()
        {
            UISingletonHudWindow<UICharacterSheetManager>.Instance.Toggle();
        }

        private bool CharacterIsValid()
        {
            return UISingletonHudWindow<UICharacterSheetManager>.Instance.CanToggle();
        }


        private void HandleResetCamera()
        {
            var cam = SingletonBehavior<CameraControl>.Instance.SyncSettings;
            // The zoom is reset to 1.0 only when the camera has sync settings.
            if ( cam )
            {
                cam.SetZoomLevel(1.0f, false);
            }
        }

        private bool ResetCameraIsValid()
        {
            return true;
        }


        private void HandleShipManagement()
        {
            UISingletonHudWindow<UIShipManagementManager>.Instance.Toggle();            
        }

        private bool ShipManagementIsValid()
        {
            return UISingletonHudWindow<UIShipManagementManager>.Instance.CanToggle();
        }


        private void HandleSlowMo()
        {
            SingletonBehavior<TimeController>.Instance.ToggleSlow();
        }

        private bool SlowMoIsValid()
        {
            return true;
        }


        private void HandleRestOrWait()
        {
            // The rest window opens when there is no current map, when the map allows camping, or
            // when the world map overrides camping for it; otherwise the wait window opens.
            // RestOrWaitIsValid uses this same condition and must stay in step with it.
            if (GameState.Instance.CurrentMap == null || GameState.Instance.CurrentMap.CanCamp || SingletonBehavior<WorldMap>.Instance.GetOverriddenCanCamp(GameState.Instance.CurrentMap))
            {
                Resting.ShowRestWindow();
            }
            else
            {
                UISingletonHudWindow<UIWaitManager>.Instance.ShowWindow();
            }
        }

        private bool RestOrWaitIsValid()
        {
            if (GameState.Instance.CurrentMap == null || GameState.Instance.CurrentMap.CanCamp || SingletonBehavior<WorldMap>.Instance.GetOverriddenCanCamp(GameState.Instance.CurrentMap))
            {
                // The button's enabled state comes from whichever window this branch would open,
                // checked with the same test as HandleRestOrWait.
                return Resting.CanShowRestWindow();
            }
            else
            {
                return UISingletonHudWindow<UIWaitManager>.Instance.CanShow();
            }
        }


        private void HandleFastMo()
        {
            SingletonBehavior<TimeController>.Instance.ToggleFast();
        }

        private bool FastMoIsValid()
        {
            return true;
        }

        private void HandleParty()
        {
            UISingletonHudWindow<UIPartyManager>.Instance.Toggle();
        }

        private bool PartyIsValid()
        {
            return UISingletonHudWindow<UIPartyManager>.Instance.CanToggle();
        }
    }
}
