/*
 * Runs the party-selection and illustration side of a scripted interaction window. Conversation
 * code calls a Require method with the response index, the node to advance to and the specify
 * index. That method sets RequirementMode, turns on the party portraits and hides the other
 * responses. A choice comes in from a number key in OnHandleInput or from assigning
 * SelectedObject, which records the character and then either advances the conversation or moves
 * on to ability selection. Reload reapplies the layout after each change. A new image is brought
 * in by a dissolve tween in the standard style and by a two-texture cross-fade in the other
 * styles.
 */
using OEIFormats.FlowCharts;
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;

using UnityEngine;
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Implements ISelectAnObjectMutable&lt;CharacterStats&gt; through SelectedObject and
    /// OnSelectedObjectChanged, and Onyx.IMonoBehaviour through the explicit forwarding members at
    /// the end of the class.
    /// </summary>
    public class UIInteractionManager : Onyx.OnyxBehavior, ISelectAnObjectMutable<CharacterStats>, Onyx.IMonoBehaviour
    {
        public UIInteractionManager()
        {
        }

        /// <summary>
        /// Names what the selection UI is waiting for. None accepts no selection, and the combined
        /// values make one step follow another.
        /// </summary>
        public enum RequirementType
        {
            None = 0,
            PartyMember,
            Ability,
            PartyMemberAndAbility,
            Class,
            PartyMemberAndClass,
            ForcedSelection
        }

        /// <summary>
        /// Worked out in InteractionType from the flow chart player's display mode, not stored.
        /// </summary>
        public enum UIInteractionType
        {
            Standard,
            ShipDuel
        }

        //UI Parts
        public UIAnchor ContentSize;
        public UIDynamicLoadTexture InteractionIllustration;
        public UIContainer StandardIllusContainer;
        public UIContainer ShipDuelIllusContainer;
        public UIContainer SuperIllusContainer;
        public UIDynamicLoadTexture SuperSIIllustrationA;
        public UIDynamicLoadTexture SuperSIIllustrationB;
        public UICrossFade CrossFader;
        public UIDynamicLoadTexture Background;
        public UIDissolve InteractionDissolveController;
        public UIPartyPopulator SelectionPopulator;
        public UITweenerAggregator SelectPartyMemberTween;
        public GameObject SelectPartyMemberCloseButton;
        public GameObject PartySelectionParent;
        public GameObject ShipDuelParent;
        public UIConversationResponses ResponsesParent;
        public DatabaseStringLabel InstructionsLabel;

        // Text styling
        public UIContainer ScriptedInteractionTextContainer;

        /// <summary>
        /// These paths are loaded into Background by SetStyle: standard, super-interaction or
        /// ship-duel, with the ship-duel mask used as the illustration's clip mask.
        /// </summary>
        [ResourcesImageProperty]
        public string StandardBackground;
        [ResourcesImageProperty]
        public string SuperBackground;
        [ResourcesImageProperty]
        public string ShipDuelBackground;
        [ResourcesImageProperty]
        public string ShipDuelImageMask;
        [Tooltip("Width that the text container should be when the scripted interaction is a duel.")]

        public float ShipDuelTextContainerWidthOverride;
        [Tooltip("Width that the text container should be when the scripted interaction is standard.")]
        public float StandardTextContainerWidth;

        //Internal/Other
        private int m_triggeringResponseIndex = -1;
        /// <summary>
        /// Together with m_triggeringResponseIndex above and m_nextResponseNode below, -1 means no
        /// requirement is pending, and ClearConfiguration puts all three back to -1.
        /// </summary>
        private int m_specifyIndex = -1;
        private int m_nextResponseNode = -1;

        /// <summary>
        /// Empty when no class filter is in force; HasRequiringClass checks characters against this
        /// value.
        /// </summary>
        private CharacterClassGameData m_classFilter = CharacterClassGameData.Empty;
        /// <summary>
        /// Guid.Empty outside ForcedSelection; the party-all and party-any ids make every portrait
        /// acceptable and link their hover state.
        /// </summary>
        private Guid m_forcedSelection = Guid.Empty;

        /// <summary>
        /// Looked up lazily in SetStyle on first use.
        /// </summary>
        private UIStretch m_contentSizeStretch;
        /// <summary>
        /// Holds the style after SetStyle's clamping, before any ship-duel substitution, and is
        /// compared against the style of the next call.
        /// </summary>
        private ScriptedInteractionTextStyle m_currentStyle;
        private CharacterStats m_selectedCharacter;

        private UITweener m_interactionDissolveTweener;
        private UITweener m_superInteractionCrossFadeTweener;

        /// <summary>
        /// Kept so that closing during Ability mode can rebuild PartyMemberAndAbility with the same
        /// filter.
        /// </summary>
        private ConditionalExpression m_filter;

        /// <summary>
        /// The current path is the image on screen; the next path is waiting for a tween callback
        /// or Reload to swap it in and is then cleared.
        /// </summary>
        private string m_currentInteractionImage;
        private string m_nextInteractionImage;

        // Interaction Image Style 
        private UIScriptedInteractionTextLocation[] m_textLocations;
        /// <summary>
        /// Set when SetStyle changes the style; Reload then loads the pending image directly
        /// instead of waiting for a dissolve.
        /// </summary>
        private bool dirtyImage = false;

        /// <summary>
        /// Found lazily by FindParentWindow, which also hooks its input and hidden events.
        /// </summary>
        private UIHudWindow m_parentWindow;

        /// <summary>
        /// The dissolve tweener sits on the illustration object and is cached after the first
        /// lookup.
        /// </summary>
        private UITweener InteractionDissolveTweener
        {
            get
            {
                if (m_interactionDissolveTweener == null)
                {
                    m_interactionDissolveTweener = InteractionIllustration.GetComponent<UITweener>();
                }
                return m_interactionDissolveTweener;
            }
        }

        /// <summary>
        /// Cached tweener for the cross-fade that swaps SuperSIIllustrationB in over
        /// SuperSIIllustrationA.
        /// </summary>
        private UITweener SuperSICrossFadeTweener
        {
            get
            {
                if (m_superInteractionCrossFadeTweener == null)
                {
                    m_superInteractionCrossFadeTweener = CrossFader.GetComponent<UITweener>();
                }
                return m_superInteractionCrossFadeTweener;
            }
        }

        /// <summary>
        /// Setting a character records it through Scripts.SpecifyCharacter at m_specifyIndex,
        /// unless the mode is ForcedSelection. PartyMember, Class and PartyMemberAndClass then
        /// advance the conversation at once and call RequireNothing, whose
        /// SetPartySelectionEnabled(false) sets the selection back to null. So after these cases
        /// SelectedObject reads null again. The ability modes keep the character and wait for
        /// OnAbilitySelected to advance.
        /// </summary>
        public CharacterStats SelectedObject
        {
            get
            {
                return m_selectedCharacter;
            }
            set
            {
                //Ensure no selection on None
                if (RequirementMode == RequirementType.None)
                {
                    m_selectedCharacter = null;
                }
                else
                {
                    m_selectedCharacter = value;

                    switch (RequirementMode)
                    {
                        // A forced selection advances without calling SpecifyCharacter.
                        case RequirementType.ForcedSelection:
                            IBaseConversationWindow baseConvo = GetComponentInParent<IBaseConversationWindow>();
                            baseConvo.AdvancePlayerResponse(m_nextResponseNode);
                            RequireNothing();
                            break;
                        case RequirementType.PartyMember:
                        case RequirementType.Class:
                        case RequirementType.PartyMemberAndClass:
                            // The advance reads m_nextResponseNode before RequireNothing resets it
                            // to -1, so these two steps cannot swap places.
                            Scripts.SpecifyCharacter(InstanceID.GetObjectID(ComponentUtils.GetGameObject(m_selectedCharacter)), m_specifyIndex);

                            IBaseConversationWindow baseConvo1 = GetComponentInParent<IBaseConversationWindow>();
                            baseConvo1.AdvancePlayerResponse(m_nextResponseNode);

                            RequireNothing();
                            break;
                        // The character stays selected and the mode becomes Ability; only that
                        // portrait's ability selector is shown.
                        case RequirementType.PartyMemberAndAbility:
                        case RequirementType.Ability:
                            Scripts.SpecifyCharacter(InstanceID.GetObjectID(ComponentUtils.GetGameObject(m_selectedCharacter)), m_specifyIndex);
                            RequireAbility();
                            break;
                        case RequirementType.None:
                        default:
                            break;
                    }
                }

                // Fires on every assignment, including in None mode and after RequireNothing has
                // already fired it once.
                OnSelectedObjectChanged.Trigger();
            }
        }

        /// <summary>
        /// Changed only by the Require methods, ClearConfiguration, RequireAbility and
        /// OnAbilitySelected.
        /// </summary>
        public RequirementType RequirementMode { get; private set; }

        public OnyxEvent OnSelectedObjectChanged
        {
            get { return m_onSelectedObjectChanged; }
        }

        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        /// <summary>
        /// Calls FindParentWindow on every read, so the first read also hooks the window's events;
        /// it is null when there is no UIHudWindow ancestor.
        /// </summary>
        public UIHudWindow ParentWindow
        {
            get
            {
                FindParentWindow();
                return m_parentWindow;
            }
        }

        /// <summary>
        /// Asks the scripted interaction singleton for its flow chart player on every read; with no
        /// player the result is Standard.
        /// </summary>
        public UIInteractionType InteractionType
        {
            get
            {
                FlowChartPlayer player = UISingletonHudWindow<UIScriptedInteractionManager>.Instance.GetFlowChartPlayer();
                return (player != null && player.FlowChartDisplayMode == FlowChartPlayer.DisplayMode.ShipDuel) ? UIInteractionType.ShipDuel : UIInteractionType.Standard;
            }
        }

        #region OB Functions
        /// <summary>
        /// Reading the tweener properties here caches them and hooks their finished events before
        /// any image change can start a tween.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            FindParentWindow();
            InteractionDissolveTweener.onFinished += OnDissolveDone;
            SuperSICrossFadeTweener.onFinished += OnCrossFadeDone;
            UIEventListener.Get(SelectPartyMemberCloseButton).onClick += OnCloseSelection;
            SelectPartyMemberTween.OnAllFinished += OnPartySelectionTweenEnd;
        }

        /// <summary>
        /// The Unity bool checks skip unhooking when a tweener component has already been
        /// destroyed.
        /// </summary>
        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            if (InteractionDissolveTweener)
            {
                InteractionDissolveTweener.onFinished -= OnDissolveDone;
            }

            if (SuperSICrossFadeTweener)
            {
                SuperSICrossFadeTweener.onFinished -= OnCrossFadeDone;
            }

            if (m_parentWindow != null)
            {
                m_parentWindow.OnHandleInput -= OnHandleInput;
                m_parentWindow.OnWindowHidden -= OnWindowHidden;
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Performance hack: hide Responses GameObject when we're waiting on AI
            ResponsesParent.gameObject.SetActive(!ShipDuelManager.IsWaitingForAI);
        }
        #endregion

        #region Misc
        /// <summary>
        /// Hooks the window's events only on the call that first finds it, so repeated calls never
        /// add the handlers twice.
        /// </summary>
        private void FindParentWindow()
        {
            if (m_parentWindow == null)
            {
                m_parentWindow = GetComponentInParent<UIHudWindow>();
                if (m_parentWindow)
                {
                    m_parentWindow.OnHandleInput += OnHandleInput;
                    m_parentWindow.OnWindowHidden += OnWindowHidden;
                }
            }
        }

        /// <summary>
        /// Number key n picks the nth active party member, counting from 1. For example, key 2 with
        /// three members picks partyMembers[1], but only when that member's portrait component is
        /// enabled.
        /// </summary>
        private void OnHandleInput()
        {
            //Logic for selecting a character
            if (RequirementMode != RequirementType.None)
            {
                int prNum = GameInput.NumberPressed;
                GameInput.HandleNumberPressed();

                List<PartyMember> partyMembers = SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers();

                // A zero, or a number larger than the party size, selects nothing.
                if (prNum > 0 && prNum <= partyMembers.Count)
                {
                    PartyMember member = partyMembers[prNum - 1];
                    GameObject child = SelectionPopulator.GetChildForPartyMember(member);
                    UIScriptedInteractionPartyPortrait comp = ComponentUtils.GetComponent<UIScriptedInteractionPartyPortrait>(child);
                    if (comp != null && comp.enabled)
                    {
                        SelectedObject = ComponentUtils.GetComponent<CharacterStats>(member);
                    }
                }
            }

            // Closing during the ability step goes back to choosing a party member. The arguments
            // are read before RequirePartyMemberAndAbility's ClearConfiguration resets them, so
            // the same response, node, specify index and filter are kept. In any other non-None
            // mode, closing cancels the whole requirement.
            if (RequirementMode == RequirementType.Ability && GameInput.GetControl(MappedControl.CLOSE_WINDOW))
            {
                RequirePartyMemberAndAbility(m_triggeringResponseIndex, m_nextResponseNode, m_specifyIndex, m_filter);
            }
            else if (RequirementMode != RequirementType.None && GameInput.GetControl(MappedControl.CLOSE_WINDOW))
            {
                RequireNothing();
            }
        }

        /// <summary>
        /// Only reacts when the hidden window is this component's own parent window.
        /// </summary>
        private void OnWindowHidden(UIHudWindow sender)
        {
            if (sender == m_parentWindow)
            {
                ClearImage();
            }
        }
        #endregion

        #region InteractionImage Calculation

        #region Dissolve

        /// <summary>
        /// A reverse run, started by Play(false) in SetInteractionImage or Show, fades the old
        /// image out. When it ends, the pending path is loaded and the tween is played forward to
        /// fade the new image in. At the end of that forward run the pending path is already null,
        /// so nothing happens.
        /// </summary>
        private void OnDissolveDone(UITweener sender)
        {
            if (!string.IsNullOrEmpty(m_nextInteractionImage))
            {
                if (InteractionDissolveController != null)
                {
                    // The dissolve pattern gets a random offset each time a new image is swapped
                    // in.
                    InteractionDissolveController.RandomOffsetDissolveTexture();
                }

                InteractionIllustration.SetPath(m_nextInteractionImage);

                if (sender.direction == AnimationOrTween.Direction.Reverse)
                {
                    InteractionDissolveTweener.Play(true);
                }

                m_currentInteractionImage = m_nextInteractionImage;
                m_nextInteractionImage = null;
            }
        }
        #endregion
        #region Cross Fade

        /// <summary>
        /// At the end of the fade, B shows the new image over A. Copying B's path into A and
        /// rewinding the tween leaves A showing it and B free for the next fade.
        /// </summary>
        private void OnCrossFadeDone(UITweener sender)
        {
            SuperSIIllustrationA.SetPath(SuperSIIllustrationB.Path);

            m_currentInteractionImage = m_nextInteractionImage;
            m_nextInteractionImage = null;

            sender.ResetToStart();
            sender.enabled = false;
        }
        #endregion

        #region Selection
        private void OnCloseSelection(GameObject sender)
        {
            RequireNothing();
        }
        /// <summary>
        /// Only the reverse run, when party selection closes, brings back every response that
        /// SetPartySelectionEnabled(true) hid.
        /// </summary>
        private void OnPartySelectionTweenEnd(UITweenerAggregator sender)
        {
            if (!sender.forward)
            {
                UISingletonHudWindow<UIScriptedInteractionManager>.Instance.Responses.ShowAll();
            }
        }
        #endregion

        #endregion

        #region Static Report

        /// <summary>
        /// Writes a console message about the injured target and adds the effect's icon to that
        /// character's portrait, if the selection populator has one for it. It goes through the
        /// scripted interaction singleton, so it works while this class is not selected.
        /// </summary>
        public static void ReportInjury(StatusEffectInstance instance)
        {
            if (instance != null && instance.Target != null)
            {
                GameObject selectedChar = instance.Target.GetStatusEffectTargetGameObject();

                Console.AddMessage(GuiStringTable.Format(3802, CharacterStatsUtility.Name(selectedChar)), selectedChar, Color.red);

                GameObject child = UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.SelectionPopulator.GetChildForPartyMember(selectedChar);
                UIScriptedInteractionPartyPortrait comp = ComponentUtils.GetComponent<UIScriptedInteractionPartyPortrait>(child);
                if (comp != null)
                {
                    comp.AddInjury(instance);
                }
            }
        }

        /// <summary>
        /// Refreshes the success notification first, then each active portrait's injury tween.
        /// </summary>
        public static void UpdateResultsAfterNodeChange()
        {
            UIScriptedInteractionSuccessNotification.UpdateResultsAfterNodeChange();

            foreach (GameObject go in UISingletonHudWindow<UIScriptedInteractionManager>.Instance.InteractionManager.SelectionPopulator.ActiveChildren)
            {
                var comp = ComponentUtils.GetComponent<UIScriptedInteractionPartyPortrait>(go);
                if (comp != null)
                {
                    comp.UpdateInjuryTween();
                }
            }
        }

        #endregion

        #region Conversation Interaction

        #region Display
        /// <summary>
        /// Clears every illustration path, the current path and the pending path. It sets the
        /// dissolve tween to factor 1 and the cross-fade to its start, so the next image begins
        /// from a known state.
        /// </summary>
        public void ClearImage()
        {
            InteractionIllustration.SetPath(null);
            m_nextInteractionImage = null;
            m_currentInteractionImage = null;

            InteractionDissolveTweener.ResetTo(1f);

            SuperSIIllustrationA.SetPath(null);
            SuperSIIllustrationB.SetPath(null);

            SuperSICrossFadeTweener.ResetToStart();
        }
        /// <summary>
        /// Reload goes first so the style and party state are current before the image tween is
        /// replayed in that style.
        /// </summary>
        public void Show()
        {
            Reload();
            if (m_currentStyle == ScriptedInteractionTextStyle.Standard)
            {
                InteractionDissolveTweener.Play(false);
            }
            else
            {
                SuperSICrossFadeTweener.Play(true);
            }
            
        }

        /// <summary>
        /// The pending path is always stored, but the animation only starts when the path is
        /// non-empty and differs from the one on screen. Passing the same path twice animates once;
        /// an empty path starts nothing, and OnDissolveDone ignores it.
        /// </summary>
        public void SetInteractionImage(string path, ScriptedInteractionTextStyle style)
        {
            SetStyle(style);

            m_nextInteractionImage = path;
            if (m_currentInteractionImage != path && !string.IsNullOrEmpty(path))
            {
                if (m_currentStyle == ScriptedInteractionTextStyle.Standard)
                {
                    InteractionDissolveTweener.Play(false);
                }
                else
                {
                    SuperSIIllustrationB.SetPath(m_nextInteractionImage);
                    SuperSICrossFadeTweener.Play(true);
                }
            }
        }
        public void SetInteractionImage(ScriptedInteractionImageGameData data)
        {
            SetInteractionImage(data.Image, data.TextStyle);
        }

        /// <summary>
        /// Clamps the style to the flow chart's display mode. It then sets the background, clip
        /// mask, party and ship-duel panels and text width, picks the text location container, and
        /// turns on the illustration objects that fit the style. For example, Standard in
        /// SuperInteraction mode becomes BottomRight, and TopLeft in any other mode becomes
        /// Standard. With no flow chart player the style is kept as passed.
        /// </summary>
        public void SetStyle(ScriptedInteractionTextStyle style)
        {
            var convo = ParentWindow as IBaseConversationWindow;
            FlowChartPlayer player = convo.GetFlowChartPlayer();

            if (player != null)
            {
                // Clamp scripted interaction styles to those that make sense given the DisplayMode we're in.
                switch (player.FlowChartDisplayMode)
                {
                    case FlowChartPlayer.DisplayMode.SuperInteraction:
                        switch (style)
                        {
                            case ScriptedInteractionTextStyle.TopLeft:
                            case ScriptedInteractionTextStyle.TopRight:
                            case ScriptedInteractionTextStyle.BottomLeft:
                            case ScriptedInteractionTextStyle.BottomRight:
                                break;
                            default:
                                style = ScriptedInteractionTextStyle.BottomRight;
                                break;
                        }
                        break;
                    default:
                        if (style != ScriptedInteractionTextStyle.ShipDuel && style != ScriptedInteractionTextStyle.Standard)
                        {
                            style = ScriptedInteractionTextStyle.Standard;
                        }
                        break;
                }
            }

            // Compared before m_currentStyle is overwritten, so only a real change marks the image
            // dirty.
            if (m_currentStyle != style)
            {
                dirtyImage = true;
            }
            m_currentStyle = style;

            // GetOrAddComponent makes sure the clip component exists before its mask is set.
            var clippedTexture = ResourceManager.GetOrAddComponent<UIClippedTexture>(InteractionIllustration.gameObject);
            if (style == ScriptedInteractionTextStyle.Standard)
            {
                if (InteractionType == UIInteractionType.Standard)
                {
                    Background.SetPath(StandardBackground);
                    clippedTexture.ClipMask = null;
                    PartySelectionParent.SetActive(true);
                    ShipDuelParent.SetActive(false);

                    UpdateTextContainerWidth(false);
                }
                else if (InteractionType == UIInteractionType.ShipDuel)
                {
                    // Only the local style changes. The text location and illustration container
                    // below use the ship-duel layout, while m_currentStyle stays Standard.
                    style = ScriptedInteractionTextStyle.ShipDuel;
                    Background.SetPath(ShipDuelBackground);
                    clippedTexture.ClipMaskPath = ShipDuelImageMask;
                    PartySelectionParent.SetActive(false);
                    ShipDuelParent.SetActive(true);

                    UpdateTextContainerWidth(true);
                }
                else
                {
                    throw new NotImplementedException("InteractionType '" + InteractionType + "'");
                }
            }
            else
            {
                Background.SetPath(SuperBackground);
                clippedTexture.ClipMask = null;
                PartySelectionParent.SetActive(false);
                ShipDuelParent.SetActive(false);

                UpdateTextContainerWidth(false);
            }

            if (m_contentSizeStretch == null)
            {
                m_contentSizeStretch = ContentSize.GetComponent<UIStretch>();
            }

            // Built once, including inactive children. Each location goes into the slot given by
            // its Style's integer value, and a later location with the same style replaces an
            // earlier one.
            if (m_textLocations == null)
            {
                m_textLocations = new UIScriptedInteractionTextLocation[6];
                foreach (UIScriptedInteractionTextLocation textLocation in GetComponentsInChildren<UIScriptedInteractionTextLocation>(true))
                {
                    m_textLocations[(int)textLocation.Style] = textLocation;
                }
            }

            // With no location for the style, the error is logged and ContentSize keeps its
            // previous container.
            if (m_textLocations[(int)style] == null)
            {
                Debug.LogError("No text location was defined for Scripted Interaction layout '" + style +  "'.");
            }
            else
            {
                ContentSize.GenericContainer = m_textLocations[(int)style].Container;
                m_contentSizeStretch.GenericContainer = m_textLocations[(int)style].Container;
            }

            UIStretch interactionIllusStretch = InteractionIllustration.GetComponent<UIStretch>();
            UIAnchor interactionIllusAnchor = InteractionIllustration.GetComponent<UIAnchor>();

            // The standard and ship-duel layouts use the single dissolving illustration; every
            // corner style uses the two cross-fading super illustrations.
            if (style == ScriptedInteractionTextStyle.Standard)
            {
                InteractionIllustration.gameObject.SetActive(true);
                SuperSIIllustrationA.gameObject.SetActive(false);
                SuperSIIllustrationB.gameObject.SetActive(false);
                interactionIllusStretch.GenericContainer = interactionIllusAnchor.GenericContainer = StandardIllusContainer;
            }
            else if (style == ScriptedInteractionTextStyle.ShipDuel)
            {
                InteractionIllustration.gameObject.SetActive(true);
                SuperSIIllustrationA.gameObject.SetActive(false);
                SuperSIIllustrationB.gameObject.SetActive(false);
                interactionIllusStretch.GenericContainer = interactionIllusAnchor.GenericContainer = ShipDuelIllusContainer;
            }
            else
            {
                InteractionIllustration.gameObject.SetActive(false);
                SuperSIIllustrationA.gameObject.SetActive(true);
                SuperSIIllustrationB.gameObject.SetActive(true);
                interactionIllusStretch.GenericContainer = interactionIllusAnchor.GenericContainer = SuperIllusContainer;
            }
        }
        #endregion

        #region Requirements

        /// <summary>
        /// Also unhooks the hover handler from each portrait frame; SetPartySelectionEnabled hooks
        /// it again.
        /// </summary>
        private void HideAbilitySelectors()
        {
            foreach (GameObject child in SelectionPopulator.ActiveChildren)
            {
                UIScriptedInteractionPartyPortrait port = child.GetComponent<UIScriptedInteractionPartyPortrait>();
                port.HideAbilitySelector();
                UIEventListener.Get(port.Frame).onHover -= OnPortraitHovered;
            }
        }

        /// <summary>
        /// Turns every active portrait on or off and plays the selection tween forward or back.
        /// When enabling, it hides every response except the triggering one. Whatever the state, it
        /// clears the selected character and fires the change event.
        /// </summary>
        private void SetPartySelectionEnabled(bool state)
        {
            bool hovered = false;
            foreach (GameObject child in SelectionPopulator.ActiveChildren)
            {
                UIScriptedInteractionPartyPortrait port = child.GetComponent<UIScriptedInteractionPartyPortrait>();
                port.SetSelectionEnabled(state);

                // Gathers whether any portrait is hovered right now, so the linked hover below
                // starts out matching the real pointer.
                hovered = hovered || port.Frame.GetComponent<UIImageButtonRevised>().Hovered;

                // Removing before adding keeps exactly one hover handler per frame across repeated
                // calls.
                UIEventListener.Get(port.Frame).onHover -= OnPortraitHovered;
                UIEventListener.Get(port.Frame).onHover += OnPortraitHovered;
            }

            OnPortraitHovered(gameObject, hovered);

            SelectPartyMemberTween.Play(state);

            if (state)
            {
                UISingletonHudWindow<UIScriptedInteractionManager>.Instance.Responses.HideExcept(m_triggeringResponseIndex);
            }

            m_selectedCharacter = null;
            OnSelectedObjectChanged.Trigger();
        }

        /// <summary>
        /// Only for a forced selection of the party-all or party-any id: a hover on one portrait
        /// shows as a hover on every portrait.
        /// </summary>
        private void OnPortraitHovered(GameObject sender, bool state)
        {
            if(m_forcedSelection == SpecialCharacterInstanceID.PartyAllGuid || m_forcedSelection == SpecialCharacterInstanceID.PartyAnyGuid)
            {
                foreach (GameObject child in SelectionPopulator.ActiveChildren)
                {
                    var port = child.GetComponent<UIScriptedInteractionPartyPortrait>();
                    port.Frame.GetComponent<UIImageButtonRevised>().ForceHover(state);
                }
            }
        }

        /// <summary>
        /// Stores the filter for later rebuilding and passes it to each portrait's ability
        /// selector; null clears it.
        /// </summary>
        private void SetAbilityFilter(ConditionalExpression filter)
        {
            m_filter = filter;
            foreach (GameObject child in SelectionPopulator.ActiveChildren)
            {
                UIScriptedInteractionPartyPortrait port = child.GetComponent<UIScriptedInteractionPartyPortrait>();
                port.AbilitySelector.SetAbilityFilter(filter);
            }
        }

        /// <summary>
        /// In a ship duel this clears the configuration and turns party selection off, which undoes
        /// any requirement just set by a Require method, since they all end with Reload. In a
        /// standard interaction the portraits are refreshed instead. The current style is then
        /// reapplied. A pending image flagged dirty by a style change is loaded without a dissolve:
        /// set directly in the standard style, or cross-faded in the other styles.
        /// </summary>
        public void Reload()
        {
            // clear out party selection portraits when we're in ship duel
            if (InteractionType == UIInteractionType.Standard)
            {
                foreach (GameObject child in SelectionPopulator.ActiveChildren)
                {
                    UIScriptedInteractionPartyPortrait port = child.GetComponent<UIScriptedInteractionPartyPortrait>();
                    port.Reload();
                }
            }
            else
            {
                ClearConfiguration();
                SetPartySelectionEnabled(false);
            }

            SetStyle(m_currentStyle);
            if (dirtyImage && !string.IsNullOrEmpty(m_nextInteractionImage))
            {
                dirtyImage = false;
                if (m_currentStyle == ScriptedInteractionTextStyle.Standard)
                {
                    InteractionIllustration.SetPath(m_nextInteractionImage);
                }
                else
                {
                    SuperSIIllustrationB.SetPath(m_nextInteractionImage);
                    SuperSICrossFadeTweener.Play(true);
                }
            }
        }

        /// <summary>
        /// ClearConfiguration has to run before the indices are assigned, because it resets them to
        /// -1. Mode and filter are set before SetPartySelectionEnabled and Reload so that the
        /// portraits see them.
        /// </summary>
        public void RequirePartyMemberAndAbility(int responseIndex, int nextNode, int specifyIndex, ConditionalExpression filter)
        {
            HideAbilitySelectors();
            ClearConfiguration();

            m_triggeringResponseIndex = responseIndex;
            m_nextResponseNode = nextNode;
            m_specifyIndex = specifyIndex;

            RequirementMode = RequirementType.PartyMemberAndAbility;
            SetAbilityFilter(filter);
            InstructionsLabel.SetString(StringTableType.Gui, 2671);
            SetPartySelectionEnabled(true);

            Reload();
        }

        /// <summary>
        /// Same order as RequirePartyMemberAndAbility, with no ability filter and with the class
        /// filter set to Empty.
        /// </summary>
        public void RequirePartyMember(int responseIndex, int nextNode, int specifyIndex)
        {
            HideAbilitySelectors();
            ClearConfiguration();

            m_triggeringResponseIndex = responseIndex;
            m_nextResponseNode = nextNode;
            m_specifyIndex = specifyIndex;

            m_classFilter = CharacterClassGameData.Empty;

            RequirementMode = RequirementType.PartyMember;
            InstructionsLabel.SetString(StringTableType.Gui, 2671);
            SetPartySelectionEnabled(true);

            Reload();
        }

        /// <summary>
        /// Like RequirePartyMember, but a class is stored for HasRequiringClass to check.
        /// </summary>
        public void RequirePartyMemberAndClass(int responseIndex, int nextNode, int specifyIndex, CharacterClassGameData characterClass)
        {
            HideAbilitySelectors();
            ClearConfiguration();

            m_triggeringResponseIndex = responseIndex;
            m_nextResponseNode = nextNode;
            m_specifyIndex = specifyIndex;

            m_classFilter = characterClass;

            RequirementMode = RequirementType.PartyMemberAndClass;

            InstructionsLabel.SetString(StringTableType.Gui, 2671);
            SetPartySelectionEnabled(true);

            Reload();
        }

        /// <summary>
        /// Leaves m_specifyIndex at -1, because a forced selection never calls SpecifyCharacter.
        /// The instruction string depends on whether the target is the whole party, the player or
        /// one specific character.
        /// </summary>
        public void RequireConfirmForced(int responseIndex, int nextNode, Guid forcedTarget)
        {
            HideAbilitySelectors();
            ClearConfiguration();

            m_triggeringResponseIndex = responseIndex;
            m_nextResponseNode = nextNode;


            RequirementMode = RequirementType.ForcedSelection;
            m_forcedSelection = forcedTarget;

            if(forcedTarget == SpecialCharacterInstanceID.PartyAllGuid || forcedTarget == SpecialCharacterInstanceID.PartyAnyGuid)
            {
                InstructionsLabel.SetString(StringTableType.Gui, 4028);
            }
            else if(forcedTarget == SpecialCharacterInstanceID.PlayerGuid)
            {
                InstructionsLabel.SetString(StringTableType.Gui, 4029);
            }
            else
            {
                InstructionsLabel.SetString(StringTableType.Gui, 2671);
            }
            SetPartySelectionEnabled(true);

            Reload();
        }

        /// <summary>
        /// Resets every requirement field, closes party selection (which shows all responses again
        /// once the tween ends) and reapplies the layout.
        /// </summary>
        public void RequireNothing()
        {
            ClearConfiguration();
            SetPartySelectionEnabled(false);

            Reload();

        }

        /// <summary>
        /// Does something only when the current flow chart is a Conversation. Each portrait's
        /// skills preview gets the set of stat check types coming after currentNode; otherwise the
        /// previews are left as they were.
        /// </summary>
        public void LoadFutureStatChecks( FlowChartNode currentNode, FlowChartPlayer flowChartPlayer )
        {
            if ( flowChartPlayer != null )
            {
                Conversation conversation = flowChartPlayer.CurrentFlowChart as Conversation;
                if ( conversation != null )
                {
                    HashSet<object> stats = conversation.GetFutureStatCheckTypes( currentNode, flowChartPlayer );
                    foreach ( GameObject child in SelectionPopulator.ActiveChildren )
                    {
                        UIScriptedInteractionPartyPortrait port = child.GetComponent<UIScriptedInteractionPartyPortrait>();
                        if ( port.SkillsPreview )
                        {
                            port.SkillsPreview.SetSkills( stats );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ClearConfiguration calls this, so every Require method and RequireNothing wipes the
        /// previews.
        /// </summary>
        public void ClearFutureStatChecks()
        {
            foreach ( GameObject child in SelectionPopulator.ActiveChildren )
            {
                UIScriptedInteractionPartyPortrait port = child.GetComponent<UIScriptedInteractionPartyPortrait>();
                if ( port.SkillsPreview )
                {
                    port.SkillsPreview.SetSkills( null );
                }
            }
        }

        /// <summary>
        /// Puts back the values that RequirementMode None expects; it neither changes the
        /// portraits' enabled state nor fires any event.
        /// </summary>
        private void ClearConfiguration()
        {
            m_triggeringResponseIndex = -1;
            m_nextResponseNode = -1;
            m_specifyIndex = -1;

            m_classFilter = CharacterClassGameData.Empty;

            RequirementMode = RequirementType.None;
            SetAbilityFilter(null);
            m_forcedSelection = Guid.Empty;

            ClearFutureStatChecks();
        }

        /// <summary>
        /// The ability handler is first removed from every portrait and then added only to the
        /// portrait of the selected character, so one selection cannot attach it twice.
        /// </summary>
        private void RequireAbility()
        {
            RequirementMode = RequirementType.Ability;
            foreach (GameObject child in SelectionPopulator.ActiveChildren)
            {
                UIScriptedInteractionPartyPortrait port = child.GetComponent<UIScriptedInteractionPartyPortrait>();
                port.AbilitySelector.OnAbilitySelected -= OnAbilitySelected;
                if (port.SelectedObject == SelectedObject)
                {
                    port.AbilitySelector.OnAbilitySelected += OnAbilitySelected;
                    port.ShowAbilitySelector();
                }
                else
                {
                    port.HideAbilitySelector();
                }
            }
        }

        #endregion

        #region Selection Helpers
        /// <summary>
        /// True for both the ability-only step and the combined step that comes before it.
        /// </summary>
        public bool IsRequiringAbility()
        {
            return RequirementMode == RequirementType.Ability || RequirementMode == RequirementType.PartyMemberAndAbility;
        }

        public bool IsRequiringPartyMember()
        {
            return RequirementMode == RequirementType.PartyMember || RequirementMode == RequirementType.PartyMemberAndAbility || RequirementMode == RequirementType.PartyMemberAndClass;
        }

        /// <summary>
        /// Both helpers only read RequirementMode.
        /// </summary>
        public bool IsRequiringClass()
        {
            return RequirementMode == RequirementType.Class || RequirementMode == RequirementType.PartyMemberAndClass;
        }

        public bool HasRequiringClass(CharacterStats stats)
        {
            return IHasCharacterClassesUtility.HasClass(stats, m_classFilter);
        }

        public bool IsValidForcedSelection(Component character)
        {
            return IsValidForcedSelection(character.gameObject);
        }

        /// <summary>
        /// Returns true outside ForcedSelection, for the party-all and party-any ids, or when the
        /// character's object id matches the forced id. For example, in ForcedSelection with the
        /// player id, only the player's object passes.
        /// </summary>
        public bool IsValidForcedSelection(GameObject character)
        {
            return (RequirementMode != RequirementType.ForcedSelection ||
                    m_forcedSelection == SpecialCharacterInstanceID.PartyAllGuid ||
                    m_forcedSelection == SpecialCharacterInstanceID.PartyAnyGuid ||
                    InstanceID.GetObjectID(character) == InstanceID.GetObjectID(m_forcedSelection));
        }

        /// <summary>
        /// Acts only in Ability mode. It records the ability under the InteractionSelected special
        /// id, plays its selection sound, closes party selection and advances the conversation. The
        /// indices stay set until the next Require method or RequireNothing, since
        /// ClearConfiguration is not called here.
        /// </summary>
        private void OnAbilitySelected(object sender, GenericAbilityGameData abilityData)
        {
            if (RequirementMode == RequirementType.Ability)
            {
                SpecialGameDataID.Add(abilityData, SpecialGameDataID.SpecialGameDataType.InteractionSelected);
                AbilityAudioManager.Instance.PlayScriptedInteractionSelect(abilityData);

                // The mode is set to None before SetPartySelectionEnabled, and m_nextResponseNode
                // is still untouched when the advance reads it.
                RequirementMode = RequirementType.None;
                SetPartySelectionEnabled(false);

                //Trigger conversation response
                IBaseConversationWindow baseConvo = m_parentWindow as IBaseConversationWindow;
                baseConvo.AdvancePlayerResponse(m_nextResponseNode);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Writes the chosen value into the x scale of the container's transform and keeps y and z;
        /// nothing happens when no container is assigned.
        /// </summary>
        private void UpdateTextContainerWidth(bool useOverride)
        {
            if (ScriptedInteractionTextContainer)
            {
                Vector3 curGridScale = ScriptedInteractionTextContainer.transform.localScale;
                if (useOverride)
                {
                    curGridScale.x = ShipDuelTextContainerWidthOverride;
                }
                else
                {
                    curGridScale.x = StandardTextContainerWidth;
                }
                ScriptedInteractionTextContainer.transform.localScale = curGridScale;
            }
        }

        /// <summary>
        /// Each of these members passes straight through to the matching MonoBehaviour member,
        /// which satisfies Onyx.IMonoBehaviour.
        /// </summary>
        bool Onyx.IMonoBehaviour.enabled
        {
            get { return base.enabled; }
            set { base.enabled = value; }
        }

        string Onyx.IMonoBehaviour.name
        {
            get { return base.name; }
            set { base.name = value; }
        }

        GameObject Onyx.IMonoBehaviour.gameObject
        {
            get { return base.gameObject; }
        }

        Transform Onyx.IMonoBehaviour.transform
        {
            get { return base.transform; }
        }
    }
}
