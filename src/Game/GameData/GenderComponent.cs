/*
 * Holds one gender entry read from JSON: its Gender enum value, an icon path, and string-table ids
 * for a display name and a description, both looked up in the Gui table. Parse turns the enum's
 * name back into a value. InitEmptyComponent marks both ids of the shared Empty instance with -1.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class GenderComponent : GameDataComponent
	{
	    private static GenderComponent s_empty;
	    
	    public GenderComponent()
		{
		}
		
        
        public static GenderComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new GenderComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
                public Gender Type { get; private set; }
                public int DisplayName { get; private set; }
            /// <summary>
            /// This and DescriptionStringTable both return Gui, the same table the matching Get
            /// methods use. An id from this class must be looked up in Gui, not in a per-type
            /// table.
            /// </summary>
            public StringTableType DisplayNameStringTable { get { return StringTableType.Gui; } }
            public string GetDisplayName()
            {
                return StringTableManager.GetText(StringTableType.Gui, DisplayName);
            }
            /// <summary>
            /// Hands the gender on to StringTableManager.GetText together with the Gui table and
            /// the id; the overload with no arguments calls GetText without it.
            /// </summary>
            public string GetDisplayName(Gender gender)
            {
                return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
            }                // images
        public string Icon { get; private set; }
        
                public int Description { get; private set; }
            public StringTableType DescriptionStringTable { get { return StringTableType.Gui; } }
            public string GetDescription()
            {
                return StringTableManager.GetText(StringTableType.Gui, Description);
            }
            public string GetDescription(Gender gender)
            {
                return StringTableManager.GetText(StringTableType.Gui, Description, gender);
            }        
                    protected override void InitEmptyComponent()
        {
            // Both ids are set to -1 instead of the default 0, so text lookups on the Empty entry
            // use -1.
            this.DisplayName = -1;
            this.Description = -1;
        }
        
        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             // Enum.Parse takes the member name as written and is case-sensitive;
                             // it also accepts a numeric string. An unknown name throws
                             // ArgumentException, and a JSON null throws ArgumentNullException.
                             if (tokenValue.Equals(@"Type"))
                    this.Type = (Gender)Enum.Parse(typeof(Gender), jsonReader.ReadAsString());                
                        else if (tokenValue.Equals(@"DisplayName"))
                    this.DisplayName = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"Icon"))
                    this.Icon = jsonReader.ReadAsString();                
                        else if (tokenValue.Equals(@"Description"))
                    this.Description = jsonReader.ReadAsInt32().Value;                
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
