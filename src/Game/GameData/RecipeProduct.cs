/*
 * Holds one recipe output: the GUID and quantity of the produced item, parsed from JSON, plus the
 * ItemGameData resolved from that GUID. Parse runs first and UpdateReferences afterwards, once the
 * provider can look objects up. Until then, InitEmptyComponent's Empty placeholder keeps Item
 * non-null. Unlike the ingredient, it has no destroyed flag.
 */
namespace Game.GameData
{
    using System;
    using Newtonsoft.Json;
    using Onyx;

    public class RecipeProduct : GameDataStructure
    {
        public RecipeProduct()
        {
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A missing ID and an object of another type both give null here, and both are
            // replaced by ItemGameData.Empty.
            this.Item = gameDataManager.GetGameDataObject(this.ItemID) as ItemGameData;
            if (this.Item == null)
            {
                this.Item = ItemGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            this.Item = ItemGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    switch ((jsonReader.Value as string))
                    {
                        case "ItemID":
                            this.ItemID = new Guid(jsonReader.ReadAsString());
                            break;

                        case "Quantity":
                            // .Value is taken without a check, so a JSON null throws; a missing
                            // Quantity property leaves 0.
                            this.Quantity = jsonReader.ReadAsInt32().Value;
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public ItemGameData Item { get; private set; }

        public Guid ItemID { get; private set; }

        public int Quantity { get; private set; }
    }
}
