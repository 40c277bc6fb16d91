/*
 * Holds a faction's settings read from JSON: a string-table id for its name, flags, a scale,
 * reputation thresholds, icon paths, and an array of reputation rank scripts. Parse fills only the
 * raw values, including the glossary entry's Guid. UpdateReferences must run afterwards to turn
 * that Guid into a GlossaryEntry object through the data provider, and to pass the provider to
 * every rank script. The shared Empty instance gets its GlossaryEntry and scripts set directly by
 * InitEmptyComponent, so it can be used without that step.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class FactionComponent : GameDataComponent
	{
	    private static FactionComponent s_empty;
	    
	    public FactionComponent()
		{
		}
		
        
        public static FactionComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new FactionComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
            public int DisplayName { get; private set; }
            /// <summary>
            /// Always returns the Factions table, the same one both GetDisplayName overloads pass
            /// to StringTableManager. Code that looks up DisplayName on its own should use this
            /// table.
            /// </summary>
            public StringTableType DisplayNameStringTable { get { return StringTableType.Factions; } }
            public string GetDisplayName()
            {
                return StringTableManager.GetText(StringTableType.Factions, DisplayName);
            }
            /// <summary>
            /// Hands the gender on to StringTableManager.GetText together with the Factions table
            /// and the DisplayName id; the overload with no arguments calls GetText without a
            /// gender.
            /// </summary>
            public string GetDisplayName(Gender gender)
            {
                return StringTableManager.GetText(StringTableType.Factions, DisplayName, gender);
            }        
                public bool IsMajorFaction { get; private set; }
                public int Scale { get; private set; }
                    public GlossaryEntryGameData GlossaryEntry { get; private set; }
            public Guid GlossaryEntryID { get; private set; }
                    public int Positive { get; private set; }
                public int Negative { get; private set; }
                // images
        public string Icon { get; private set; }
        
                public string IconRound { get; private set; }
                public string FlagIcon { get; private set; }
                public string FlagIconSmall { get; private set; }
                public string FlagIconCombat { get; private set; }
                            public bool HideFromReputationUI { get; private set; }
                public bool ReputationCanChangeRelationship { get; private set; }
                public ReputationRankScript[] ReputationScripts { get; set; }
            	public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as-cast gives null both when the provider finds nothing and when the object it
            // finds is not a GlossaryEntryGameData. In either case the next step falls back to
            // GlossaryEntryGameData.Empty instead of leaving the property null.
            this.GlossaryEntry = gameDataManager.GetGameDataObject(this.GlossaryEntryID) as GlossaryEntryGameData;
            if (this.GlossaryEntry == null)
            {
                this.GlossaryEntry = GlossaryEntryGameData.Empty;
            }
            // A missing ReputationScripts array is replaced with an empty one, so the loop below
            // runs zero times and later callers can iterate it without a null check.
            if (this.ReputationScripts == null)
            {
                this.ReputationScripts = new ReputationRankScript[0];
            }
            for (int i = 0; i < this.ReputationScripts.Length; ++i)
            {
                this.ReputationScripts[i].UpdateReferences(gameDataManager);
            }
        }
                protected override void InitEmptyComponent()
        {
            this.GlossaryEntry = GlossaryEntryGameData.Empty;
            this.ReputationScripts = new ReputationRankScript[0];
            // Gives the Empty instance a DisplayName of -1 rather than the default 0, so its id
            // differs from a real entry numbered 0.
            this.DisplayName = -1;
        }
        
        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             // Booleans are read as strings and passed to bool.Parse, which
                             // accepts "true" or "false" in any letter case and throws
                             // FormatException for other text. GlossaryEntryID goes through new
                             // Guid(string), which throws FormatException on malformed text. A bad
                             // value therefore stops Parse with an exception instead of leaving a
                             // default.
                             if (tokenValue.Equals(@"DisplayName"))
                    this.DisplayName = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"IsMajorFaction"))
                    this.IsMajorFaction = bool.Parse(jsonReader.ReadAsString());                
                        else if (tokenValue.Equals(@"Scale"))
                    this.Scale = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"GlossaryEntryID"))
                    this.GlossaryEntryID = new Guid(jsonReader.ReadAsString());                
                        else if (tokenValue.Equals(@"Positive"))
                    this.Positive = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"Negative"))
                    this.Negative = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"Icon"))
                    this.Icon = jsonReader.ReadAsString();                
                        else if (tokenValue.Equals(@"IconRound"))
                    this.IconRound = jsonReader.ReadAsString();                
                        else if (tokenValue.Equals(@"FlagIcon"))
                    this.FlagIcon = jsonReader.ReadAsString();                
                        else if (tokenValue.Equals(@"FlagIconSmall"))
                    this.FlagIconSmall = jsonReader.ReadAsString();                
                        else if (tokenValue.Equals(@"FlagIconCombat"))
                    this.FlagIconCombat = jsonReader.ReadAsString();                
                        else if (tokenValue.Equals(@"HideFromReputationUI"))
                    this.HideFromReputationUI = bool.Parse(jsonReader.ReadAsString());                
                        else if (tokenValue.Equals(@"ReputationCanChangeRelationship"))
                    this.ReputationCanChangeRelationship = bool.Parse(jsonReader.ReadAsString());                
                        else if (tokenValue.Equals(@"ReputationScripts"))
                    this.ReputationScripts = GameDataObject.ParseArray<ReputationRankScript>(jsonReader);            
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
