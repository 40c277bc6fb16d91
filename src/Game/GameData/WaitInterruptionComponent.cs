/*
 * Describes how a wait chart object can be interrupted while it runs: an hour value, a
 * prerequisite condition and a list of script calls, all read from JSON game data. Parse fills
 * each one from its named property, using ParseConditional for the condition and ParseScript for
 * the calls. It ends at the component's closing EndObject. Empty supplies one shared instance
 * built on first use.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

namespace Game.GameData
{
    // Called by wait chart objects to interrupt them during their execution
    public class WaitInterruptionComponent : GameDataComponent
    {
		private static WaitInterruptionComponent s_empty = null;

        public float                 InterruptAtHour                { get; private set; }
        public ConditionalExpression Prerequisites                  { get; private set; }
        public List<ScriptCall>      Script                         { get; private set; }

        // Use this for initialization
        public WaitInterruptionComponent() { }
		public static WaitInterruptionComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WaitInterruptionComponent();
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

                    // InterruptAtHour is read as a decimal and cast to float, so 6.5 in the JSON
                    // becomes 6.5f; a JSON null there throws when .Value is read.
                    if (currentPropertyName.Equals("InterruptAtHour"))
                        InterruptAtHour = (float)jsonReader.ReadAsDecimal().Value;
                    else if (currentPropertyName.Equals("Prerequisites"))
                        Prerequisites = ParseConditional(jsonReader);
                    else if (currentPropertyName.Equals("Script"))
                        Script = ParseScript(jsonReader);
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
