/*
 * Links another character class, by ID, to a title string in the Gui table. Parse reads
 * OtherClassID and the Title index, and UpdateReferences then resolves the ID to a
 * CharacterClassGameData. When nothing of that type is found, the reference falls back to Empty.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class HybridClassTitleData : GameDataStructure
    {
        public HybridClassTitleData()
            : base()
        {
        }

        public CharacterClassGameData OtherClass { get; private set; }
        public Guid OtherClassID { get; private set; }
        public int Title { get; private set; }
        public StringTableType TitleStringTable => StringTableType.Gui; 

        #region Accessors
        public string GetTitle()
        {
            // Title is the index into the Gui string table; in an empty component it is -1.
            return StringTableManager.GetText(StringTableType.Gui, this.Title);
        }

        public string GetTitle(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, this.Title, gender);
        }
        #endregion

        public override void UpdateReferences( IGameDataProvider gameDataManager )
        {
            // The as cast gives null for a missing object or one of another type, and null is then
            // replaced with Empty, so OtherClass is never left null.
            OtherClass = gameDataManager.GetGameDataObject( OtherClassID ) as CharacterClassGameData;
            if ( OtherClass == null )
                OtherClass = CharacterClassGameData.Empty;
        }

        protected override void InitEmptyComponent()
        {
            OtherClass = CharacterClassGameData.Empty;
            Title = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // new Guid throws on a malformed or null string, which ends the parse.
                    if (propertyName.Equals("OtherClassID"))
                        OtherClassID = new Guid(jsonReader.ReadAsString());
                    else if (propertyName.Equals("Title"))
                        Title = jsonReader.ReadAsInt32().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
