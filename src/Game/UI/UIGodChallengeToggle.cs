/*
 * A toggle button bound to one challenge. Assigning SelectedObject refreshes the label, completion
 * check, sprites, toggle state and enabled state. Pressing the button adds or removes the
 * challenge in the shared enabled list, and a challenge with ActivatesAllChallenges enables every
 * challenge or clears the whole list. The populator watches that list and reassigns each toggle's
 * challenge, which refreshes all the buttons.
 */
using System.IO;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIGodChallengeToggle : OnyxBehavior, ISelectAnObjectMutable<GodChallengeGameData>
    {
        [SerializeField]
        private TMP_Text m_nameLabel;
        [SerializeField]
        private UISprite m_completedCheck;
        [SerializeField]
        private UISprite m_starsSprite;
        [SerializeField]
        private UISprite m_constellationUnselectedSprite;
        [SerializeField]
        private UISprite m_constellationSelectedSprite;

        [SerializeField]
        private GodChallengeGameDataReference m_selectedObject = new GodChallengeGameDataReference();
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        private UIMultiSpriteImageButton m_button;

        public GodChallengeGameData SelectedObject
        {
            get { return m_selectedObject.Data; }
            set
            {
                // The reference is assigned first, so listeners and NotifySelectionChanged read
                // the new challenge.
                m_selectedObject.Assign(value);
                OnSelectedObjectChanged.Trigger();
                NotifySelectionChanged(m_selectedObject.Data);
            }
        }

        public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

        public bool PassesPrereqs()
        {
            // A null challenge, or one without prerequisites, counts as passing.
            if(SelectedObject == null || SelectedObject.ActivationPrerequisites == null)
            {
                return true;
            }

            return ScriptManager.EvaluateExpression(SelectedObject.ActivationPrerequisites.Conditional);
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // Requires a UIMultiSpriteImageButton on the same object. NotifySelectionChanged uses
            // m_button without a null check, so it depends on this Awake having run.
            m_button = this.GetComponent<UIMultiSpriteImageButton>();
            m_button.OnToggleStateChanged.Subscribe(OnToggleStateChanged);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Syncs again on enable, because the enabled list may have changed while this object
            // was inactive.
            NotifySelectionChanged(SelectedObject);
        }

        private void NotifySelectionChanged(GodChallengeGameData selection)
        {
            // The no-callback setter keeps this sync from firing OnToggleStateChanged, which would
            // change the list again.
            m_button.SetToggleStateNoCallback(GameState.Option.EnabledGodChallenges.Contains(selection));
            m_completedCheck.enabled = GlobalAchievementTracker.IsGodChallengeCompleted(selection);

            if(m_nameLabel != null)
            {
                m_nameLabel.text = selection.GetDisplayName();
            }

            // Buttons whose prerequisites fail are disabled.
            m_button.SetEnabled(PassesPrereqs());

            if (m_starsSprite != null)
            {
                // Sprite names are file names with the directory and extension removed. For
                // example, "a/b/stars.png" becomes "stars".
                m_starsSprite.spriteName = Path.GetFileNameWithoutExtension(selection.StarsSprite);
            }

            if (m_constellationSelectedSprite != null)
            {
                m_constellationSelectedSprite.spriteName = Path.GetFileNameWithoutExtension(selection.SelectedConstellationSprite);
            }

            if (m_constellationUnselectedSprite)
            {
                m_constellationUnselectedSprite.spriteName = Path.GetFileNameWithoutExtension(selection.FilledConstellationSprite);
            }
        }

        private void OnToggleStateChanged(UIMultiSpriteImageButton sender, bool toggleState)
        {
            if (toggleState)
            {
                // An activate-all challenge adds every challenge that is missing from the list,
                // including itself.
                if(SelectedObject.ActivatesAllChallenges)
                {
                    foreach (var godChallenge in CustomGameDataLookup.GetAllGodChallenges())
                    {
                        if (!GameState.Option.EnabledGodChallenges.Contains(godChallenge))
                        {
                            GameState.Option.EnabledGodChallenges.Add(godChallenge);
                        }
                    }
                }
                else if (!GameState.Option.EnabledGodChallenges.Contains(SelectedObject) && PassesPrereqs())
                {            
                    // The Contains guard prevents duplicates, and the prerequisites are checked
                    // again at the moment the button is pressed.
                    GameState.Option.EnabledGodChallenges.Add(SelectedObject);
                }
            }
            else
            {
                if(SelectedObject.ActivatesAllChallenges)
                {
                    // Turning off an activate-all challenge clears the whole list, including
                    // challenges that were enabled individually and default ones.
                    GameState.Option.EnabledGodChallenges.Clear();
                }
                else
                {
                    GameState.Option.EnabledGodChallenges.Remove(SelectedObject);
                }
            }
        }
    }
}
