namespace Game.GameData
{
    using Game.GameData;
    using Newtonsoft.Json;
    using Onyx;

    public class CapeCharacterColliderDataComponent : GameDataComponent
    {
        static CapeCharacterColliderDataComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static CapeCharacterColliderDataComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CapeCharacterColliderDataComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the character collider data.
        /// </summary>
        /// <value>
        /// The character collider data.
        /// </value>
        public BodyTypeCapeCharacterColliders[] CharacterColliderData
        {
            get;
            set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("CharacterColliderData"))
                    {
                        this.CharacterColliderData = GameDataObject.ParseArray<BodyTypeCapeCharacterColliders>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
