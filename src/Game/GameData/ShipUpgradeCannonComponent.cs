/*
 * Describes a ship cannon upgrade: ideal range bounds, damage, ammo rules, reload time, an audio
 * value and a list of weighted events. Parse stores raw values and ammo IDs from JSON;
 * UpdateReferences must run afterwards to resolve those IDs into SpecialAmmoTypes and to let each
 * event resolve its own references. GetRandomEvent filters Events by the ship's state and damage
 * type into a shared static buffer and makes a weighted pick from it, so it must run on the main
 * thread.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;


namespace Game.GameData
{
    public class ShipUpgradeCannonComponent : GameDataComponent
    {
        private static ShipUpgradeCannonComponent s_empty = null;
        /// <summary>
        /// Shared scratch list reused by every GetRandomEvent call to collect the events that pass
        /// IsValid, so picking allocates no new list; because it is static and shared, calls must
        /// not overlap.
        /// </summary>
        private static List<ShipCannonEventData> s_eventBuffer = new List<ShipCannonEventData>(8);
        /// <summary>
        /// Cached delegate for the weight lookup; passing the method group at each call would
        /// create a new delegate every time.
        /// </summary>
        private static readonly OEIRandom.WeightFunction<ShipCannonEventData> s_getEventWeight = GetEventWeight;

        public ShipUpgradeCannonComponent() { }

        public static ShipUpgradeCannonComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipUpgradeCannonComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        // IdealRangeMin
        public int IdealRangeMin
        {
            get;
            private set;
        }


        // IdealRangeMax
        public int IdealRangeMax
        {
            get;
            private set;
        }


        // Damage
        public ShipDamageData Damage
        {
            get;
            set;
        }


        // AllowStandardAmmoTypes
        public bool AllowStandardAmmoTypes
        {
            get;
            private set;
        }


        // SpecialAmmoTypes
        public List<ShipDuelAmmoTypeGameData> SpecialAmmoTypes
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw IDs read by Parse; UpdateReferences maps them into SpecialAmmoTypes with one entry
        /// per ID, in the same order.
        /// </summary>
        public List<Guid> SpecialAmmoTypesIDs
        {
            get;
            private set;
        }


        // AmmoConsumption
        public int AmmoConsumption
        {
            get;
            private set;
        }

        public ShipCannonEventData[] Events
        {
            get;
            set;
        }

        public int ReloadTime
        {
            get;
            private set;
        }

        public float RTPCValue
        {
            get;
            private set;
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // Guarantees Events is non-null after this call, so later code such as GetRandomEvent
            // can iterate it when the JSON had no Events property.
            if (Events == null)
            {
                Events = new ShipCannonEventData[0];
            }

            for (int i = 0; i < Events.Length; i++)
            {
                Events[i].UpdateReferences(gameDataManager);
            }

            // Rebuilt from scratch on each call, so calling UpdateReferences twice does not
            // duplicate entries; with no IDs parsed the list stays empty.
            SpecialAmmoTypes = new List<ShipDuelAmmoTypeGameData>();

            if (SpecialAmmoTypesIDs != null)
            {
                for (int i = 0; i < SpecialAmmoTypesIDs.Count; i++)
                {
                    // IDs [A, Guid.Empty, C], where C does not resolve to ammo data, give [ammo A,
                    // Empty, Empty], so indexes still line up with SpecialAmmoTypesIDs.
                    if (SpecialAmmoTypesIDs[i] != Guid.Empty)
                    {
                        ShipDuelAmmoTypeGameData ammo = gameDataManager.GetGameDataObject(SpecialAmmoTypesIDs[i]) as ShipDuelAmmoTypeGameData;
                        if (ammo != null)
                        {
                            SpecialAmmoTypes.Add(ammo);
                        }
                        else
                        {
                            SpecialAmmoTypes.Add(ShipDuelAmmoTypeGameData.Empty);
                        }
                    }
                    else
                    {
                        SpecialAmmoTypes.Add(ShipDuelAmmoTypeGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            // The empty instance gets empty collections instead of nulls, so it can be iterated
            // safely.
            Events = new ShipCannonEventData[0];
            SpecialAmmoTypes = new List<ShipDuelAmmoTypeGameData>();
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("IdealRangeMin"))
                    {
                        IdealRangeMin = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("IdealRangeMax"))
                    {
                        IdealRangeMax = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Damage"))
                    {
                        Damage = new ShipDamageData();
                        Parse(jsonReader, Damage);
                    }
                    else if (propertyName.Equals("AllowStandardAmmoTypes"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // any other text, including a missing value.
                        AllowStandardAmmoTypes = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("SpecialAmmoTypesIDs"))
                    {
                        SpecialAmmoTypesIDs = ParseGuidArray(jsonReader);
                    }
                    else if (propertyName.Equals("AmmoConsumption"))
                    {
                        AmmoConsumption = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Events"))
                    {
                        Events = ParseArray<ShipCannonEventData>(jsonReader);
                    }
                    else if (propertyName.Equals("ReloadTime"))
                    {
                        ReloadTime = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("RTPCValue"))
                    {
                        // The number is read as a decimal and then narrowed to float.
                        RTPCValue = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }

        public ShipDuelEventGameData GetRandomEvent(ShipState shipState, ShipDuelDamageType damageType)
        {
            // randomly choosing events isn't threadsafe
            GameState.AssertIsMainThread();

            // Cleared first so that events kept from a previous call cannot take part in this
            // pick.
            s_eventBuffer.Clear();
            foreach(var cannonEvent in Events)
            {
                if(cannonEvent.IsValid(shipState, damageType))
                {
                    s_eventBuffer.Add(cannonEvent);
                }
            }

            var chosenEvent = OEIRandom.WeightedElement(s_eventBuffer, s_getEventWeight);
            // When the weighted pick comes back null, callers get ShipDuelEventGameData.Empty
            // rather than null.
            return (chosenEvent == null) ? ShipDuelEventGameData.Empty : chosenEvent.Event;
        }

        /// <summary>
        /// Each event's weight in the pick is simply its own Weight field.
        /// </summary>
        private static float GetEventWeight(ShipCannonEventData eventData)
        {
            return eventData.Weight;
        }
    }
}
