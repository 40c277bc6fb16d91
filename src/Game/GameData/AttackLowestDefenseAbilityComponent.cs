/*
 * Holds a pair of defense types, an original one and one to change it to, which Parse reads from
 * the JSON object; it has no forwarding properties.
 */
namespace Game.GameData
{
	using System;
	using Newtonsoft.Json;
	using Onyx;
	
	public class AttackLowestDefenseAbilityComponent : GameDataComponent
	{
		public AttackLowestDefenseAbilityComponent()
		{
		}
	
		private static AttackLowestDefenseAbilityComponent s_empty;
		public static AttackLowestDefenseAbilityComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AttackLowestDefenseAbilityComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
	
		public DefenseType OriginalDefenseType { get; private set; }
		public DefenseType ChangeToDefenseType { get; private set; }
	
		/// <summary>
		/// Reads until the first EndObject. Each value must be a DefenseType member name
		/// (case-sensitive) or numeric text, or Enum.Parse throws; an absent property keeps the
		/// enum's zero value.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string sProperty = jsonReader.Value as string;
					if (sProperty.Equals("OriginalDefenseType"))
					{
						OriginalDefenseType = (DefenseType)System.Enum.Parse(typeof(DefenseType), jsonReader.ReadAsString());
					}
					else if (sProperty.Equals("ChangeToDefenseType"))
					{
						ChangeToDefenseType = (DefenseType)System.Enum.Parse(typeof(DefenseType), jsonReader.ReadAsString());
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
