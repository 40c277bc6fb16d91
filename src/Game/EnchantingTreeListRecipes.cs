/*
 * Tree-list entry for one item whose children are the recipes that can modify it. It shows an
 * empty name; when its children load, every recipe is tested against the enchanting manager's
 * target and location, and applicable recipes are added except those blocked by requirements or
 * marked invisible.
 */
using Game.UI;
using Onyx;

namespace Game
{
    // Just a dummy tree list item to hold a list of recipes that can create the items
    public class EnchantingTreeListRecipes : ITreeListContentWithChildren
    {
        public readonly Item ModifyItem;

        public EnchantingTreeListRecipes(Item modifyItem)
        {
            ModifyItem = modifyItem;
        }

        public string GetTreeListDisplayName()
        {
            return string.Empty;
        }

        public void LoadTreeListChildren(Game.UI.UITreeListItem intoItem)
        {
            foreach (var r in CustomGameDataLookup.GetAllRecipes())
            {
                if (r.IsModifiableItem(ModifyItem))
                {
                    Game.GameData.RecipeData.WhyCannotCreate reason;
                    // Checked for a single craft; needs the enchanting manager instance to exist.
                    bool canCreate = r.CanCreate(UISingletonHudWindow<UIEnchantingManager>.Instance.EnchantTarget,
                                                 1,
                                                 UISingletonHudWindow<UIEnchantingManager>.Instance.ForLocation,
                                                 out reason);

                    // Recipes that fail for any other reason are still added as children.
                    if(!canCreate && (reason.Reason == Game.GameData.RecipeData.WhyCannotCreateReason.Requirements ||
                        reason.Reason == Game.GameData.RecipeData.WhyCannotCreateReason.Invisible))
                    {
                        continue;
                    }

                    intoItem.AddChild(r);
                }
            }
        }
    }
}
