/*
 * Holds the AI settings entry that points at a default conditional script set. Parse reads that
 * set's GUID from JSON, and UpdateReferences then turns the GUID into the script set object,
 * falling back to CustomAIConditionalScriptSetGameData.Empty. The Empty instance, built on first
 * use, starts with that Empty script set as well.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class CustomAISettingsComponent : GameDataComponent
    {
        static CustomAISettingsComponent s_empty;

        public static CustomAISettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAISettingsComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public CustomAIConditionalScriptSetGameData DefaultConditional
        {
            get;
            private set;
        }
        public Guid DefaultConditionalID
        {
            get;
            private set;
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as-cast makes both a missing object and one of another type come back null,
            // which the next check replaces with the Empty placeholder, so DefaultConditional is
            // never null after this runs.
            DefaultConditional = gameDataManager.GetGameDataObject(DefaultConditionalID) as CustomAIConditionalScriptSetGameData;
            if (DefaultConditional == null)
            {
                DefaultConditional = CustomAIConditionalScriptSetGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            DefaultConditional = CustomAIConditionalScriptSetGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("DefaultConditionalID"))
                    {
                        // The Guid constructor throws on a null or malformed string.
                        DefaultConditionalID = new Guid(jsonReader.ReadAsString());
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
