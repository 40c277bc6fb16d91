/*
 * Serializable GUID reference to an AbilityAudioEventListGameData. The first read of Data or of
 * either component property resolves the ID through ResourceManager and caches it. An unknown ID,
 * or one naming another type, yields the shared Empty object and, in play mode, also clears ID to
 * Guid.Empty. Besides the ability-specific component, it exposes the AudioEventListComponent
 * inherited from the base data class. Each phase property forwards through the ability component
 * getter, so those properties resolve lazily too.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class AbilityAudioEventListGameDataReference : GameDataReference
	{
		/// <summary>
		/// The only type GUID this reference reports; it equals DataTypeID on
		/// AbilityAudioEventListGameData.
		/// </summary>
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("d990c706-8932-406b-8d15-a56dfc7496c6"),
		};

		private AbilityAudioEventListGameData m_data;
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public AbilityAudioEventListGameDataReference()
		{
		}

		public AbilityAudioEventListGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;

				}
				// ID was probably changed
				AssignReference();
				// After AssignReference, m_data is never null, because failure stores Empty.
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			// The cast gives null for a missing ID and for an object of another type alike, so
			// both fall back to Empty.
			m_data = ResourceManager.GetGameDataObject(ID) as AbilityAudioEventListGameData;
			if (m_data == null)
			{
				m_data = AbilityAudioEventListGameData.Empty;
				if (Application.isPlaying)
				{
					// Only a running game clears the ID; in edit mode the stored ID survives a
					// failed lookup.
					ID = Guid.Empty;
				}
			}
		}

		public AbilityAudioEventListComponent AbilityAudioEventListComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AbilityAudioEventListComponent;

				}
				else
				{
					AssignReference();
					return m_data.AbilityAudioEventListComponent;
				}
			}
		}

		/// <summary>
		/// Comes from the base AudioEventListGameData part of the resolved object, not from the
		/// ability-specific component.
		/// </summary>
		public AudioEventListComponent AudioEventListComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AudioEventListComponent;

				}
				else
				{
					AssignReference();
					// Safe to dereference after AssignReference, since the fallback guarantees a
					// non-null m_data.
					return m_data.AudioEventListComponent;
				}
			}
		}

		/// <summary>
		/// Each phase property below reads through AbilityAudioEventListComponent, so the first one
		/// read may trigger resolution.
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
	}
}
