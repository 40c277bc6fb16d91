/*
 * Holds a single ChatterEvent record that Parse builds from the "Overrides" key and stops at the
 * object's closing brace. Empty is one shared instance whose Overrides stays null.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class ChatterEventOverridesComponent : GameDataComponent
	{
		
		public ChatterEvent Overrides {get;set;}
		
		static ChatterEventOverridesComponent s_empty;
		public static ChatterEventOverridesComponent Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new ChatterEventOverridesComponent();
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
					if(propertyName.Equals("Overrides"))
					{
						// A new ChatterEvent is created each time the key appears, so a repeated
						// key replaces the earlier record rather than merging into it.
						this.Overrides = new ChatterEvent();
						GameDataStructure.Parse(jsonReader, this.Overrides);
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
