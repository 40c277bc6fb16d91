/*
 * Conversation handling for ambient animations; MaintainAndFace is zero and the default, with
 * spaced labels.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AmbientAnimationConversationSetting
	{
		[Description("Maintain And Face")]
		MaintainAndFace,
		[Description("Maintain And Dont Face")]
		MaintainAndDontFace,
		[Description("Break And Face")]
		BreakAndFace,
		BreakAndDontFace
	}
}
