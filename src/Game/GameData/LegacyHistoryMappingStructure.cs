/*
 * Associates a history file name with two string table IDs, one for a display name and one for a
 * description. Parse stores the raw integer IDs. The Get methods look each ID up in the Gui table
 * through StringTableManager, optionally passing a gender.
 */
using System;
using Onyx;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class LegacyHistoryMappingStructure : GameDataStructure
	{
		public LegacyHistoryMappingStructure()
		{
		}

		
		public string HistoryFile { get; private set; }
		
		
		public int DisplayName { get; private set; }
        
        
        /// <summary>
        /// Always reports the Gui table, the same table that both GetDisplayName overloads pass to
        /// the lookup.
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Gui; }
        }
        
		
		public string GetDisplayName()
		{
			return StringTableManager.GetText( StringTableType.Gui, DisplayName );
		}
        
		
		public string GetDisplayName( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Gui, DisplayName, gender );
		}
        
		
		public int DisplayDescription { get; private set; }
        
        
        /// <summary>
        /// Like DisplayNameStringTable, this is fixed to Gui.
        /// </summary>
        public StringTableType DisplayDescriptionStringTable
        {
            get { return StringTableType.Gui; }
        }
        
		
		public string GetDisplayDescription()
		{
			return StringTableManager.GetText( StringTableType.Gui, DisplayDescription );
		}
        
		
		public string GetDisplayDescription( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Gui, DisplayDescription, gender );
		}

		
		/// <summary>
		/// Sets both IDs to -1 instead of the int default of 0.
		/// </summary>
		protected override void InitEmptyComponent()
        {
            DisplayName = -1;
            DisplayDescription = -1;
        }

		
		/// <summary>
		/// The IDs are read with ReadAsInt32().Value, which throws if the JSON value is null.
		/// HistoryFile is taken as a plain string. The loop returns at the first EndObject.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
        {
            while ( jsonReader.Read() )
            {
                if ( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    var currentProperty = jsonReader.Value as string;
                    if ( currentProperty.Equals( "HistoryFile" ) )
                    { HistoryFile = jsonReader.ReadAsString(); }
                    else if ( currentProperty.Equals( "DisplayName" ) )
                    { DisplayName = jsonReader.ReadAsInt32().Value; }
                    else if ( currentProperty.Equals( "DisplayDescription" ) )
                    { DisplayDescription = jsonReader.ReadAsInt32().Value; }
                }
                else if ( jsonReader.TokenType == JsonToken.EndObject )
                { return; }
            }
        }
	}
}
