/*
 * Holds one integer, NumberOfCopies, read from a JSON object. It also has a lazily built, shared
 * Empty instance whose count stays 0.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class MirrorAbilityComponent : GameDataComponent
	{
		private static MirrorAbilityComponent s_empty;

		

		public static MirrorAbilityComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new MirrorAbilityComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public Int32 NumberOfCopies { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					var propertyName = jsonReader.Value as string;
					if (propertyName.Equals("NumberOfCopies"))
					{
						// ReadAsInt32().Value throws when the JSON value is null, so the property
						// must be a number whenever it is present.
						NumberOfCopies = jsonReader.ReadAsInt32().Value;
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		
	}
}
