/*
 * Holds a character in the looping Dead reaction while unconscious and brings it back through
 * Health.Revive. OnEnter clears reactions, cancels threats, stops separate weapon animators when
 * the body should decay, and turns off collider and rigidbody collisions, saving their prior flags
 * for OnExit to restore. A revive timer counts down in OnTimeElapsed; once it reaches zero, Update
 * revives if Clear was called, or outside combat when no hostile AI can perceive the body.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class UnconsciousState : PlayReactionState
	{
		private const float WaitDuration = 3.0f;
		private const float ClearDuration = 1.0f;
		/// <summary>
		/// Set by Clear; once true, Update revives as soon as the timer runs out, even in combat.
		/// </summary>
		private bool m_isCleared = false;
		private Health m_health = null;
		private float m_checkReviveTimer = 0.0f;
		
		private bool m_colliderEnabled;
		private bool m_detectCollisionsEnabled;
		
		public UnconsciousState()
		{
		}
		
		public override bool CanAct
		{
			get
			{
				return false;
			}
		}
		
		protected override Game.GameData.ReactionType GetReactionType()
		{
			return Game.GameData.ReactionType.Dead;
		}
		
		protected override bool GetPlayOnce()
		{
			return false;
		}
		
		public override void Reset()
		{
			base.Reset();
			
			m_checkReviveTimer = 0;
			m_health = null;
			m_isCleared = false;
			// Restored values default to enabled in case OnEnter never recorded them.
			m_colliderEnabled = true;
			m_detectCollisionsEnabled = true;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			
			m_health = Owner.GetComponent<Health>();
			
			// Deactivate all reactions
			m_animController.ClearReactions();
			
			// Cancel all threats to avoid npcs being dragged into floating in the air while one target is prone.
			AIController ai = Owner.GetComponent<AIController>();
			if ( ai != null )
			{
				ai.CancelAllThreats();
			}
			
			// Disable weapon animations if character starts to disappear.
			Equipment equipment = Owner.GetComponent<Equipment>();
			if ( ( true == equipment ) && ( m_health.ShouldDecay ) )
			{
				EquipmentSet currentItems = equipment.CurrentItems;
				
				if ( ( currentItems.PrimaryWeapon != null ) && ( currentItems.PrimaryWeapon.ItemRenderer != null ) )
				{
					Animator primaryWeapon = currentItems.PrimaryWeapon.ItemRenderer.GetComponent<Animator>();
					// A weapon animator on the Owner object itself is left alone, since disabling
					// it would stop the character's own animation.
					if ( ( primaryWeapon != null ) && ( primaryWeapon.gameObject != Owner ) )
					{
						primaryWeapon.enabled = false;
					}
				}

				if ( ( currentItems.SecondaryWeapon != null ) && ( currentItems.SecondaryWeapon.ItemRenderer != null ) )
				{
					Animator secondaryWeapon = currentItems.SecondaryWeapon.ItemRenderer.GetComponent<Animator>();
					if ( ( secondaryWeapon != null ) && ( secondaryWeapon.gameObject != Owner ) )
					{
						secondaryWeapon.enabled = false;
					}
				}
			}
			
			// No collisions while dead.
			Collider collider = Owner.GetComponent<Collider>();
			Rigidbody rigidBody = Owner.GetComponent<Rigidbody>();
			
			if( collider != null )
			{
				// The previous flag is saved before disabling so OnExit can restore it rather than
				// forcing it on.
				m_colliderEnabled = collider.enabled;
				collider.enabled = false;
			}
			
			if( rigidBody != null )
			{
				m_detectCollisionsEnabled = rigidBody.detectCollisions;
				rigidBody.detectCollisions = false;
			}
		}
		
		public override void OnFirstUpdate()
		{
			base.OnFirstUpdate();
			
			AudioBank audio = Owner.GetComponent<AudioBank>();
			if ( audio != null )
			{
				audio.PlayFrom( "Death" );
			}
			
			// Wait a bit, so the enemies don't revive because they see the character laying on the ground.
			m_checkReviveTimer = WaitDuration;
		}
		
		public override void OnTimeElapsed(  float deltaTime )
		{
			base.OnTimeElapsed( deltaTime );
			
			m_checkReviveTimer = GenericAbility.DeductDuration( m_checkReviveTimer, deltaTime );
		}
		
		public override void Update ()
		{
			if ( m_checkReviveTimer <= 0.0f )
			{
				if ( m_isCleared )
				{
					Revive();
				}
				
				if ( !GameState.InCombat )
				{
					// Give the player chance to take one less action.
					if ( !IsEnemyNearby() )
					{
						Revive();
					}
				}
			}
			
			base.Update();
		}
		
		public override void OnExit()
		{
			Collider collider = Owner.GetComponent<Collider>();
			Rigidbody rigidBody = Owner.GetComponent<Rigidbody>();
			
			if ( collider != null )
			{
				collider.enabled = m_colliderEnabled;
			}
			
			if ( rigidBody != null )
			{
				rigidBody.detectCollisions = m_detectCollisionsEnabled;
			}
			
			// Fully revive character.
			Revive();
			
			base.OnExit();
		}
		
		public void Revive()
		{
			m_health.Revive();
			m_isStateFinished = true;
		}
		
		public void Clear()
		{
			// Shortens the remaining wait to ClearDuration minus the time already waited: after
			// 0.8 s (timer 2.2) it becomes 0.2; after 1.5 s it becomes -0.5, so the next Update
			// revives.
			m_checkReviveTimer = ClearDuration - ( WaitDuration - m_checkReviveTimer );
			m_isCleared = true;
		}
		
		private bool IsEnemyNearby()
		{
			Faction faction = Owner.GetComponent<Faction>();
			if ( faction == null )
			{
				return false;
			}
			
			RangeManager manager = RangeManager.Instance;
			RangeManager.Data factionRange = manager.GetFactionRange( Owner.transform.position.x, manager.LargestPerceptionDistance );
			
			// Walks the faction indices the manager returns for this x position and the largest
			// perception distance.
			for ( int i = factionRange.m_start; i < factionRange.m_end; i++ )
			{
				Faction factionNearby = manager.GetFaction( i );
				if ( factionNearby.IsInPlayerFaction || !factionNearby.IsHostile( faction ) )
				{
					continue;
				}
				
				AIController aiNearby = factionNearby.GetComponent<AIController>();
				if ( aiNearby == null )
				{
					continue;					
				}

				// When the first AIController is disabled, the first enabled controller on an
				// active object is used instead; with none, the faction is skipped.
				if ( !aiNearby.enabled )
				{
					aiNearby = null;
					AIController[] controllers = factionNearby.GetComponents<AIController>();
					for ( int j = 0; j < controllers.Length; j++ )
					{
						AIController controller = controllers[j];
						if ( controller.enabled && controller.gameObject.activeInHierarchy )
						{
							aiNearby = controller;
							break;
						}
					}
					if ( aiNearby == null )
					{
						continue;
					}
				}
				
				// Pets and townies never count as enemies here.
				if ( aiNearby.IsPet || aiNearby.IsTownie )
				{
					continue;
				}
				
				float perceptionDistance = aiNearby.PerceptionDistance;
				// Squared distances are compared against the squared perception distance, so no
				// square root is needed.
				float distanceSquared = Math.Distance2DSquared( Owner.transform.position, factionNearby.transform.position );
				if ( distanceSquared < perceptionDistance * perceptionDistance &&
					GameUtilities.LineofSight( Owner.transform.position, aiNearby.gameObject ) )
				{
					return true;
				}
			}
			
			return false;
		}
	}
}
