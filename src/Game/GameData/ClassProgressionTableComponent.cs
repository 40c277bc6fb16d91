/*
 * Holds a class progression table read from JSON. Parse fills two arrays, one of progression
 * categories and one of ability point unlocks, and hands each to GameDataObject.ParseArray.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class ClassProgressionTableComponent : GameDataComponent
	{
		private static ClassProgressionTableComponent s_empty;
		/// <summary>
		/// Built on first access and reused afterward; this class does not override
		/// InitEmptyComponent, so the base version prepares it.
		/// </summary>
		public static ClassProgressionTableComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ClassProgressionTableComponent();
					s_empty.InitEmptyComponent();
				}
				
				return s_empty;
			}
		}

        /// <summary>
        /// Both arrays have public setters, and either stays unset if its property is absent from
        /// the JSON.
        /// </summary>
        public ProgressionCategory[] CategoryNames
        {
            get;
            set;
        }

        public ProgressionPointUnlock[] AbilityPointUnlocks
        {
            get;
            set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Stops at the object's closing EndObject token and ignores other property names.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("CategoryNames"))
                        CategoryNames = GameDataObject.ParseArray<ProgressionCategory>(jsonReader);
                    else if (propertyName.Equals("AbilityPointUnlocks"))
                        AbilityPointUnlocks = GameDataObject.ParseArray<ProgressionPointUnlock>(jsonReader);
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
