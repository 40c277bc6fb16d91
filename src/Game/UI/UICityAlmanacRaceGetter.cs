/*
 * Shows one race entry of a city almanac as its display name and its share of a total, formatted
 * as a percent, for example ratio 3 with total 12 gives the percent text for 0.25. Set stores the
 * entry and the total and redraws, and enabling redraws too. A null entry clears the label.
 */
namespace Game.UI
{
    using UnityEngine;
    using TMPro;
    using Game.GameData;
    using Onyx;

    public class UICityAlmanacRaceGetter : OnyxBehavior
    {
        [SerializeField]
        private TextMeshPro m_label;

        private CityAlmanacRatioEntry m_entry;
        private float m_total;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            UpdateLabel();
        }

        public void Set(CityAlmanacRatioEntry entry, float total)
        {
            m_entry = entry;
            m_total = total;
            UpdateLabel();
        }

        void UpdateLabel()
        {
            if (m_entry == null)
            {
                m_label.text = string.Empty;
                return;
            }
            else
            {
                m_label.text = m_entry.GetDisplayName() + " - " + TextUtils.RatioAsPercent(m_entry.Ratio/m_total);
            }
        }
    }
}
