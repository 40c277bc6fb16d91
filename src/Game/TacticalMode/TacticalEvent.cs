/*
 * Base type for entries in the tactical-mode turn order. Each event resolves its AI controller and
 * stats from an actor object, which may differ from the focus object stored as ActorGameObject.
 * Subclasses override the timing values and the hook methods, all of which default to zero or
 * no-op. On end, the event waits its spin-down time.
 */
using System.Collections;
using Game.GameData;
using UnityEngine;
using System;

namespace Game.TacticalMode
{
	[Serializable]
	public abstract class TacticalEvent
	{
		public readonly AIController Actor;
		public readonly GameObject ActorGameObject;
		public readonly CharacterStats ActorStats;

		public TacticalEvent(GameObject actor) : this(actor, actor) { }
		/// <summary>
		/// The focus object is stored as ActorGameObject, while Actor and ActorStats are looked up
		/// on actor. Both may be null, as in the events that pass null.
		/// </summary>
		public TacticalEvent(GameObject actor, GameObject focus)
		{
			ActorGameObject = focus;
			Actor = ComponentUtils.GetComponent<AIController>(actor);
			ActorStats = ComponentUtils.GetComponent<CharacterStats>(actor);
		}

		public virtual float InitiativeDelay { get { return 0f; } }
		public virtual int InitiativeBias { get { return 0; } }
		public virtual float TimeOutDuration { get { return 0f; } }
		public virtual float TimeOutDurationRealTime { get { return 0f; } }
		public virtual float SpinUpDuration { get { return 0f; } }
		public virtual float SpinDownDuration { get { return 0f; } }
		public virtual bool IsPreview { get { return false; } }

		public virtual bool IsObscured
		{
			// Events with no actor are never obscured; an actor is obscured only when it is not
			// friendly to the player and not visible through fog.
			get { return Actor != null && Actor.Faction.GetRelationshipToPlayer() != Relationship.Friendly && Actor.IsFogVisible == false; }
		}

		public bool IsActorDeadOrUnconscious
		{
			get { return Actor != null && Actor.Health != null && Actor.Health.IsDeadOrUnconscious;  }
		}

		public virtual bool IsVisible
		{
			// With no actor the event counts as visible; otherwise dead, unconscious or lurking
			// actors hide it.
			get { return !IsActorDeadOrUnconscious && (Actor == null || !Actor.IsLurking); }
		}

		public bool IsActive { get; set; }
		
		
		#region Methods

		public virtual void OnDestroy()
		{
			
		}
		
		public virtual void OnPreStart()
		{
			
		}

		public virtual void OnStart()
		{

		}

		public virtual void OnUpdate()
		{

		}

		public virtual IEnumerator OnEnd()
		{
			// Waits the spin-down duration, which is zero unless a subclass overrides it.
			yield return new CustomWaitForSeconds(SpinDownDuration);
		}

		#endregion Methods

		public override string ToString()
		{
			return Actor != null 
				? GetType().Name + " (" + Actor.name + ")" 
				: GetType().Name;
		}
	}
}
