/*
 * Holds survival camp effects and a travel-fatigue sound countdown, and exposes the latest
 * awakened instance through a static property that is cleared only when that same instance is
 * destroyed.
 */
using UnityEngine;
namespace Game {
	public class AfflictionData : MonoBehaviour
	{
		[HideInInspector]
		public float TravelFatigueSoundTimer;

		public CampEffectList SurvivalCampEffects;

		#region Unity Methods

		private void Awake()
		{
			Instance = this;
		}

		private void Update()
		{
			if ( TravelFatigueSoundTimer > 0.0f )
			{
				// Counts down in unscaled time and can end slightly below zero.
				TravelFatigueSoundTimer -= TimeController.UnscaledDeltaTime;
			}
		}

		private void OnDestroy()
		{
			if ( Instance == this )
			{
				Instance = null;
			}
			ComponentUtils.NullOutObjectReferences( this );
		}

		#endregion

		#region Singleton

		public static AfflictionData			Instance	{ get; private set; }

		#endregion
	}
} //end namespace Game
