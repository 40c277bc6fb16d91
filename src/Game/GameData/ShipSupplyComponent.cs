namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ShipSupplyComponent : GameDataComponent
    {
        private static ShipSupplyComponent s_empty;
        public ShipSupplyComponent() { }
        public static ShipSupplyComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipSupplyComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        /// <summary>
        /// Gets the supply type.
        /// </summary>
        /// <value>
        /// The supply type.
        /// </value>
        public ShipSupplyType Type { get; private set; }
        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public int DisplayName { get; private set; }
        /// <summary>
        /// Gets the name of the display name string table.
        /// </summary>
        /// <value>
        /// The name of the display name string table.
        /// </value>
        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Gui; }
        }
        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <returns>A string.</returns>
        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName);
        }
        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <param name="gender">The gender.</param>
        /// <returns>A string.</returns>
        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }
        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public string Icon { get; private set; }

        /// <summary>
        /// Gets the glossary entry.
        /// </summary>
        /// <value>
        /// The glossary entry.
        /// </value>
        public GlossaryEntryGameData GlossaryEntry { get; private set; }
        /// <summary>
        /// Gets the glossary entry identifier.
        /// </summary>
        /// <value>
        /// The glossary entry identifier.
        /// </value>
        public Guid GlossaryEntryID { get; private set; }
        /// <summary>
        /// Updates the references.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            GlossaryEntry = gameDataManager.GetGameDataObject(GlossaryEntryID) as GlossaryEntryGameData;
            if (GlossaryEntry == null)
            {
                GlossaryEntry = GlossaryEntryGameData.Empty;
            }
        }
        /// <summary>
        /// Inits the empty component.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            GlossaryEntry = GlossaryEntryGameData.Empty;
            DisplayName = -1;
        }
        /// <summary>
        /// Parses the specified json reader.
        /// </summary>
        /// <param name="jsonReader">The json reader.</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("Type"))
                    {
                        Type = (ShipSupplyType)Enum.Parse(typeof(ShipSupplyType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("DisplayName"))
                    {
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Icon"))
                    {
                        Icon = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("GlossaryEntryID"))
                    {
                        GlossaryEntryID = new Guid(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
