/*
 * Holds two trigger names, Trigger and InitialTrigger, for a visual object with animated states,
 * both read from JSON game data. Parse sets each name when its property appears and ends at the
 * component's closing EndObject. Empty gives one shared instance, built the first time it is read.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using Random = System.Random;

namespace Game.GameData
{
    // Called by any visual object that can have different and animated states, triggered by game state activation
    public class VisualStateAnimationComponent : GameDataComponent
    {

		private static VisualStateAnimationComponent s_empty = null;

		// Use this for initialization
		public VisualStateAnimationComponent() { }
		public static VisualStateAnimationComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new VisualStateAnimationComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

        public string            Trigger                                { get; private set; }
        public string            InitialTrigger                         { get; private set; }

        #region Parsing

        override public void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String currentPropertyName = jsonReader.Value as string;
                    // Both names are stored as the plain strings found in the JSON; a property
                    // that is missing is never assigned.
                    if (currentPropertyName.Equals("Trigger"))
                        Trigger = jsonReader.ReadAsString();
                    else if (currentPropertyName.Equals("InitialTrigger"))
                        InitialTrigger = jsonReader.ReadAsString();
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
