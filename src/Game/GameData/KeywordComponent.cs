/*
 * Holds the text and icons for a keyword: four string-table indexes, each with the table it
 * belongs to and a pair of lookup methods, plus two icon strings. Parse fills every field from one
 * JSON object, and there are no references to resolve. Empty is a shared placeholder whose four
 * indexes are -1.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
using Onyx;

namespace Game.GameData
{
	public class KeywordComponent : GameDataComponent
	{
		private static KeywordComponent s_empty;
		public static KeywordComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new KeywordComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		/// <summary>
		/// GuiDisplayString and OverridePluralEffect are looked up in the Gui table, while
		/// AbilitiesDisplayString and Description use the Abilities table. Each matching
		/// StringTable property reports the same table its getters use.
		/// </summary>
		public int GuiDisplayString { get; private set; }
		public StringTableType GuiDisplayStringStringTable { get { return StringTableType.Gui; } }
		public string GetGuiDisplayString()
		{
			return StringTableManager.GetText(StringTableType.Gui, GuiDisplayString);
		}
		/// <summary>
		/// The gender overloads pass the gender through to the lookup; the index and the table are
		/// the same as in the plain overload.
		/// </summary>
		public string GetGuiDisplayString(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, GuiDisplayString, gender);
		}
		public int AbilitiesDisplayString { get; private set; }
		public StringTableType AbilitiesDisplayStringStringTable { get { return StringTableType.Abilities; } }
		public string GetAbilitiesDisplayString()
		{
			return StringTableManager.GetText(StringTableType.Abilities, AbilitiesDisplayString);
		}
		public string GetAbilitiesDisplayString(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Abilities, AbilitiesDisplayString, gender);
		}
		public int Description { get; private set; }
		public StringTableType DescriptionStringTable { get { return StringTableType.Abilities; } }
		public string GetDescription()
		{
			return StringTableManager.GetText(StringTableType.Abilities, Description);
		}
		public string GetDescription(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Abilities, Description, gender);
		}
		public int OverridePluralEffect { get; private set; }
		public StringTableType OverridePluralEffectStringTable { get { return StringTableType.Gui; } }
		public string GetOverridePluralEffect()
		{
			return StringTableManager.GetText(StringTableType.Gui, OverridePluralEffect);
		}
		public string GetOverridePluralEffect(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, OverridePluralEffect, gender);
		}
		/// <summary>
		/// The icon strings are stored exactly as read and are not resolved or checked here.
		/// </summary>
		public string Icon { get; private set; }
		public string TintableIcon { get; private set; }
		/// <summary>
		/// Sets all four indexes to -1 rather than 0 for the shared Empty instance; Icon and
		/// TintableIcon are left unassigned.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			GuiDisplayString = -1;
			AbilitiesDisplayString = -1;
			Description = -1;
			OverridePluralEffect = -1;
		}
		/// <summary>
		/// Returns at the first EndObject token and passes over unknown property names. The index
		/// reads use ReadAsInt32().Value, which throws InvalidOperationException on a JSON null.
		/// </summary>
		public override void Parse (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("GuiDisplayString"))
					{
						GuiDisplayString = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("AbilitiesDisplayString"))
					{
						AbilitiesDisplayString = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("Description"))
					{
						Description = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("OverridePluralEffect"))
					{
						OverridePluralEffect = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("Icon"))
					{
						Icon = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("TintableIcon"))
					{
						TintableIcon = jsonReader.ReadAsString();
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
