using System;
using Onyx;
using Newtonsoft.Json;
namespace Game.GameData
{
    public class TransitionOVSEffectComponent : GameDataComponent
    {
        /// <summary>Constructor</summary>
        public TransitionOVSEffectComponent() : base()
        {
        }

        /// <summary>Gets an empty component of this type</summary>
        public static TransitionOVSEffectComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new TransitionOVSEffectComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        private static TransitionOVSEffectComponent s_empty;

        /// <summary>
        /// The name and priority for the visual state. Use to determine which visual state can override other visual states, that are currently active.
        /// </summary>
        public VisualStateNameGameData StateName { get; private set; }

        /// <summary>
        /// The name and priority for the visual state. Use to determine which visual state can override other visual states, that are currently active.
        /// </summary>
        public Guid StateNameID { get; private set; }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            StateName = gameDataManager.GetGameDataObject(StateNameID) as VisualStateNameGameData;

            // If we're missing data, default to an empty reference rather than a NULL reference.
            if (StateName == null)
            {
                StateName = VisualStateNameGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            StateName = VisualStateNameGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {

            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;

                    if (s.Equals("StateNameID"))
                    {
                        this.StateNameID = new Guid(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }


    }
}
