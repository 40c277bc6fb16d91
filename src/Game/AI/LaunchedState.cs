/*
 * A falling state used for launches, reported as a Knockdown reaction, whose launch velocity comes
 * from the owner's status effects.
 */
using Onyx;
using Game.GameData;
using UnityEngine;

namespace Game.AI
{
    public class LaunchedState : FallingState
    {
		private StatusEffectInstanceParams m_statusEffectParams;

		public LaunchedState() : base()
		{
		}

		public override void Reset()
		{
			base.Reset();
		}

		public override ReactionType GetReactionType()
		{
			return ReactionType.Knockdown;
		}		

		public override void OnEnter()
		{
			m_statusEffectParams = m_params as StatusEffectInstanceParams;
            
            // Raises the launch velocity to the largest effect value before base.OnEnter runs:
            // starting at 2 with values 3 and 5 gives 5.
            for (int i = 0; i < m_statusEffectParams.StatusEffects.Count; i++)
            {
                m_launchVelocity = Mathf.Max(m_launchVelocity, (float)m_statusEffectParams.StatusEffects[i].CalculateValue());
            }
			
			base.OnEnter();
		}
	}
}
