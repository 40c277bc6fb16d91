using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class CoordinatedPositioningAbilityComponent : GameDataComponent
    {
        #region Empty

        private static CoordinatedPositioningAbilityComponent s_empty;
        public CoordinatedPositioningAbilityComponent() : base()
        {

        }

        public static CoordinatedPositioningAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CoordinatedPositioningAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion Empty

        #region Fields

        public bool TeleportToAbductionWaypoint { get; private set; }
        public bool UnlimitedAbductionRange { get; private set; }

        #endregion Fields

        #region Functions

        public override void Parse(JsonTextReader jsonReader)
        {
            // Move through the JSON data until we reach the end of the current object
            while (jsonReader.Read())
            {
                // Only process the property names - we skip over any other token
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // Get the name of the JSON property
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("TeleportToAbductionWaypoint"))
                    {
                        TeleportToAbductionWaypoint = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("UnlimitedAbductionRange"))
                    {
                        UnlimitedAbductionRange = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                // Stop when we have reached the end of the entry
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        #endregion Functions
    }
}
