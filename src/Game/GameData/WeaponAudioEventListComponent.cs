/*
 * Lists the sound events for one set of weapon actions. These are an array of hit events; single
 * event names for critical hits, misses, parries, switching, equipping and holstering; a delayed
 * activation event; a looping projectile event; and the ApplyToSingleProjectile flag. Parse reads
 * each from JSON. The two event objects are created here and then filled by the two-argument Parse
 * overload. Empty returns one shared instance built on first use.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using Random = System.Random;

namespace Game.GameData
{
    // Called by WeaponGameData to reference weapon-specific sound events
    public class WeaponAudioEventListComponent : GameDataComponent
    {
		private static WeaponAudioEventListComponent s_empty = null;

        /// <summary>
        /// HitAudioEventList, ActivateAudioEvent and ProjectileActiveAudioEvent have public
        /// setters, so code outside the class can replace them after parsing, on the shared Empty
        /// instance too.
        /// </summary>
        public WeaponAudioEventStructure[]      HitAudioEventList               { get; set; }
        public string                           CriticalHitAudioEvent           { get; private set; }
        public string                           MissAudioEvent                  { get; private set; }
        public string                           ParryAudioEvent                 { get; private set; }
        public string                           SwitchAudioEvent                { get; private set; }
        public string                           EquipAudioEvent                 { get; private set; }
        public string                           HolsterAudioEvent               { get; private set; }
        public DelayedSoundEvent                ActivateAudioEvent              { get; set; }
        public LoopingSoundEvent                ProjectileActiveAudioEvent      { get; set; }
        public bool                             ApplyToSingleProjectile         { get; private set; }

        // Use this for initialization
		public WeaponAudioEventListComponent() { }
		public static WeaponAudioEventListComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WeaponAudioEventListComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

        #region Parsing
        override public void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String currentPropertyName = jsonReader.Value as string;

                    // Names are compared case-sensitively. A property that is not matched leaves
                    // its value unchanged, so an event name the JSON omits is never assigned.
                    if (currentPropertyName.Equals("HitAudioEventList"))
                        HitAudioEventList = ParseArray<WeaponAudioEventStructure>(jsonReader);
                    else if (currentPropertyName.Equals("CriticalHitAudioEvent"))
                        CriticalHitAudioEvent = jsonReader.ReadAsString();
                    else if (currentPropertyName.Equals("MissAudioEvent"))
                        MissAudioEvent = jsonReader.ReadAsString();
                    else if (currentPropertyName.Equals("ParryAudioEvent"))
                        ParryAudioEvent = jsonReader.ReadAsString();
                    else if (currentPropertyName.Equals("SwitchAudioEvent"))
                        SwitchAudioEvent = jsonReader.ReadAsString();
                    else if (currentPropertyName.Equals("EquipAudioEvent"))
                        EquipAudioEvent = jsonReader.ReadAsString();
                    else if (currentPropertyName.Equals("HolsterAudioEvent"))
                        HolsterAudioEvent = jsonReader.ReadAsString();
                    else if (currentPropertyName.Equals("ActivateAudioEvent"))
                    {
                        // A new DelayedSoundEvent is made each time the property appears, so a
                        // repeated property replaces the earlier object instead of merging into
                        // it.
                        ActivateAudioEvent = new DelayedSoundEvent();
                        Parse(jsonReader, ActivateAudioEvent);
                    }
                    else if (currentPropertyName.Equals("ProjectileActiveAudioEvent"))
                    {
                        ProjectileActiveAudioEvent = new LoopingSoundEvent();
                        Parse(jsonReader, ProjectileActiveAudioEvent);
                    }
                    else if (currentPropertyName.Equals("ApplyToSingleProjectile"))
                        ApplyToSingleProjectile = bool.Parse(jsonReader.ReadAsString());
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Ends at the first EndObject reached in this loop. The overload must read
                    // each nested event object up to and including its own closing token, or this
                    // loop would stop inside it.
                    break;
                }
            }
        }
        #endregion
    }
}
