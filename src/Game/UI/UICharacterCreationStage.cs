/*
 * Drives one banner in the character creation stage bar. It asks the manager whether its stage is
 * complete, current, or reachable by shortcut from its first controller. From those answers it
 * sets the banner button's enabled state, the title and icon colors, and the badge sprite. It
 * subscribes to the manager's stage change event at start, refreshes at once so the first frame
 * already matches the current stage, and removes the handler on destroy. When HideIfSkippable is
 * set, the title becomes fully transparent while the first controller reports that it should be
 * skipped.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Represents a single page in the character creation tree.
    /// </summary>
    public class UICharacterCreationStage : OnyxBehavior
    {
        #region Public References
        /// <summary>
        /// Passed to the manager and compared with its current stage, so it must match the
        /// manager's stage numbering.
        /// </summary>
        public int Stage;
        public bool HideIfSkippable;
        #endregion // Public References

        #region Serialized Fields
        /// <summary>
        /// Serves both as the shortcut target when checking reachability and as the controller
        /// asked whether the stage should be skipped.
        /// </summary>
        [SerializeField] private UICharacterCreationController m_firstController;
        [SerializeField] private TMPro.TextMeshPro m_titleLabel;
        [SerializeField] private UISprite m_bannerIcon;
        [SerializeField] private UIMultiSpriteImageButton m_bannerButton;
        [SerializeField] private UIImageButtonRevised m_bannerBadge;

        /// <summary>
        /// The completed colors also apply to stages that are only reachable and not yet complete.
        /// </summary>
        [SerializeField] private Color m_completedTextColor = Color.black;
        [SerializeField] private Color m_incompleteTextColor = Color.black;
        [SerializeField] private Color m_incompleteIconColor = Color.black;
        [SerializeField] private Color m_completedIconColor = Color.black;
        #endregion // Serialized Fields

        #region Public References
        /// <summary>
        /// Every stage has a pointer to the first controller in the series (and from that controller you can get all the others).
        /// </summary>
        public UICharacterCreationController FirstController { get { return m_firstController; } }
        #endregion // Public References

        #region Overrides
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            UISingletonHudWindow<UICharacterCreationManager>.Instance.OnStageChanged += OnStageChanged;
            // Refreshing right away covers any stage change that happened before this subscription
            // existed.
            OnStageChanged(UISingletonHudWindow<UICharacterCreationManager>.Instance.CurrentStage);
        }

        protected override void OnyxDestroy()
        {
            // The manager may already be gone during teardown, so removal is guarded by Unity's
            // object check.
            if (UISingletonHudWindow<UICharacterCreationManager>.Instance)
            {
                UISingletonHudWindow<UICharacterCreationManager>.Instance.OnStageChanged -= OnStageChanged;
            }
            base.OnyxDestroy();
        }
        #endregion // Overrides

        /// <summary>
        /// Determines if this stage is complete, as reported by the character creation manager.
        /// </summary>
        public bool IsComplete()
        {
            return UISingletonHudWindow<UICharacterCreationManager>.Instance.IsStageComplete(Stage);
        }

        /// <summary>
        /// Determines if this stage is the current active stage.
        /// </summary>
        public bool IsCurrentActiveStage()
        {
            return UISingletonHudWindow<UICharacterCreationManager>.Instance.CurrentStage == Stage;
        }

        /// <summary>
        /// Event handler to refresh display state when the stage changes.
        /// </summary>
        private void OnStageChanged(int stage)
        {
            // The stage number passed in is not used; all state is read back from the manager.
            RefreshCompletedState();
        }

        /// <summary>
        /// Refreshes the completed (check) state, the highlight state, and the title text color.
        /// </summary>
        public void RefreshCompletedState()
        {
            //Refresh the button state and visuals, 
            //depending on if it's possible to jump to this state or not.
            bool isReachable = UISingletonHudWindow<UICharacterCreationManager>.Instance.IsControllerReachableByShortcut(FirstController);
            bool completed = IsComplete();

            // Unlike the other visuals, the banner button is not null-checked, so it must be
            // assigned.
            m_bannerButton.SetEnabled(isReachable);

            if (m_titleLabel)
            {
                //If this stage is complete or "reachable", it uses the completed color.
                if (completed || isReachable)
                {
                    m_titleLabel.color = m_completedTextColor;
                }
                else
                {
                    m_titleLabel.color = m_incompleteTextColor;
                }
            }

            if (m_bannerIcon)
            {
                //If this stage is complete or "reachable", it uses the completed color.
                if (completed || isReachable)
                {
                    m_bannerIcon.color = m_completedIconColor;
                }
                else
                {
                    m_bannerIcon.color = m_incompleteIconColor;
                }
            }

            if (m_bannerBadge)
            {
                // The current stage always shows the active tile, even when it is also complete or
                // reachable, which is why this check comes first.
                if (IsCurrentActiveStage())
                {
                    m_bannerBadge.ChangeNormalSprite("cc_tile_active");
                }
                else if (completed || isReachable)
                {
                    m_bannerBadge.ChangeNormalSprite("cc_tile_complete");
                }
                else
                {
                    m_bannerBadge.ChangeNormalSprite("cc_tile_inactive");
                }
            }

            //If we want to hide this stage when it's skippable, just
            //toggle the alpha of the text visual to 0.
            if(HideIfSkippable && m_titleLabel)
            {
                var color = m_titleLabel.color;
                // The alpha is set after the colors above and overrides theirs; with no first
                // controller assigned, the title stays opaque.
                color.a = m_firstController && m_firstController.ShouldSkip() ? 0 : 1;
                m_titleLabel.color = color;
            }
        }
    }
}
