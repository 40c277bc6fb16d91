/*
 * Holds a magic school's Gui string id and a GrimoireNugget string, both read from one JSON
 * object, with a shared, lazily built Empty instance. Parse fills both properties. GetDisplayName
 * looks the id up in the Gui string table, with or without a gender.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class MagicSchoolComponent : GameDataComponent
	{
		private static MagicSchoolComponent s_empty;

		

		public static MagicSchoolComponent Empty
		{
			get
			{
				// The instance is built on first access and reused after that. InitEmptyComponent
				// runs once on it, so its DisplayName is -1 rather than 0.
				if (s_empty == null)
				{
					s_empty = new MagicSchoolComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public int DisplayName { get; private set; }


		public StringTableType DisplayNameStringTable
		{
			get { return StringTableType.Gui; }
		}

		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayName);
		}

		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
		}

		public System.String GrimoireNugget { get; private set; }

		protected override void InitEmptyComponent()
		{
			DisplayName = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					var propertyName = jsonReader.Value as string;
					if (propertyName.Equals("DisplayName"))
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("GrimoireNugget"))
					{
						GrimoireNugget = jsonReader.ReadAsString();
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
