/*
 * Collects short-lived visual records of attack events for on-screen debugging. Game code reports
 * impacts, AOE applications, effect applications, test AOEs and projectile positions through the
 * static wrappers. Those wrappers forward to a lazily created singleton component only while it is
 * active and enabled. Each logged event is wrapped in a private AttackDebug subclass that captures
 * what it needs at that moment and knows how to draw itself with GUIHelper. Every frame OnyxUpdate
 * counts down each record's Lifetime and flags it IsDead once it expires.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
	public class DebugAttacks : OnyxBehavior
	{
		static DebugAttacks s_instance;

		/// <summary>
		/// Lazily builds the singleton as a new GameObject named DebugAttacks with this component
		/// added, parented under the cross-scene root container. Unity's overloaded null check also
		/// treats a destroyed component as null, so a destroyed instance is rebuilt on the next
		/// access.
		/// </summary>
		public static DebugAttacks Instance
		{
			get
			{
				if ( s_instance == null )
				{
					RootObjectContainer container = RootObjectContainer.GetRootObjectContainer( RootObjectContainer.ContainerType.CrossScene );

					GameObject attackDebugObj = new GameObject( "DebugAttacks" );
					s_instance = ResourceManager.AddComponent<DebugAttacks>( attackDebugObj );
					// Starts disabled, so the static wrappers record nothing until some other code
					// enables the component.
					s_instance.enabled = false;
					attackDebugObj.transform.parent = container.transform;
				}

				return s_instance;
			}
		}
	
		/// <summary>
		/// Debug records in the order they were logged, each aged by OnyxUpdate.
		/// </summary>
		List<AttackDebug> m_debugData = new List<AttackDebug>();
#region OnyxBehavior
		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			for ( int i = m_debugData.Count - 1; i >= 0; i-- )
			{
				// Ages each record by the frame time. With the default 2-second Lifetime at 60
				// frames per second (deltaTime about 0.0167), a record is flagged after about 120
				// frames, while a projectile record's 0.001 Lifetime expires on the first update.
				m_debugData[i].Lifetime -= Time.deltaTime;

				if ( m_debugData[i].Lifetime <= 0.0f )
				{
					m_debugData[i].IsDead = true;
				}
			}
		}
#endregion
		/// <summary>
		/// The static wrappers touch Instance, which creates the component if needed, then forward
		/// only when it is active and enabled; the instance Log methods themselves record
		/// unconditionally.
		/// </summary>
		public static void LogImpactStatic( AttackBase attack )
		{
			if ( Instance != null && Instance.isActiveAndEnabled )
				Instance.LogImpact( attack );
		}

		public void LogImpact( AttackBase attack )
		{
			m_debugData.Add( new AttackBaseDebug( attack ) );
		}

		public static void LogAttackAOEApplyEffectsInAreaStatic( Vector3 position, Vector3 forward, AttackAOE attack )
		{
			if ( Instance != null && Instance.isActiveAndEnabled )
				Instance.LogAttackAOEApplyEffectsInArea( position, forward, attack );
		}

		public void LogAttackAOEApplyEffectsInArea( Vector3 position, Vector3 forward, AttackAOE attack )
		{
			m_debugData.Add( new AttackAOEApplyEffectsDebug( position, forward, attack ) );
		}

		public static void LogApplyEffectsStatic( GameObject target, AttackBase attack )
		{
			if ( Instance != null && Instance.isActiveAndEnabled )
				Instance.LogApplyEffects( target, attack );
		}

		public void LogApplyEffects( GameObject target, AttackBase attack )
		{
			m_debugData.Add( new AttackApplyEffectsDebug( target, attack ) );
		}

		public void LogAuraEffects( GameObject target, AuraAbility ability, bool added )
		{
			m_debugData.Add( new AuraEffectDebug( target, ability, added ) );
		}

		public void LogTestAOE( Vector3 position, Vector3 forward, AttackAOEGameData attack, UnityEngine.Color color )
		{
			m_debugData.Add( new TestAOEDebug( position, forward, attack, color ) );
		}

		public static void LogTestAOEStatic( Vector3 position, Vector3 forward, AttackAOEGameData attack, UnityEngine.Color color )
		{
			if ( Instance != null && Instance.isActiveAndEnabled )
				Instance.LogTestAOE( position, forward, attack, color );
		}

		public void LogProjectile( Vector3 position, float radius, AttackRanged attack )
		{
			m_debugData.Add( new AttackProjectileDebug( position, radius, attack ) );
		}

		public static void LogProjectileStatic( Vector3 position, float radius, AttackRanged attack )
		{
			if ( Instance != null && Instance.isActiveAndEnabled )
				Instance.LogProjectile( position, radius, attack );
		}

#region AttackDebug
		// This is the base class that handles all the debug logging or each possible type.
		private abstract class AttackDebug
		{
			public bool IsDead;	// False until finished being drawn, then remove

			public abstract void Draw();

			public float Lifetime = 2.0f;	// Seconds before this is purged
		}

		/// <summary>
		/// Snapshots launch position, target object, target location and target style when the
		/// impact is logged, so later movement of the attacker does not change the drawing.
		/// </summary>
		private class AttackBaseDebug : AttackDebug
		{
			// Mostly used for DealImpactEvent debug
			public AttackBase Attack;
			public GameObject TargetObject;
			public Vector3 Position;
			public Vector3 TargetLocation;
			public TargetStyle TargetStyle;

			public AttackBaseDebug( AttackBase attack )
			{
				Attack = attack;
				Position = Attack.GetLaunchNavPosition();
				TargetObject = attack.TargetObject;
				TargetLocation = Attack.GetTargetNavPosition();
				TargetStyle = attack.CurrentTargetStyle;
			}

			public override void Draw()
			{
				Vector3 targetPosition = GetTargetPosition();

				// Draw line between source and target
				GUIHelper.DrawArrow( Position, targetPosition, Color.white );

				if ( TargetStyle == TargetStyle.Location )
				{
					// Circle around target location
					GUIHelper.DrawCircle( targetPosition, 0.1f, Color.white );
				}

				// Draw text on the line
				Vector3 offsetPos = ( Position + targetPosition ) / 2.0f;
				GUIHelper.DrawLabel( offsetPos, Attack.AttackData.DebugName, Color.white );
			}

			/// <summary>
			/// Object-targeted records follow the target's current position while it still exists;
			/// otherwise, or for location targeting, the position captured at log time is used.
			/// </summary>
			protected Vector3 GetTargetPosition()
			{
				if ( TargetStyle == TargetStyle.Object && TargetObject != null )
					return TargetObject.transform.position;

				return TargetLocation;
			}
		}

		private class AttackAOEApplyEffectsDebug : AttackDebug
		{
			public AttackAOEGameData AttackAOEData;
			public float AdjustedRadius;
			public Vector3 Forward;
			public Vector3 Position;

			public AttackAOEApplyEffectsDebug( Vector3 position, Vector3 forward, AttackAOE attack )
			{
				Position = position;
				Forward = forward;
				AttackAOEData = attack.AttackAOEData;
				AdjustedRadius = attack.AdjustedBlastRadius;
			}

			/// <summary>
			/// Red shows the data's base blast radius and yellow the attack's adjusted radius, so
			/// the gap between them is the size adjustment; cones use the data's DamageAngle with
			/// the same two radii.
			/// </summary>
			public override void Draw()
			{
				// Draw the difference between the two circles
				if ( AttackAOEData.IsCone )
				{
					GUIHelper.DrawTargetingCone( Position, Forward, AttackAOEData.BlastRadius, AttackAOEData.DamageAngle, Color.red );
					GUIHelper.DrawTargetingConeOuter( Position, Forward, AttackAOEData.BlastRadius, AdjustedRadius, AttackAOEData.DamageAngle, Color.yellow );
				}
				else
				{
					GUIHelper.DrawCircle( Position, AttackAOEData.BlastRadius, Color.red );
					GUIHelper.DrawCircle( Position, AdjustedRadius, Color.yellow );
				}

				GUIHelper.DrawLabel( Position, AttackAOEData.DebugName, Color.yellow );
			}
		}

		private class AttackProjectileDebug : AttackDebug
		{
			public AttackRangedGameData AttackRangedData;
			public float Radius;
			public Vector3 Position;

			public AttackProjectileDebug( Vector3 position, float radius, AttackRanged attack )
			{
				// Overrides the 2-second default so the record is flagged dead on the first
				// OnyxUpdate after it is logged, for any frame time of at least 0.001 seconds.
				Lifetime = 0.001f;
				Position = position;
				Radius = radius;
				AttackRangedData = attack.AttackRangedData;
			}

			public override void Draw()
			{
				GUIHelper.DrawCircle( Position, Radius, Color.yellow );
				GUIHelper.DrawLabel( Position, AttackRangedData.DebugName, Color.yellow );
			}
		}

		private class TestAOEDebug : AttackDebug
		{
			public AttackAOEGameData AttackAOEData;
			public float AdjustedRadius;
			public Vector3 Forward;
			public Vector3 Position;
			public Color DrawColor;

			public TestAOEDebug( Vector3 position, Vector3 forward, AttackAOEGameData attack, Color color )
			{
				Position = position;
				Forward = forward;
				AttackAOEData = attack;
				// Test records carry only game data, so the adjusted radius is set to the base
				// BlastRadius and both drawn shapes coincide in DrawColor.
				AdjustedRadius = attack.BlastRadius;
				DrawColor = color;
			}

			public override void Draw()
			{
				// Draw the difference between the two circles
				if ( AttackAOEData.IsCone )
				{
					GUIHelper.DrawTargetingCone( Position, Forward, AttackAOEData.BlastRadius, AttackAOEData.DamageAngle, DrawColor );
					GUIHelper.DrawTargetingConeOuter( Position, Forward, AttackAOEData.BlastRadius, AdjustedRadius, AttackAOEData.DamageAngle, DrawColor );
				}
				else
				{
					GUIHelper.DrawCircle( Position, AttackAOEData.BlastRadius, DrawColor );
					GUIHelper.DrawCircle( Position, AdjustedRadius, DrawColor );
				}

				GUIHelper.DrawLabel( Position, AttackAOEData.DebugName, DrawColor );
			}
		}

		private class AttackApplyEffectsDebug : AttackDebug
		{
			public AttackBaseGameData AttackData;
			public GameObject Target;

			public AttackApplyEffectsDebug( GameObject target, AttackBase attack )
			{
				AttackData = attack.AttackData;
				Target = target;
			}

			public override void Draw()
			{
				// Keep track of # of text per target
				if ( Target == null )
					return;

				// TryGetValue leaves count at 0 for a target not yet in the dictionary, so the
				// first label gets offset 0, the second -15 and the third -30, stacking labels
				// instead of overlapping them.
				int count;
				s_characterTextCounter.TryGetValue( Target, out count );
				s_characterTextCounter[Target] = (count + 1);

				// Add space above and draw the arrow
				Vector3 startPos = Target.transform.position + ( Vector3.up * 0.5f );
				GUIHelper.DrawArrow( startPos, Target.transform.position, Color.cyan );

				// Draw text over character
				GUIHelper.DrawLabel( startPos, AttackData.DebugName, Color.cyan, -count * 15 );
			}
		}

		/// <summary>
		/// Shared by the apply-effects and aura records and keyed by target object, so both kinds
		/// of label stack on one character.
		/// </summary>
		private static Dictionary<GameObject, int> s_characterTextCounter = new Dictionary<GameObject, int>();

		private class AuraEffectDebug : AttackDebug
		{
			public AuraAbilityGameData AuraData;
			public GameObject Owner;
			public GameObject Target;
			public bool Added;

			public AuraEffectDebug( GameObject target, AuraAbility ability, bool added )
			{
				AuraData = ability.AuraAbilityData;
				Owner = ability.Owner;
				Target = target;
				Added = added;
			}

			public override void Draw()
			{
				// Keep track of # of text per target
				if ( Target == null )
					return;

				int count;
				s_characterTextCounter.TryGetValue( Target, out count );
				s_characterTextCounter[Target] = ( count + 1 );

				// Add space above and draw the arrow
				Vector3 startPos = Target.transform.position + ( Vector3.up * 0.5f );
				GUIHelper.DrawArrow( startPos, Target.transform.position, Color.cyan );

				// Draw text over character
				string awardted = AuraData.DebugName;
				if ( Owner != null )
				{
					awardted += " (" + Owner.name + ")";
				}
				GUIHelper.DrawLabel( startPos, awardted, Added ? Color.green : Color.red, -count * 15 );
			}
		}
#endregion
	}
}
