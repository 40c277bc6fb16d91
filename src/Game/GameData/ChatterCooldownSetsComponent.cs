/*
 * Holds one array of chatter cooldown sets that Parse reads from the "CooldownSets" key. Other
 * keys are passed over, and reading stops at the object's closing brace. Empty is a single shared
 * instance, created on first access, whose array stays null until something assigns it.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class ChatterCooldownSetsComponent : GameDataComponent
	{
		
		public ChatterCooldownSet[]	CooldownSets {get;set;}
		
		static ChatterCooldownSetsComponent s_empty;
		public static ChatterCooldownSetsComponent Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new ChatterCooldownSetsComponent();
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
					if(propertyName.Equals("CooldownSets"))
					{
						this.CooldownSets = GameDataObject.ParseArray<ChatterCooldownSet>(jsonReader);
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
