/*
 * Stands in for the telemetry connector's message type: one event with its ID, version and name,
 * and lists of named integer, real and string fields. Clear empties it for reuse.
 */
using System.Collections.Generic;

namespace FluentdNetIO
{
	public class TeleMsg
	{
		public class FIELDint { public string Name; public long Int; }
		public class FIELDdbl { public string Name; public double Dbl; }
		public class FIELDstr { public string Name; public string Str; }

		public uint ID;
		public uint Version;
		public string Name;
		public List<FIELDint> Ints = new List<FIELDint>();
		public List<FIELDdbl> Dbls = new List<FIELDdbl>();
		public List<FIELDstr> Strs = new List<FIELDstr>();

		public void Clear()
		{
			ID = 0;
			Version = 0;
			Name = null;
			Ints.Clear();
			Dbls.Clear();
			Strs.Clear();
		}
	}
}
