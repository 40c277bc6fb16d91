using Onyx;
using System;
using System.Linq;

using Newtonsoft.Json;

namespace Game.GameData
{
	/// <summary>
	/// General purpose component for the name and description of a generic talent
	/// </summary>
	public class GenericTalentComponent : GameDataComponent
	{
		////////////////////////////////////////
		// empty field and the default method //
		////////////////////////////////////////

		private static GenericTalentComponent s_empty = null;

		/// <summary>
		/// [NOTINEDITOR][READONLY]
		/// Returns an empty version of this component. (Note that the get method creates the empty instance
		/// if it doesn't exist)
		/// </summary>
		public static GenericTalentComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new GenericTalentComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Cosntructor that doesn't do anything.  Breaking this out allows us to make a 'default' component
		/// </summary>
		public GenericTalentComponent()
			: base()
		{
		}

		//////////////////////////////
		// Localized String Members //
		//////////////////////////////

		/// <summary>
		/// [READONLY] Reference to the base text for my name.
		/// StringTable is AbilityText
		/// </summary>
		public int DisplayName { get; private set; }

		/// <summary>
		/// [NOTINEDITOR] What are we looking this up under?
		/// </summary>
		public StringTableType DisplayNameStringTable
		{
			get
			{
				return StringTableType.Abilities;
			}
		}

		/// <summary>
		/// Get my display name String
		/// </summary>
		/// <returns></returns>
		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.Abilities, DisplayName);
		}

		/// <summary>
		/// Get my display name String, with gender
		/// </summary>
		/// <param name="gender"></param>
		/// <returns></returns>
		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Abilities, DisplayName, gender);
		}

		/// <summary>
		/// [READONLY] Reference to the base text for my description.
		/// StringTable is AbilityText
		/// </summary>
		public int Description { get; private set; }

		/// <summary>
		/// [NOTINEDITOR] What are we looking this up under?
		/// </summary>
		public StringTableType DescriptionStringTable
		{
			get
			{
				return StringTableType.Abilities;
			}
		}

		/// <summary>
		/// Get my description String
		/// </summary>
		/// <returns></returns>
		public string GetDescription()
		{
			return StringTableManager.GetText(StringTableType.Abilities, Description);
		}

		/// <summary>
		/// Get my description String, with gender
		/// </summary>
		/// <param name="gender"></param>
		/// <returns></returns>
		public string GetDescription(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Abilities, Description, gender);
		}

		/// <summary>
		/// My icon on the UI.
		/// </summary>
		public string Icon { get; private set; }

		/// <summary>
		/// The category of this talent
		/// </summary>
		public TalentCategory Category { get; private set; }

		/// <summary>
		/// Pairs of existing abilities and mods that will be applied to those abilties.
		/// </summary>
		public AbilityModPairStructure[] AbilityMods { get; set; }

		/// <summary>
		/// Once all my data is parsed, call this component's update references method
		/// </summary>
		/// <param name="gameDataManager">the provider to look up what I need</param>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			if (AbilityMods == null)
			{
				AbilityMods = new AbilityModPairStructure[0];
			}
			for (int i = 0; i < AbilityMods.Length; i++)
			{
				AbilityMods[i].UpdateReferences(gameDataManager);
			}
		}

		/// <summary>
		/// Called from Empty method to initialize our empty instance without recursion
		/// </summary>
		protected override void InitEmptyComponent()
		{
			AbilityMods = new AbilityModPairStructure[0];
			DisplayName = -1;
			Description = -1;
		}

		/// <summary>
		/// Parse this component from the stream.
		/// </summary>
		/// <param name="jsonReader">The stream that we are constructed from.</param>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("DisplayName"))
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("Description"))
					{
						Description = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("Icon"))
					{
						Icon = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("Category"))
					{
						Category = (TalentCategory)Enum.Parse(typeof(TalentCategory), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("AbilityMods"))
					{
						AbilityMods = GameDataObject.ParseArray<AbilityModPairStructure>(jsonReader);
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
