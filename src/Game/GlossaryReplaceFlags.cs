/*
 * How glossary terms in a text become links: only the first use of each term, and whether the
 * result may come from the cache of texts already linked.
 */
using System;

namespace Game
{
	[Flags]
	public enum GlossaryReplaceFlags
	{
		None = 0,
		FirstOnly = 1,
		UseCache = 2,
	}
}
