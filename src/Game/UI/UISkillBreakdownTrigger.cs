/*
 * Shows how the selected character's selected skill value is built up, both as a hover tooltip and
 * as an examine window on click. The character comes from the parent character selector held by
 * the base class. The skill comes from the nearest parent skill selector found in FindParent,
 * which must run first. Both paths rebuild a StatBreakdown through GetBreakdown, and the tooltip
 * is anchored to a lazily found widget.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Shows a breakdown tooltip of the selected skill when tooltipped or clicked.")]
    public class UISkillBreakdownTrigger : UIParentCharacterSelectorListener, IParentDependentBehaviour
    {
        // -- Fields --
        [SerializeField, Tooltip("The widget to anchor the tooltip to.")]
        private GameObject m_widgetGameObject;

        private IUIWidget m_widget;

        private ISelectAnObject<SkillGameData> m_skillSelector;

        // -- Methods --
        public override void FindParent()
        {
            base.FindParent();
            m_skillSelector = UIWindowManager.FindParentISelectAnObject<SkillGameData>(transform);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            UIBaseTooltip.GlobalHide();
        }

        private void OnClick()
        {
            // Unlike the attribute trigger, no setting gates the click, so clicking always opens
            // the examine window.
            UIItemInspectManager.Examine(GetBreakdown(), ParentInstanceSelector.SelectedObject.gameObject, false);
        }

        private void OnTooltip(Boolean t_over)
        {
            if (t_over == false)
            {
                UIBaseTooltip.GlobalHide();
            }
            else
            {
                var t_breakdown = GetBreakdown();
                if (t_breakdown != null)
                {
                    // The Component cast catches a widget that Unity has destroyed even though the
                    // interface reference is still set, and the widget is then looked up again.
                    if (m_widget == null || m_widget as Component == null)
                    {
                        m_widget = m_widgetGameObject.GetComponentInChildren<IUIWidget>();
                    }

                    UIAbilityTooltip.GlobalShow(m_widget, new IAbilityTooltipContent[] {t_breakdown});
                }
            }
        }

        private StatBreakdown GetBreakdown()
        {
            var t_character = ParentInstanceSelector.SelectedObject;
            var t_breakdown = new StatBreakdown(m_skillSelector.SelectedObject);
            // The skill data goes to CalculateSkill as is, without a cast, and the result becomes
            // Total.
            t_breakdown.Total = t_character.CalculateSkill(m_skillSelector.SelectedObject, t_breakdown);

            return t_breakdown;
        }
    }
}
