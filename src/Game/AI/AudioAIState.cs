/*
 * Abstract AI state that plays its owner's animation audio: the player is found on enter, the
 * enter sound plays on the first update and the exit sound on exit, for an event type that
 * subclasses choose.
 */
namespace Game.AI
{
	using Game.GameData;
	using Onyx;

	public abstract class AudioAIState : AIState
	{
		private AnimationAudioPlayer m_animationAudioPlayer;

		public override void Reset()
		{
			base.Reset();
			m_animationAudioPlayer = null;
		}

		protected virtual AnimationAIAudioEventType GetAudioEventType()
		{
			return AnimationAIAudioEventType.None;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			m_animationAudioPlayer = Owner.GetComponent<AnimationAudioPlayer>();
		}

		public override void OnFirstUpdate()
		{
			base.OnFirstUpdate();
			if (m_animationAudioPlayer != null)
			{
				m_animationAudioPlayer.PlayAIEventEnter(GetAudioEventType());
			}
		}

		public override void OnExit()
		{
			if (m_animationAudioPlayer != null)
			{
				m_animationAudioPlayer.PlayAIEventExit(GetAudioEventType());
			}
			base.OnExit();
		}
	}
}
