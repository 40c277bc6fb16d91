/*
 * Holds a status effect's sound events, one list per key: activate, active, proc, trigger on,
 * triggering, trigger off and deactivate. It also holds a delay used for unloading the sound bank.
 * Five of the lists are DelayedSoundEvent arrays; the active and triggering lists are
 * LoopingSoundEvent arrays. Parse reads each list through GameDataObject.ParseArray and the delay
 * as a number, and it stops at the object's closing brace. Empty supplies one shared instance,
 * built on first use.
 */
using Newtonsoft.Json;
using Onyx;


namespace Game.GameData
{
    public class StatusEffectAudioEventListComponent : GameDataComponent
    {
        #region Singleton Empty Object
        private static StatusEffectAudioEventListComponent s_empty;
        #endregion
        
        #region Constructors
        public StatusEffectAudioEventListComponent()
            : base()
        {
        }
        #endregion Constructors
        
        
        #region Properties
        public static StatusEffectAudioEventListComponent Empty
        {
            get
            {
                // Built only once, so every later read returns the same object. Its publicly
                // settable arrays are therefore shared by every caller of Empty.
                if (s_empty == null)
                {
                    s_empty = new StatusEffectAudioEventListComponent();
                    s_empty.InitEmptyComponent();
                }
                
                return s_empty;
            }
        }

        public DelayedSoundEvent[] ActivateAudioEvents
        {
            get;
            set;
        }

        /// <summary>
        /// A LoopingSoundEvent array, unlike the DelayedSoundEvent arrays around it.
        /// </summary>
        public LoopingSoundEvent[] ActiveAudioEvents
        {
            get;
            set;
        }

        public DelayedSoundEvent[] ProcAudioEvents
        {
            get;
            set;
        }

        public DelayedSoundEvent[] TriggerOnAudioEvents
        {
            get;
            set;
        }
        
        /// <summary>
        /// The second LoopingSoundEvent list, read from the TriggeringAudioEvents key.
        /// </summary>
        public LoopingSoundEvent[] TriggeringAudioEvents
        {
            get;
            set;
        }
        
        public DelayedSoundEvent[] TriggerOffAudioEvents
        {
            get;
            set;
        }

        public DelayedSoundEvent[] DeactivateAudioEvents
        {
            get;
            set;
        }

        /// <summary>
        /// Only Parse sets this, so it is 0 until the key is read.
        /// </summary>
        public float UnloadBankDelay
        {
            get;
            private set;
        }
        
        #endregion
        
        #region Methods
        public override void Parse(JsonTextReader jsonReader)
        {
            // Each key fills one property. A key absent from the JSON leaves its array unchanged,
            // so readers should allow for lists that were never set.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    
                    if (propertyName.Equals("ActivateAudioEvents"))
                    {
                        ActivateAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>(jsonReader);
                    }
                    else if (propertyName.Equals("ActiveAudioEvents"))
                    {
                        ActiveAudioEvents = GameDataObject.ParseArray<LoopingSoundEvent>(jsonReader);
                    }
                    else if (propertyName.Equals("ProcAudioEvents"))
                    {
                        ProcAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>(jsonReader);
                    }
                    else if (propertyName.Equals("TriggerOnAudioEvents"))
                    {
                        TriggerOnAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>(jsonReader);
                    }
                    else if (propertyName.Equals("TriggeringAudioEvents"))
                    {
                        TriggeringAudioEvents = GameDataObject.ParseArray<LoopingSoundEvent>(jsonReader);
                    }
                    else if (propertyName.Equals("TriggerOffAudioEvents"))
                    {
                        TriggerOffAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>(jsonReader);
                    }
                    else if (propertyName.Equals("DeactivateAudioEvents"))
                    {
                        DeactivateAudioEvents = GameDataObject.ParseArray<DelayedSoundEvent>(jsonReader);
                    }
                    else if (propertyName.Equals("UnloadBankDelay"))
                    {
                        // Read as decimal and narrowed to float; 0.5, for example, converts
                        // exactly. A JSON null makes .Value throw.
                        UnloadBankDelay = (float)jsonReader.ReadAsDecimal().Value;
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
