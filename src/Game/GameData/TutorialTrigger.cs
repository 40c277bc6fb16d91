using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    /// <summary>
    /// Used to describe a trigger for a tutorial, ex: Ability when someone leaves combat
    /// </summary>
    public class TutorialTrigger : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the TutorialTrigger class.
        /// </summary>
        public TutorialTrigger()
        {

        }

        /// <summary>
        /// Event Type This trigger is associated with 
        /// </summary>
        public TutorialEventType EventType { get; private set; }

        /// <summary>
        /// Map that is associated with the EventType
        /// </summary>
        public MapGameData Map { get; private set; }

        /// <summary>
        /// Map Id that will require a EventType of EnteringMap to be triggered
        /// Used for parsing
        /// </summary>
        public Guid MapID { get; private set; }

        /// <summary>
        /// Window Type that is associated with the EventType
        /// </summary>
        public WindowType WindowType { get; private set; }

        /// <summary>
        /// Flag to check if Item is a grimoire
        /// </summary>
        public bool IsGrimoire { get; private set; }

        /// <summary>
        /// Flag to check if Item is a consumable
        /// </summary>
        public bool IsConsumable { get; private set; }

        /// <summary>
        /// Flag to check if Item is an ingredient
        /// </summary>
        public bool IsIngredient { get; private set; }

        /// <summary>
        /// Updates all the references
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            Map = gameDataManager.GetGameDataObject(MapID) as MapGameData;
            if (Map == null)
            {
                Map = MapGameData.Empty;
            }
        }

        /// <summary>
        /// A method for the derived class to implement in order to initialize any
        /// object references with an empty instance.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            Map = MapGameData.Empty;
        }

        /// <summary>
        /// Method to parse through a JSON file to assign information into the TutorialTrigger
        /// </summary>
        /// <param name="jsonReader"></param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("EventType"))
                    {
                        EventType = (TutorialEventType)System.Enum.Parse(typeof(TutorialEventType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("MapID"))
                    {
                        this.MapID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("WindowType"))
                    {
                        this.WindowType = (WindowType)System.Enum.Parse(typeof(WindowType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("IsGrimoire"))
                    {
                        this.IsGrimoire = Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("IsConsumable"))
                    {
                        this.IsConsumable = Boolean.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("IsIngredient"))
                    {
                        this.IsIngredient = Boolean.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return; // Go 1 level back before exiting
                }
            }
        }
    }
}
