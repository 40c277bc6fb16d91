/*
 * Holds an arena category: string-table ids for its name and description, both looked up in the
 * Gui table, and an integer priority. The GetDisplayName and GetDescription overloads pass those
 * ids, with or without a gender, to StringTableManager.GetText. Parse fills all three values from
 * JSON.
 */
using Onyx;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.GameData
{
	public class ArenaCategoryComponent : GameDataComponent
	{
		private static ArenaCategoryComponent s_empty;
		public ArenaCategoryComponent() { }

		/// <summary>
		/// Lazily built shared instance; the first access runs InitEmptyComponent on it once.
		/// </summary>
		public static ArenaCategoryComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ArenaCategoryComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public int DisplayName { get; private set;}

        /// <summary>
        /// Fixed to the Gui table, the same table GetDisplayName reads from.
        /// </summary>
        public StringTableType DisplayNameStringTable { get { return StringTableType.Gui; } }

        public string GetDisplayName() { return StringTableManager.GetText(StringTableType.Gui, DisplayName); }
        public string GetDisplayName(Gender gender) { return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender); }

		public int Description { get; private set;}

        public StringTableType DescriptionStringTable { get { return StringTableType.Gui; } }

        public string GetDescription() { return StringTableManager.GetText(StringTableType.Gui, Description); }
        public string GetDescription(Gender gender) { return StringTableManager.GetText(StringTableType.Gui, Description, gender); }

		public int Priority { get; private set;}

        /// <summary>
        /// Both string ids are set to -1 rather than the default 0; Priority stays 0.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            DisplayName = -1;
            Description = -1;
        }

        /// <summary>
        /// Each value is read as an Int32 and unwrapped with .Value, so a JSON null for any of the
        /// three keys throws. The method returns at the first EndObject token.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;

                    if (propName == "DisplayName")
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    else if (propName == "Description")
                        Description = jsonReader.ReadAsInt32().Value;
                    else if (propName == "Priority")
                        Priority = jsonReader.ReadAsInt32().Value;
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
