/*
 * Describes one visual effect of a generic ability: the effect name, attach point, attach object,
 * attach mode, mesh type and event. Parse reads all of them from one JSON object.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class GenericAbilityVisualEffect : GameDataStructure
    {
        public GenericAbilityVisualEffect()
            : base()
        {
        }

        public string VisualEffect { get; private set; }
        public Game.GameData.EffectAttachType AttachPoint { get; private set; }
        public Game.GameData.EffectAttachObject AttachObject { get; private set; }
        public Game.GameData.EffectAttachMode AttachMode { get; private set; }
        public Game.GameData.EffectMeshType MeshType { get; private set; }
        public Game.GameData.AbilityVisualEffectEvent Event { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Each enum field is read as a string and converted with Enum.Parse. With this
                    // overload it matches names case-sensitively and throws on a name that is not
                    // a member, which ends the parse with an exception. Properties missing from
                    // the JSON keep their defaults: null for VisualEffect and the zero value for
                    // each enum.
                    if (propertyName.Equals("VisualEffect"))
                        VisualEffect = jsonReader.ReadAsString();
                    else if (propertyName.Equals("AttachPoint"))
                        AttachPoint = (Game.GameData.EffectAttachType)Enum.Parse(typeof(Game.GameData.EffectAttachType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("AttachObject"))
                        AttachObject = (Game.GameData.EffectAttachObject)Enum.Parse(typeof(Game.GameData.EffectAttachObject),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("AttachMode"))
                        AttachMode = (Game.GameData.EffectAttachMode)Enum.Parse(typeof(Game.GameData.EffectAttachMode),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("MeshType"))
                        MeshType = (Game.GameData.EffectMeshType)Enum.Parse(typeof(Game.GameData.EffectMeshType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("Event"))
                        Event = (Game.GameData.AbilityVisualEffectEvent)Enum.Parse(typeof(Game.GameData.AbilityVisualEffectEvent),
                            jsonReader.ReadAsString());
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returns on this object's closing brace, so the caller resumes at the token
                    // after it.
                    return;
                }
            }
        }
    }
}
