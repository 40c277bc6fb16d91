/*
 * Holds a single range value for a back-stab ability, read from a JSON number and stored as a
 * float.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class BackStabAbilityComponent : GameDataComponent
    {

        private static BackStabAbilityComponent s_empty;

        public BackStabAbilityComponent()
            : base()
        {
        }

        public static BackStabAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BackStabAbilityComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public float ValidRange { get; private set; }


        /// <summary>
        /// Reads until the closing EndObject and assigns only ValidRange. A JSON null for that key
        /// throws, because ReadAsDecimal returns a nullable decimal and .Value is read directly.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("ValidRange"))
					{
						ValidRange = (float)jsonReader.ReadAsDecimal().Value;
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
