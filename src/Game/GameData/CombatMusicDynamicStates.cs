/*
 * Holds the default dynamic combat music state, which Parse reads from the DefaultState property
 * of a JSON object.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class CombatMusicDynamicStates : GameDataComponent
	{
		private static CombatMusicDynamicStates s_empty;
		/// <summary>
		/// Built on first access and then reused; this class does not override InitEmptyComponent.
		/// </summary>
		public static CombatMusicDynamicStates Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new CombatMusicDynamicStates();
					s_empty.InitEmptyComponent();
				}
				
				return s_empty;
			}
		}

        /// <summary>
        /// Stays null unless the JSON contains DefaultState, because nothing in this class assigns
        /// it otherwise.
        /// </summary>
        public CombatMusicDynamicState DefaultState
        {
            get;
            set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("DefaultState"))
                    {
                        // A fresh state object is created for each DefaultState property and
                        // filled in place by GameDataStructure.Parse from the same reader.
                        DefaultState = new CombatMusicDynamicState();
                        GameDataStructure.Parse(jsonReader, DefaultState);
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
