/*
 * Shows the selected character's status effects as a row of icon clones. The row is filtered by
 * m_content and capped at IconCollapseThreshold, and a More marker stands for the rest.
 * NotifySelectionChanged moves the add and clear event subscriptions to the new character and
 * reloads. Those events reload again while the strip is active, and enabling it reloads to catch
 * up. Hovering the collider opens one tooltip for every displayable bundle, and a reload while
 * that tooltip is open refreshes it.
 */
using Game;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIStatusEffectStrip : UIParentSelectorListenerPopulator<CharacterStats>
    {
        /// <summary>
        /// Filter applied by ShowBundle: All keeps every bundle shown in the party bar, Injuries
        /// keeps only injuries, NotInjuries drops them, and RelevantOnRest keeps bundles flagged as
        /// relevant on rest.
        /// </summary>
        public enum Content
        {
            All,
            Injuries,
            NotInjuries,
            RelevantOnRest,
        }

        [Tooltip("The max number of icons that can be displayed before extras get collapsed into the \"More\" icon.")]
        public int               IconCollapseThreshold = 6;

        [Tooltip("If set, the strip will only show status effects that are injuries.")]
        [SerializeField] Content m_content = Content.All;

        /// <summary>
        /// Character whose StatusEffectManager events are subscribed, kept so Unsubscribe can
        /// detach from it after the selection changes.
        /// </summary>
        CharacterStats           m_loadedCharacter;

        [SerializeField] Collider m_collider;
        public UISprite          More;
        /// <summary>
        /// True while the pointer is over m_collider, so Reload can rebuild the open tooltip.
        /// </summary>
        bool                     m_tooltipActive;

        protected override void OnyxStart()
        {
            base.OnyxStart();
            UIEventListener.Get(m_collider).onTooltip += OnColliderTooltip;
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Reload();
        }
        
        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            UIBaseTooltip.GlobalHide();
        }

        protected override void OnyxDestroy()
        {
            Unsubscribe();
            base.OnyxDestroy();
        }

        void OnColliderTooltip(GameObject sender, bool over)
        {
            m_tooltipActive = over;

            if (over)
                ShowTooltip();
            else
                UIBaseTooltip.GlobalHide();
        }

        /// <summary>
        /// True when the bundle is visible in the party bar and passes the m_content filter; Reload
        /// and ShowTooltip both use it, so the icons and the tooltip agree.
        /// </summary>
        bool ShowBundle(StatusEffectBundle bundle)
        {
            if (!bundle.GetShowInUI(StatusEffectFormatMode.PartyBar, true))
                return false;

            if (m_content == Content.RelevantOnRest && !bundle.IsRelevantOnRest)
                return false;

            if (m_content == Content.Injuries && !bundle.IsInjury)
                return false;

            if (m_content == Content.NotInjuries && bundle.IsInjury)
                return false;

            return true;
        }

        void ShowTooltip()
        {
            if (m_clones.Count > 0 && ParentSelector.SelectedObject)
            {
                // Two passes over the same list: the first counts displayable bundles so the array
                // is sized exactly, and the second fills it. Unlike Reload, this does not stop at
                // IconCollapseThreshold, so collapsed effects still appear in the tooltip.
                int displayableBundleCount = 0;

                for (int i = 0; i < ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles.Count; i++)
                {
                    StatusEffectBundle bundle = ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles[i];

                    if (ShowBundle(bundle))
                        displayableBundleCount++;
                }

                if (displayableBundleCount == 0)
                    return;

                StatusEffectBundle[] bundles = new StatusEffectBundle[displayableBundleCount];
                displayableBundleCount = 0;

                for (int i = 0; i < ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles.Count; i++)
                {
                    StatusEffectBundle bundle = ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles[i];

                    if (ShowBundle(bundle))
                        bundles[displayableBundleCount++] = bundle;
                }

                UIAbilityTooltip.GlobalShow(m_clones[0].GetComponent<UIWidget>(), 24, bundles);
            }
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            // Detach from the previous character before replacing it, or its effect changes would
            // keep reloading this strip.
            Unsubscribe();
            m_loadedCharacter = selection;
            Reload();

            if (m_loadedCharacter != null)
            {
                m_loadedCharacter.StatusEffectManager.OnAddStatusEffect += OnStatusEffectsChanged;
                m_loadedCharacter.StatusEffectManager.OnClearStatusEffect += OnStatusEffectsChanged;
            }
        }

        void Unsubscribe()
        {
            if (m_loadedCharacter != null)
            {
                m_loadedCharacter.StatusEffectManager.OnAddStatusEffect -= OnStatusEffectsChanged;
                m_loadedCharacter.StatusEffectManager.OnClearStatusEffect -= OnStatusEffectsChanged;
            }
        }

        void OnStatusEffectsChanged(StatusEffectManager sender, StatusEffectInstance statusEffect)
        {
            // Changes are ignored while inactive; OnyxEnable reloads when the strip comes back.
            if (isActiveAndEnabled)
                Reload();
        }

        void Reload()
        {
            int displayCount = 0;
            bool hasMore = false;

            if (ParentSelector.SelectedObject)
            {
                // displayableBundleCount gates the threshold and displayCount indexes the clone to
                // activate, and the two advance together. With a threshold of 6 and 8 displayable
                // bundles, six clones are loaded and the seventh sets hasMore and ends the loop.
                for (int i = 0, displayableBundleCount = 0; i < ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles.Count; i++)
                {
                    StatusEffectBundle bundle = ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles[i];

                    if (bundle == null)
                        continue;

                    if (!ShowBundle(bundle))
                        continue;

                    if (displayableBundleCount >= IconCollapseThreshold)
                    {
                        hasMore = true;
                        break;
                    }

                    displayableBundleCount++;

                    GameObject clone = ActivateClone(displayCount);
                    UIStatusEffectIcon icon = clone.GetComponent<UIStatusEffectIcon>();

                    if (icon)
                        icon.LoadBundle(bundle);
                    else
                        Debug.LogError("UIStatusEffectStrip root object is not a UIStatusEffectIcon", this);

                    displayCount++;
                }
            }

            // Gets the number of icons just loaded, which is zero when nothing is selected.
            Populate(displayCount);

            if (More)
            {
                if (hasMore)
                    More.gameObject.SetActive(true);
                else
                    More.gameObject.SetActive(false);
            }

            // Keeps an open tooltip in step with the new list.
            if (m_tooltipActive)
                ShowTooltip();
        }
    }
}
