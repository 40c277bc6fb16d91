/*
 * Loads glossary entry data lazily and turns it into a list of auto-link terms sorted longest
 * first. It then rewrites text so that matched terms are wrapped in glossary links. BuildEntries
 * runs on awake, again on every language change (which also clears the result cache), and from
 * AddUrlTags if the list is still empty. AddUrlTags scans the text one character at a time. It
 * skips existing links and the inside of tags, honours nested <g>/<xg> scopes, and matches terms
 * only at word boundaries, optionally caching results per text and params. Other helpers look up
 * entries by GUID or debug name, follow one redirect, fill in roll-threshold placeholders and
 * strip glossary links again.
 */
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class Glossary : OnyxBehavior
    {

        private static List<Game.GameData.GlossaryEntryGameData> s_glossaryEntries;
        /// <summary>
        /// Filled from ResourceManager on first access and then kept, so every later call,
        /// including rebuilds after a language change, sees the same list instance.
        /// </summary>
        public static List<Game.GameData.GlossaryEntryGameData> GlossaryEntries
        {
            get
            {
                if (s_glossaryEntries == null)
                {
                    s_glossaryEntries = new List<Game.GameData.GlossaryEntryGameData>();
                    ResourceManager.GetGameDataObjects<Game.GameData.GlossaryEntryGameData>(s_glossaryEntries);
                }
                return s_glossaryEntries;
            }
        }


        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // Building here means the first AddUrlTags call normally finds the term list already
            // populated.
            BuildEntries();

            StringTableManager.OnLanguageChanged += OnLanguageChanged;
        }


        protected override void OnyxDestroy()
        {
            // The event is static, so it must be unsubscribed here or it would keep calling into a
            // destroyed component.
            StringTableManager.OnLanguageChanged -= OnLanguageChanged;

            base.OnyxDestroy();
        }


        void OnLanguageChanged(Language lang)
        {
            // Cached outputs were produced with the old term list, so they are dropped before the
            // list is rebuilt.
            s_cachedResults.Clear();
            BuildEntries();
        }


        /// <summary>
        /// Rebuilds s_entryData from entries that have AutomaticallyAddLinks set. When two terms
        /// clash: a redirect newcomer is dropped; a non-redirect newcomer replaces an existing
        /// redirect; between two non-redirects the first is kept and a warning is shown, unless the
        /// term is empty.
        /// </summary>
        private static void BuildEntries()
        {
            // Maps the first-seen spelling of each term to the entry that currently owns it; it
            // exists only for duplicate detection during this pass.
            Dictionary<string, Game.GameData.GlossaryEntryGameData> entries = new Dictionary<string, Game.GameData.GlossaryEntryGameData>();
            s_entryData.Clear();
            foreach (Game.GameData.GlossaryEntryGameData entry in GlossaryEntries)
            {
                if (!entry.AutomaticallyAddLinks)
                {
                    continue;
                }

                EntryData newData = new EntryData(entry);

                string existingKey = null;
                // This is a linear scan rather than a dictionary lookup because the comparison
                // mode depends on both entries. Example: case-insensitive entries 'Might' and
                // 'might' collide, but if either one is case-sensitive they are kept apart.
                foreach (KeyValuePair<string, Game.GameData.GlossaryEntryGameData> existingEntry in entries)
                {
                    bool caseSensitive = entry.CaseSensitive || existingEntry.Value.CaseSensitive;
                    if (existingEntry.Key.Equals(newData.TargetString, caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase))
                    {
                        existingKey = existingEntry.Key;
                        break;
                    }
                }

                if (existingKey != null)
                {
                    // Duplicate entries.
                    if (entry.IsRedirect)
                    {
                        // No worries, just ignore.
                    }
                    else if (entries[existingKey].IsRedirect)
                    {
                        // New entry is not a redirect, existing is. Replace with the new one.
                        Game.GameData.GlossaryEntryGameData redirectEntry = entries[existingKey];
                        // Removes the redirect's EntryData so that only the real entry produces
                        // links for this term; the dictionary key keeps the first spelling that
                        // was seen.
                        s_entryData.RemoveAll(d => d.GameData == redirectEntry);
                        s_entryData.Add(newData);
                        entries[existingKey] = entry;
                    }
                    else if(!string.IsNullOrEmpty(newData.TargetString))
                    {
                        // Log warning.
                        UIDebug.LogOnScreenWarning("Duplicate glossary entry '" + newData.TargetString + "' in entries '" + entry.DebugName + "' and '" + entries[existingKey].DebugName + "'.", UIDebug.Department.Design, 10.0f);
                    }
                }
                else
                {
                    entries.Add(newData.TargetString, entry);
                    s_entryData.Add(newData);
                }
            }

            // Sort in descending order: longer text first.
            s_entryData.Sort(ComparisonUtility.ReverseComparison<EntryData>(CompareEntryDataLength));
        }

        /// <summary>
        /// Passed reversed to Sort. AddUrlTags links the first matching entry at each position, so
        /// this order decides that a longer term such as 'Fire Damage' wins over 'Fire'.
        /// </summary>
        private static int CompareEntryDataLength(EntryData a, EntryData b)
        {
            return StringUtility.CompareLength(a.TargetString, b.TargetString);
        }




        public static Game.GameData.GlossaryEntryGameData GetEntry(string id, bool allowRedirect)
        {
            // A GUID-looking id is tried as a GUID first; if parsing or the lookup throws, the
            // same string falls through to a debug-name lookup.
            if (StringUtility.LooksLikeGuid(id))
            {
                try
                {
                    Guid idGuid = new Guid(id);
                    return GetEntryById(idGuid, allowRedirect);
                }
				catch (Exception)
                {
                    // fall through
                }
            }
            return GetEntryByDebugName(id, allowRedirect);
        }

        public static Game.GameData.GlossaryEntryGameData GetEntryById(Guid id, bool allowRedirect)
        {
            Game.GameData.GlossaryEntryGameData entry = ResourceManager.GetGameDataObject<Game.GameData.GlossaryEntryGameData>(id);
            if (allowRedirect)
            {
                return FollowRedirects(entry);
            }
            return entry;
        }


        public static Game.GameData.GlossaryEntryGameData GetEntryByDebugName(string name, bool allowRedirect)
        {
            // The debug name is matched with an invariant-culture, case-insensitive comparison;
            // the first matching object is taken.
            Game.GameData.GlossaryEntryGameData entry = ResourceManager.GetFirstGameDataObject<Game.GameData.GlossaryEntryGameData>(
                obj => { return obj.DebugName.Equals(name, StringComparison.InvariantCultureIgnoreCase); }
            );
            if (allowRedirect)
            {
                return FollowRedirects(entry);
            }
            return entry;
        }


        /// <summary>
        /// Follows only one hop. If the first linked entry is itself a redirect, it is returned as
        /// is; a redirect with no linked entries, or a null entry, is returned unchanged.
        /// </summary>
        public static Game.GameData.GlossaryEntryGameData FollowRedirects(Game.GameData.GlossaryEntryGameData entry)
        {
            if (entry != null && entry.IsRedirect && entry.LinkedEntries.Count > 0)
            {
                entry = entry.LinkedEntries[0];
            }
            return entry;
        }


        /// <summary>
        /// Each placeholder is replaced with the current threshold from the global settings,
        /// formatted with IntUtils.ToStringLocal. The Contains checks avoid querying settings for
        /// placeholders that are absent; text must be non-null.
        /// </summary>
        public static string ReplaceWildcards(string text)
        {
            if (text.Contains("[Graze Min Roll]"))
            {
                text = text.Replace("[Graze Min Roll]", IntUtils.ToStringLocal(Game.GameData.GlobalGameSettingsGameData.Instance.GetMinimumRollToGraze()));
            }
            if (text.Contains("[Hit Min Roll]"))
            {
                text = text.Replace("[Hit Min Roll]", IntUtils.ToStringLocal(Game.GameData.GlobalGameSettingsGameData.Instance.GetMinimumRollToHit()));
            }
            if (text.Contains("[Crit Min Roll]"))
            {
                text = text.Replace("[Crit Min Roll]", IntUtils.ToStringLocal(Game.GameData.GlobalGameSettingsGameData.Instance.GetMinimumRollToCrit()));
            }
            if (text.Contains("[Miss Max Roll]"))
            {
                text = text.Replace("[Miss Max Roll]", IntUtils.ToStringLocal(Game.GameData.GlobalGameSettingsGameData.Instance.GetMaximumRollToMiss()));
            }
            if (text.Contains("[Graze Max Roll]"))
            {
                text = text.Replace("[Graze Max Roll]", IntUtils.ToStringLocal(Game.GameData.GlobalGameSettingsGameData.Instance.GetMaximumRollToGraze()));
            }
            if (text.Contains("[Hit Max Roll]"))
            {
                text = text.Replace("[Hit Max Roll]", IntUtils.ToStringLocal(Game.GameData.GlobalGameSettingsGameData.Instance.GetMaximumRollToHit()));
            }


            return text;
        }


        /// <summary>
        /// Auto-link terms in longest-first order; empty until BuildEntries runs, which AddUrlTags
        /// checks for.
        /// </summary>
        private static List<EntryData> s_entryData = new List<EntryData>();


        /// <summary>
        /// Encapsulate any static information we need to quickly look up a glossary entry using its text.
        /// </summary>
        private struct EntryData
        {
            public readonly Game.GameData.GlossaryEntryGameData GameData;
            public readonly string TargetString;

            /// <summary>
            /// Initialize the target string by looking into the GameData.
            /// </summary>
            /// <param name="gameData">Entry</param>
            public EntryData(Game.GameData.GlossaryEntryGameData gameData)
            {
                GameData = gameData;
                // The term is captured once, so term changes only take effect after a rebuild.
                TargetString = gameData.GetTerm();
            }

            #region Debug
            public override string ToString()
            {
                return TargetString;
            }
            #endregion
        }


        /// <summary>
        /// Keyed by the original input text plus the full insert params; cleared only on a language
        /// change.
        /// </summary>
        private static Dictionary<GlossaryCacheKey, string> s_cachedResults = new Dictionary<GlossaryCacheKey, string>();


        /// <summary>
        /// A &lt;g&gt; scope forces linking regardless of categories and FirstOnly; an &lt;xg&gt;
        /// scope suppresses linking. The scopes nest through s_includeStack.
        /// </summary>
        public const string InclusionTagStart = "<g>";
        public const string InclusionTagEnd = "</g>";
        public const string ExclusionTagStart = "<xg>";
        public const string ExclusionTagEnd = "</xg>";

        /// <summary>
        /// Holds true for an open &lt;g&gt; and false for an open &lt;xg&gt;, and the top value
        /// decides the current scope. It is shared by every call and cleared at the start of each
        /// one, so calls must not overlap.
        /// </summary>
        private static Stack<bool> s_includeStack = new Stack<bool>();
        /// <summary>
        /// Entries already linked during the current call; FirstOnly uses it so each entry is
        /// linked once per text.
        /// </summary>
        private static HashSet<Game.GameData.GlossaryEntryGameData> s_usedEntries = new HashSet<Game.GameData.GlossaryEntryGameData>();


        public static string AddUrlTags(string text)
        {
            // ForAll covers every category, without caching and without FirstOnly.
            return AddUrlTags(text, GlossaryInsertParams.ForAll);
        }

        /// <summary>
        /// Rewrites the string in place and moves the index past each inserted link. At each plain
        /// character that begins a word, it tries the entries longest first. It links the first
        /// entry that passes the scope, visibility, ignore and category checks and that ends at a
        /// word boundary.
        /// </summary>
        public static string AddUrlTags(string text, GlossaryInsertParams config)
        {
            const bool IsGlossary = true;

            string cachedResult;
            // The key uses the original text rather than the rewritten one, so this lookup and the
            // store at the end use the same key.
            if ((config.Flags & GlossaryReplaceFlags.UseCache) != 0 && s_cachedResults.TryGetValue(new GlossaryCacheKey(text, config), out cachedResult))
            {
                return cachedResult;
            }

            string unparsedText = text;

            s_includeStack.Clear();
            s_usedEntries.Clear();

            // Covers calls made before any Glossary component has awoken.
            if (s_entryData.Count == 0)
            {
                BuildEntries();
            }

            // Counts open <link="...> tags so that text inside an existing link is never linked
            // again; a count rather than a flag copes with nested links.
            int ignoreLinkDepth = 0;
            // True between '<' and '>', so tag names and attributes are never matched as terms.
            bool insideOpenTag = false;
            // Starts true so that a term at index 0 can match.
            bool lastCharWasPunctuationOrNull = true;
            for (int i = 0; i < unparsedText.Length; ++i)
            {
                if (ignoreLinkDepth > 0)
                {
                    // A cheap first-character test comes before the full compare. Advancing to the
                    // last character of </link> lets the loop increment land just after it.
                    if (unparsedText[i] == "</link>"[0] && StringUtility.EqualsAt(unparsedText, "</link>", i, true))
                    {
                        --ignoreLinkDepth;
                        i += "</link>".Length - 1;
                    }
                }
                else if (unparsedText[i] == "<link=\""[0] && StringUtility.EqualsAt(unparsedText, "<link=\"", i, true))
                {
                    ++ignoreLinkDepth;
                }
                else if (insideOpenTag)
                {
                    if (unparsedText[i] == '>')
                    {
                        insideOpenTag = false;
                    }
                }
                else if (unparsedText[i] == '<')
                {
                    // Any '<' opens a tag. Only the four scope tags are acted on here, and the
                    // rest of every tag is skipped through insideOpenTag.
                    insideOpenTag = true;

                    if (StringUtility.EqualsAt(unparsedText, InclusionTagStart, i, true))
                    {
                        s_includeStack.Push(IsGlossary);
                    }
                    else if (StringUtility.EqualsAt(unparsedText, InclusionTagEnd, i, true))
                    {
                        // Logged when there is no open scope or the top scope is the other kind;
                        // in the mismatched case Pop has still removed the top entry.
                        if ((s_includeStack.Count == 0) || (!s_includeStack.Pop()))
                        {
                            UnityEngine.Debug.LogError("Mismatched glossary inclusion close tag at index " + i + ".");
                        }
                    }
                    else if (StringUtility.EqualsAt(unparsedText, ExclusionTagStart, i, true))
                    {
                        s_includeStack.Push(!IsGlossary);
                    }
                    else if (StringUtility.EqualsAt(unparsedText, ExclusionTagEnd, i, true))
                    {
                        if ((s_includeStack.Count == 0) || (s_includeStack.Pop()))
                        {
                            UnityEngine.Debug.LogError("Mismatched glossary exclusion close tag at index " + i + ".");
                        }
                    }
                }
                else
                {
                    // Word-start test: linking is tried only when the previous plain character was
                    // whitespace, punctuation or '>', or when there was none. The flag is updated
                    // before the continue, so it always describes the current character. Example:
                    // in 'misfire', 'fire' is not tried at index 3 because 's' precedes it.
                    bool lastCharWasMarker = lastCharWasPunctuationOrNull;
                    lastCharWasPunctuationOrNull = Char.IsWhiteSpace(unparsedText[i]) || Char.IsPunctuation(unparsedText[i]) || unparsedText[i] == '>';

                    if (!lastCharWasMarker)
                    {
                        continue;
                    }

                    if ((s_includeStack.Count > 0) && (!s_includeStack.Peek()))
                    {
                        // Don't do the replacements if the closest inclusion scope is an exclusion.
                        continue;
                    }

                    // Inside a <g> scope, FirstOnly and category filtering are bypassed, but the
                    // visibility and ignored-entry checks still apply.
                    bool forceIgnoreCategories = s_includeStack.Count > 0 && s_includeStack.Peek() == IsGlossary;

                    foreach (EntryData entryData in s_entryData)
                    {
                        if (String.IsNullOrEmpty(entryData.TargetString))
                        {
                            continue;
                        }

                        if (!forceIgnoreCategories)
                        {
                            if ((config.Flags & GlossaryReplaceFlags.FirstOnly) != 0 && s_usedEntries.Count > 0 && s_usedEntries.Contains(entryData.GameData))
                            {
                                continue;
                            }
                        }

                        if (!entryData.GameData.IsVisible)
                        {
                            continue;
                        }

                        if (entryData.GameData.ID == config.Ignored.ID)
                        {
                            // This entry is set to be ignored, probably because we're already on the page.
                            continue;
                        }

                        if (!forceIgnoreCategories)
                        {
                            // The entry's MetaCategory bits must overlap UseCategories;
                            // AllCategories sets every low 16 bits.
                            if ((entryData.GameData.Category.GlossaryCategoryComponent.MetaCategory & config.UseCategories) == 0)
                            {
                                // This is not a category we're using.
                                continue;
                            }
                        }

                        if (StringUtility.EqualsAt(unparsedText, entryData.TargetString, i, !entryData.GameData.CaseSensitive))
                        {
                            int endIndex = i + entryData.TargetString.Length;
                            // Word-end test: end of text, whitespace, punctuation or '<' accept
                            // the match. Example: 'Fire' at the start of 'Fireball' is rejected
                            // because 'b' follows, and the loop goes on to try shorter entries.
                            if (endIndex < unparsedText.Length && !Char.IsWhiteSpace(unparsedText[endIndex]) && !Char.IsPunctuation(unparsedText[endIndex]) && unparsedText[endIndex] != '<')
                            {
                                continue;
                            }

                            // The link wraps the substring as it appears in the input, which keeps
                            // its capitalisation, and it targets the entry's ID.
                            string substringLink = TextTagging.CreateLinkText(TextTagging.LinkProtocol.Glossary,
                                entryData.GameData.ID.ToString(), unparsedText.Substring(i, entryData.TargetString.Length));

                            unparsedText = unparsedText.Remove(i, entryData.TargetString.Length);
                            unparsedText = unparsedText.Insert(i, substringLink);

                            // Because the index jumps past the whole link, its own </link> is
                            // never scanned and ignoreLinkDepth stays unchanged.
                            i = i + substringLink.Length - 1; // The loop increment moves past the inserted link.

                            s_usedEntries.Add(entryData.GameData);
                            // Only one link is made per position; the scan resumes after the link.
                            break;
                        }
                    }
                }
            }

            if ((config.Flags & GlossaryReplaceFlags.UseCache) != 0)
            {
                // Add cannot hit an existing key here, because a cache hit with the same flag
                // already returned above.
                s_cachedResults.Add(new GlossaryCacheKey(text, config), unparsedText);
            }

            return unparsedText;
        }


        public static string StripGlossaryUrlTags(string text)
        {
            if (text != null)
            {
                string glossaryUrl = "link=\"glossary://";

                bool isGlossaryUrl = false;
                for (int i = 0; i < text.Length; ++i)
                {
                    if (text[i] == '<')
                    {
                        // i+1 skips the '<', since glossaryUrl has no leading bracket.
                        bool isOpeningUrl = StringUtility.EqualsAt(text, glossaryUrl, i+1, true);
                        bool isClosingUrl = StringUtility.EqualsAt(text, "</link>", i, true);
                        if (isOpeningUrl || (isClosingUrl && isGlossaryUrl != false))
                        {
                            // If no '>' follows, the tag is left in place.
                            for (int k = i; k < text.Length; ++k)
                            {
                                if (text[k] == '>')
                                {
                                    text = text.Remove(i, (k - i) + 1);
                                    // Stepping back makes the loop recheck the character that
                                    // moved into position i after the removal.
                                    --i;
                                    break;
                                }
                            }
                        }

                        if (isOpeningUrl)
                        {
                            isGlossaryUrl = true;
                        }
                        else if (isClosingUrl)
                        {
                            isGlossaryUrl = false;
                        }
                    }
                }
            }
            return text;
        }
    }
}
