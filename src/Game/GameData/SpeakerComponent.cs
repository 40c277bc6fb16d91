/*
 * Holds speaker data for chatter: a gender, a chatter file GUID, the ID of an external chatter VO
 * speaker, a chatter prefix, and Wwise event and voice override names. Parse only stores GUIDs and
 * strings. UpdateReferences then turns ExternalChatterVOID into a SpeakerGameData and falls back
 * to SpeakerGameData.Empty. After that call, or after InitEmptyComponent, the reference is never
 * null.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using UnityEngine;


namespace Game.GameData
{
    public class SpeakerComponent : GameDataComponent
    {
        #region Singleton Empty Object
        private static SpeakerComponent s_empty;
        #endregion
        
        #region Constructors
        public SpeakerComponent()
            : base()
        {
        }
        #endregion Constructors
        
        
        #region Properties
        public static SpeakerComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SpeakerComponent();
                    s_empty.InitEmptyComponent();
                }
                
                return s_empty;
            }
        }

        public Gender Gender
        {
            get;
            private set;
        }

        /// <summary>
        /// Kept as a raw GUID; nothing in this class resolves it.
        /// </summary>
        public Guid ChatterFile
        {
            get;
            private set;
        }

        public SpeakerGameData ExternalChatterVO
        {
            get;
            private set;
        }

        /// <summary>
        /// The ID that UpdateReferences looks up to set ExternalChatterVO; it is Guid.Empty until
        /// Parse reads the key.
        /// </summary>
        public Guid ExternalChatterVOID
        {
            get;
            private set;
        }

        public string ChatterPrefix
        {
            get;
            private set;
        }

        public string WwiseChatterEventOverride
        {
            get;
            private set;
        }

        public string WwiseChatterVoiceOverride
        {
            get;
            private set;
        }

        #endregion
        
        #region Methods
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // Any lookup result that is not a SpeakerGameData, null included, is replaced by
            // SpeakerGameData.Empty, so callers need no null check.
            ExternalChatterVO = gameDataManager.GetGameDataObject(ExternalChatterVOID) as SpeakerGameData;
            if (ExternalChatterVO == null)
            {
                ExternalChatterVO = SpeakerGameData.Empty;
            }
        }
        
        /// <summary>
        /// The shared empty instance also gets the Empty speaker, so it gives the same non-null
        /// result that UpdateReferences does.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            ExternalChatterVO = SpeakerGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    
                    if (propertyName.Equals("Gender"))
                    {
                        // Enum.Parse matches the member name case-sensitively and throws
                        // ArgumentException for a name it does not know.
                        Gender = (Gender)Gender.Parse(typeof(Gender), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ChatterFile"))
                    {
                        // The Guid constructor throws FormatException on text that is not a GUID,
                        // and ArgumentNullException on a JSON null.
                        ChatterFile = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ExternalChatterVOID"))
                    {
                        ExternalChatterVOID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ChatterPrefix"))
                    {
                        // The string is stored exactly as read, so a JSON null leaves the property
                        // null.
                        ChatterPrefix = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("WwiseChatterEventOverride"))
                    {
                        WwiseChatterEventOverride = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("WwiseChatterVoiceOverride"))
                    {
                        WwiseChatterVoiceOverride = jsonReader.ReadAsString();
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
