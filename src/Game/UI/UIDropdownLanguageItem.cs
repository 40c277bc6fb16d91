/*
 * Dropdown entry that shows a language in a font able to draw that language's script. Each time
 * its content changes, it finds the child UIDynamicFontSize on first use and picks an override
 * font from the language's character set. It also sets the entry's vertical offset for that set,
 * then calls UIDynamicFontSize.Guarantee with the updated component.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIDropdownLanguageItem : UIDropdownItem
    {
        private UIDynamicFontSize m_fontSize;

        public override void NotifyContentChanged()
        {
            // The font component is found once, on the first content change, and kept after that.
            if(this.m_fontSize == null) this.m_fontSize = base.GetComponentInChildren<UIDynamicFontSize>();
            
            // Content that is not a Language leaves the font and position unchanged.
            var lang = m_content as Language;
            if (lang != null)
            {
                switch (lang.Charset)
                {
                    case Language.CharacterSet.Latin:
                        m_fontSize.SetOverrideFont(UIDynamicFontManager.FontClass.EspinosaRegular);
                        // Latin and Cyrillic reset y to 0, so an entry that showed Hangul or Hanzi
                        // before loses its -5 offset.
                        transform.localPosition = new Vector3(transform.localPosition.x, 0.0f, transform.localPosition.z);
                        UIDynamicFontSize.Guarantee(m_fontSize);
                        break;

                    case Language.CharacterSet.Cyrillic:
                        m_fontSize.SetOverrideFont(UIDynamicFontManager.FontClass.CyrillicReplacement);
                        transform.localPosition = new Vector3(transform.localPosition.x, 0.0f, transform.localPosition.z);
                        UIDynamicFontSize.Guarantee(m_fontSize);
                        break;

                    case Language.CharacterSet.Hangul:
                        m_fontSize.SetOverrideFont(UIDynamicFontManager.FontClass.HangulReplacement);
                        // Hangul and Hanzi entries sit 5 units lower.
                        transform.localPosition = new Vector3( transform.localPosition.x, -5.0f, transform.localPosition.z );
                        UIDynamicFontSize.Guarantee(m_fontSize);
                        break;

                    case Language.CharacterSet.Hanzi:
                        m_fontSize.SetOverrideFont(UIDynamicFontManager.FontClass.HanziReplacement);
                        transform.localPosition = new Vector3( transform.localPosition.x, -5.0f, transform.localPosition.z );
                        UIDynamicFontSize.Guarantee(m_fontSize);
                        break;

                    // Any other character set keeps the font and position left by earlier content.
                    default:
                        break;
                }
            }
        }
    }
}
