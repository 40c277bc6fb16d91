/*
 * Resolves player-facing ability text: the name and description fields of ability data are string
 * IDs, and each goes through GetText, which always reads the Abilities string table.
 */
using Game.GameData;

namespace Game
{
    public static class AbilityTextUtils
    {
        /// <summary>
        /// Gets the text associated with a specified string ID from the Ability StringTable.
        /// </summary>
        /// <param name="stringId">The ID of the string within the Abilities StringTable.</param>
        /// <returns>The text associated with the specified string ID.</returns>
        public static string GetText(int stringId)
        {
            // Every lookup here uses the Abilities table, so an ID taken from another table
            // returns whatever text has that ID in Abilities.
            return StringTableManager.GetText(StringTableType.Abilities, stringId);
        }

        /// <summary>
        /// Gets the name of the specified ability type data.
        /// </summary>
        /// <param name="data">The ability data.</param>
        /// <returns>The title presented to the player for this ability.</returns>
        public static string GetName(GenericAbilityGameData data)
        {
            // DisplayName holds a string ID rather than text; GetText turns it into the localized
            // title.
            return GetText(data.DisplayName);
        }

        /// <summary>
        ///  Gets the description of the specified ability type data.
        /// </summary>
        ///  /// <param name="data">The ability type data.</param>
        /// <returns>The description of the ability presented to the player.</returns>
        public static string GetDescription(GenericAbilityGameData data)
        {
            // Description is also an ID, resolved the same way.
            return GetText(data.Description);
        }
    }
}
