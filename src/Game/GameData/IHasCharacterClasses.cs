/*
 * Something that has character classes, each at a level: a character, its data, or one being created.
 */
using System.Collections.Generic;

namespace Game.GameData
{
    public interface IHasCharacterClasses
    {
        Dictionary<CharacterClassGameData, CharacterClassLevelData> GetAllClassLevelData();

        /// <summary>The classes alone, in no particular order.</summary>
        List<CharacterClassGameData> GetClasses() { return new List<CharacterClassGameData>(GetAllClassLevelData().Keys); }
    }
}
