/*
 * Holds one integer weight, read from the Value key of a JSON object.
 */
using Newtonsoft.Json;
using System;

namespace Game.GameData
{
	/// <summary>
	/// Component containing data about the value of a topic ID
	/// </summary>
	public class TopicWeightComponent : Onyx.GameDataComponent
	{
		private static TopicWeightComponent s_empty = null;

		public TopicWeightComponent() { }

		/// <summary>
		/// Lazily built shared instance; the inherited InitEmptyComponent runs because none is
		/// overridden here, and Value stays 0.
		/// </summary>
		public static TopicWeightComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new TopicWeightComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		private int m_value = 0;
		public int Value
		{
			get { return m_value; }
			private set { m_value = value; }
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
						// A null JSON value makes .Value throw; an absent key leaves Value at 0.
						Value = jsonReader.ReadAsInt32().Value;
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
