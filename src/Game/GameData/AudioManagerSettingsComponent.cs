/*
 * Holds the names of global audio events, mix states, a music state group and sound banks. All of
 * them are read as plain strings from one JSON object. Nothing is resolved afterwards, so each
 * name is kept exactly as written, and a shared Empty instance is built lazily on first access.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class AudioManagerSettingsComponent : GameDataComponent
    {

        private static AudioManagerSettingsComponent s_empty;

        public AudioManagerSettingsComponent()
            : base()
        {
        }

        public static AudioManagerSettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AudioManagerSettingsComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public string ResumeAllEvent { get; private set; }
        public string MixActivateState { get; private set; }
        public string MixDeactivateState { get; private set; }
        public string GlobalMusicEvent { get; private set; }
        public string GlobalMusicStateGroup { get; private set; }
        public string GlobalSoundBank { get; private set; }
        public string GlobalMusicBank { get; private set; }
        public string StopAllEmittersEvent { get; private set; }


        public override void Parse(JsonTextReader jsonReader)
        {
			// Each key is compared case-sensitively, so a key spelled with different
			// capitalization is not assigned and that property keeps its previous value. A JSON
			// null comes back from ReadAsString as a null string, not as an exception.
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("ResumeAllEvent"))
					{
						ResumeAllEvent = jsonReader.ReadAsString();
					}
					else if (propName.Equals("MixActivateState"))
					{
						MixActivateState = jsonReader.ReadAsString();
					}
					else if (propName.Equals("MixDeactivateState"))
					{
						MixDeactivateState = jsonReader.ReadAsString();
					}
					else if (propName.Equals("GlobalMusicEvent"))
					{
						GlobalMusicEvent = jsonReader.ReadAsString();
					}
					else if (propName.Equals("GlobalMusicStateGroup"))
					{
						GlobalMusicStateGroup = jsonReader.ReadAsString();
					}
					else if (propName.Equals("GlobalSoundBank"))
					{
						GlobalSoundBank = jsonReader.ReadAsString();
					}
					else if (propName.Equals("GlobalMusicBank"))
					{
						GlobalMusicBank = jsonReader.ReadAsString();
					}
					else if (propName.Equals("StopAllEmittersEvent"))
					{
						StopAllEmittersEvent = jsonReader.ReadAsString();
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
