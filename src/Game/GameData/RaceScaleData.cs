/*
 * Stores per-race scale factors, one for male characters and one for female characters, read from
 * JSON by Parse.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class RaceScaleData : GameDataStructure
	{
		public RaceScaleData()
		{
		}
		
		#region Properties
		public Race Race
		{
			get; private set;
		}
		public float MaleScale
		{
			get; private set;
		}
		public float FemaleScale
		{
			get; private set;
		}
		#endregion

		/// <summary>
		/// Loops until the EndObject of the current object; a single-token value under an unlisted
		/// key is stepped over by the next Read.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("Race"))
					{
						Race=(Race)Enum.Parse(typeof(Race), jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("MaleScale"))
					{
						// No bounds are applied, so zero or negative scales are kept as given
						// after the decimal is narrowed to float.
						MaleScale=(float)jsonReader.ReadAsDecimal();
					}
					else if(propertyName.Equals("FemaleScale"))
					{
						FemaleScale=(float)jsonReader.ReadAsDecimal();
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
