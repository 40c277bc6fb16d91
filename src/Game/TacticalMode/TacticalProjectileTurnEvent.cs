/*
 * Groups projectiles that take a turn together in tactical combat. On start, each projectile gets
 * its turn and a round of effect time: random-AOE attacks receive it gradually across frames
 * through a buffer, and other attacks receive it all at once. When the buffer empties, the event
 * removes itself from the queue, drops destroyed projectiles, and queues a new event with the
 * survivors. Its initiative follows an override if one is set, otherwise the owner's turn event,
 * and its bias of -1 sets it apart from default events.
 */
using Game.AI;
using System.Collections.Generic;
using UnityEngine;

namespace Game.TacticalMode
{
	public class TacticalProjectileTurnEvent : TacticalEvent
	{
		private float? m_overrideInitiativeDelay;
		private float m_effectTimeBuffer;
		public readonly List<Projectile> Projectiles = new List<Projectile>();

		public TacticalProjectileTurnEvent(Projectile projectile) : base(projectile.Owner, projectile.gameObject)
		{
			Projectiles.Add(projectile);
		}

		/// <summary>
		/// The list must not be empty, because the first projectile supplies the owner; no focus
		/// object is set.
		/// </summary>
		public TacticalProjectileTurnEvent(IList<Projectile> projectiles)
			: base(projectiles[0].Owner, null)
		{
			Projectiles.AddRange(projectiles);
		}

		public override float TimeOutDuration
		{
			get { return 10f; }
		}

		public override float SpinUpDuration
		{
			get { return 0.75f; }
		}

		public override float SpinDownDuration
		{
			get { return 0.75f; }
		}

		public override bool IsObscured
		{
			get
			{
				foreach (Projectile projectile in Projectiles)
				{
					if (FogOfWar.Instance.PointFullyVisible(projectile.transform.position))
					{
						return false;
					}
				}
				// Obscured only if no projectile is fully visible, so an empty list also counts as
				// obscured.
				return true;
			}
		}

		public override bool IsVisible
		{
			get { return false; }
		}

		public override float InitiativeDelay
		{
			get
			{
				// Falls back to the owner's current turn event delay, and to 0 when the owner has
				// no turn event.
				return OverrideInitiativeDelay ?? (TacticalModeManager.Instance.GetTurnEvent(Actor)?.InitiativeDelay ?? 0f);
			}
		}

		public override int InitiativeBias
		{
			get { return -1; }
		}

		public float? OverrideInitiativeDelay
		{
			get { return m_overrideInitiativeDelay; }
			set { m_overrideInitiativeDelay = value; }
		}

		public bool HasSameOrigin(Projectile other)
		{
			if (other == null)
			{
				throw new System.ArgumentNullException("other");
			}
			// Origin is judged by the first projectile, because every projectile in the group is
			// added together.
			Projectile p = Projectiles[0];
			return p.Owner == other.Owner && p.Attack.HasSameOrigin(other.Attack);
		}

		public override void OnPreStart()
		{
			base.OnPreStart();

			if (TacticalModeManager.IsInTacticalCombat())
			{
				Vector3 origin = Vector3.zero;
				foreach (var projectile in Projectiles)
				{
					origin += projectile.transform.position;
				}
				// Focuses the camera on the average position of all projectiles.
				CameraControl.Instance.FocusOnPoint(origin / Projectiles.Count);
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			foreach (Projectile projectile in Projectiles)
			{
				projectile.OnTurnStart(null);
			}

			if (Projectiles[0].Attack is AttackRandomAOE)
			{
				// Random-AOE attacks get the round's effect time in frame-sized steps through
				// OnUpdate, instead of all at once.
				m_effectTimeBuffer = TacticalModeManager.EffectTimePerRound;
			}
			else
			{
				foreach (Projectile projectile in Projectiles)
				{
					projectile.OnTimeElapsed(Onyx.TimeType.EffectTime, TacticalModeManager.EffectTimePerRound);
				}

				// With a zero buffer, the first OnUpdate passes zero time and ends the event right
				// away.
				m_effectTimeBuffer = 0f;
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			// Each frame consumes at most the remaining buffer: with 3 remaining and a delta of
			// 0.016, 0.016 is passed, and with 0.01 remaining only 0.01 is passed.
			float time = Mathf.Max(0f, Mathf.Min(Time.deltaTime, m_effectTimeBuffer));
			m_effectTimeBuffer -= time;
			foreach (Projectile projectile in Projectiles)
			{
				projectile.OnTimeElapsed(Onyx.TimeType.EffectTime, time);
			}

			if (m_effectTimeBuffer <= 0f)
			{
				TacticalModeManager.Instance.PopEvent();
				// Walking backwards keeps RemoveAt from skipping the element that follows each
				// removed entry.
				for (int i = Projectiles.Count - 1; i >= 0; i--)
				{
					if (Projectiles[i].State == ProjectileState.Destroyed)
					{
						Projectiles.RemoveAt(i);
					}
				}

				if (Projectiles.Count > 0)
				{
					// The survivors are copied into a new event, so they act again in a later
					// round.
					TacticalModeManager.Instance.PushEvent(new TacticalProjectileTurnEvent(Projectiles));
				}
			}
		}
	}
}
