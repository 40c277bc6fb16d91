/*
 * Area rest rules; Default at zero, otherwise explicitly can or can't.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AreaRestType
	{
		Default,
		[Description("Can Rest")]
		CanRest,
		[Description("Cant Rest")]
		CantRest
	}
}
