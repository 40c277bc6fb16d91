/*
 * Describes a city's almanac entry. It holds several localized text IDs, each with getters that
 * look it up in the Gui string table. It also holds a population count and arrays of religions,
 * race ratios and rulers. Parse fills these from one JSON object and stops at its closing brace.
 * InitEmptyComponent gives the shared Empty instance -1 text IDs and zero-length arrays, so
 * callers can loop over Empty's arrays without null checks.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
    public class CityAlmanacDataComponent : GameDataComponent
    {

        public int Name { get; private set; }
        /// <summary>
        /// Every StringTable property in this class returns Gui, the same table its getters pass to
        /// StringTableManager, so the two must change together.
        /// </summary>
        public StringTableType NameStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }
        public string GetName()
        {
            return StringTableManager.GetText(StringTableType.Gui, Name);
        }
        public string GetName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, Name, gender);
        }
        /// <summary>
        /// Like Name, this is a string-table ID rather than the text itself. The getters below
        /// resolve it.
        /// </summary>
        public int Classification { get; private set; }
        public StringTableType ClassificationStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }
        public string GetClassification()
        {
            return StringTableManager.GetText(StringTableType.Gui, Classification);
        }
        public string GetClassification(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, Classification, gender);
        }
        /// <summary>
        /// Population is a plain number rather than a string ID, so it has no table or getter.
        /// Empty leaves it at 0.
        /// </summary>
        public int Population { get; private set; }
        /// <summary>
        /// The property name and the JSON key compared in Parse share this exact spelling and must
        /// stay identical.
        /// </summary>
        public int GovenmentType { get; private set; }
        public StringTableType GovenmentTypeStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }
        public string GetGovenmentType()
        {
            return StringTableManager.GetText(StringTableType.Gui, GovenmentType);
        }
        public string GetGovenmentType(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, GovenmentType, gender);
        }
        /// <summary>
        /// The three arrays have public setters, so any holder of an instance, including the shared
        /// Empty, can replace them.
        /// </summary>
        public CyclopediaDatabaseString[] Religions { get; set; }
        public CityAlmanacRatioEntry[] Races { get; set; }
        public int Imports { get; private set; }
        public StringTableType ImportsStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }
        public string GetImports()
        {
            return StringTableManager.GetText(StringTableType.Gui, Imports);
        }
        public string GetImports(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, Imports, gender);
        }
        public int Exports { get; private set; }
        public StringTableType ExportsStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }
        public string GetExports()
        {
            return StringTableManager.GetText(StringTableType.Gui, Exports);
        }
        public string GetExports(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, Exports, gender);
        }
        public CityAlmanacRulerStructure[] Ruler { get; set; }
        /// <summary>
        /// Parse never calls this method. An instance that is not set up through it keeps null
        /// arrays and 0 text IDs for any key its JSON lacks. Empty, by contrast, gets -1 IDs and
        /// zero-length arrays.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            this.Name = -1;
            this.Classification = -1;
            this.GovenmentType = -1;
            this.Imports = -1;
            this.Exports = -1;
            this.Religions = new CyclopediaDatabaseString[0];
            this.Races = new CityAlmanacRatioEntry[0];
            this.Ruler = new CityAlmanacRulerStructure[0];
        }
        /// <summary>
        /// This follows the same token loop as the other components. Integer keys throw
        /// InvalidOperationException on a JSON null because of .Value, and unknown keys assign
        /// nothing.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("Name"))
                    {
                        this.Name = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Classification"))
                    {
                        this.Classification = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Population"))
                    {
                        this.Population = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("GovenmentType"))
                    {
                        this.GovenmentType = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Religions"))
                    {
                        // The array is read by GameDataObject.ParseArray, and this loop continues
                        // from whatever token that call leaves next.
                        this.Religions = GameDataObject.ParseArray<CyclopediaDatabaseString>(jsonReader);
                    }
                    else if (propertyName.Equals("Races"))
                    {
                        this.Races = GameDataObject.ParseArray<CityAlmanacRatioEntry>(jsonReader);
                    }
                    else if (propertyName.Equals("Imports"))
                    {
                        this.Imports = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Exports"))
                    {
                        this.Exports = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Ruler"))
                    {
                        this.Ruler = GameDataObject.ParseArray<CityAlmanacRulerStructure>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        private static CityAlmanacDataComponent s_empty;
        /// <summary>
        /// The first access builds the instance and runs InitEmptyComponent once. Every later
        /// access returns that same object.
        /// </summary>
        public static CityAlmanacDataComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CityAlmanacDataComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
    }
}
