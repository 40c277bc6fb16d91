/*
 * Pairs an ability and an equippable item by ID. Parse reads the two Guids from JSON, and
 * UpdateReferences then resolves them to game data objects, so it has to run after Parse. Before
 * that, or whenever an ID resolves to nothing, both references hold the Empty placeholders.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class GlobalDataReferencesProfiencyPairStructure : GameDataStructure
    {
        public GlobalDataReferencesProfiencyPairStructure()
            : base()
        {
        }

        public GenericAbilityGameData ProfiencyAbility { get; private set; }
        public Guid ProfiencyAbilityID { get; private set; }
        public EquippableGameData ItemReference { get; private set; }
        public Guid ItemReferenceID { get; private set; }

        public override void UpdateReferences( IGameDataProvider gameDataManager )
        {
            // The as cast turns a missing object, or one of another type, into null, which is then
            // replaced with Empty; after this call neither reference is null.
            ProfiencyAbility = gameDataManager.GetGameDataObject( ProfiencyAbilityID ) as GenericAbilityGameData;
            if ( ProfiencyAbility == null )
                ProfiencyAbility = GenericAbilityGameData.Empty;

            ItemReference = gameDataManager.GetGameDataObject( ItemReferenceID ) as EquippableGameData;
            if ( ItemReference == null )
                ItemReference = EquippableGameData.Empty;
        }

        /// <summary>
        /// Sets placeholders so the references are not null before UpdateReferences runs.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            ProfiencyAbility = GenericAbilityGameData.Empty;
            ItemReference = EquippableGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // new Guid throws FormatException on a malformed string and
                    // ArgumentNullException when the JSON value is null.
                    if (propertyName.Equals("ProfiencyAbilityID"))
                        ProfiencyAbilityID = new Guid(jsonReader.ReadAsString());
                    else if (propertyName.Equals("ItemReferenceID"))
                        ItemReferenceID = new Guid(jsonReader.ReadAsString());
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
