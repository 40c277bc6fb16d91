/*
 * Pairs one ability with a list of its mods. Parse stores only their Guid IDs, and
 * UpdateReferences must run afterwards to turn those IDs into data objects through the supplied
 * provider. Where an ID is blank or does not resolve, it puts in Empty placeholders.
 * InitEmptyComponent gives an empty pair the Empty ability and an empty mod list.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class AbilityModPairStructure : Onyx.GameDataStructure
    {
        public AbilityModPairStructure() :
            base()
        {
        }

        public GenericAbilityGameData Ability
        {
            get;
            private set;
        }
        
        public System.Guid AbilityID
        {
            get;
            private set;
        }
        
        public List<AbilityModGameData> Mods
        {
            get;
            private set;
        }
        
        public List<System.Guid> ModsIDs
        {
            get;
            private set;
        }

        public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
        {
            // An ID that resolves to an object of another type also counts as missing, because the
            // as-cast yields null.
            this.Ability = gameDataManager.GetGameDataObject(this.AbilityID) as GenericAbilityGameData;
            if (this.Ability == null)
            {
                this.Ability = GenericAbilityGameData.Empty;
            }
            // The list is rebuilt on each call, so repeat calls do not pile up entries; when
            // ModsIDs is null it stays empty.
            this.Mods = new List<AbilityModGameData>();
            if (this.ModsIDs != null)
            {

                for (int i = 0; i < this.ModsIDs.Count; ++i)
                {
                    // Each ID adds exactly one entry, which keeps Mods index-aligned with ModsIDs:
                    // IDs [A, Guid.Empty, unknown] give [mod A, Empty, Empty].
                    if (this.ModsIDs[i] != System.Guid.Empty) 
                    {
                        AbilityModGameData model = gameDataManager.GetGameDataObject(this.ModsIDs[i]) as AbilityModGameData;
                        if (model != null)
                        {
                            this.Mods.Add(model);
                        }
                        else
                        {
                            this.Mods.Add(AbilityModGameData.Empty);
                        }
                    }
                    else
                    {
                        this.Mods.Add(AbilityModGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            this.Ability = GenericAbilityGameData.Empty;
            this.Mods = new List<AbilityModGameData>();
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("AbilityID"))
                    {
                        // new Guid throws on a null or badly formed string.
                        this.AbilityID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if (name.Equals("ModsIDs"))
                    {
                        // ModsIDs stays null if the property is absent, a case UpdateReferences
                        // allows for.
                        this.ModsIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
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
