/*
 * A database string fixed to the Gui string table.
 */
using System;

namespace Game
{
	[Serializable]
	public class GUIDatabaseString : DatabaseString
	{
		public GUIDatabaseString() : base(StringTableType.Gui) { }
		public GUIDatabaseString(int id) : base(StringTableType.Gui, id) { }
		public override bool IsStringTableMutable { get { return false; } }
		public override StringTableType GetStringTable() { return StringTableType.Gui; }
	}
}
