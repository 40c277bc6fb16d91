/*
 * Links a ShieldType to a shield audio event list. Parse reads the type and the list's GUID.
 * UpdateReferences then looks the GUID up and falls back to ShieldAudioEventListGameData.Empty
 * when no object of that type is found. InitEmptyComponent presets the same Empty value, so the
 * property is non-null after either call.
 */
namespace Game.GameData
{
    using System;
    using Newtonsoft.Json;
    using Onyx;

    public class ShieldAudioItem : GameDataStructure
    {
        public ShieldAudioItem()
        {
        }
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as-cast turns an object of the wrong type into null, which is then handled the
            // same way as a missing ID.
            this.ShieldAudioEventListGameData = gameDataManager.GetGameDataObject(this.ShieldAudioEventListGameDataID) as ShieldAudioEventListGameData;
            if (this.ShieldAudioEventListGameData == null)
            {
                // The property has the same name as its type, so the fully qualified name makes it
                // explicit that this is the type's static Empty.
                this.ShieldAudioEventListGameData = Game.GameData.ShieldAudioEventListGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            this.ShieldAudioEventListGameData = Game.GameData.ShieldAudioEventListGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    switch ((jsonReader.Value as string))
                    {
                        case "ShieldType":
                            // Case-sensitive enum parse: an unknown name throws ArgumentException.
                            this.ShieldType = (ShieldType)Enum.Parse(typeof(ShieldType), jsonReader.ReadAsString());
                            break;

                        case "ShieldAudioEventListGameDataID":
                            // Only the GUID is kept here; UpdateReferences resolves it later.
                            this.ShieldAudioEventListGameDataID = new Guid(jsonReader.ReadAsString());
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public ShieldType ShieldType { get; private set; }

        public ShieldAudioEventListGameData ShieldAudioEventListGameData { get; private set; }

        public Guid ShieldAudioEventListGameDataID { get; private set; }
    }
}
