/*
 * Stores one flag, UseAsPatrolPoint, for an AI waypoint component, read from JSON by Parse. Empty
 * hands out a single lazily created shared instance whose flag keeps its default of false.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIUseWaypointComponent : GameDataComponent
    {
        #region Private Fields

        private static AIUseWaypointComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AIUseWaypointComponent()
        {
        }

        public static AIUseWaypointComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AIUseWaypointComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        public bool UseAsPatrolPoint
        {
            get;
            private set;
        }

        #endregion // Saved Data

        #region Parse

        /// <summary>
        /// The flag is read as text and passed to bool.Parse, which ignores case, so both true and
        /// True are accepted. A JSON null makes bool.Parse throw ArgumentNullException. Other
        /// property names are skipped.
        /// </summary>
        public override void Parse( JsonTextReader jsonReader )
        {
            while( jsonReader.Read() )
            {
                if( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    string value = jsonReader.Value as string;
                    if( value.Equals( "UseAsPatrolPoint" ) )
                    {
                        UseAsPatrolPoint = bool.Parse( jsonReader.ReadAsString() );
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
