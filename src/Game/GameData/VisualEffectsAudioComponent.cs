/*
 * Names the shared sound bank tied to a visual effect, read from the effect's JSON game data.
 * Parse reads the one SharedVisualEffectSoundBank string and stops at the end of the component's
 * object; if the property is absent, nothing is assigned. Empty returns one lazily created
 * instance that every caller shares.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using Random = System.Random;

namespace Game.GameData
{
    // Called by VisualEffectGameData to indicate that this VE can have its AK banks unloaded on VE deletion
    public class VisualEffectsAudioComponent : GameDataComponent
    {
		private static VisualEffectsAudioComponent s_empty = null;

        public string                   SharedVisualEffectSoundBank { get; private set; }

        // Use this for initialization
		public VisualEffectsAudioComponent() { }
		public static VisualEffectsAudioComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new VisualEffectsAudioComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

        #region Parsing

        override public void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String currentPropertyName = jsonReader.Value as string;
                    // ReadAsString also accepts a JSON null, which leaves the bank name null.
                    if (currentPropertyName.Equals("SharedVisualEffectSoundBank"))
                        SharedVisualEffectSoundBank = jsonReader.ReadAsString();
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
        #endregion
    }
}
