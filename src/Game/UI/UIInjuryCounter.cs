/*
 * Shows the selected character's injury count as a row of lit and unlit UIInjuryIcon children,
 * with a tooltip listing the injury status effects. When the selection changes, the previous
 * character's status-effect events are removed, the new one's are added, and the row reloads.
 * Status-effect changes reload it only while the counter is enabled, and OnyxEnable reloads it to
 * catch up. If the tooltip is open when the row reloads, the tooltip is rebuilt too.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIInjuryCounter : UIParentSelectorListener<CharacterStats>
    {
        private UIInjuryIcon[] m_indicators;
        /// <summary>
        /// This is set by hover on the collider, so that Reload knows whether to rebuild the
        /// tooltip.
        /// </summary>
        private bool m_tooltipActive;
        /// <summary>
        /// Tracked separately so that Unsubscribe can detach from the character loaded before the
        /// selection changed.
        /// </summary>
        private CharacterStats m_loadedCharacter;

        [SerializeField]
        private Collider m_collider;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_indicators = GetComponentsInChildren<UIInjuryIcon>();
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

        private void OnColliderTooltip(GameObject sender, bool over)
        {
            m_tooltipActive = over;
            if(over)
            {
                ShowTooltip();
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        private bool ShowBundle(StatusEffectBundle bundle)
        {
            // A bundle counts only if it is an injury and is shown in the party-bar format.
            return bundle.GetShowInUI(StatusEffectFormatMode.PartyBar, true) && bundle.IsInjury;
        }

        private void ShowTooltip()
        {
            // Two passes are made over the bundles: the first counts them, so the array can be
            // sized exactly, and the second fills it. With zero matches no tooltip is shown.
            int count = 0;
            for (int i = 0; i < ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles.Count; i++)
            {
                var bundle = ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles[i];
                if (ShowBundle(bundle))
                {
                    count++;
                }
            }

            if (count == 0)
            {
                UIBaseTooltip.GlobalHide();
                return;
            }

            StatusEffectBundle[] bundles = new StatusEffectBundle[count];

            count = 0;
            for (int i = 0; i < ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles.Count; ++i)
            {
                var bundle = ParentSelector.SelectedObject.StatusEffectManager.StatusEffectBundles[i];
                if (ShowBundle(bundle))
                {
                    bundles[count++] = bundle;
                }
            }

            UIAbilityTooltip.GlobalShow(GetTooltipAnchor(), 24, bundles);
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            // The old character must be detached before m_loadedCharacter is replaced, or its
            // events would keep calling this counter.
            Unsubscribe();
            m_loadedCharacter = selection;
            Reload();
            if (m_loadedCharacter != null)
            {
                m_loadedCharacter.StatusEffectManager.OnAddStatusEffect += OnStatusEffectsChanged;
                m_loadedCharacter.StatusEffectManager.OnClearStatusEffect += OnStatusEffectsChanged;
            }
        }

        private void Unsubscribe()
        {
            if (m_loadedCharacter != null)
            {
                m_loadedCharacter.StatusEffectManager.OnAddStatusEffect -= OnStatusEffectsChanged;
                m_loadedCharacter.StatusEffectManager.OnClearStatusEffect -= OnStatusEffectsChanged;
            }
        }

        private void OnStatusEffectsChanged(StatusEffectManager sender, StatusEffectInstance statusEffect)
        {
            // Events can arrive while the counter is disabled. Those are skipped, and OnyxEnable
            // reloads the row instead.
            if(isActiveAndEnabled)
            {
                Reload();
            }
        }

        public void Reload()
        {
            int count = 0;
            // The injury count comes from the Health component of the selected object. Without one
            // the count stays 0 and every icon is unlit.
            Health health = ComponentUtils.GetComponent<Health>(ParentSelector.SelectedObject);
            if(health != null)
            {
                count = health.CountInjuries();
            }

            if(m_indicators != null)
            {
                for(int i = 0; i < m_indicators.Length; i++)
                {
                    // The first count icons are lit. For example, with four icons and two
                    // injuries, icons 0 and 1 are lit and 2 and 3 are unlit. A count above the
                    // icon total lights them all.
                    m_indicators[i].RefreshIcon(i < count);
                }
            }

            if(m_tooltipActive)
            {
                ShowTooltip();
            }
        }

        public UIWidget GetTooltipAnchor()
        {
            // The tooltip is anchored to the first icon's lit sprite. Without icons this returns
            // null.
            if (m_indicators != null && m_indicators.Length > 0)
            {
                return m_indicators[0].ActiveIcon;
            }
            return null;
        }
    }
}
