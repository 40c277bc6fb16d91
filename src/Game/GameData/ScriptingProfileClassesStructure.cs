/*
 * Names two character classes by GUID and later resolves them into CharacterClassGameData objects.
 * Parse stores only Class0ID and Class1ID. UpdateReferences looks each one up in the provider and
 * uses CharacterClassGameData.Empty for any that is missing or not a class. InitEmptyComponent
 * sets both to Empty, so Class0 and Class1 are non-null after either call.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ScriptingProfileClassesStructure : GameDataStructure
    {
        public ScriptingProfileClassesStructure()
        {
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The two slots are resolved separately, so one can hold a real class while the other
            // falls back to Empty.
            this.Class0 = gameDataManager.GetGameDataObject(this.Class0ID) as CharacterClassGameData;
            if (this.Class0 == null)
            {
                this.Class0 = CharacterClassGameData.Empty;
            }
            this.Class1 = gameDataManager.GetGameDataObject(this.Class1ID) as CharacterClassGameData;
            if (this.Class1 == null)
            {
                this.Class1 = CharacterClassGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            this.Class0 = CharacterClassGameData.Empty;
            this.Class1 = CharacterClassGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string str = jsonReader.Value as string;
                    // A non-string property value is skipped. Names other than the two IDs pass
                    // through both tests and are read past without effect.
                    if (str != null)
                    {
                        if (str == "Class0ID")
                        {
                            // The Guid constructor throws FormatException on malformed text and
                            // ArgumentNullException on a JSON null.
                            this.Class0ID = new Guid(jsonReader.ReadAsString());
                        }
                        else if (str == "Class1ID")
                        {
                            this.Class1ID = new Guid(jsonReader.ReadAsString());
                        }
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public CharacterClassGameData Class0 { get; private set; }

        public Guid Class0ID { get; private set; }

        public CharacterClassGameData Class1 { get; private set; }

        public Guid Class1ID { get; private set; }
    }
}
