/*
 * Groups a signed level difference, an icon count, two icon names and two tooltip string IDs, one
 * for quests and one for encounters. Parse fills every field from one JSON object. The Get methods
 * fetch the tooltip text from the Gui string table through StringTableManager, with an optional
 * gender.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class LevelDifficultyIcons : GameDataStructure
	{
		public LevelDifficultyIcons()
		{
		}

		
		public int LevelDifference { get; private set; }
        
		
		public int NumIcons { get; private set; }
        
		
		public string IconName { get; private set; }
        
		
		public string IconNameHighRes { get; private set; }
        
		
		public int QuestTooltipString { get; private set; }
        
        
        /// <summary>
        /// Fixed to Gui, the table that both GetQuestTooltipString overloads use.
        /// </summary>
        public StringTableType QuestTooltipStringStringTable
        {
            get { return StringTableType.Gui; }
        }
        
		
		public string GetQuestTooltipString()
		{
			return StringTableManager.GetText( StringTableType.Gui, QuestTooltipString );
		}
        
		
		/// <summary>
		/// Does the same lookup as above, with the gender passed on to StringTableManager.
		/// </summary>
		public string GetQuestTooltipString( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Gui, QuestTooltipString, gender );
		}
        
		
		public int EncounterTooltipString { get; private set; }
        
        
        /// <summary>
        /// Also fixed to Gui, matching the encounter tooltip lookups.
        /// </summary>
        public StringTableType EncounterTooltipStringStringTable
        {
            get { return StringTableType.Gui; }
        }
        
		
		public string GetEncounterTooltipString()
		{
			return StringTableManager.GetText( StringTableType.Gui, EncounterTooltipString );
		}
        
		
		public string GetEncounterTooltipString( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Gui, EncounterTooltipString, gender );
		}

		
		/// <summary>
		/// Both tooltip IDs start at -1 instead of 0, while the other integer and string fields
		/// keep their defaults.
		/// </summary>
		protected override void InitEmptyComponent()
        {
            QuestTooltipString = -1;
            EncounterTooltipString = -1;
        }

		
		/// <summary>
		/// Integers are read with ReadAsInt32().Value, which throws on a JSON null, while the icon
		/// names may come back null. Unknown property names assign nothing, and the first EndObject
		/// ends the read.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "LevelDifference" ) )
                    { LevelDifference = jsonReader.ReadAsInt32().Value; }
                    else if ( currentProperty.Equals( "NumIcons" ) )
                    { NumIcons = jsonReader.ReadAsInt32().Value; }
                    else if ( currentProperty.Equals( "IconName" ) )
                    { IconName = jsonReader.ReadAsString(); }
                    else if ( currentProperty.Equals( "IconNameHighRes" ) )
                    { IconNameHighRes = jsonReader.ReadAsString(); }
                    else if ( currentProperty.Equals( "QuestTooltipString" ) )
                    { QuestTooltipString = jsonReader.ReadAsInt32().Value; }
                    else if ( currentProperty.Equals( "EncounterTooltipString" ) )
                    { EncounterTooltipString = jsonReader.ReadAsInt32().Value; }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
