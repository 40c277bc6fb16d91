/*
 * Holds an attack variation's index and its array of per-controller hit-time entries, both read
 * from one JSON object, and provides a shared Empty instance that is built lazily on first access.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class AttackVariationComponent : GameDataComponent
    {

        private static AttackVariationComponent s_empty;

        public AttackVariationComponent()
            : base()
        {
        }

        public static AttackVariationComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackVariationComponent();
                    // The shared instance is created only on the first read of Empty, so
                    // InitEmptyComponent runs once for it and every later read returns that same
                    // object.
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public int Index { get; private set; }
        public AttackVariationHitTimeEntry[] PerControllerInformation { get; set; }


        public override void Parse(JsonTextReader jsonReader)
        {
			// Reads token by token until the EndObject that closes this component. Property names
			// are compared with case-sensitive Equals, and each matched name reads its value with
			// the next read call.
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("Index"))
					{
						// ReadAsInt32 returns a nullable int, so a JSON null here makes .Value
						// throw InvalidOperationException.
						Index = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("PerControllerInformation"))
					{
                        PerControllerInformation = GameDataObject.ParseArray<AttackVariationHitTimeEntry>(jsonReader);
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
