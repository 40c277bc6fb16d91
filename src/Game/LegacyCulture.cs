/*
 * Culture choices, with None at zero as the unset default value.
 */
namespace Game
{
	public enum LegacyCulture
	{
		None,
		Aedyr,
		DeadfireArchipelago,
		IxamitlPlains,
		OldVailia,
		Rauatai,
		TheLivingLands,
		TheWhiteThatWends,
		TheDyrwood,
		TheVailianRepublics,
		Naasitaq,
		EirGlanfath
	}
}
