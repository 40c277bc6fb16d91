/*
 * Colours conversation text. A speaker's colour comes from its NPCAppearance or ColorAppearance,
 * is raised to a minimum brightness and is optionally lightened toward white. ProcessSpeakerText
 * prefixes a coloured speaker name and expands the speech tags. It then walks the text, tracking
 * nested quote marks on a stack and switching between a quoted colour tag and a descriptive colour
 * tag. Markup between angle brackets is copied unchanged and is never read as quote marks.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using Game.GameData;

namespace Game.UI
{
    public static class ConversationUtilities
    {
        /// <summary>
        /// Opening and closing marks are stored as pairs at even and odd indexes. A closing mark
        /// ends a quote only when the top of the stack is its paired opener. A mark that can both
        /// open and close, such as the straight double quote, closes when its opener is on top and
        /// opens a new quote otherwise.
        /// </summary>
        private static char[] m_QuotePairs = 
        {
            '"', '"',
            '“', '”',
            '„', '“',
            '„', '”',
            '«', '»',
            '»', '«',
            '슻', '슫',

            '「', '」',
            '『', '』',
            '‹', '›',
            '‚', '‘',
            '‘', '’'
        };

        public static Color GetColor(GameObject speaker, float lightenRatio = 0f)
        {
            Color mainColor = UIGlobalColor.Instance.NoAppearanceColor;
            if (speaker != null)
            {
                NPCAppearance appearance = speaker.GetComponent<NPCAppearance>();
                if (appearance)
                {
                    mainColor = appearance.primaryColor;
                }
                else
                {
                    ColorAppearance colorizer = speaker.GetComponent<ColorAppearance>();
                    if (colorizer)
                    {
                        mainColor = colorizer.PrimaryColor;
                    }
                }
            }

            float h, s, v;
            Color.RGBToHSV(mainColor, out h, out s, out v);
            // Dark colours are raised to brightness 0.7 with hue and saturation kept, so pure red
            // at brightness 0.4, which is (0.4, 0, 0), becomes (0.7, 0, 0).
            if (v < 0.7f)
            {
                mainColor = Color.HSVToRGB(h, s, 0.7f);
            }

            if (lightenRatio > 0f)
            {
                // Each channel moves the given fraction of the way toward 1, so with a ratio of
                // 0.5 a channel of 0.7 becomes 1 - 0.5 * 0.3 = 0.85. Alpha is left as it is.
                float darkenRatio = 1f - lightenRatio;

                mainColor.r = 1f - darkenRatio * (1f - mainColor.r);
                mainColor.b = 1f - darkenRatio * (1f - mainColor.b);
                mainColor.g = 1f - darkenRatio * (1f - mainColor.g);
            }

            return mainColor;
        }

        public static Color GetColorOverrideAlpha(GameObject speaker, float lightenRatio, float alphaRatio)
        {
            Color ret = GetColor(speaker, lightenRatio);
            // Alpha is scaled rather than replaced, so an alphaRatio of 0.5 halves whatever alpha
            // GetColor produced.
            ret.a = ret.a * alphaRatio;
            return ret;
        }

        public static Color GetConversationSpeakerColor(GameObject speaker)
        {
            return GetColor(speaker, 0.0f);
        }

        public static string ProcessGenericText(string text, Color quotedTextColor)
        {
            // <ispeech> opens italics and then the quoted colour, and </ispeech> closes them in
            // reverse order, so the tags nest.
            text = text.Replace("<ispeech>", "<i>" + TextTagging.CreateColorTag(quotedTextColor));
            text = text.Replace("</ispeech>", "</color></i>");
            return text;
        }

        public static string ProcessSpeakerText(string text, GameObject speaker, Color quotedTextColor, Color descriptiveTextColor, bool includeName)
        {
            // Speaker name prefix
            string prefix = speaker == null || !includeName ? string.Empty : CharacterStatsUtility.Name(speaker);
            StringBuilder sb = new StringBuilder(text.Length);
            string prefixStr = string.Empty;

            if (!string.IsNullOrEmpty(prefix))
            {
                // The string table entry is appended after the name and coloured with it.
                string postfix = GuiStringTable.GetText(1883);
                Color c = ConversationUtilities.GetConversationSpeakerColor(speaker);
                prefixStr = TextTagging.ColorizeText(prefix + postfix, c);
            }

            string quotedStr = TextTagging.CreateColorTag(quotedTextColor);
            string descriptiveStr = TextTagging.CreateColorTag(descriptiveTextColor);

            // Speech tags are expanded first, so the scan below sees them as ordinary markup and
            // skips them.
            text = ProcessGenericText(text, quotedTextColor);

            // Everything before the first quote mark uses the descriptive colour. For example, He
            // said "hi". becomes descriptive tag, He said, quoted tag, "hi", descriptive tag, then
            // the full stop.
            sb.Append(descriptiveStr);

            Stack<char> quoted = new Stack<char>();
            bool inTag = false;
            // Characters from '<' through the matching '>' are excluded from quote matching but
            // are still copied.
            for (int i = 0; i < text.Length; ++i)
            {
                if (inTag)
                {
                    if (text[i] == '>')
                    {
                        inTag = false;
                    }
                }
                else
                {
                    if (text[i] == '<')
                    {
                        inTag = true;
                    }
                }

                bool quote = false;
                bool popQuote = false;
                if (!inTag)
                {
                    for (int j = 0; j < m_QuotePairs.Length; j += 2)
                    {
                        if (text[i] == m_QuotePairs[j])
                        {
                            quote = true;
                        }
                        if (text[i] == m_QuotePairs[j + 1] && quoted.Count > 0 && quoted.Peek() == m_QuotePairs[j])
                        {
                            quote = true;
                            popQuote = true;
                        }
                    }
                }

                if (quote)
                {
                    if (popQuote)
                    {
                        quoted.Pop();
                        // The closing mark is written before switching back, so it keeps the
                        // quoted colour. The descriptive colour returns only when the outermost
                        // quote closes.
                        sb.Append(text[i]);

                        if (quoted.Count == 0)
                        {
                            sb.Append(descriptiveStr);
                        }
                    }
                    else
                    {
                        // Every opener, nested or not, emits a fresh quoted colour tag before the
                        // mark itself, so the mark is coloured as speech.
                        quoted.Push(text[i]);
                        if (quoted.Count > 0)
                        {
                            sb.Append(quotedStr);
                        }
                        sb.Append(text[i]);
                    }
                }
                else if (text[i] == '\n')
                {
                    // A line break inside a quote collapses the nesting to the outermost opener.
                    // If the text ends here, or the next line starts with an opening mark, the
                    // stack is emptied and a quoted tag is written. The next paragraph's opener
                    // then starts a fresh outer quote instead of a nested one.
                    if (quoted.Count > 0)
                    {
                        while (quoted.Count > 1)
                        {
                            quoted.Pop();
                        }

                        if (i == text.Length - 1)
                        {
                            quoted.Clear();
                            sb.Append(quotedStr);
                        }
                        else
                        {
                            for (int j = 0; j < m_QuotePairs.Length; j += 2)
                            {
                                if (text[i + 1] == m_QuotePairs[j])
                                {
                                    quoted.Clear();
                                    sb.Append(quotedStr);
                                    break;
                                }
                            }
                        }
                    }
                    sb.Append(text[i]);
                }
                else
                {
                    sb.Append(text[i]);
                }
            }

            sb.Append("</color>");

            // The name prefix sits outside the descriptive span and carries its own colour tag.
            return prefixStr + sb.ToString();
        }
    }
}
