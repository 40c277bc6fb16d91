/*
 * Plays the use animation for the Usable taken from UseObjectParams, turning the owner toward it
 * on each update. When the animation's hit event fires, it runs the Usable's prerequisite action.
 * Without a Usable the state ends on its first Update.
 */
using Onyx;
using Game.GameData;

namespace Game.AI
{
	public class InUseState : PlayAnimationHideState
	{
		private AIController m_aiController;
		private Usable m_usable;

		public InUseState() : base()
		{
		}

		public override void Reset()
		{
			base.Reset();
			m_aiController = null;
			m_usable = null;
		}

		protected override AnimationType GetAnimationType()
		{
			return AnimationType.Attack;
		}

		protected override int GetVariation()
		{
			// The Usable's Animation value is cast to an int to pick the Attack animation
			// variation.
			return (int)m_usable.Animation;
		}

		public override void OnFirstUpdate()
		{
			m_aiController = Owner.GetComponent<AIController>();

			UseObjectParams useObjectParams = m_params as UseObjectParams;

			// Other parameter types leave m_usable null, which Update treats as a finished state.
			if (useObjectParams != null)
			{
				m_usable = useObjectParams.Usable;
			}
			
			base.OnFirstUpdate();
		}


		public override void Update()
		{
			if (m_usable == null)
			{
				m_isStateFinished = true;
				return;
			}
		
			m_aiController.FaceTarget(m_usable.gameObject);

			base.Update();
		}

		protected override void OnHit()
		{
			if (m_usable != null)
			{
				m_usable.PrerequisiteAction(Owner);
			}
		}
	}
}
