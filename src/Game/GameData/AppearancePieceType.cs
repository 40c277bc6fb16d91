/*
 * Appearance piece slots; FacialHair is the only member with a spaced label.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AppearancePieceType
	{
		None,
		Body,
		Boots,
		Cape,
		Gloves,
		Helm,
		Hair,
		Head,
		[Description("Facial Hair")]
		FacialHair
	}
}
