/*
 * Holds an aura's radius, the target types it can affect and a prerequisite condition on affected
 * targets, all read from one JSON object. It also provides a lazily built shared Empty instance.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class AuraAbilityComponent : GameDataComponent
    {

        private static AuraAbilityComponent s_empty;

        public AuraAbilityComponent()
            : base()
        {
        }

        public static AuraAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AuraAbilityComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public float AuraRadius { get; private set; }
        public TargetType ValidTargetTypes { get; private set; }
        public PrerequisiteData AffectedTargetConditional { get; set; }


        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("AuraRadius"))
					{
						// The radius arrives as a nullable decimal and is narrowed to float. A
						// JSON null makes .Value throw.
						AuraRadius = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("ValidTargetTypes"))
					{
                        ValidTargetTypes = (TargetType)Enum.Parse(typeof(TargetType), jsonReader.ReadAsString());
					}
					else if (propName.Equals("AffectedTargetConditional"))
					{
                        // A new PrerequisiteData is created each time this key appears and is
                        // filled in place by GameDataStructure.Parse from the same reader. A
                        // repeated key therefore replaces the earlier condition instead of merging
                        // with it.
                        AffectedTargetConditional = new PrerequisiteData();
                        GameDataStructure.Parse(jsonReader, AffectedTargetConditional);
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
