/*
 * Holds two audio settings read from JSON as strings: a shared status effect sound bank and
 * SlogZoneParam. The class overrides neither UpdateReferences nor InitEmptyComponent, so Empty is
 * built with the inherited InitEmptyComponent.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class StatusEffectsAudioComponent : GameDataComponent
    {
        static StatusEffectsAudioComponent s_empty;

        public static StatusEffectsAudioComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new StatusEffectsAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        public StatusEffectsAudioComponent()
        {
        }

        /// <summary>
        /// ReadAsString yields null for a JSON null, so either value may be null, as both are on a
        /// freshly constructed instance.
        /// </summary>
        public string SharedStatusEffectSoundBank { get; private set; }
        public string SlogZoneParam { get; private set; }

        /// <summary>
        /// Unrecognised names assign nothing, and the first EndObject the loop reads ends parsing.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("SharedStatusEffectSoundBank"))
                    {
                        SharedStatusEffectSoundBank = jsonReader.ReadAsString();
                    }
                    else
                    if (propertyName.Equals("SlogZoneParam"))
                    {
                        SlogZoneParam = jsonReader.ReadAsString();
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
