/*
 * Replaces runs of code points in a zero-terminated int buffer with single ligature glyphs. A
 * mapping applies when it is not discretionary or ligatures are enabled, when the font has its
 * target glyph, and when its From text matches at position i. The first mapping in array order
 * that passes wins, so array order decides between overlapping sequences.
 */
using System;
using UnityEngine;

namespace Game
{
    public class FontLigatures : ScriptableObject
    {
        [Serializable]
        public class Mapping
        {
            public string From;
            public int To;
            public bool Discretionary;
            private string m_ToString;

            /// <summary>
            /// Compares From against the buffer one character at a time, starting at i; running
            /// past the end fails, and an empty From never matches.
            /// </summary>
            public bool Matches(int[] buffer, int i)
            {
                if (string.IsNullOrEmpty(From))
                {
                    return false;
                }
                for (int j = 0; j < From.Length; j++)
                {
                    int iPlusJ = i + j;
                    if (iPlusJ >= buffer.Length || buffer[iPlusJ] != From[j])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Built on first use and cached.
            /// </summary>
            public string ToCharAsString
            {
                get
                {
                    if (m_ToString == null)
                    {
                        m_ToString = ((char)To).ToString();
                    }

                    return m_ToString;
                }
            }
        }

        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("Mappings")]
        private Mapping[] m_mappings;

        public int TryReplaceLigature(TMPro.TMP_FontAsset font, int[] buffer, ref int i)
        {
            bool ligaturesEnabled = LigaturesEnabled;
            foreach (Mapping mapping in m_mappings)
            {
                if ((ligaturesEnabled) || (!mapping.Discretionary))
                {
                    if (font.HasCharacter(mapping.To))
                    {
                        if (mapping.Matches(buffer, i))
                        {
                            buffer[i] = mapping.To;

                            // Closes the gap left by the consumed characters by shifting the rest
                            // left by From.Length - 1, up to the terminator; a source index past
                            // the end writes 0 instead. Example: f,f,i,x,0 with From "ffi" becomes
                            // lig,x,0 in positions 0 to 2.
                            for (int j = i + 1; j < buffer.Length && buffer[j] != 0; j++)
                            {
                                int from = j + mapping.From.Length - 1;
                                if (from >= buffer.Length)
                                {
                                    buffer[j] = 0;
                                    break;
                                }
                                else
                                {
                                    buffer[j] = buffer[from];

                                    if (buffer[j] == 0)
                                    {
                                        break;
                                    }
                                }
                            }

                            break; // exit the loop since we found and replaced a match
                        }
                    }
                }
            }
            
            // The code point now at i: the ligature after a match, otherwise the unchanged code
            // point.
            return buffer[i];
        }

        /// <summary>
        /// Also true outside play mode and when no options object exists, so editor previews show
        /// every ligature.
        /// </summary>
        public static bool LigaturesEnabled { get { return GameState.Option == null || GameState.Option.GetOption(GameOption.BoolOption.LIGATURES) || !Application.isPlaying; } }
    }
}
