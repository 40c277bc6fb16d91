/*
 * A database string fixed to the Characters string table, which it reports as not mutable.
 */
namespace Game {
    [System.Serializable]
    public class CharacterDatabaseString : DatabaseString {
        public CharacterDatabaseString() : base(StringTableType.Characters) { }
        public override bool IsStringTableMutable { get { return false; } }
        public override StringTableType GetStringTable() {
            return StringTableType.Characters;
        }
    }
}
