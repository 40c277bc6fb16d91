/*
 * Holds a probability weight with a minimum and a maximum duration, read from JSON by Parse. The
 * values are stored exactly as read, with no ordering between MinDuration and MaxDuration and no
 * range on Probability.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class RandomDuration : GameDataStructure
	{
		public RandomDuration()
		{
		}
		
		#region Properties
		public int Probability
		{
			get; private set;
		}
		public float MinDuration
		{
			get; private set;
		}
		public float MaxDuration
		{
			get; private set;
		}
		#endregion

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("Probability"))
					{
						// The cast from int? throws InvalidOperationException if the JSON value is
						// null.
						Probability=(int)jsonReader.ReadAsInt32();
					}
					else if(propertyName.Equals("MinDuration"))
					{
						MinDuration=(float)jsonReader.ReadAsDecimal();
					}
					else if(propertyName.Equals("MaxDuration"))
					{
						MaxDuration=(float)jsonReader.ReadAsDecimal();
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
