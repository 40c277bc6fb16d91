namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class BoneMapperComponent : GameDataComponent
    {
        static BoneMapperComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static BoneMapperComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BoneMapperComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets whether the character can sheathe their weapon or not.
        /// </summary>
        /// <value>
        /// Whether the character can sheathe their weapon or not.
        /// </value>
        public bool CanSheathe
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the bone mappings.
        /// </summary>
        /// <value>
        /// The bones.
        /// </value>
        public BoneMapping[] Bones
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
                    String propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("CanSheathe"))
                    {
                        this.CanSheathe = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Bones"))
                    {
                        Bones = GameDataObject.ParseArray<BoneMapping>(jsonReader);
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
