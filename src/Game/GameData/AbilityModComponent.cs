/*
 * Describes one ability modification: an AbilityModType, a float Value, status effect references
 * and replaced visual effects. Parse reads the raw data, including the status effect GUIDs.
 * UpdateReferences must run afterwards to turn those GUIDs into StatusEffectGameData objects.
 * Empty is a lazily built shared instance with an empty effect list.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    public class AbilityModComponent : GameDataComponent
    {
        #region Private Fields

        private static AbilityModComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AbilityModComponent()
        {
        }

        public static AbilityModComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AbilityModComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        public AbilityModType Type
        {
            get;
            private set;
        }

        public float Value
        {
            get;
            private set;
        }

        public List<StatusEffectGameData> StatusEffects
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw GUIDs from JSON. UpdateReferences builds StatusEffects from these, and the two lists
        /// line up index for index.
        /// </summary>
        public List<Guid> StatusEffectsIDs
        {
            get;
            private set;
        }

        public ReplacedVisualEffect[] ReplacedVisualEffects
        {
            get;
            set;
        }

        #endregion // Saved Data

        #region UpdateReferences

        /// <summary>
        /// Replaces StatusEffects on every call, so a second call rebuilds the list rather than
        /// appending to it. Each ID yields exactly one entry: the resolved StatusEffectGameData, or
        /// StatusEffectGameData.Empty when the ID is Guid.Empty, unknown or of another type. For
        /// three IDs where the second is missing, the list is [effect1, Empty, effect3].
        /// </summary>
        public override void UpdateReferences( Onyx.IGameDataProvider gameDataManager )
        {
            // Effect List
            StatusEffects = new List<StatusEffectGameData>();
            if( StatusEffectsIDs != null )
            {
                for( int index = 0; index < StatusEffectsIDs.Count; index++ )
                {
                    if( StatusEffectsIDs[index] != Guid.Empty )
                    {
                        StatusEffectGameData curData = gameDataManager.GetGameDataObject( StatusEffectsIDs[index] ) as StatusEffectGameData;
                        if( curData != null )
                        {
                            StatusEffects.Add( curData );
                        }
                        else
                        {
                            StatusEffects.Add( StatusEffectGameData.Empty );
                        }
                    }
                    else
                    {
                        StatusEffects.Add( StatusEffectGameData.Empty );
                    }
                }
            }
        }

        #endregion // UpdateReferences

        #region Initialization
        
        /// <summary>
        /// Only the effect list is set, so the Empty instance keeps default(AbilityModType) and a
        /// Value of 0.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            StatusEffects = new List<StatusEffectGameData>();
        }

        #endregion // Initialization

        #region Parse

        /// <summary>
        /// Type goes through Enum.Parse, which is case-sensitive and throws on a name the enum
        /// lacks. Value is read as a decimal and cast to float, and a JSON null there throws on
        /// .Value. ReplacedVisualEffects is parsed here and left alone by UpdateReferences.
        /// </summary>
        public override void Parse( JsonTextReader jsonReader )
        {
            while( jsonReader.Read() )
            {
                if( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    string value = jsonReader.Value as string;
                    if( value.Equals( "Type" ) )
                    {
                        Type = (AbilityModType)Enum.Parse( typeof( AbilityModType ), jsonReader.ReadAsString() );
                    }
                    else if( value.Equals( "Value" ) )
                    {
                        Value = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if( value.Equals( "StatusEffectsIDs" ) )
                    {
                        StatusEffectsIDs = GameDataObject.ParseGuidArray( jsonReader );
                    }
                    else if( value.Equals( "ReplacedVisualEffects" ) )
                    {
                        ReplacedVisualEffects = GameDataObject.ParseArray<ReplacedVisualEffect>( jsonReader );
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
