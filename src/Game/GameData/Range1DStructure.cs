/*
 * Holds a Min and a Max read from JSON and converts implicitly to a Range1D. On each call,
 * GetNormalized builds a new Range1D from the current Min and Max and delegates to that type's
 * GetNormalized.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class Range1DStructure : GameDataStructure
	{
		public Range1DStructure()
		{
		}

		#region Properties
		public float Min
		{
			get; private set;
		}

		public float Max
		{
			get; private set;
		}
		#endregion
		
		public float GetNormalized(float value) { return ((Range1D)this).GetNormalized(value); }

		public static implicit operator Range1D(Range1DStructure structure)
		{
			// For Min 2 and Max 6 this returns new Range1D(2, 6); the structure's own values are
			// left unchanged.
			return new Range1D(structure.Min, structure.Max);
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("Min"))
					{
						Min=(float)jsonReader.ReadAsDecimal();
					}
					else if(propertyName.Equals("Max"))
					{
						Max=(float)jsonReader.ReadAsDecimal();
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
