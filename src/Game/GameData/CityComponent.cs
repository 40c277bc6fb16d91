/*
 * Describes a city: a localized display name, a link to its almanac data, a supply-button script,
 * a shipyard flag and a CityType. Parse reads these from one JSON object, storing the almanac link
 * only as a GUID. UpdateReferences must then run to resolve that GUID through a provider, and it
 * falls back to CityAlmanacDataGameData.Empty when the lookup fails. Empty is a single shared
 * instance whose almanac link already points at that placeholder.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class CityComponent : GameDataComponent
	{
		public int DisplayName { get; private set; }
        public StringTableType DisplayNameStringTable
		{
			get
			{
				return  StringTableType.Gui;
			}
		}
		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayName);
		}
		public string GetDisplayName( Gender gender )
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
		}
        public CityAlmanacDataGameData AlmanacData {get;private set;}
		/// <summary>
		/// Stays Guid.Empty until Parse reads the "AlmanacDataID" key. It throws FormatException if
		/// the string is malformed.
		/// </summary>
		public Guid AlmanacDataID {get;private set;}
		public ConditionalScript OnSupplyButton {get;private set;}
		public bool HasShipyard {get;private set;}
		public CityType Type {get;private set;}

		/// <summary>
		/// Run this after Parse. The as cast yields null for an unknown ID or an object of another
		/// type, and either way AlmanacData becomes the Empty placeholder, so it is never null
		/// afterwards.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			this.AlmanacData = (gameDataManager.GetGameDataObject(this.AlmanacDataID) as CityAlmanacDataGameData);
			if (this.AlmanacData == null)
			{
				this.AlmanacData = CityAlmanacDataGameData.Empty;
			}
		}
        /// <summary>
        /// Only AlmanacData and DisplayName are set here. HasShipyard stays false, Type stays at
        /// the enum's zero value and OnSupplyButton stays null.
        /// </summary>
        protected override void InitEmptyComponent()
        {
			this.AlmanacData = CityAlmanacDataGameData.Empty;
			this.DisplayName = -1;
        }
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("DisplayName"))
                    {
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("AlmanacDataID"))
                    {
                        this.AlmanacDataID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("OnSupplyButton"))
                    {
                        this.OnSupplyButton = GameDataObject.ParseConditionalScript(jsonReader);
                    }
                    else if (propertyName.Equals("HasShipyard"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws
                        // FormatException otherwise.
                        this.HasShipyard = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Type"))
                    {
                        // Enum.Parse here is case-sensitive and throws ArgumentException for a
                        // name that is not a CityType member.
                        this.Type = (CityType)Enum.Parse(typeof(CityType), jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        private static CityComponent s_empty;
        /// <summary>
        /// The first access builds the instance and runs InitEmptyComponent once. Every later
        /// access returns that same object.
        /// </summary>
        public static CityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
    }
}
