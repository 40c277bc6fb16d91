/*
 * Holds the status effects that trigger a deathblow. Parse reads their GUIDs from JSON, and
 * UpdateReferences turns each GUID into an AfflictionTypeGameData. The two lists stay
 * index-aligned, with AfflictionTypeGameData.Empty filling any slot whose GUID is empty or doesn't
 * resolve. The Empty instance, built on first use, starts with an empty effect list.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System.Collections.Generic;
    using System;
    using UnityEngine;

    public class DeathblowsComponent : GameDataComponent
    {
        static DeathblowsComponent s_empty;

        public static DeathblowsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DeathblowsComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public List<AfflictionTypeGameData> TriggeringStatusEffects
        {
            get;
            private set;
        }

        public List<System.Guid> TriggeringStatusEffectsIDs
        {
            get;
            private set;
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // Rebuilt on each call, so repeated calls don't append duplicates; if no IDs were
            // parsed, the list stays empty.
            TriggeringStatusEffects = new List<AfflictionTypeGameData>();
            if (this.TriggeringStatusEffectsIDs != null)
            {
                for (int index = 0; index < this.TriggeringStatusEffectsIDs.Count; ++index)
                {
                    if (this.TriggeringStatusEffectsIDs[index] != System.Guid.Empty)
                    {
                        // The as-cast turns both a missing object and an object of another type
                        // into null, and both cases get the Empty placeholder. For example, IDs
                        // [X, Guid.Empty], where X names a non-affliction object, give [Empty,
                        // Empty].
                        AfflictionTypeGameData affliction = gameDataManager.GetGameDataObject(TriggeringStatusEffectsIDs[index]) as AfflictionTypeGameData;
                        if (affliction != null)
                        {
                            this.TriggeringStatusEffects.Add(affliction);
                        }
                        else
                        {
                            this.TriggeringStatusEffects.Add(AfflictionTypeGameData.Empty);
                        }
                    }
                    else
                    {
                        this.TriggeringStatusEffects.Add(AfflictionTypeGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            TriggeringStatusEffects = new List<AfflictionTypeGameData>();
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Stops at the first EndObject; only "TriggeringStatusEffectsIDs" is read.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("TriggeringStatusEffectsIDs"))
                    {
                        TriggeringStatusEffectsIDs = ParseGuidArray(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
