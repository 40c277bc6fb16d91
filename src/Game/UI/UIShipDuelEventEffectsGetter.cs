/*
 * Writes either the per-turn or the on-resolution effects text of the selected ship duel event
 * into the attached TextMeshPro label. The header object is shown only while that text is
 * non-empty.
 */
using System;
using JetBrains.Annotations;
using TMPro;

namespace Game.UI
{
    [UsedImplicitly]
    [Serializable]
    [UnityEngine.RequireComponent(typeof(TextMeshPro))]
    public class UIShipDuelEventEffectsGetter : UIParentSelectorListener<ShipDuelEventInstance>
    {
        [UnityEngine.SerializeField] private UnityEngine.GameObject m_header;
        /// <summary>
        /// Chooses which of the event data's two effect strings is shown.
        /// </summary>
        [UnityEngine.SerializeField] private EffectType m_effectType;

        public enum EffectType
        {
            PerTurn,
            OnResolution,
        }

        private TextMeshPro m_label;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_label = GetComponent<TextMeshPro>();
        }

        protected override void NotifySelectionChanged(ShipDuelEventInstance selection)
        {
            base.NotifySelectionChanged(selection);

            if (selection != null)
            {
                switch (m_effectType)
                {
                    case EffectType.PerTurn:
                        m_label.text = selection.EventData.GetPerRoundEffectsString(selection);
                        break;
                    case EffectType.OnResolution:
                        m_label.text = selection.EventData.GetOnResolveEffectsString(selection);
                        break;
                    default:
                        // An enum value outside the two members throws instead of leaving the
                        // previous text in place.
                        throw new NotImplementedException("EffectType '" + m_effectType.ToString() + "'.");
                }
            }
            else
            {
                m_label.text = string.Empty;
            }

            // Runs on both branches, so clearing the selection also hides the header.
            m_header.SetActive(!string.IsNullOrEmpty(m_label.text));
        }
    }
}
