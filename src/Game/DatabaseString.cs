/*
 * A reference to one entry of a string table: the table and the entry's ID. An ID below zero
 * means no string. Subclasses fix the table (see CharacterDatabaseString).
 */
using System;
using Game.GameData;

namespace Game
{
	[Serializable]
	public class DatabaseString
	{
		public static readonly DatabaseString Empty = new DatabaseString();

		public StringTableType StringTable;
		public int StringID = -1;

		public DatabaseString() { }
		public DatabaseString(StringTableType table) { StringTable = table; }
		public DatabaseString(StringTableType table, int id) { StringTable = table; StringID = id; }

		public virtual bool IsStringTableMutable { get { return true; } }
		public bool IsValidString { get { return StringID >= 0; } }

		public virtual StringTableType GetStringTable() { return StringTable; }

		public virtual string GetText() { return GetText(Gender.Neuter); }
		public virtual string GetText(Gender gender)
		{
			return IsValidString ? StringTableManager.GetText(GetStringTable(), StringID, gender) : string.Empty;
		}

		public override string ToString() { return GetText(); }
	}
}
