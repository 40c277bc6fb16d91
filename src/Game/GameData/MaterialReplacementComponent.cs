/*
 * Holds a material name and five flags for replacing or searching, read from one JSON object, plus
 * a lazily built, shared Empty instance. The class does not override InitEmptyComponent, and its
 * setters are private. So Empty keeps the language defaults: a null Material and every flag false.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class MaterialReplacementComponent : GameDataComponent
	{
		private static MaterialReplacementComponent s_empty;

		

		public static MaterialReplacementComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new MaterialReplacementComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public String Material { get; private set; }

		public Boolean ReplaceColor { get; private set; }

		public Boolean ReplaceNormal { get; private set; }

		public Boolean ReplaceEmissive { get; private set; }

		public Boolean ReplaceTint { get; private set; }

		public Boolean SearchSkeleton { get; private set; }


	

		/// <summary>
		/// Each flag goes through Boolean.Parse on the value's text. That accepts true or false in
		/// any letter case and throws on null or on anything else. A property missing from the JSON
		/// leaves its value unchanged.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					var propertyName = jsonReader.Value as string;
					if (propertyName.Equals("Material"))
					{
						Material = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("ReplaceColor"))
					{
						ReplaceColor = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("ReplaceNormal"))
					{
						ReplaceNormal = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("ReplaceEmissive"))
					{
						ReplaceEmissive = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("ReplaceTint"))
					{
						ReplaceTint = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("SearchSkeleton"))
					{
						SearchSkeleton = Boolean.Parse(jsonReader.ReadAsString());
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
