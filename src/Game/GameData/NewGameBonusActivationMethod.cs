/*
 * Names the moments at which a new-game bonus activates, and each one takes its display text from
 * its Description attribute.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum NewGameBonusActivationMethod
	{
		[Description("On Game Start")]
		OnGameStart,

		[Description("On Character Creation Begin")]
		OnCharacterCreationBegin,

		[Description("On Prologue Complete")]
		OnPrologueComplete,
	}
}
