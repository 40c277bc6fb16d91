/*
 * Defines a recipe category that supplies its display name, enchant category and skill requirement
 * from a RecipeCategoryComponent and acts as a node in a tree list. When the tree list asks for
 * children, the category walks every known recipe and adds those that belong to it, are visible
 * for the current crafting location and do not modify an existing item. The serializable reference
 * resolves an ID lazily to the category and forwards the same component values, using Empty
 * placeholders when the category or component is missing.
 */
using System;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Onyx;
using UnityEngine;
using Game.UI;

namespace Game.GameData
{
    public class RecipeCategory : GameDataObject, IDisplayName, ITreeListContentWithChildren
    {
        public const string DataTypeID = "f6242cfc-9b60-4d4b-95b6-d54b27c94c9b";
        public const string BundleName = "items";

        public RecipeCategory()
        {
        }

        /// <summary>
        /// Category placeholder, built once on the first Empty read and returned for unresolved
        /// references.
        /// </summary>
        static RecipeCategory s_empty = null;
        public static RecipeCategory Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new RecipeCategory();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public RecipeCategoryComponent RecipeCategoryComponent { get; private set; }

        public EnchantCategory Category { get { return RecipeCategoryComponent.Category; } }

        public int DisplayName { get { return RecipeCategoryComponent.DisplayName; } }

        public string GetDisplayName() { return RecipeCategoryComponent.GetDisplayName(); }

        public string GetDisplayName(Gender gender) { return RecipeCategoryComponent.GetDisplayName(gender); }

        public SkillValue SkillRequirement { get { return RecipeCategoryComponent.SkillRequirement; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // A category without this component gets the shared Empty component, so its display
            // name and requirement can still be read.
            RecipeCategoryComponent = GetComponent(typeof(RecipeCategoryComponent)) as RecipeCategoryComponent;
            if (RecipeCategoryComponent == null)
            {
                RecipeCategoryComponent = Game.GameData.RecipeCategoryComponent.Empty;
            }
        }

        /// <summary>
        /// The same gendered display name is used as the name for every gender passed in.
        /// </summary>
        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        /// <summary>
        /// Tree list rows use the display name without a gender argument.
        /// </summary>
        public string GetTreeListDisplayName()
        {
            return GetDisplayName();
        }

        /// <summary>
        /// Rebuilds the children from the full recipe list each time it is called. It adds recipes
        /// in the order that lookup returns them and skips any that fail ShowRecipeInCategory.
        /// </summary>
        public void LoadTreeListChildren(UITreeListItem intoItem)
        {
            foreach (var recipe in CustomGameDataLookup.GetAllRecipes())
            {
                if (ShowRecipeInCategory(recipe))
                {
                    intoItem.AddChild(recipe);
                }
            }
        }

        /// <summary>
        /// Applies three checks in order, each able to reject the recipe: category match,
        /// visibility, then whether it modifies an item. Only a recipe that passes all three
        /// returns true.
        /// </summary>
        public bool ShowRecipeInCategory(RecipeData recipe)
        {
            // Checked first, so the visibility and modify checks below only run for recipes of
            // this category.
            if (recipe.Category != this)
            {
                return false;
            }

            // Visibility depends on the location currently held by the crafting manager, with null
            // passed as the second argument. A recipe can therefore appear at one crafting
            // location and be hidden at another.
            if (!recipe.IsVisible(UICraftingManager.Instance.ForLocation, null))
            {
                return false;
            }

            // Recipes that modify an existing item are left out of the category listing even when
            // they belong to it and are visible.
            if (recipe.DoesModifyItem())
            {
                return false;
            }
            
            return true;
        }
    }

    [Serializable]
    public class RecipeCategoryReference : GameDataReference
    {
        /// <summary>
        /// Accepted type IDs: just the category's DataTypeID, parsed once.
        /// </summary>
        static private Guid[] s_dataTypeIDs = new[] { new Guid(RecipeCategory.DataTypeID) };

        RecipeCategory m_data;

        public RecipeCategoryReference()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// Lazily resolved category. After the first read, m_data holds the found category or
        /// Empty.
        /// </summary>
        public RecipeCategory Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // No category of this type under ID means Empty is stored. During play the ID is also
            // cleared to Guid.Empty, and outside play mode it stays as saved.
            m_data = ResourceManager.GetGameDataObject(ID) as RecipeCategory;
            if (m_data == null)
            {
                m_data = RecipeCategory.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Resolves the reference the same way as Data if needed, then returns the category's
        /// component.
        /// </summary>
        public RecipeCategoryComponent RecipeCategoryComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.RecipeCategoryComponent;
                }

                AssignReference();
                return m_data.RecipeCategoryComponent;
            }
        }

        public EnchantCategory Category { get { return RecipeCategoryComponent.Category; } }

        public int DisplayName { get { return RecipeCategoryComponent.DisplayName; } }

        public string GetDisplayName() { return RecipeCategoryComponent.GetDisplayName(); }

        public string GetDisplayName(Gender gender) { return RecipeCategoryComponent.GetDisplayName(gender); }

        public SkillValue SkillRequirement { get { return RecipeCategoryComponent.SkillRequirement; } }

    }
}
