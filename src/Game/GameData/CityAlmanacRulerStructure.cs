/*
 * Holds one ruler entry read from JSON: a string-table id for the ruler's name, a gender and a
 * parsed conditional expression. Parse fills the fields by property name, and the GetRuler
 * overloads look the id up in the Characters table.
 */
using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

using System;



namespace Game.GameData

{

	public class CityAlmanacRulerStructure : GameDataStructure

	{

		public int Ruler { get; private set; }

		public StringTableType RulerStringTable { get { return StringTableType.Characters; } }

		public string GetRuler()

		{

			return StringTableManager.GetText(StringTableType.Characters, Ruler);

		}



		public string GetRuler(Gender gender)

		{

			return StringTableManager.GetText(StringTableType.Characters, Ruler, gender);

		}

		public Gender Gender { get; private set; }

		public ConditionalExpression Conditions { get; private set; }



		protected override void InitEmptyComponent()

		{

			// An empty instance keeps -1 for the id instead of the default 0.
			Ruler = -1;

		}



		public override void Parse(JsonTextReader jsonReader)

		{

			// Reads tokens until the EndObject that closes this structure, comparing names
			// ordinally and case-sensitively; a matched name reads its own value before the loop
			// continues.
			while (jsonReader.Read())

			{

				if (jsonReader.TokenType == JsonToken.PropertyName)

				{

					string propertyName = jsonReader.Value as String;

					if (propertyName.Equals("Ruler"))

						Ruler = jsonReader.ReadAsInt32().Value;

					else

					if (propertyName.Equals("Gender"))

						Gender = (Gender)Enum.Parse(typeof(Gender), jsonReader.ReadAsString());

					else

					if (propertyName.Equals("Conditions"))

						Conditions = GameDataObject.ParseConditional(jsonReader);

				}

				else

				if (jsonReader.TokenType == JsonToken.EndObject)

				{

					break;

				}

			}

		}



	}



}
