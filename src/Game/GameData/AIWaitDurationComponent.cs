/*
 * Carries a single wait Duration for an AI component, parsed from JSON, plus a lazily built shared
 * Empty instance whose Duration stays 0.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIWaitDurationComponent : GameDataComponent
    {
        #region Private Fields

        private static AIWaitDurationComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AIWaitDurationComponent()
        {
        }

        public static AIWaitDurationComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AIWaitDurationComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        public float Duration
        {
            get;
            private set;
        }

        #endregion // Saved Data

        #region Parse

        /// <summary>
        /// Duration is read as a decimal and narrowed to float, so 2.5 arrives as 2.5f, while a
        /// value with more digits than a float holds is rounded. A JSON null makes .Value throw.
        /// Parsing stops at the first EndObject.
        /// </summary>
        public override void Parse( JsonTextReader jsonReader )
        {
            while( jsonReader.Read() )
            {
                if( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    string value = jsonReader.Value as string;
                    if( value.Equals( "Duration" ) )
                    {
                        Duration = (float)jsonReader.ReadAsDecimal().Value;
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
