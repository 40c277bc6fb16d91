/*
 * Data type for ability attacks, adding only its type ID, the bundle name it shares with aura
 * attacks, and a lazily built shared Empty instance.
 */
using Onyx;

namespace Game.GameData
{
    public class AttackAbilityGameData : AttackBaseGameData
    {
        public const string BundleName = "attacks";
        public const string DataTypeID = "415f1393-b3fb-4d3b-84bd-fbba593d607e";
        private static AttackAbilityGameData s_empty;

        public static AttackAbilityGameData Empty
        {
            get
            {
                // Built once on first read, then reused by every caller.
                if (s_empty == null)
                {
                    s_empty = new AttackAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }
    }
}
