/*
 * Something that carries keywords (an attack, an ability, an item, a status effect).
 */
using System.Collections.Generic;

namespace Game.GameData
{
    public interface IKeywordSource
    {
        bool HasKeyword(KeywordGameData keyword);
        
        IEnumerable<KeywordGameData> GetKeywords();
    }
}
