/*
 * Keeps two strings for ability audio, a shared sound bank name and a cast-time parameter name,
 * which Parse fills from JSON. Empty is one lazily created shared instance.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AbilityAudioComponent : GameDataComponent
    {
        #region Private Fields

        private static AbilityAudioComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AbilityAudioComponent()
        {
        }

        /// <summary>
        /// Every caller gets the same instance. This class assigns its strings nothing outside
        /// Parse, so on the Empty instance they stay null.
        /// </summary>
        public static AbilityAudioComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AbilityAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        public string SharedAbilitySoundBank
        {
            get;
            private set;
        }

        public string CastTimeParam
        {
            get;
            private set;
        }
        #endregion // Saved Data

        #region Parse

        /// <summary>
        /// Both values go through ReadAsString, so a JSON null leaves the property null rather than
        /// throwing. Unknown names are skipped, and the first EndObject ends the loop.
        /// </summary>
        public override void Parse( JsonTextReader jsonReader )
        {
            while( jsonReader.Read() )
            {
                if( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    string value = jsonReader.Value as string;
                    if( value.Equals( "SharedAbilitySoundBank" ) )
                    {
                        SharedAbilitySoundBank = jsonReader.ReadAsString();
                    }
                    else if( value.Equals( "CastTimeParam" ) )
                    {
                        CastTimeParam = jsonReader.ReadAsString();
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
