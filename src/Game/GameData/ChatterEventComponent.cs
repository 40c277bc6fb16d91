/*
 * Holds a list of chatter events plus two numeric thresholds, all read by Parse from one JSON
 * object until its closing brace. Empty is a single lazily created shared instance, and its array
 * and thresholds keep their defaults of null and 0.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class ChatterEventComponent : GameDataComponent
	{
		
		public ChatterEvent[]	ChatterEvents {get;set;}
		public int	SelectHumorThreshold {get;private set;}
		public float	IdleTimeThreshold {get;private set;}
		
		static ChatterEventComponent s_empty;
		public static ChatterEventComponent Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new ChatterEventComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if(propertyName.Equals("ChatterEvents"))
					{
						this.ChatterEvents = GameDataObject.ParseArray<ChatterEvent>(jsonReader);
					}
					else if(propertyName.Equals("SelectHumorThreshold"))
					{
						// A JSON null here throws on .Value instead of leaving the default.
						this.SelectHumorThreshold = jsonReader.ReadAsInt32().Value;
					}
					else if(propertyName.Equals("IdleTimeThreshold"))
					{
						// Read as decimal and narrowed to float, so a value such as 2.3 is stored
						// as the nearest float.
						this.IdleTimeThreshold = (float)jsonReader.ReadAsDecimal().Value;
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
