/*
 * Base class for clickable world-map icons. Every live instance sits in a static list, added in
 * OnyxAwake and removed in OnyxDestroy. In play mode, OnyxStart gives the label a collider, hooks
 * mouse listeners onto every child collider, and adds alpha tweens. Each update shows or ends the
 * unknown VFX, enables the button only while visible and identified, and fades the icon and
 * scroll. A click sends the player to navigate here, and Arrive plays audio and then runs a
 * scripted conversation or the OnUsed script. Discovery and identification pass a transit-mode
 * gate, then subclass Impl hooks, and then fire OnDiscover or OnIdentify scripts.
 */
using Game.GameData;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Game.UI;
using UnityEngine;


namespace Game
{
    #region Worldmap Usable

    [ScriptEventType(ScriptEvent.ScriptEvents.OnUsed, ScriptEvent.ScriptEvents.OnDiscover)]
    public abstract class WorldMapUsable : Onyx.OnyxBehavior, IAbilityTooltipContent, IDisplayName, IIcon
    {
        #region Fields

        /// <summary>
        /// WorldMapTransitMode.None means no restriction; TryDiscoverFromMap then discovers in any
        /// mode.
        /// </summary>
        [Tooltip("If set, the player can only discover this icon when in the specified transit mode.")]
        [SerializeField]
        private WorldMapTransitMode DiscoverOnlyInMode;

        /// <summary>
        /// None allows identification in any mode; a Walking restriction can also be bypassed by a
        /// spyglass, as TryIdentifyFromMap shows.
        /// </summary>
        [Tooltip("If set, the player can only identify this icon when in the specified transit mode.")]
        [SerializeField]
        private WorldMapTransitMode IdentifyOnlyInMode;

        [Tooltip("Prefab for VFX to play when this icon is unidentified.")]
        [SerializeField]
        private GameObject m_unknownVfx = null;

        [SerializeField]
        protected GameObject m_scroll = null;

        [SerializeField]
        protected UISprite m_iconSprite = null;

        private TweenAlpha m_iconAlphaTween;
        private TweenAlpha m_scrollAlphaTween;
        /// <summary>
        /// Reset to 0 in OnyxStart and incremented before use in OnyxUpdate, so the first update
        /// still counts as skipped and fading in can begin on the second.
        /// </summary>
        private int m_frameSkip = 0;
        private const int FramesToSkip = 2;

        private UIMultiSpriteImageButton m_button;
        protected TMPro.TMP_Text m_label;
        private GameObject m_contentParent;
        /// <summary>
        /// Counts the child colliders currently under the mouse. Hover starts on the change from 0
        /// to 1 and stops on the change from 1 to 0, so moving between overlapping children doesn't
        /// toggle it.
        /// </summary>
        private int m_mouseOverCounter;
        private GameObject m_unknownVfxInstance;
        [Tooltip("")]
        public DatabaseString TooltipDescription = new DatabaseString();

        [Tooltip("List of locations from which the player can interact with this icon.")]
        [SerializeField]
        private WorldMapInteractionPoint[] LandInteractionPoints = new WorldMapInteractionPoint[0];

        [Tooltip("List of locations from which the player can interact with this icon.")]
        [SerializeField]
        private WorldMapInteractionPoint[] SeaInteractionPoints = new WorldMapInteractionPoint[0];

        [Tooltip("Distance, in pixels, from which the player can interact with this. Only used if there are no Interaction Points.")]
        [SerializeField]
        private float LandUseRadius = 1f;

        [Tooltip("Distance, in pixels, from which the player can interact with this. Only used if there are no Interaction Points.")]
        [SerializeField]
        private float SeaUseRadius = 1f;

        [Tooltip("If set, Spyglass items will override Walking-only restrictions.")]
        private bool m_spyglassOverrides = true;

        public UsableAudioEventListGameDataReference UsableAudio = new UsableAudioEventListGameDataReference();

        /// <summary>
        /// Used only when this conversation is non-empty; see ShouldTriggerScriptedInteraction.
        /// </summary>
        [Tooltip("If the 'Scripted Interaction Global Conditional' is true")]
        public ConversationReference ScriptedInteractionConversation = new ConversationReference();

        [Tooltip("If true, will trigger the Scripted Interaction ")]
        public Onyx.GlobalConditionalReference ScriptedInteractionGlobalConditional = new Onyx.GlobalConditionalReference();

        /// <summary>
        /// Each flag holds the last direction passed to its tween's Play, so Play is only called
        /// when the direction changes. Both start true, and the first update computes false, so the
        /// tweens are first played in reverse.
        /// </summary>
        private bool m_previousPlayingIconForward = true;
        private bool m_previousPlayingScrollForward = true;

        #endregion

        protected WorldMapUsable()
            : base()
        {
        }

        #region Properties

        public GameObject ContentParent
        {
            get
            {
                if (m_contentParent == null)
                {
                    // The lookup is repeated on every call while the cached value is still null.
                    m_contentParent = ComponentUtils.GetGameObject(transform.Find("Content"));
                }
                return m_contentParent;
            }
        }

        public virtual GameCursor.CursorType HoverCursor
        {
            get { return GameCursor.CursorType.Normal; }
        }

        public static ReadOnlyCollection<WorldMapUsable> Instances
        {
            get 
            {
                if (s_instancesReadOnly == null)
                {
                    // The read-only wrapper is created once over s_instances, so it reflects later
                    // additions and removals.
                    s_instancesReadOnly = new ReadOnlyCollection<WorldMapUsable>(s_instances);
                }

                return s_instancesReadOnly;
            }
        }

        /// <summary>
        /// When true, the bank is tied to this game object; when false, it goes through the global
        /// sound bank and is unloaded explicitly in OnyxDestroy.
        /// </summary>
        protected virtual bool StopAudioOnUnload
        {
            get { return true; }
        }

        #endregion

        #region Implementation

        protected override void Preactivate()
        {
            base.Preactivate();
            // Nothing is loaded when no usable audio is assigned.
            if (!Onyx.DataReference.IsNullOrEmpty(UsableAudio))
            {
                if (this.StopAudioOnUnload)
                {
                    UsableAudio.Data.LoadBank(gameObject);
                }
                else
                {
                    Onyx.SingletonBehavior<GameAudioManager>.Instance.SoundBank.LoadBank(UsableAudio.Data.SoundBank);
                }
            }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // The true argument includes inactive children, so a hidden label is still found.
            m_label = GetComponentInChildren<TMPro.TMP_Text>(true);
            m_button = GetComponent<UIMultiSpriteImageButton>();
            // Registration here pairs with removal in OnyxDestroy, so Instances holds only objects
            // that have awoken and not yet been destroyed.
            s_instances.Add(this);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            m_frameSkip = 0;

            // Outside play mode, none of the colliders, listeners or tweens below are created.
            if(Application.isPlaying)
            {
                if(m_label)
                {
                    // Add a collider to the label. This should be made into a BoxCollider2D if we ever move the project to 2D.
                    // NOTE: This collider needs to get recalculated if the text changes, so it's important that
                    // the text doesn't change dynamically on the Continental Worldmap ever. It could cause a hiccup.
                    var labelCollider = ResourceManager.CreateEmptyGameObject("TextCollider");
                    labelCollider.transform.SetParent(m_label.transform, false);
                    ResourceManager.AddComponent<BoxCollider>(labelCollider);
                    // Set the size of the box collider container so it fits the text container
                    var stretchComponent = ResourceManager.AddComponent<UIStretch>(labelCollider);
                    stretchComponent.LayoutContainer = m_label;
                    stretchComponent.style = UIStretch.Style.Both;
                    stretchComponent.pixelAdjustment = new Vector2(100f, 20f);

                    var anchor = ResourceManager.AddComponent<UIAnchor>(labelCollider);
                    anchor.LayoutContainer = m_label;

                    // Recache the colliders since the new one won't be recognized otherwise
                    if(m_button)
                    {
                        m_button.ReFindChildren();
                    }
                }

                // This runs after the label collider is added, so clicks and hovers on the label
                // text are handled like those on the icon itself; the true argument also includes
                // inactive colliders.
                var colliders = GetComponentsInChildren<Collider>(true);
                foreach(var collider in colliders)
                {
                    // GetOrAddComponent keeps one listener per collider object; the three handlers
                    // below are subscribed on it each time OnyxStart runs.
                    var mouseListener = ResourceManager.GetOrAddComponent<UnityMouseListener>(collider.gameObject);
                    mouseListener.OnMouseUpAsButtonEvent += OnChildMouseUpAsButton;
                    mouseListener.OnMouseEnterEvent += OnChildMouseEnter;
                    mouseListener.OnMouseExitEvent += OnChildMouseExit;
                }

                if(m_scroll)
                {
                    // The scroll fades between alpha 0 and 1 over 0.5 seconds; the direction is
                    // chosen in OnyxUpdate.
                    m_scrollAlphaTween = ResourceManager.AddComponent<TweenAlpha>(m_scroll);
                    m_scrollAlphaTween.from = 0f;
                    m_scrollAlphaTween.to = 1f;
                    m_scrollAlphaTween.duration = 0.5f;
                }

                if(m_iconSprite)
                {
                    m_iconAlphaTween = ResourceManager.AddComponent<TweenAlpha>(m_iconSprite.gameObject);
                    m_iconAlphaTween.from = 0f;
                    m_iconAlphaTween.to = 1f;
                    m_iconAlphaTween.duration = 0.5f;
                    // Finished fades are reported to OnFadeFinished through
                    // OnFadeFinishedCallback, which tells subclasses whether the fade went out.
                    m_iconAlphaTween.onFinished += OnFadeFinishedCallback;
                    // The icon starts at its from value of 0 and only appears once OnyxUpdate
                    // plays the tween forward.
                    m_iconAlphaTween.ResetToStart();
                }
            }
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            if (s_instances != null)
            {
                s_instances.Remove(this);
            }
            // Unloads only in the case where Preactivate used the global sound bank, and only if
            // the audio manager instance still exists.
            if (!Onyx.DataReference.IsNullOrEmpty(UsableAudio) && !this.StopAudioOnUnload && Onyx.SingletonBehavior<GameAudioManager>.Instance != null)
            {
                Onyx.SingletonBehavior<GameAudioManager>.Instance.SoundBank.UnloadBank(UsableAudio.Data.SoundBank, UsableAudio.Data.UnloadBankDelay);
            }

        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // The counter stops at FramesToSkip, so it stays at 2 for the rest of the object's
            // life.
            if (m_frameSkip < FramesToSkip)
            {
                m_frameSkip++;
            }

            bool identified = IsIdentifiedOnMap;
            bool visible = IsVisibleOnMap;

            if (!identified)
            {
                // At most one VFX instance exists at a time, and none is spawned while the game is
                // loading.
                if (m_unknownVfx && !m_unknownVfxInstance && !GameState.IsLoading)
                {
                    m_unknownVfxInstance = ResourceManager.InstantiateObject<GameObject>(m_unknownVfx, transform.position, Quaternion.identity, RootObjectContainer.ContainerType.LocalScene);
                }
            }
            else if(m_unknownVfxInstance)
            {
                // Once the icon is identified, the effect is ended with no delay and the reference
                // is cleared, so it can be spawned again if the icon becomes unidentified.
                GameUtilities.EndVisualEffect(m_unknownVfxInstance, 0f);
                m_unknownVfxInstance = null;
            }

            // Update control
            if(m_button)
            {
                // Turn off clicking if it's invisible
                if(m_button.enabled && !visible)
                {
                    // Hover is cleared on this object before the button is disabled, which hides
                    // the tooltip and releases GenericUnderCursor; after that, the mouse handlers
                    // ignore the icon.
                    StopHover(gameObject);
                }
                m_button.enabled = visible && identified;
            }

            // Update highlight colors
            bool shouldPlayForward = visible && identified && !(m_frameSkip < FramesToSkip);
            if (m_iconAlphaTween && shouldPlayForward != m_previousPlayingIconForward)
            {
                m_iconAlphaTween.Play(shouldPlayForward);
                m_previousPlayingIconForward = shouldPlayForward;
            }

            if (m_scrollAlphaTween && shouldPlayForward != m_previousPlayingScrollForward)
            {
                m_scrollAlphaTween.Play(shouldPlayForward);
                m_previousPlayingScrollForward = shouldPlayForward;
            }
        }

        /// <summary>
        /// Both properties are always true here; subclasses override them to hide icons or keep
        /// them unidentified.
        /// </summary>
        public virtual bool IsIdentifiedOnMap { get { return true; } }
        public virtual bool IsVisibleOnMap { get { return true; } }

        private void OnFadeFinishedCallback(UITweener sender)
        {
            // The Reverse direction means the alpha is going from 1 to 0, which is reported as
            // fading out.
            OnFadeFinished(sender.direction == AnimationOrTween.Direction.Reverse);
        }

        protected virtual void OnFadeFinished(bool fadingOut)
        {

        }

        private void OnChildMouseUpAsButton(GameObject sender)
        {
            // A click is ignored while the button is disabled (invisible or unidentified) or while
            // player input is blocked.
            if (m_button.enabled && !GameState.PlayerCharacter.BlockPlayerInput)
            {
                GameInput.HandleAllClicks();

                // Navigation targets this usable; arrival is later reported through Arrive.
                Onyx.SingletonBehavior<WorldMapController>.Instance.Player.NavigateTo(this);
            }
        }

        private void OnChildMouseEnter(GameObject sender)
        {
            if(m_mouseOverCounter == 0 && m_button.enabled)
            {
                StartHover(sender);
            }
            // The counter is incremented even when the button is disabled, so exits stay balanced
            // with enters.
            ++m_mouseOverCounter;
        }

        private void StartHover(GameObject sender)
        {
            if (!GameState.PlayerCharacter.BlockPlayerInput)
            {
                // The hover message goes to the collider object that was entered; OnHover on this
                // class receives it only when that object is this one.
                sender.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
            }
            // The cursor target is set even while player input is blocked.
            GameCursor.GenericUnderCursor = gameObject;
        }

        private void OnChildMouseExit(GameObject sender)
        {
            --m_mouseOverCounter;
            if (m_mouseOverCounter == 0 && m_button.enabled)
            {
                StopHover(sender);
            }
        }

        private void StopHover(GameObject sender)
        {
            // Turn off hover explicitly so it displays correctly
            sender.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);

            // The target is cleared only if it still points at this icon, so one that another
            // object has since claimed is left alone.
            if (GameCursor.GenericUnderCursor == gameObject)
            {
                GameCursor.GenericUnderCursor = null;
            }
        }

        /// <summary>
        /// Called when the player arrives at the usable
        /// </summary>
        /// <param name="interactionPoint">The point the player is being treated as having arrived at</param>
        /// <returns>True if the usable should be marked as visited</returns>
        public virtual bool Arrive(WorldMapInteractionPoint interactionPoint)
        {
            if (!Onyx.DataReference.IsNullOrEmpty(UsableAudio))
            {
                Onyx.SingletonBehavior<Onyx.GlobalAudioManager>.Instance.PlayEvent(UsableAudio.Data.UsedAudioEvent, gameObject);
            }
            // Conversation overrides other logic
            if (ShouldTriggerScriptedInteraction())
            {
                TriggerScriptedInteraction();
                return false;
            }

            ScriptEvent ev = ComponentUtils.GetComponent<ScriptEvent>(interactionPoint);
            if (ev == null) ev = GetComponent<ScriptEvent>();
            if (ev)
            {
                ev.ExecuteScript(ScriptEvent.ScriptEvents.OnUsed);
            }
            return true;
        }

        public bool ShouldTriggerScriptedInteraction()
        {
            // For example, with a conversation set and no conditional, this is true; with both
            // set, it is the result of evaluating the conditional's expression. An empty
            // conversation always gives false.
            return !ScriptedInteractionConversation.IsEmpty() && (ScriptedInteractionGlobalConditional.IsEmpty() || ScriptManager.EvaluateExpression(ScriptedInteractionGlobalConditional.Data.Expression));
        }

        public void TriggerScriptedInteraction()
        {
            Onyx.SingletonBehavior<ConversationManager>.Instance.StartConversation(ScriptedInteractionConversation.ID, GameState.PlayerCharacter.gameObject, false);
        }

        /// <summary>
        /// Uses the provided <paramref name="mode"/> to determine what interaction points should be used
        /// </summary>
        /// <param name="mode"></param>
        public WorldMapInteractionPoint[] GetInteractionPoints(WorldMapTransitMode mode)
        {
            // Only Walking and Sailing have point lists; any other mode, including None, throws
            // NotImplementedException.
            switch (mode)
            {
                case WorldMapTransitMode.Walking:
                    return LandInteractionPoints;
                case WorldMapTransitMode.Sailing:
                    return SeaInteractionPoints;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Uses the same mode mapping as GetInteractionPoints, and other modes throw in the same
        /// way.
        /// </summary>
        public float GetUseRadius(WorldMapTransitMode mode)
        {
            switch (mode)
            {
                case WorldMapTransitMode.Walking:
                    return LandUseRadius;
                case WorldMapTransitMode.Sailing:
                    return SeaUseRadius;
                default:
                    throw new NotImplementedException();
            }
        }

        public bool TryDiscoverFromMap()
        {
            // The gate passes when there is no restriction or when the player's current transit
            // mode matches it.
            if (DiscoverOnlyInMode == WorldMapTransitMode.None || WorldMapPlayer.Instance.CurrentTransitMode == DiscoverOnlyInMode)
            {
                return ForceDiscover();
            }
            return false;
        }

        public bool ForceDiscover()
        {
            // OnDiscover fires only when the subclass reports that discovery happened.
            if (DiscoverFromMapImpl())
            {
                var component = GetComponent<ScriptEvent>();
                if (component)
                {
                    component.ExecuteScript(ScriptEvent.ScriptEvents.OnDiscover);
                }
                return true;
            }
            return false;
        }

        protected virtual bool DiscoverFromMapImpl()
        {
            return false;
        }

        public bool TryIdentifyFromMap(bool usingSpyglass)
        {
            // Because && binds tighter than ||, the last clause reads (Walking restriction &&
            // spyglass override && using a spyglass). For example, an icon restricted to Walking
            // can be identified while sailing if a spyglass is used.
            bool canIdentifyInCurrentTransitMode = IdentifyOnlyInMode == WorldMapTransitMode.None // Everywhere
                || WorldMapPlayer.Instance.CurrentTransitMode == IdentifyOnlyInMode
                || IdentifyOnlyInMode == WorldMapTransitMode.Walking && m_spyglassOverrides && usingSpyglass;

            if (canIdentifyInCurrentTransitMode)
            {
                if (ForceIdentify())
                {
                    if (usingSpyglass)
                    {
                        // The best spyglass's name appears over this icon for 3 seconds, and only
                        // after a successful identification with a spyglass.
                        Game.UI.UIPopcornTextManager.ShowNotice(Onyx.SingletonBehavior<PartyManager>.Instance.BestSpyglassItem.GetName(), gameObject, 3f);
                    }
                    return true;
                }
            }
            return false;
        }
        public bool ForceIdentify()
        {
            // Discovery is forced first, skipping its mode gate, and its result is ignored, so
            // identifying also discovers (and may fire OnDiscover) even when identification then
            // fails.
            ForceDiscover();
            if (IdentifyFromMapImpl())
            {
                var component = GetComponent<ScriptEvent>();
                if (component)
                {
                    component.ExecuteScript(ScriptEvent.ScriptEvents.OnIdentify);
                }
                return true;
            }
            return false;
        }

        protected virtual bool IdentifyFromMapImpl()
        {
            return false;
        }

        #endregion

        #region Callbacks

        void OnDrawGizmos()
        {
            // With no usable sea points, a radius circle is drawn instead; it is 0.01 larger than
            // SeaUseRadius, so when both radii are at their default of 1, the blue circle sits
            // just outside the green one.
            if (SeaInteractionPoints == null || SeaInteractionPoints.Length == 0 || Onyx.UnityObjectUtilities.IsAllNull(SeaInteractionPoints))
            {
                GUIHelper.DrawCircle(transform.position, SeaUseRadius + 0.01f, Color.blue);
            }
            else
            {
                for (int i = 0; i < SeaInteractionPoints.Length; i++)
                {
                    if (SeaInteractionPoints[i] != null)
                    {
                        Gizmos.color = Color.blue;
                        Gizmos.DrawLine(transform.position, SeaInteractionPoints[i].transform.position);
                        // Each interaction point checks its own clearance for the mode that uses
                        // it, here sailing.
                        SeaInteractionPoints[i].GizmosCheckSufficientSpace(WorldMapTransitMode.Sailing);
                    }
                }
            }

            // Same layout as the sea gizmos, in green and without the radius offset, with the
            // points checked for walking.
            if (LandInteractionPoints == null || LandInteractionPoints.Length == 0 || Onyx.UnityObjectUtilities.IsAllNull(LandInteractionPoints))
            {
                GUIHelper.DrawCircle(transform.position, LandUseRadius, Color.green);
            }
            else
            {
                for (int i = 0; i < LandInteractionPoints.Length; i++)
                {
                    if (LandInteractionPoints[i] != null)
                    {
                        Gizmos.color = Color.green;
                        Gizmos.DrawLine(transform.position, LandInteractionPoints[i].transform.position);
                        LandInteractionPoints[i].GizmosCheckSufficientSpace(WorldMapTransitMode.Walking);
                    }
                }
            }
        }

        #endregion

        #region IAbilityTooltipContent

        /// <summary>
        /// The base returns an empty name; subclasses override it.
        /// </summary>
        public virtual string GetName(Gender gender)
        {
            return string.Empty;
        }
        /// <summary>
        /// owner and advancedMode are not used; the text is returned only when the database string
        /// is valid.
        /// </summary>
        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            if (TooltipDescription.IsValidString)
            {
                return TooltipDescription.GetText();
            }
            return string.Empty;
        }

        public SpriteKey GetSpriteIcon()
        {
            // The base supplies no icon sprite.
            return SpriteKey.Empty;
        }

        /// <summary>
        /// Receives the OnHover messages sent by StartHover and StopHover when this object is the
        /// message target. Hiding always calls GlobalHide, whether or not this icon showed the
        /// tooltip.
        /// </summary>
        private void OnHover(bool over)
        {
            if (over)
            {
                if (TooltipDescription.IsValidString)
                {
                    UIAbilityTooltip.GlobalShow(gameObject, new IAbilityTooltipContent[] { this });
                }
            }
            else
            {
                UIAbilityTooltip.GlobalHide();
            }
        }

        #endregion

        /// <summary>
        /// One list is shared by all subclasses and holds every awake, undestroyed usable.
        /// </summary>
        private static List<WorldMapUsable> s_instances = new List<WorldMapUsable>();
        private static ReadOnlyCollection<WorldMapUsable> s_instancesReadOnly = null;

    }

    #endregion
}
