/*
 * Holds the name of one sound bank, read as a string from a JSON object, and provides a lazily
 * built shared Empty instance.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class AudioEventListComponent : GameDataComponent
    {

        private static AudioEventListComponent s_empty;

        public AudioEventListComponent()
            : base()
        {
        }

        public static AudioEventListComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AudioEventListComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public string SoundBank { get; private set; }


        /// <summary>
        /// Only the case-sensitive SoundBank key is assigned, and the loop stops at the first
        /// EndObject token. If the key is absent, SoundBank keeps whatever value it had before
        /// Parse was called.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("SoundBank"))
					{
                        SoundBank = jsonReader.ReadAsString();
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
