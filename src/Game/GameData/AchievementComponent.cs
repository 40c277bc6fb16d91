/*
 * Stores the achievement API name for a piece of game data, read from JSON by Parse. It also
 * offers a lazily created shared Empty instance whose name stays null.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AchievementComponent : GameDataComponent
    {
		#region Private Fields

        private static AchievementComponent s_empty;

        #endregion // Private Fields

        #region Construction

        public AchievementComponent()
        {
        }

        /// <summary>
        /// Built on first access; later accesses return that same object.
        /// </summary>
        public static AchievementComponent Empty
        {
            get
            {
                if( s_empty == null ) 
                {
                    s_empty = new AchievementComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #endregion // Construction

        #region Saved Data

        public string AchievementAPIName
        {
            get;
            private set;
        }

        #endregion // Saved Data

        #region Parse

        /// <summary>
        /// Only AchievementAPIName is taken. It is read with ReadAsString, so a JSON null leaves it
        /// null. Other names are skipped, and the first EndObject returns.
        /// </summary>
        public override void Parse( JsonTextReader jsonReader )
        {
            while( jsonReader.Read() )
            {
                if( jsonReader.TokenType == JsonToken.PropertyName )
                {
                    string value = jsonReader.Value as string;
                    if( value.Equals( "AchievementAPIName" ) )
                    {
                        AchievementAPIName = jsonReader.ReadAsString();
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
