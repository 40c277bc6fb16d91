/*
 * Extension overloads report whether an IKeywordSource has at least one of several keywords,
 * calling its single-keyword HasKeyword on each in turn and stopping at the first match; an empty
 * collection yields false.
 */
using System.Collections.Generic;
using Game.GameData;

namespace Game
{
	public static class IKeywordSourceUtility
	{
        public static bool HasKeyword(this IKeywordSource obj, IList<KeywordGameData> keywords)
        {
            for (int i = 0; i < keywords.Count; i++) {
                if (obj.HasKeyword(keywords[i])) {
                    return true;
                }
            }
            return false;
        }

        public static bool HasKeyword(this IKeywordSource obj, IEnumerable<KeywordGameData> keywords)
        {
            foreach (var keyword in keywords) {
                if (obj.HasKeyword(keyword)) {
                    return true;
                }
            }

            return false;
        }

        public static bool HasKeyword(this IKeywordSource obj, params KeywordGameData[] keywords)
        {
            // The cast makes this call bind to the IList overload; passed as a bare array it would
            // bind back to this params overload and recurse.
            return HasKeyword(obj, (IList<KeywordGameData>) keywords );
        }
	}
}
