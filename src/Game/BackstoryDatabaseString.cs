/*
 * A database string fixed to the Backstory string table.
 */
using System;

namespace Game
{
	[Serializable]
	public class BackstoryDatabaseString : DatabaseString
	{
		public BackstoryDatabaseString() : base(StringTableType.Backstory) { }
		public override bool IsStringTableMutable { get { return false; } }
		public override StringTableType GetStringTable() { return StringTableType.Backstory; }
	}
}
