/*
 * Links a priest subclass to its deity. Parse stores only DeityID. UpdateReferences then resolves
 * that ID to a DeityGameData, and substitutes DeityGameData.Empty when the lookup returns nothing
 * of that type. The shared Empty instance also starts with the empty deity.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class PriestSubClassComponent : GameDataComponent
    {
        static PriestSubClassComponent s_empty;
        public PriestSubClassComponent()
        {
        }
        public static PriestSubClassComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new PriestSubClassComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        public DeityGameData Deity { get; private set; }
        public Guid DeityID { get; private set; }
        /// <summary>
        /// Run this after Parse; before Parse, DeityID still holds its default value.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            Deity = gameDataManager.GetGameDataObject(this.DeityID) as DeityGameData;
            if (Deity == null) Deity = DeityGameData.Empty;
        }
        protected override void InitEmptyComponent()
        {
            Deity = DeityGameData.Empty;
        }
        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    // The value must be a Guid string; otherwise the Guid constructor throws.
                    if (name.Equals("DeityID", StringComparison.Ordinal))
                        this.DeityID = new Guid(jsonReader.ReadAsString());
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
            }
        }
    }
}
