/*
 * Describes an ability's audio as a game data object that extends AudioEventListGameData with an
 * AbilityAudioEventListComponent. That component holds sound event arrays for ability phases
 * (begin casting, casting, activation on caster and on target, hit, impact, active, pulse, bounce,
 * deactivate, scripted interaction) and an ApplyToSingleProjectile flag. Every property forwards
 * to that component. AssignComponentLinks first lets the base class link its own components, then
 * finds this one, falling back to the component's shared Empty instance. Empty is a lazily built
 * placeholder that is shared by all callers.
 */
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class AbilityAudioEventListGameData : AudioEventListGameData
	{
		public const string DataTypeID = "d990c706-8932-406b-8d15-a56dfc7496c6";
		public const string BundleName = "audio";

		private static AbilityAudioEventListGameData s_empty;
		public static AbilityAudioEventListGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AbilityAudioEventListGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public AbilityAudioEventListGameData()
		{
		}

		public AbilityAudioEventListComponent AbilityAudioEventListComponent
		{
			get;
			private set;
		}

		/// <summary>
		/// Casting and Active phases use LoopingSoundEvent arrays; every other phase uses
		/// DelayedSoundEvent arrays.
		/// </summary>
		public DelayedSoundEvent[] BeginCastingAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.BeginCastingAudioEvents;
			}
		}

		public LoopingSoundEvent[] CastingAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.CastingAudioEvents;
			}
		}

		public DelayedSoundEvent[] ActivateCasterAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.ActivateCasterAudioEvents;
			}
		}

		public DelayedSoundEvent[] ActivateTargetAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.ActivateTargetAudioEvents;
			}
		}

		public DelayedSoundEvent[] HitAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.HitAudioEvents;
			}
		}

		public DelayedSoundEvent[] ImpactAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.ImpactAudioEvents;
			}
		}

		public LoopingSoundEvent[] ActiveAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.ActiveAudioEvents;
			}
		}

		public DelayedSoundEvent[] PulseAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.PulseAudioEvents;
			}
		}

		public DelayedSoundEvent[] BounceAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.BounceAudioEvents;
			}
		}

		public DelayedSoundEvent[] DeactivateAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.DeactivateAudioEvents;
			}
		}

		public DelayedSoundEvent[] ScriptedInteractionAudioEvents
		{
			get
			{
				return AbilityAudioEventListComponent.ScriptedInteractionAudioEvents;
			}
		}

		public bool ApplyToSingleProjectile
		{
			get
			{
				return AbilityAudioEventListComponent.ApplyToSingleProjectile;
			}
		}

		public override void AssignComponentLinks()
		{
			// The base call runs first so the inherited audio event list link is set before this
			// class adds its own.
			base.AssignComponentLinks();

			AbilityAudioEventListComponent = GetComponent(typeof(AbilityAudioEventListComponent)) as AbilityAudioEventListComponent;

			if (AbilityAudioEventListComponent == null)
			{
				// With the fallback in place, the forwarding properties do not hit a null
				// component once links are assigned.
				AbilityAudioEventListComponent = GameData.AbilityAudioEventListComponent.Empty;
			}
		}
	}
}
