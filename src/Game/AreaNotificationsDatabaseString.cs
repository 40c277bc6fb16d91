/*
 * A database string fixed to the AreaNotifications string table.
 */
using System;

namespace Game
{
	[Serializable]
	public class AreaNotificationsDatabaseString : DatabaseString
	{
		public AreaNotificationsDatabaseString() : base(StringTableType.AreaNotifications) { }
		public override bool IsStringTableMutable { get { return false; } }
		public override StringTableType GetStringTable() { return StringTableType.AreaNotifications; }
	}
}
