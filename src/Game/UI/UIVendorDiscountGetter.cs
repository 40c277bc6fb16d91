/*
 * Writes the selected vendor's sell or room rate into the attached label as a formatted, coloured
 * percentage, and clears the label when no vendor is selected.
 */
using System;
using Game.GameData;
using JetBrains.Annotations;
using TMPro;

namespace Game.UI
{
    [UsedImplicitly]
    [ClassTooltip("Component that populates the attached label with the selected vendor's purchase discount rate.")]
    [Serializable]
    public class UIVendorDiscountGetter : UIParentSelectorListener<Vendor>
    {
        private TextMeshPro m_label;
        /// <summary>
        /// Picks which multiplier is shown; Buy throws NotImplementedException as soon as a vendor
        /// is selected.
        /// </summary>
        [UnityEngine.SerializeField] private Mode m_mode = Mode.Sell;
        [UnityEngine.SerializeField] private ColorblindColor m_positiveColor = new ColorblindColor(UnityEngine.Color.black, UnityEngine.Color.black);
        [UnityEngine.SerializeField] private ColorblindColor m_negativeColor = new ColorblindColor(UnityEngine.Color.black, UnityEngine.Color.black);

        public enum Mode
        {
            Buy,
            Sell,
            Rooms,
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_label = GetComponent<TextMeshPro>();
        }

        protected override void NotifySelectionChanged(Vendor selection)
        {
            base.NotifySelectionChanged(selection);

            if (selection != null)
            {
                VendorRatesGameData rates = selection.GetRates();

                switch (m_mode)
                {
                    case Mode.Buy:
                        {
                            throw new NotImplementedException();
                        }

                    case Mode.Sell:
                        {
                            // Sell and Rooms share format entry 2586 and differ only in the label
                            // entry and in the multiplier passed.
                            m_label.text = GuiStringTable.Format(2586, GuiStringTable.GetText(3554), GetBonusString(rates.SellMultiplier));
                            break;
                        }

                    case Mode.Rooms:
                        {
                            m_label.text = GuiStringTable.Format(2586, GuiStringTable.GetText(3555), GetBonusString(rates.InnMultiplier));
                            break;
                        }

                    default:
                        {
                            throw new NotImplementedException();
                        }
                }
            }
            else
            {
                m_label.text = string.Empty;
            }
        }

        private string GetBonusString(float multiplier)
        {
            // A multiplier of exactly 1 is white, above 1 takes the negative colour and below 1
            // the positive one; for example, 1.2 is coloured negative and 0.8 positive.
            UnityEngine.Color color = multiplier == 1f ? UnityEngine.Color.white : multiplier > 1f ? m_negativeColor.Get() : m_positiveColor.Get();

            // TextUtils turns the multiplier into percent-bonus text before it is colourised.
            return TextTagging.ColorizeText(TextUtils.MultiplierAsPercentBonus(multiplier), color);
        }
    }
}
