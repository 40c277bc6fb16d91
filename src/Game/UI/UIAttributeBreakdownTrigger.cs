/*
 * Shows how the selected character's selected attribute value is built up, as a hover tooltip and,
 * if enabled, as an examine window on click. The base class supplies the parent character
 * selector. FindParent adds the nearest parent attribute selector, so it must run before any hover
 * or click. Both paths go through GetBreakdown, which builds a fresh StatBreakdown each time. The
 * tooltip anchor widget is found lazily from the serialized GameObject, and disabling the trigger
 * hides the shared tooltip.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Shows a breakdown tooltip of the selected attribute when tooltipped or clicked.")]
    public class UIAttributeBreakdownTrigger : UIParentCharacterSelectorListener, IParentDependentBehaviour
    {
        // -- Fields --
        [SerializeField, Tooltip("The widget to anchor the tooltip to.")]
        private GameObject m_widgetGameObject;

        [SerializeField, Tooltip("Shows a description window on click")]
        private Boolean m_showOnclick;

        private IUIWidget m_widget;

        private ISelectAnObject<AttributeGameData> m_attributeSelector;

        // -- Methods --
        public override void FindParent()
        {
            base.FindParent();
            m_attributeSelector = UIWindowManager.FindParentISelectAnObject<AttributeGameData>(transform);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            // Without this, a tooltip opened by this trigger would stay on screen after the
            // trigger is disabled.
            UIBaseTooltip.GlobalHide();
        }

        private void OnClick()
        {
            // Hover always works; only the click path depends on this serialized flag.
            if (m_showOnclick == true)
            {
                UIItemInspectManager.Examine(GetBreakdown(), ParentInstanceSelector.SelectedObject.gameObject, false);
            }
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
                    // A destroyed Unity widget still leaves the interface reference non-null, so
                    // it is cast to Component to use Unity's destroyed-object null check, and then
                    // looked up again.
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
            var t_breakdown = new StatBreakdown(m_attributeSelector.SelectedObject);
            // The same breakdown object is handed to CalculateAttribute, with the attribute cast
            // to AttributeType, and the returned value is stored as its Total.
            t_breakdown.Total = t_character.CalculateAttribute((AttributeType)m_attributeSelector.SelectedObject, t_breakdown);

            return t_breakdown;
        }
    }
}
