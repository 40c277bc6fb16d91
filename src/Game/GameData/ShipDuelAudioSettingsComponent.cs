/*
 * Holds ship duel audio settings: three Range1DStructure damage ranges, audio event names for
 * orders, cannon fire, hits, ramming and fleeing, and a ThresholdValue array read from
 * DamageEventJumpstart. Parse fills each of these from JSON by exact key name. For each range key
 * it creates a fresh range object and fills it with GameDataStructure.Parse. The event names are
 * stored as read, without any lookup. Empty supplies one shared instance, prepared by the base
 * InitEmptyComponent alone because this class adds no override.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.Runtime.CompilerServices;

    public class ShipDuelAudioSettingsComponent : GameDataComponent
    {
        /// <summary>
        /// Null until Empty is first read; then reused for every later read.
        /// </summary>
        private static ShipDuelAudioSettingsComponent s_empty = null;

        public ShipDuelAudioSettingsComponent() : base()
        {
        }

        /// <summary>
        /// The three ranges are null until Parse meets their key; unlike the event names, they have
        /// public setters.
        /// </summary>
        public Range1DStructure HullDamageRange { get; set; }

        public Range1DStructure SailDamageRange { get; set; }

        public Range1DStructure CrewDamageRange { get; set; }

        /// <summary>
        /// Every event name stays null when its key is absent.
        /// </summary>
        public string FullSailEvent { get; private set; }

        public string HalfSailEvent { get; private set; }

        public string BoardEvent { get; private set; }

        public string HoldEvent { get; private set; }

        public string TurnStarboardEvent { get; private set; }

        public string TurnPortEvent { get; private set; }

        public string TurnReverseEvent { get; private set; }

        public string FireCannonsEvents { get; private set; }

        public string ReportEvent { get; private set; }

        public string BraceForImpactEvent { get; private set; }

        public string RamEvent { get; private set; }

        public string FireCannonIndividualEvent { get; private set; }

        public string CannonMissEvent { get; private set; }

        public string CannonDamageEvent { get; private set; }

        public string RamDamageEvent { get; private set; }

        public string OtherDamageEvent { get; private set; }

        /// <summary>
        /// Null when the key is absent.
        /// </summary>
        public ThresholdValue[] DamageEventJumpstart { get; set; }

        public string FleeEvent { get; private set; }

        public static ShipDuelAudioSettingsComponent Empty
        {
            get
            {
                if (ShipDuelAudioSettingsComponent.s_empty == null)
                {
                    // InitEmptyComponent is not overridden in this class, so the base version
                    // prepares the placeholder.
                    ShipDuelAudioSettingsComponent.s_empty = new ShipDuelAudioSettingsComponent();
                    ShipDuelAudioSettingsComponent.s_empty.InitEmptyComponent();
                }
                return ShipDuelAudioSettingsComponent.s_empty;
            }
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Stops at the first EndObject. Keys are compared case-sensitively, so a key differing
            // only in case is not assigned.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string str = jsonReader.Value as string;
                    if (str.Equals("HullDamageRange"))
                    {
                        // A new range is made for each occurrence, so a repeated key replaces the
                        // earlier range rather than merging into it.
                        this.HullDamageRange = new Range1DStructure();
                        GameDataStructure.Parse(jsonReader, this.HullDamageRange);
                    }
                    else if (str.Equals("SailDamageRange"))
                    {
                        this.SailDamageRange = new Range1DStructure();
                        GameDataStructure.Parse(jsonReader, this.SailDamageRange);
                    }
                    else if (str.Equals("CrewDamageRange"))
                    {
                        this.CrewDamageRange = new Range1DStructure();
                        GameDataStructure.Parse(jsonReader, this.CrewDamageRange);
                    }
                    else if (str.Equals("FullSailEvent"))
                    {
                        // ReadAsString reads the value after the key; a repeated key overwrites,
                        // so the last value wins.
                        this.FullSailEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("HalfSailEvent"))
                    {
                        this.HalfSailEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("BoardEvent"))
                    {
                        this.BoardEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("HoldEvent"))
                    {
                        this.HoldEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("TurnStarboardEvent"))
                    {
                        this.TurnStarboardEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("TurnPortEvent"))
                    {
                        this.TurnPortEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("TurnReverseEvent"))
                    {
                        this.TurnReverseEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("FireCannonsEvents"))
                    {
                        // The key FireCannonsEvents must match exactly, including its plural form;
                        // FireCannonsEvent would not be assigned.
                        this.FireCannonsEvents = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("ReportEvent"))
                    {
                        this.ReportEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("BraceForImpactEvent"))
                    {
                        this.BraceForImpactEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("RamEvent"))
                    {
                        this.RamEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("FireCannonIndividualEvent"))
                    {
                        this.FireCannonIndividualEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("CannonMissEvent"))
                    {
                        this.CannonMissEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("CannonDamageEvent"))
                    {
                        this.CannonDamageEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("RamDamageEvent"))
                    {
                        this.RamDamageEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("OtherDamageEvent"))
                    {
                        this.OtherDamageEvent = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("DamageEventJumpstart"))
                    {
                        // The returned array replaces any earlier value.
                        this.DamageEventJumpstart = GameDataObject.ParseArray<ThresholdValue>(jsonReader);
                    }
                    else if (str.Equals("FleeEvent"))
                    {
                        // FleeEvent comes after the array in this chain, but each key is tested on
                        // its own, so key order in the JSON does not matter.
                        this.FleeEvent = jsonReader.ReadAsString();
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returning leaves the reader on this object's closing token for the caller.
                    return;
                }
            }
        }
    }
}
