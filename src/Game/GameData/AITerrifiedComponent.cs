/*
 * Defines an AI game data component with no saved fields. Empty lazily builds one shared instance
 * on first access, and Parse only advances the reader to the end of the component's object without
 * taking in any property.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AITerrifiedComponent : GameDataComponent
    {
        #region Private Fields

        private static AITerrifiedComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AITerrifiedComponent()
        {
        }

        public static AITerrifiedComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AITerrifiedComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Parse

        /// <summary>
        /// Property names are read but ignored; the loop returns at the first EndObject token it
        /// meets.
        /// </summary>
        public override void Parse( JsonTextReader jsonReader )
        {
            while( jsonReader.Read() )
            {
                if( jsonReader.TokenType == JsonToken.PropertyName )
                {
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
