/*
 * Fills clone slots with challenge toggles, filtered by type, by an excluded type and optionally
 * by being enabled. It rebuilds whenever the shared enabled list raises ListChanged while this
 * object is enabled. A hover on any clone's button is forwarded through OnGodChallengeHovered
 * together with that clone's challenge.
 */
using System.ComponentModel;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIGodChallengesPopulator : UIPopulator
    {
        [SerializeField]
        private bool m_onlySelected = false;
        [Tooltip("The category of challenges to populate. 'None' is All.")]
        [SerializeField]
        private GodChallengeType m_type;
        [Tooltip("Category of challenges to exclude. 'None' is None.")]
        [SerializeField]
        private GodChallengeType m_excludeType;

        /// <summary>
        /// Carries the hovered challenge and whether the pointer entered (true) or left (false).
        /// </summary>
        public OnyxEvent<GodChallengeGameData, bool> OnGodChallengeHovered = new OnyxEvent<GodChallengeGameData, bool>();

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Subscribed only while enabled, with the matching unsubscribe in OnyxDisable.
            Game.GameState.Option.EnabledGodChallenges.ListChanged += OnGodChallengeEnabledChanged;
            Reload();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            Game.GameState.Option.EnabledGodChallenges.ListChanged -= OnGodChallengeEnabledChanged;
        }

        private void OnGodChallengeEnabledChanged(object sender, ListChangedEventArgs e)
        {
            Reload();
        }

        protected override void InitClone(GameObject clone)
        {
            base.InitClone(clone);
            var button = clone.GetComponent<UIMultiSpriteImageButton>();

            if(button != null)
            {
                button.OnHoverAlways.Subscribe(OnChildHover);
            }
        }

        private void OnChildHover(GameObject sender, bool over)
        {
            // Clones without the component are ignored.
            var selectAnObject = sender.GetComponent<ISelectAnObject<GodChallengeGameData>>();
            if(selectAnObject != null)
            {
                OnGodChallengeHovered.Trigger(selectAnObject.SelectedObject, over);
            }
        }

        private void Reload()
        {
            int cloneIdx = 0;
            foreach (var challenge in Game.CustomGameDataLookup.GetAllGodChallenges())
            {
                // A filter type of None means no type filter. Otherwise only challenges whose type
                // matches m_type pass.
                if(m_type != GodChallengeType.None && challenge.Type != m_type)
                {
                    continue;
                }

                // This is a direct comparison, so while m_excludeType is left at None, any
                // challenge whose own Type is None is skipped.
                if(challenge.Type == m_excludeType)
                {
                    continue;
                }

                if (!m_onlySelected || GameState.Option.EnabledGodChallenges.Contains(challenge))
                {
                    // cloneIdx counts only the challenges that pass, so clones are packed in
                    // order. For example, if two of five challenges pass, they fill clones 0 and
                    // 1.
                    var toggle = this.ActivateClone<ISelectAnObjectMutable<GodChallengeGameData>>(cloneIdx++);
                    toggle.SelectedObject = challenge;
                }            
            }

            // Receives the number of clones filled, after every shown clone has been assigned its
            // challenge.
            this.Populate(cloneIdx);
        }
    }
}
