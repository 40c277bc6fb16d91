using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.GameData
{
	/// <summary>
	/// A game data component that encapsulates the data for doing crafting
	/// </summary>
	public class RecipeComponent : GameDataComponent
	{
		private static RecipeComponent s_empty;
		public RecipeComponent() { }

		public static RecipeComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new RecipeComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		#region Properties (13) 

		public int DisplayName { get; private set; }

		public StringTableType DisplayNameStringTable
		{
			get { return StringTableType.Recipes; }
		}

		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.Recipes,
				  DisplayName);
		}

		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Recipes,
				  DisplayName, gender);
		}

		/// <summary>
		/// The location required to be able to create the recipe
		/// </summary>
		public CraftingLocation CraftingLocation { get; private set; }

		/// <summary>
		/// The category of recipe used for sorting
		/// </summary>
		public RecipeCategory Category { get; private set; }

		/// <summary>
		/// The id of the category for this recipe
		/// </summary>
		public Guid CategoryID { get; private set; }

		/// <summary>
		/// The conditions necessary to determine whether a recipe should be seen
		/// </summary>
		public ConditionalExpression VisibilityConditions { get; private set; }

		/// <summary>
		/// The conditions necessary to be able to craft an enabled recipe
		/// </summary>
		public ConditionalExpression CreationConditions { get; private set; }

		/// <summary>
		/// The base gold cost for this recipe
		/// </summary>
		public int Cost { get; private set; }

		/// <summary>
		/// The additional cost of this recipe based on the value of the ingredients * by this multiplier
		/// </summary>
		public float CostByValueMultiplier { get; private set; }

		/// <summary>
		/// If true, two handed weapons will require double the amount of 
		/// ingredients of a one handed weapon
		/// </summary>
		public bool Double2HIngredientCost
		{ get; private set; }

		/// <summary>
		/// If true, the player has the ability to modify all weapons
		/// </summary>
		public bool CanModifyWeapons { get; private set; }

		/// <summary>
		/// If true, the player has the ability to modify all armor
		/// </summary>
		public bool CanModifyArmor { get; private set; }

		/// <summary>
		/// If true, the player has the ability to modify all shields
		/// </summary>
		public bool CanModifyShields { get; private set; }

		/// <summary>
		/// List of items that can be modified by this recipe
		/// </summary>
		public List<EquippableGameData> CanModifySpecificItems { get; private set; }

		public List<Guid> CanModifySpecificItemsIDs { get; private set; }

		/// <summary>
		/// The ingredients required to craft an item from this recipe
		/// </summary>
		public RecipeIngredient[] Ingredients { get; set; }

		/// <summary>
		/// The output of this recipe
		/// </summary>
		public RecipeProduct[] Output { get; set; }

		/// <summary>
		/// The id of an item mod that the player must already have in order to learn
		/// this item
		/// </summary>
		public ItemModGameData PrerequisiteItemMod { get; private set; }

		public Guid PrerequisiteItemModID { get; private set; }

		/// <summary>
		/// Item mods that will be added to an item
		/// </summary>
		public List<ItemModGameData> ItemModsToAdd { get; private set; }

		public List<Guid> ItemModsToAddIDs { get; private set; }

		/// <summary>
		/// Item mods that will be removed from an item
		/// </summary>
		public List<ItemModGameData> ItemModsToRemove { get; private set; }

		public List<Guid> ItemModsToRemoveIDs { get; private set; }

		#endregion Properties 

		#region Methods (3) 

		// Public Methods (1) 

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			Category = gameDataManager.GetGameDataObject(CategoryID) as RecipeCategory;
			if (Category == null)
			{
				Category = RecipeCategory.Empty;
			}

			PrerequisiteItemMod = gameDataManager.GetGameDataObject(PrerequisiteItemModID) as ItemModGameData;
			if (PrerequisiteItemMod == null)
			{
				PrerequisiteItemMod = ItemModGameData.Empty;
			}

			if (Ingredients == null)
			{ Ingredients = new RecipeIngredient[0]; }

			for (int i = 0; i < Ingredients.Length; ++i)
			{
				Ingredients[i].UpdateReferences(gameDataManager);
			}

			if (Output == null)
			{ Output = new RecipeProduct[0]; }

			for (int i = 0; i < Output.Length; ++i)
			{
				Output[i].UpdateReferences(gameDataManager);
			}

			CanModifySpecificItems = new List<EquippableGameData>();
			if (CanModifySpecificItemsIDs != null)
			{
				for (int i = 0; i < CanModifySpecificItemsIDs.Count; ++i)
				{
					if (CanModifySpecificItemsIDs[i] != Guid.Empty)
					{
						EquippableGameData gameData = gameDataManager.GetGameDataObject(CanModifySpecificItemsIDs[i]) as EquippableGameData;
						if (gameData != null)
						{
							CanModifySpecificItems.Add(gameData);
						}
						else
						{
							CanModifySpecificItems.Add(EquippableGameData.Empty);
						}
					}
					else
					{
						CanModifySpecificItems.Add(EquippableGameData.Empty);
					}
				}
			}

			ItemModsToAdd = new List<ItemModGameData>();
			if (ItemModsToAddIDs != null)
			{
				for (int i = 0; i < ItemModsToAddIDs.Count; ++i)
				{
					if (ItemModsToAddIDs[i] != Guid.Empty)
					{
						ItemModGameData gameData = gameDataManager.GetGameDataObject(ItemModsToAddIDs[i]) as ItemModGameData;
						if (gameData != null)
						{
							ItemModsToAdd.Add(gameData);
						}
						else
						{
							ItemModsToAdd.Add(ItemModGameData.Empty);
						}
					}
					else
					{
						ItemModsToAdd.Add(ItemModGameData.Empty);
					}
				}
			}

			ItemModsToRemove = new List<ItemModGameData>();
			if (ItemModsToRemoveIDs != null)
			{
				for (int i = 0; i < ItemModsToRemoveIDs.Count; ++i)
				{
					if (ItemModsToRemoveIDs[i] != Guid.Empty)
					{
						ItemModGameData gameData = gameDataManager.GetGameDataObject(ItemModsToRemoveIDs[i]) as ItemModGameData;
						if (gameData != null)
						{
							ItemModsToRemove.Add(gameData);
						}
						else
						{
							ItemModsToRemove.Add(ItemModGameData.Empty);
						}
					}
					else
					{
						ItemModsToRemove.Add(ItemModGameData.Empty);
					}
				}
			}
		}

		// Protected Methods (1) 

		protected override void InitEmptyComponent()
		{
			Category = RecipeCategory.Empty;
			PrerequisiteItemMod = ItemModGameData.Empty;
			Ingredients = new RecipeIngredient[0];
			Output = new RecipeProduct[0];
			CanModifySpecificItems = new List<EquippableGameData>();
			ItemModsToAdd = new List<ItemModGameData>();
			ItemModsToRemove = new List<ItemModGameData>();

			DisplayName = -1;
		}

		// Public Methods (1) 

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string name = jsonReader.Value as string;
					if (name.Equals("DisplayName"))
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					if (name.Equals("CraftingLocation"))
					{
						CraftingLocation = (CraftingLocation)Enum.Parse(typeof(CraftingLocation), jsonReader.ReadAsString());
					}
					else if (name.Equals("CategoryID"))
					{
						CategoryID = new Guid(jsonReader.ReadAsString());
					}
					else if (name.Equals("VisibilityConditions"))
					{
						this.VisibilityConditions = ParseConditional(jsonReader);
					}
					else if (name.Equals("CreationConditions"))
					{
						this.CreationConditions = ParseConditional(jsonReader);
					}
					else if (name.Equals("Cost"))
					{
						this.Cost = jsonReader.ReadAsInt32().Value;
					}
					else if (name.Equals("CostByValueMultiplier"))
					{
						this.CostByValueMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (name.Equals("Double2HIngredientCost"))
					{
						this.Double2HIngredientCost = bool.Parse(jsonReader.ReadAsString());
					}
					else if (name.Equals("CanModifyWeapons"))
					{
						this.CanModifyWeapons = bool.Parse(jsonReader.ReadAsString());
					}
					else if (name.Equals("CanModifyArmor"))
					{
						this.CanModifyArmor = bool.Parse(jsonReader.ReadAsString());
					}
					else if (name.Equals("CanModifyShields"))
					{
						this.CanModifyShields = bool.Parse(jsonReader.ReadAsString());
					}
					else if (name.Equals("CanModifySpecificItemsIDs"))
					{
						this.CanModifySpecificItemsIDs = ParseGuidArray(jsonReader);
					}
					else if (name.Equals("Ingredients"))
					{
						this.Ingredients = ParseArray<RecipeIngredient>(jsonReader);
					}
					else if (name.Equals("Output"))
					{
						this.Output = ParseArray<RecipeProduct>(jsonReader);
					}
					else if (name.Equals("PrerequisiteItemModID"))
					{
						PrerequisiteItemModID = new Guid(jsonReader.ReadAsString());
					}
					else if (name.Equals("ItemModsToAddIDs"))
					{
						this.ItemModsToAddIDs = ParseGuidArray(jsonReader);
					}
					else if (name.Equals("ItemModsToRemoveIDs"))
					{
						this.ItemModsToRemoveIDs = ParseGuidArray(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion Methods 
	}
}
