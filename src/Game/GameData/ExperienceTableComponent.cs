/*
 * Holds experience tuning values read from JSON: quest weights, percentages, flat rewards for
 * bestiary and map discovery, trap and lock modifiers, per-source multipliers, and two arrays of
 * nested structures. Parse walks the reader one token at a time, matches each property name
 * against a fixed list, reads the value that follows it, and stops at the first EndObject it
 * meets. Empty returns one shared instance that is built the first time it is read. Any property
 * the JSON never names keeps its type default: 0, 0f, or null for the arrays.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class ExperienceTableComponent : GameDataComponent
	{
	    private static ExperienceTableComponent s_empty;
	    
	    public ExperienceTableComponent()
		{
		}
		
        
        public static ExperienceTableComponent Empty { 
            get
            {
                // The null check lets the construction and the InitEmptyComponent call run only on
                // the first access. Later accesses return the same object, so a change made to it
                // is seen by every caller.
                if(s_empty == null)
                {
                    s_empty = new ExperienceTableComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
            public ExperienceStructure[] ExperienceReference { get; set; }
                /// <summary>
                /// The three weights are read as int and cast to uint, so a JSON 3 is stored as 3u.
                /// Under C#'s default unchecked conversion, a negative such as -1 would become
                /// 4294967295.
                /// </summary>
                public uint MajorQuestWeight { get; private set; }
                public uint StandardQuestWeight { get; private set; }
                public uint MinorQuestWeight { get; private set; }
                public int StoredExperiencePercent { get; private set; }
                public int StoredExperienceHigherLevelPercent { get; private set; }
                public int PartySizeBonusExperiencePercent { get; private set; }
                public int BestiaryExperience { get; private set; }
                public int MapExplorationExperience { get; private set; }
                public int MapMarkerDiscoveryExperience { get; private set; }
                public int DisarmTrapExperienceModifier { get; private set; }
                public int PickLockExperienceModifier { get; private set; }
                /// <summary>
                /// The four multipliers are read as decimal and narrowed to float. A value like
                /// 1.25 is stored exactly, while 0.1 is kept as the nearest float.
                /// </summary>
                public float QuestXPMultiplier { get; private set; }
                public float CombatXPMultiplier { get; private set; }
                public float ExplorationXPMultiplier { get; private set; }
                public float TrapLockXPMultiplier { get; private set; }
                public ExperienceTableStructure[] WorldMapEncounterExperience { get; set; }
            	        
            public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            // Read returns false when the input runs out, which also ends the loop if no closing
            // EndObject arrives. If the reader starts on the component's StartObject, the first
            // Read lands on its first property; if it starts just before it, the StartObject token
            // is read and ignored by both branches.
            while (jsonReader.Read())
            {
                // Only property names are acted on here. The value after each name is pulled by
                // the ReadAs or ParseArray call in the matching branch, so the next Read reaches
                // the following name. An unknown name matches no branch, and a scalar value after
                // it is passed over by the next Read.
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             // string.Equals compares ordinally and is case-sensitive, so
                             // "majorQuestWeight" would not match. A name that appears twice keeps
                             // its later value. A JSON null for any numeric field makes .Value
                             // throw InvalidOperationException.
                             if (tokenValue.Equals(@"ExperienceReference"))
                    this.ExperienceReference = GameDataObject.ParseArray<ExperienceStructure>(jsonReader);            
                else if (tokenValue.Equals(@"MajorQuestWeight"))
                    this.MajorQuestWeight = (uint)jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"StandardQuestWeight"))
                    this.StandardQuestWeight = (uint)jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"MinorQuestWeight"))
                    this.MinorQuestWeight = (uint)jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"StoredExperiencePercent"))
                    this.StoredExperiencePercent = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"StoredExperienceHigherLevelPercent"))
                    this.StoredExperienceHigherLevelPercent = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"PartySizeBonusExperiencePercent"))
                    this.PartySizeBonusExperiencePercent = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"BestiaryExperience"))
                    this.BestiaryExperience = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"MapExplorationExperience"))
                    this.MapExplorationExperience = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"MapMarkerDiscoveryExperience"))
                    this.MapMarkerDiscoveryExperience = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"DisarmTrapExperienceModifier"))
                    this.DisarmTrapExperienceModifier = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"PickLockExperienceModifier"))
                    this.PickLockExperienceModifier = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"QuestXPMultiplier"))
                    this.QuestXPMultiplier = (float)jsonReader.ReadAsDecimal().Value;                
                        else if (tokenValue.Equals(@"CombatXPMultiplier"))
                    this.CombatXPMultiplier = (float)jsonReader.ReadAsDecimal().Value;                
                        else if (tokenValue.Equals(@"ExplorationXPMultiplier"))
                    this.ExplorationXPMultiplier = (float)jsonReader.ReadAsDecimal().Value;                
                        else if (tokenValue.Equals(@"TrapLockXPMultiplier"))
                    this.TrapLockXPMultiplier = (float)jsonReader.ReadAsDecimal().Value;                
                        else if (tokenValue.Equals(@"WorldMapEncounterExperience"))
                    this.WorldMapEncounterExperience = GameDataObject.ParseArray<ExperienceTableStructure>(jsonReader);            
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Ends at this component's closing brace. This works only if ParseArray has
                    // fully consumed each nested array, so that a nested EndObject is not mistaken
                    // for this one.
                    break;
                }
            }
        }
    }
}
