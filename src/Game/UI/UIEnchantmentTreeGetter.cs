/*
 * Builds the enchantment tree for the selected equippable, rebuilding it when the parent item
 * selection changes or a recipe is crafted. Roots come first: mods already on the item other than
 * quality, then the lowest visible recipe of the quality chain. Applicable visible recipes are
 * then attached under the node that provides their prerequisite mod, pass after pass, until no
 * more can be placed. Mod nodes with nothing attached are removed, lines leading to applied nodes
 * are lit, and the tree is repositioned. A dictionary maps each item mod to the node that provides
 * it, so later recipes can find their parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [RequireComponent(typeof(UITree))]
    public class UIEnchantmentTreeGetter : UIParentSelectorListener<Item>
    {
        /// <summary>
        /// An empty or unassigned array accepts every recipe category.
        /// </summary>
        public RecipeCategoryReference[] IncludeCategories;
        public UITree Tree { get; private set; }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Paired with the unsubscribe in OnyxDisable; the manager instance must exist while
            // this component is enabled.
            UISingletonHudWindow<UIEnchantingManager>.Instance.OnRecipeCrafted.Subscribe(OnRecipeCrafted);
        }
        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            UISingletonHudWindow<UIEnchantingManager>.Instance.OnRecipeCrafted.Unsubscribe(OnRecipeCrafted);
        }

        public override void CacheComponents()
        {
            base.CacheComponents();
            Tree = this.GetComponent<UITree>();
        }

        private bool IsIncludedCategory(RecipeCategory category)
        {
            if (IncludeCategories.IsNullOrEmpty())
            {
                return true;
            }
            // A category is included when any reference's Data equals it.
            foreach (var cat in IncludeCategories)
            {
                if (cat.Data == category)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnRecipeCrafted()
        {
            Reload();
        }
        protected override void NotifySelectionChanged(Item selection)
        {
            base.NotifySelectionChanged(selection);
            Reload();
        }

        private void Reload()
        {
            // The old clones are cleared and the tree is populated with zero before any early
            // return, so a selection that isn't an Equippable leaves an empty tree.
            Tree.RemoveAllClones();
            Tree.Populate(0);
            Equippable itemToEnchance = ParentSelector.SelectedObject as Equippable;
            if (itemToEnchance == null)
                return;
            var nodeList = new Dictionary<Game.GameData.ItemModGameData, UITreeNode>();
            var pendingList = new List<Game.GameData.RecipeData>();
            // Records whether the last pass over pendingList placed any recipe.
            bool change = true;
            Game.GameData.ItemModGameData quality = null;
            //get item mods attached to item
            foreach (var mod in itemToEnchance.EquippableGameData.ItemMods)
            {
                //quality is added last to ensure other roots appear first
                if (mod.EnchantCategory == EnchantCategory.Quality)
                {
                    // If the item has several quality mods, the last one in the list is kept.
                    quality = mod;
                    continue;
                }
                CreateNode(mod, null, nodeList); //adding roots on the item
            }

            //add item mods in quality family
            if (!Onyx.DataObject.IsNullOrEmpty(quality))
            {
                // Walks down the quality chain. Each pass finds an included, visible recipe that
                // adds the current mod, then steps to that recipe's prerequisite. For example, Q3
                // is added by R3, which needs Q2, and Q2 is added by R2, which needs nothing. Pass
                // one sets data to Q2 and recipeD to R3. Pass two sets data to empty and recipeD
                // to R2, and R2 becomes the root. When several recipes match in one pass, the last
                // one in lookup order wins.
                var data = quality;
                RecipeData recipeD = null;
                bool found;
                do
                {
                    found = false; //while loop because we can have multiple qualities stacked together. We add the lowest quality of the stack
                    foreach (var recipe in CustomGameDataLookup.GetAllRecipes())
                    {
                        if (recipe.ItemModsToAdd.Contains(data) && IsIncludedCategory(recipe.Category) && recipe.IsVisible(UISingletonHudWindow<UIEnchantingManager>.Instance.ForLocation, itemToEnchance))
                        {
                            data = recipe.PrerequisiteItemMod;
                            recipeD = recipe;
                            found = true;
                        }
                    }
                } while (found && !Onyx.DataObject.IsNullOrEmpty(data));

                if (!Onyx.DataObject.IsNullOrEmpty(recipeD))
                {
                    // Through CreateNode, the root recipe registers every mod it adds, so higher
                    // quality recipes can attach beneath it.
                    CreateNode(recipeD, null, nodeList); //recipe node becomes root
                }
                else
                {
                    // Reached only when no recipe added the quality mod, in which case data is
                    // still the quality mod itself.
                    CreateNode(data, null, nodeList); //add ItemMod node as root if it has no recipe data
                }
            }

            //gather applicable recipes for item
            foreach (var recipe in itemToEnchance.EquippableGameData.ApplicableRecipes)
            {
                if (IsIncludedCategory(recipe.Category) && recipe.IsVisible(UISingletonHudWindow<UIEnchantingManager>.Instance.ForLocation, itemToEnchance))
                {
                    pendingList.Add(recipe);
                }
            }

            //checks for recipes connected to a node in the tree (nested loop)
            while (pendingList.Count > 0 && change != false)
            {
                change = false;
                for (int i = 0; i < pendingList.Count; i++)
                {
                    var recipeData = pendingList[i];
                    if (Onyx.DataObject.IsNullOrEmpty(recipeData.PrerequisiteItemMod))
                    {
                        // RemoveAt(i--) keeps the index on the element that shifted into slot i.
                        pendingList.RemoveAt(i--);
                        change = true;
                        CreateNode(recipeData, null, nodeList);
                    }
                    else
                    {
                        UITreeNode tempNode = null;
                        if (nodeList.TryGetValue(recipeData.PrerequisiteItemMod, out tempNode))
                        {
                            pendingList.RemoveAt(i--);
                            change = true;
                            CreateNode(recipeData, tempNode, nodeList);
                        }
                    }
                }
            }

            //singular nodes that dangle off the side with no connection to the tree are removed     

            var nodesToRemove = new List<UITreeNode>();
            foreach (var cTransform in Tree.ActiveChildren)
            {
                var node = cTransform.GetComponent<UIEnchantmentTreeNode>();
                // Only recipes hang beneath mod nodes, so a mod node without children is removed;
                // recipe nodes are kept even without children.
                if (node.SelectedObject is Game.GameData.ItemModGameData && node.Node.ChildCount == 0)
                {
                    nodesToRemove.Add(node.Node);
                    continue;
                }
                //color the active lines between using/already applied  nodes
                foreach (var ucTransform in node.Node.Lines.ActiveChildren)
                {
                    var line = ucTransform.GetComponent<UITreeLine>();
                    UIEnchantmentTreeNode childNode = line.Child.gameObject.GetComponent<UIEnchantmentTreeNode>();
                    // The line toward a child is lit when that child is already applied; the first
                    // operand uses Unity's object-to-bool check.
                    if (childNode && childNode.AlreadyHasEnchantment)
                    {
                        line.ActiveLine.SetActive(true);
                        line.DeactiveLine.SetActive(false);
                    }
                }
            }
            // Nodes are removed after the loop so ActiveChildren isn't changed while it is
            // enumerated.
            foreach (var nodeToRemove in nodesToRemove)
            {
                Tree.RemoveNode(nodeToRemove);
            }
            Tree.Reposition();
        }

        private UIEnchantmentTreeNode CreateNode(Game.GameData.RecipeData key, UITreeNode parent, Dictionary<Game.GameData.ItemModGameData, UITreeNode> nodeList)
        {
            // Roots go in row 0 and each child goes one row below its parent.
            int row = (parent == null) ? 0 : parent.Row + 1;
            var uiTreeNode = Tree.AddNode(parent, row);
            foreach (var itemMod in key.ItemModsToAdd)
            {
                // Every mod the recipe adds points to this node, replacing any earlier entry for
                // the same mod.
                nodeList[itemMod] = uiTreeNode;
            }
            var node = uiTreeNode.GetComponent<UIEnchantmentTreeNode>();
            // The node's applied flag is reset and its components recached before the object is
            // assigned, because the setter's refresh depends on them.
            node.ResetData();
            node.SelectedObject = key;
            return node;
        }
        private UIEnchantmentTreeNode CreateNode(Game.GameData.ItemModGameData key, UITreeNode parent, Dictionary<Game.GameData.ItemModGameData, UITreeNode> nodeList)
        {
            int row = (parent == null) ? 0 : parent.Row + 1;
            var uiTreeNode = Tree.AddNode(parent, row);
            nodeList[key] = uiTreeNode;
            var node = uiTreeNode.GetComponent<UIEnchantmentTreeNode>();
            node.ResetData();
            node.SelectedObject = key;
            return node;
        }
    }
}
