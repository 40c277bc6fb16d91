using Newtonsoft.Json;
using Onyx;
using System;
using System.Linq;

namespace Game.GameData
{
    /// <summary>
    /// A game data component that stores import data for save games
    /// </summary>
	public class SaveGameImportDataComponent : GameDataComponent
	{
		private static SaveGameImportDataComponent s_empty;
		public SaveGameImportDataComponent() { }

		public static SaveGameImportDataComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new SaveGameImportDataComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		#region Properties (1) 

		/// <summary>
		/// An array of abilities or talents that should be checked off during the party screen
		/// class selection screen or during the temple screen ability selection
		/// </summary>
		public LegacyGlobalVariableData[]
		AbilitiesOrTalentsToSearchFor
		{ get; set; }

		#endregion Properties 

        #region Methods (1) 

        // Public Methods (1) 

        /// <summary>
        /// Parses from a json file
        /// </summary>
        /// <param name="jsonReader">Json reader positioned at the start of the object</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("AbilitiesOrTalentsToSearchFor"))
                    {
                        this.AbilitiesOrTalentsToSearchFor = ParseArray<LegacyGlobalVariableData>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        #endregion Methods 
	}
}
