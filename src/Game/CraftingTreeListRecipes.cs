/*
 * Supplies the crafting tree's top level: it loads every RecipeCategory once at construction and
 * adds as children only categories in which ShowRecipeInCategory accepts at least one recipe.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Converters;
using Onyx;
using Game.GameData;

namespace Game
{
	public class CraftingTreeListRecipes : ITreeListContentWithChildren
	{
		// Private Fields
		private List<RecipeCategory> m_allCategories;
		
		// public interfaces
		public CraftingTreeListRecipes()
		{
			m_allCategories = new List<RecipeCategory>();
			ResourceManager.GetGameDataObjects(m_allCategories);			
		}
		
		public string GetTreeListDisplayName()
		{
			return string.Empty;
		}
		
		public void LoadTreeListChildren(UI.UITreeListItem intoItem)
		{
			foreach (RecipeCategory category in m_allCategories)
			{
				// Any stops at the first accepted recipe; a category with none is left out.
				var hasRecipesToShow = CustomGameDataLookup.GetAllRecipes().Any(category.ShowRecipeInCategory);
				if (!hasRecipesToShow)
				{
					continue;
				}
				
				intoItem.AddChild(category);
			}
		}
	}
	
	
}
