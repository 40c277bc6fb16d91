/*
 * Holds the AI targeting-preference data read from JSON: a Gui string id, a parsed script-call
 * list and a list of filter GUIDs. Parse fills those raw fields first. UpdateReferences must then
 * run with a game data provider to turn the GUIDs into filter objects, one entry per GUID. Empty
 * gives out a lazily built shared instance with an empty filter list and a display id of -1.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    public class AITargetingPreferenceComponent : GameDataComponent
    {
        #region Private Fields

        /// <summary>
        /// Backing field for Empty; it stays null until the first read of that property.
        /// </summary>
        private static AITargetingPreferenceComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AITargetingPreferenceComponent()
        {
        }

        /// <summary>
        /// Built once on first access and then shared. Every caller receives the same instance, so
        /// a change made through one caller is seen by all of them.
        /// </summary>
        public static AITargetingPreferenceComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AITargetingPreferenceComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        public int DisplayString
        {
            get;
            private set;
        }

        /// <summary>
        /// Names the same Gui table that both GetDisplayString overloads read from, so
        /// DisplayString is an id within that table.
        /// </summary>
        public StringTableType DisplayStringStringTable
        {
            get { return StringTableType.Gui; }
        }

        public string GetDisplayString()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayString);
        }

        public string GetDisplayString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayString, gender);
        }

        public List<ScriptCall> TargetingPreference
        {
            get;
            private set;
        }

        public List<CustomAITargetingFilterGameData> SupportedTargetingFilters
        {
            get;
            private set;
        }

        public List<Guid> SupportedTargetingFiltersIDs
        {
            get;
            private set;
        }

        #endregion // Saved Data

        #region UpdateReferences

        /// <summary>
        /// Rebuilds SupportedTargetingFilters from scratch on each call, one entry per ID in the
        /// same order, so index i of both lists refers to the same slot. Guid.Empty, an unknown ID
        /// or an object of another type each yield CustomAITargetingFilterGameData.Empty. For IDs
        /// [A, empty, missing] the result is [filterA, Empty, Empty]. If no IDs were parsed, the
        /// list stays empty.
        /// </summary>
        public override void UpdateReferences( Onyx.IGameDataProvider gameDataManager )
        {
            // Supported Targeting Filters
            SupportedTargetingFilters = new List<CustomAITargetingFilterGameData>();
            if( SupportedTargetingFiltersIDs != null )
            {
                for( int index = 0; index < SupportedTargetingFiltersIDs.Count; index++ )
                {
                    if( SupportedTargetingFiltersIDs[index] != Guid.Empty )
                    {
                        CustomAITargetingFilterGameData filter = gameDataManager.GetGameDataObject( SupportedTargetingFiltersIDs[index] ) as CustomAITargetingFilterGameData;
                        if( filter != null )
                        {
                            SupportedTargetingFilters.Add( filter );
                        }
                        else
                        {
                            SupportedTargetingFilters.Add( CustomAITargetingFilterGameData.Empty );
                        }
                    }
                    else
                    {
                        SupportedTargetingFilters.Add( CustomAITargetingFilterGameData.Empty );
                    }
                }
            }
        }

        #endregion // UpdateReferences

        #region Initialization
        
        /// <summary>
        /// Gives the shared Empty instance a non-null filter list and -1 in place of a parsed
        /// string id.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            SupportedTargetingFilters = new List<CustomAITargetingFilterGameData>();

            DisplayString = -1;
        }

        #endregion // Initialization

        #region Parse

        /// <summary>
        /// Reads tokens until the first EndObject. Property names it does not recognise are passed
        /// over, and a repeated name overwrites the earlier value. ReadAsInt32().Value throws if
        /// the DisplayString value is JSON null.
        /// </summary>
        public override void Parse( JsonTextReader jsonReader )
        {
            while( jsonReader.Read() )
            {
                if( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    string value = jsonReader.Value as string;
                    if( value.Equals( "DisplayString" ) )
                    {
                        DisplayString = jsonReader.ReadAsInt32().Value;
                    }
                    else if( value.Equals( "TargetingPreference" ) )
                    {
                        TargetingPreference = GameDataObject.ParseScript( jsonReader );
                    }
                    else if( value.Equals( "SupportedTargetingFiltersIDs" ) )
                    {
                        SupportedTargetingFiltersIDs = GameDataObject.ParseGuidArray( jsonReader );
                    }
                }
                else if( jsonReader.TokenType == JsonToken.EndObject )
                {
                    return;
                }
            }
        }

        #endregion // Parse
    }
}
