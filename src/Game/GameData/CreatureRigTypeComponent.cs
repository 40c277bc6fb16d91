using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class CreatureRigTypeComponent : GameDataComponent
    {
        #region Empty

        private static CreatureRigTypeComponent s_empty;
        public CreatureRigTypeComponent() : base()
        {

        }

        public static CreatureRigTypeComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CreatureRigTypeComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion Empty

        #region Functions

        public override void Parse(JsonTextReader jsonReader)
        {
            // Move through the JSON data until we reach the end of the current object
            while (jsonReader.Read())
            {
                // Only process the property names - we skip over any other token
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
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
