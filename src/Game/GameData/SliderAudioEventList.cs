/*
 * Holds one list of slider audio items read from game data JSON. Parse reads the AudioEventList
 * key through GameDataObject.ParseArray and stops at the end of the object. Empty hands out one
 * shared instance, created on first use and set up through InitEmptyComponent.
 */
using Newtonsoft.Json;
using Onyx;


namespace Game.GameData
{
    public class SliderAudioEventList : GameDataComponent
    {
        #region Singleton Empty Object
        private static SliderAudioEventList s_empty;
        #endregion
        
        #region Constructors
        public SliderAudioEventList()
            : base()
        {
        }
        #endregion Constructors
        
        
        #region Properties
        public static SliderAudioEventList Empty
        {
            get
            {
                // Created only on the first read; every later read reuses the same object.
                if (s_empty == null)
                {
                    s_empty = new SliderAudioEventList();
                    s_empty.InitEmptyComponent();
                }
                
                return s_empty;
            }
        }

        public SliderAudioItem[] AudioEventList
        {
            get;
            set;
        }

        #endregion
        
        #region Methods
        public override void Parse(JsonTextReader jsonReader)
        {
            // Keys other than AudioEventList cause no assignment. If the key is missing,
            // AudioEventList keeps the value it had before.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    
                    if (propertyName.Equals("AudioEventList"))
                    {
                        AudioEventList = GameDataObject.ParseArray<SliderAudioItem>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        #endregion
    }
}
