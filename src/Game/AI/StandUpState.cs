/*
 * Plays the Standup reaction a single time, since GetPlayOnce always returns true.
 */
using Onyx;

namespace Game.AI
{
	public class StandUpState : PlayReactionState
	{
		public StandUpState()
		{
		}
		
		protected override Game.GameData.ReactionType GetReactionType()
		{
			return Game.GameData.ReactionType.Standup;
		}
		
		protected override bool GetPlayOnce()
		{
			return true;
		}
	}
}
