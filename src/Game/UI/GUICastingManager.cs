/*
 * Draws the casting aids on the ground: the range of the attack being aimed, the target of an
 * ability, and the path a character in tactical mode would walk (a line strip coloured past the
 * distance it may move). AlphaScheme picks how strongly they are drawn.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class GUICastingManager : SingletonBehavior<GUICastingManager>
	{
		public enum AlphaScheme
		{
			Normal,
			Retargeting
		}

		public Material LineMaterial;

		/// What is drawn now.
		public AttackBase CastingAttack { get; private set; }
		public GenericAbility CastingAbility { get; private set; }
		public GameObject Caster { get; private set; }
		public Vector3 TargetPosition { get; private set; }
		public float AttackRange { get; private set; }
		public AlphaScheme Scheme { get; private set; }
		public GUICastingLineStrip MovementLine { get; private set; }

		/// Follows the attack or ability the player is aiming (null clears it).
		public void UpdateCasting(AttackBase attack, GenericAbility ability, GameObject caster)
		{
			CastingAttack = attack;
			CastingAbility = ability;
			Caster = caster;
			AttackRange = attack != null ? attack.TotalAttackDistance : 0f;
			Scheme = AlphaScheme.Normal;
		}

		public void DrawAttackRange(AttackBase attack, GameObject caster)
		{
			UpdateCasting(attack, null, caster);
		}

		public void DrawCastingForAbility(GenericAbility ability, Vector3 target, AlphaScheme scheme)
		{
			CastingAbility = ability;
			TargetPosition = target;
			Scheme = scheme;
		}

		/// Shows the path the character would walk; the part beyond the distance it may still
		/// move is drawn as out of reach.
		public void DrawMovementRange(GameObject character, NavigationPath path, float arrivalDistance)
		{
			if (path == null || path.NavigationCorners == null || path.NavigationCorners.Count < 2)
			{
				ClearMovementRange();
				return;
			}
			float length = Mathf.Max(0f, path.PathDistance - arrivalDistance);
			MovementLine = GUICastingLineStrip.Create(path.NavigationCorners.ToArray(), LineMaterial, length, length);
		}

		public void ClearMovementRange()
		{
			GUICastingLineStrip.Hide();
			MovementLine = null;
		}
	}
}
