/*
 * Plays the Hit reaction once and then lets the state end.
 */
using Onyx;
using Game.GameData;

namespace Game.AI
{
	public class HitReactState : PlayReactionState
	{
		public HitReactState() : base()
		{
		}

		protected override ReactionType GetReactionType()
		{
			return ReactionType.Hit;
		}

		protected override bool GetPlayOnce()
		{
			return true;
		}
	}
}
