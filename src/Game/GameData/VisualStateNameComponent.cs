using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using UnityEngine;
using Random = System.Random;

namespace Game.GameData
{
   
    // Called by any visual object that has different visual state based on the game state, even if not animated
    public class VisualStateNameComponent : GameDataComponent
    {

		private static VisualStateNameComponent s_empty = null;

		// Use this for initialization
		public VisualStateNameComponent() { }
		public static VisualStateNameComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new VisualStateNameComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

        // Apply a name if the conditions are met
        public ConditionalExpression InitializeConditions                { get; private set; }

        #region Parsing

        override public void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String currentPropertyName = jsonReader.Value as string;
                    if (currentPropertyName.Equals("InitializeConditions"))
                        InitializeConditions = ParseConditional(jsonReader);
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
