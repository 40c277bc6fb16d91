/*
 * Describes a companion topic read from JSON: an integer value, icon names and three
 * CompanionTopics string-table indices for its name and its negative and positive descriptions.
 * Parse fills the fields by property name. The Get methods turn each index into text on demand
 * through StringTableManager, optionally for a given gender. The shared Empty instance marks all
 * three indices as -1.
 */
using Onyx;
using Newtonsoft.Json;
using UnityEngine;
using System;

namespace Game.GameData
{
    /// <summary>
    /// Component containing data about the topic: its name, descriptions, value, and icons.
    /// </summary>
    public class TopicComponent : Onyx.GameDataComponent
    {
        private static TopicComponent s_empty = null;

        public TopicComponent() { }

        /// <summary>
        /// Created on first access with InitEmptyComponent run once, then returned to every later
        /// caller.
        /// </summary>
        public static TopicComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new TopicComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

		/// <summary>
		/// A plain integer from the Value key; it is 0 when the key is absent, and Empty leaves it
		/// at 0 too because InitEmptyComponent does not set it.
		/// </summary>
		private int m_value = 0;
		public int Value
		{
			get { return m_value; }
			private set { m_value = value; }
		}

		/// <summary>
		/// Holds an index, not text; GetDisplayName passes it with the CompanionTopics table that
		/// DisplayNameStringTable reports.
		/// </summary>
		private int m_DisplayNameStringIndex = 0;
		public int DisplayName
		{
			get { return m_DisplayNameStringIndex; }
			private set { m_DisplayNameStringIndex = value; }
		}
		public StringTableType DisplayNameStringTable
		{
			get { return StringTableType.CompanionTopics; }
		}
		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.CompanionTopics, DisplayName);
		}
		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.CompanionTopics, DisplayName, gender);
		}

		/// <summary>
		/// Icon names are stored as given and stay null when the key is absent, including on Empty.
		/// </summary>
		private string m_icon = null;
		public string Icon
		{
			get { return m_icon; }
			private set { m_icon = value; }
		}

		private string m_circularIcon = null;
		public string CircularIcon
		{
			get { return m_circularIcon; }
			private set { m_circularIcon = value; }
		}

		/// <summary>
		/// Looked up in the same CompanionTopics table as the display name.
		/// </summary>
		private int m_NegativeDescriptionStringIndex = 0;
		public int NegativeDescription
		{
			get { return m_NegativeDescriptionStringIndex; }
			private set { m_NegativeDescriptionStringIndex = value; }
		}
		public StringTableType NegativeDescriptionStringTable
		{
			get { return StringTableType.CompanionTopics; }
		}
		public string GetNegativeDescription()
		{
			return StringTableManager.GetText(StringTableType.CompanionTopics, NegativeDescription);
		}
		public string GetNegativeDescription(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.CompanionTopics, NegativeDescription, gender);
		}

		private int m_PositiveDescriptionStringIndex = 0;
		public int PositiveDescription
		{
			get { return m_PositiveDescriptionStringIndex; }
			private set { m_PositiveDescriptionStringIndex = value; }
		}
		public StringTableType PositiveDescriptionStringTable
		{
			get { return StringTableType.CompanionTopics; }
		}
		public string GetPositiveDescription()
		{
			return StringTableManager.GetText(StringTableType.CompanionTopics, PositiveDescription);
		}
		public string GetPositiveDescription(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.CompanionTopics, PositiveDescription, gender);
		}

		/// <summary>
		/// Only the string indices are marked -1; Value stays 0 and both icons stay null.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			DisplayName = -1;
			NegativeDescription = -1;
			PositiveDescription = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("Value"))
					{
						// Each integer key uses ReadAsInt32().Value, which throws when the JSON
						// value is null.
						Value = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("DisplayName"))
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("Icon"))
					{
						Icon = jsonReader.ReadAsString();
					}
					else if (propName.Equals("CircularIcon"))
					{
						CircularIcon = jsonReader.ReadAsString();
					}
					else if (propName.Equals("NegativeDescription"))
					{
						NegativeDescription = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("PositiveDescription"))
					{
						PositiveDescription = jsonReader.ReadAsInt32().Value;
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Ends the loop at this object's closing token, so reading stops within the
					// component's own data.
					break;
				}
			}
		}
	}
}
