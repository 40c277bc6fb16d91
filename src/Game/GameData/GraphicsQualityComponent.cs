/*
 * Holds one named graphics quality preset: a sort position, a GUI string-table id for its name, an
 * integer MSAA setting and a group of on/off feature switches. Parse fills the properties from the
 * JSON object the reader is positioned in. The GetDisplayName overloads turn the stored id into
 * text through StringTableManager on each call. Empty supplies one shared instance whose
 * DisplayName is -1 instead of the default 0. Setters are private, so after Parse the values
 * change only through this class.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class GraphicsQualityComponent : GameDataComponent
    {
        private static GraphicsQualityComponent s_empty;
        /// <summary>
        /// Created on first access and cached in s_empty, so every later call returns that same
        /// instance and InitEmptyComponent runs only once; callers share it rather than getting
        /// copies.
        /// </summary>
        public static GraphicsQualityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new GraphicsQualityComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public int SortOrder { get; private set; }
        /// <summary>
        /// An integer key into the GUI string table, not the text itself; GetDisplayName resolves
        /// it each time it is called.
        /// </summary>
        public int DisplayName { get; private set; }
        /// <summary>
        /// Names the table the GetDisplayName overloads read from; both must name
        /// StringTableType.Gui, so change them together.
        /// </summary>
        public StringTableType DisplayNameStringTable{ get { return StringTableType.Gui; } }
        public string GetDisplayName()
        {
            return StringTableManager.GetText( StringTableType.Gui, DisplayName );
        }

        /// <summary>
        /// Same lookup as the overload above, with the gender passed on to StringTableManager for
        /// text that has gendered forms.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }
        /// <summary>
        /// Read with ReadAsInt32, unlike the boolean switches that follow; a JSON null here makes
        /// .Value throw InvalidOperationException.
        /// </summary>
        public int MSAA { get; private set; }
        public bool Glow { get; private set; }
        public bool AO { get; private set; }
        public bool HQShadows { get; private set; }
        public bool Buoyancy { get; private set; }
        public bool Wildlife { get; private set; }
        public bool WeatherEffects { get; private set; }
        public bool Lighting { get; private set; }
        public bool HairTransparency { get; private set; }
        public bool FXAA { get; private set; }
        public bool FootstepEffects { get; private set; }
        public bool Vegetation { get; private set; }

        protected override void InitEmptyComponent()
        {
            // Gives the shared Empty instance a name id of -1, whereas a parsed instance whose
            // JSON has no DisplayName property keeps 0.
            DisplayName = -1;
        }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            // Each Read advances one token, and the loop ends at the first EndObject, so Parse
            // expects the reader to be inside this component's object; if the input runs out first
            // it returns with whatever was assigned so far.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    // Names are compared case-sensitively; a name that matches no branch assigns
                    // nothing and the loop goes on to the next token.
                    if (currentProperty.Equals("SortOrder"))
                    {
                        SortOrder = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("DisplayName"))
                    {
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("MSAA"))
                    {
                        MSAA = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("Glow"))
                    {
                        // Every switch is read as text and passed to bool.Parse, which accepts
                        // "true" or "false" in any letter case, throws FormatException on other
                        // text and ArgumentNullException on null.
                        Glow = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("AO"))
                    {
                        AO = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("HQShadows"))
                    {
                        HQShadows = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("Buoyancy"))
                    {
                        Buoyancy = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("Wildlife"))
                    {
                        Wildlife = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("WeatherEffects"))
                    {
                        WeatherEffects = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("Lighting"))
                    {
                        Lighting = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("HairTransparency"))
                    {
                        HairTransparency = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("FXAA"))
                    {
                        FXAA = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("FootstepEffects"))
                    {
                        FootstepEffects = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("Vegetation"))
                    {
                        Vegetation = bool.Parse(jsonReader.ReadAsString());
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
