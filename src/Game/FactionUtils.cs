/*
 * Turns faction string ids and reputation ranks into display text from the factions string table.
 */
using Game.GameData;

namespace Game 
{
    public static class FactionUtils
    {

        public static string GetText(int id)
        {
            return StringTableManager.GetText(StringTableType.Factions, id);
        }


        /// <summary>
        /// A rank whose integer value is not below ReputationRankIDs.Length yields an empty string
        /// instead of a lookup.
        /// </summary>
        public static string GetReputationRankString(RankType rank)
        {
            if ((int)rank < ReputationRankIDs.Length)
            {
                return GetText(ReputationRankIDs[(int)rank]);
            }
            else
            {
                return string.Empty;
            }
        }


        private static readonly int[] ReputationRankIDs = new int[0];
    }
}
