/*
 * Groups five DelayedSoundEvent slots for an ability's casting and projectile sounds as publicly
 * settable properties. This class defines no Parse or UpdateReferences of its own. Empty gives out
 * a single lazily created shared instance.
 */
using Onyx;

namespace Game.GameData
{
    public class AbilityAudioEventList : GameDataComponent
    {
        #region Private Fields

        private static AbilityAudioEventList s_empty;

        #endregion // Private Fields

        #region Construction

        public AbilityAudioEventList()
        {
        }

        /// <summary>
        /// Created on first read and shared afterwards. Because every property has a public setter,
        /// assigning one on this instance changes it for every caller.
        /// </summary>
        public static AbilityAudioEventList Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AbilityAudioEventList();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        // Used for abilities that have a casting sound on the caster.
        public DelayedSoundEvent CastingAudioEvent
        {
            get;
            set;
        }

        // Used by projectiles when they launch sounds.
        public DelayedSoundEvent ProjectileLaunchAudioEvent
        { 
            get; 
            set; 
        }

        public DelayedSoundEvent ProjectileStartTravelAudioEvent
        { 
            get; 
            set; 
        }

        public DelayedSoundEvent ProjectileStopTravelAudioEvent
        { 
            get; 
            set; 
        }

        // Used by projectiles when they impact the ground.
        public DelayedSoundEvent ProjectileImpactAudioEvent
        { 
            get; 
            set; 
        }

        #endregion // Saved Data
    }
}
