/*
 * Shifts this object vertically according to the current language and tells the text component how
 * much left margin to reserve beside the parent UICapitularLabel's letter. Awake records the
 * starting local Y and asks a TMP_Text on the same object to find its margin shaper. Each enable
 * re-applies the language offset from that stored Y. GetShapedMargins takes a baseline and returns
 * either (width, 0) or zero, based on the label's bounds scaled per character set.
 */
using UnityEngine;
using TMPro;
using Onyx;

namespace Game.UI
{
    public class CapitularMarginShaper : OnyxBehavior, MarginShaper
    {
        UICapitularLabel m_parent;
        Bounds m_capitularBounds;

        /// <summary>
        /// Local Y captured once in Awake. Offsets are always computed from it, so repeated enables
        /// replace the shift instead of adding to it.
        /// </summary>
        float m_startingY;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_startingY = this.transform.localPosition.y;

            var marginSemihighlight = GetComponent<TMP_Text>();
            // The margin shaper lookup only runs when a TMP_Text sits on the same object.
            if (marginSemihighlight != null)
                marginSemihighlight.FindMarginShaper();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            UpdateLanguageOffset();
        }

        private void UpdateLanguageOffset()
        {
            if (m_parent == null)
            {
                m_parent = GetComponentInParent<UICapitularLabel>();
            }

            // Capitulars are offset for cyrillic only
            if (StringTableManager.CurrentLanguage != null && StringTableManager.CurrentLanguage.Charset == Language.CharacterSet.Cyrillic)
            {
                Vector3 p = transform.localPosition;
                // Example: a capital label 40 units tall gives 40 * 0.15 = 6, so the object sits 6
                // units below its starting Y.
                p.y = m_startingY - (m_parent.CapitalLabel.GetSize().y*0.15f);
                transform.localPosition = p;
            }
            else
            {
                // Every other charset, and a null language, restores the starting Y, which undoes
                // any earlier Cyrillic shift.
                Vector3 p = transform.localPosition;
                p.y = m_startingY;
                transform.localPosition = p;
            }
        }

        public Vector2 GetShapedMargins(float baseline)
        {
            if (m_parent == null)
            {
                m_parent = GetComponentInParent<UICapitularLabel>();
            }

            // Bounds fall back from the capital label to the lower label, then to empty bounds,
            // whose zero size makes the descent and width below zero.
            if (m_parent.CapitalLabel)
                m_capitularBounds = m_parent.CapitalLabel.GetBounds();
            else if (m_parent.LowerLabel)
                m_capitularBounds = m_parent.LowerLabel.GetBounds();
            else
                m_capitularBounds = new Bounds();

            float descent = m_capitularBounds.size.y;

            // Descent is the part of the bounds height that lines may sit within. It is two thirds
            // for Latin or no language, half for Cyrillic and 0.8 for Hangul; any other charset
            // uses the full height.
            if (StringTableManager.CurrentLanguage == null || StringTableManager.CurrentLanguage.Charset == Language.CharacterSet.Latin)
            {
                descent *= 0.66f;
            }
            else if (StringTableManager.CurrentLanguage.Charset == Language.CharacterSet.Cyrillic)
            {
                descent *= 0.5f;
            }
            else if (StringTableManager.CurrentLanguage.Charset == Language.CharacterSet.Hangul)
            {
                descent *= 0.8f;
            }

            // check to ensure the baseline is in a position to support our capitulars size without bleeding on other lines.
            // has to be negated because its asking about the height of a part of the first line, which by necessity has no 
            // height above the cap height, and thus is relying on the decent of the next line.
            if (-baseline <= descent)
            {
                // Example: a bounds height of 60 in Latin gives a descent of 39.6. A baseline of
                // -30 passes (30 <= 39.6) and reserves the width, while -45 returns zero.
                float width = m_capitularBounds.size.x;

                if (m_parent.CapitalLabel)
                {
                    bool isIlluminated = false;
                    // Only the first character's font is checked, and an illuminated font widens
                    // the margin by 6 units.
                    if (m_parent.CapitalLabel.textInfo.characterCount > 0)
                    {
                        TMP_FontAsset font = m_parent.CapitalLabel.textInfo.characterInfo[0].fontAsset;
                        isIlluminated = font && font.IsIlluminated;
                    }

                    if (isIlluminated)
                        width += 6;
                }

                return new Vector2(width, 0f);
            }

            return Vector2.zero;
        }
    }
}
