/*
 * Holds two flags for a teleport attack, SkipRaycast and Retreating, which Parse reads from a JSON
 * object; there are no references to resolve.
 */
using Newtonsoft.Json;
using System;

namespace Game.GameData
{
    public class TeleportAttackComponent : Onyx.GameDataComponent
    {
        private static TeleportAttackComponent s_empty = null;
        /// <summary>
        /// Built once on first access; no InitEmptyComponent override exists here, so the inherited
        /// one runs and both flags stay false.
        /// </summary>
        public static TeleportAttackComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new TeleportAttackComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public bool SkipRaycast
        {
            get;
            private set;
        }

        public bool Retreating
        {
            get;
            private set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;
                    if (propName.Equals("SkipRaycast"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // other text or null; an absent key leaves the flag false.
                        SkipRaycast = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propName.Equals("Retreating"))
                    {
                        Retreating = bool.Parse(jsonReader.ReadAsString());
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
