/*
 * Holds two Gui string-table IDs, one for text in a fictional language and one for its
 * translation, and resolves either one to text on demand. Both IDs start at -1 in
 * InitEmptyComponent and are overwritten by Parse when present in the JSON.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class FictionalLanguageText : GameDataStructure
	{
		#region Properties
		
		public int Text { get; private set; }
		/// <summary>
		/// Always reports the Gui table, matching the table that GetText uses.
		/// </summary>
		public StringTableType TextStringTable { get { return StringTableType.Gui; } }

		public string GetText()
		{
			return StringTableManager.GetText(StringTableType.Gui, Text);
		}
		/// <summary>
		/// Passes the gender to the lookup so it can pick a gendered variant of the string.
		/// </summary>
		public string GetText(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, Text, gender);
		}

		public int TranslatedText { get; private set; }
		/// <summary>
		/// Also Gui, the same table as Text, so both IDs refer to entries in one table.
		/// </summary>
		public StringTableType TranslatedTextStringTable { get { return StringTableType.Gui; } }

		public string GetTranslatedText()
		{
			return StringTableManager.GetText(StringTableType.Gui, TranslatedText);
		}
		public string GetTranslatedText(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, TranslatedText, gender);
		}

		#endregion

		#region Init

		protected override void InitEmptyComponent()
		{
			Text = -1;
			TranslatedText = -1;
		}

		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("Text"))
					{
						// A JSON null makes .Value throw InvalidOperationException. A missing
						// property leaves the -1 set in InitEmptyComponent.
						Text = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("TranslatedText"))
					{
						TranslatedText = jsonReader.ReadAsInt32().Value;
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion

	} //end of class

} //end of namespace
