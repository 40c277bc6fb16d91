/*
 * Holds settings for a text roll, all read from JSON by Parse: a Gui string-table index for its
 * text, lists of paragraph timings and audio names, and start and complete audio event names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class TextRollSettingsComponent : Onyx.GameDataComponent
	{
		private static TextRollSettingsComponent s_empty = null;

		public TextRollSettingsComponent() { }

		public static TextRollSettingsComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new TextRollSettingsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// A string-table index, which the two GetTextRollString overloads turn into text through
		/// StringTableManager with the Gui table.
		/// </summary>
		private int m_textRollStringStringIndex = 0;
		public int TextRollString
		{
			get { return m_textRollStringStringIndex; }
			private set { m_textRollStringStringIndex = value; }
		}
		public StringTableType TextRollStringStringTable
		{
			get { return StringTableType.Gui; }
		}
		public string GetTextRollString()
		{
			return StringTableManager.GetText(StringTableType.Gui, TextRollString);
		}
		public string GetTextRollString( Gender gender )
		{
			return StringTableManager.GetText(StringTableType.Gui, TextRollString, gender);
		}

		/// <summary>
		/// Unlike the other members these lists have public setters; they stay null when the JSON
		/// has no such key, and on the Empty instance.
		/// </summary>
		public List<float> ParagraphTimings { get; set; }
		public List<string> ParagraphAudioNames { get; set; }

		public string StartAudioEvent { get; private set; }
		public string CompleteAudioEvent { get; private set; }

		/// <summary>
		/// Only the index is set, to -1; the lists and audio event names remain null.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			TextRollString = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("TextRollString"))
					{
						TextRollString = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("ParagraphTimings"))
					{
						ParagraphTimings = Onyx.GameDataObject.ParseFloatArray(jsonReader);
					}
					else if (propName.Equals("ParagraphAudioNames"))
					{
						ParagraphAudioNames = Onyx.GameDataObject.ParseStringArray(jsonReader);
					}
					else if (propName.Equals("StartAudioEvent"))
					{
						StartAudioEvent = jsonReader.ReadAsString();
					}
					else if (propName.Equals("CompleteAudioEvent"))
					{
						CompleteAudioEvent = jsonReader.ReadAsString();
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Stops at this object's closing token, leaving later objects for the caller.
					break;
				}
			}
		}
	}
}
