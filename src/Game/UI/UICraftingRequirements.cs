/*
 * Builds the requirement list for the selected recipe: one cloned UICraftingRequirement per
 * ingredient plus a separate currency widget that is shown only for a non-zero cost. Selection
 * changes rebuild the list through LoadRequirements, while ReloadRequirements refreshes the
 * widgets already shown without rebuilding them.
 */
using Onyx;
using Game.GameData;

namespace Game.UI
{
    public class UICraftingRequirements : UIParentSelectorListenerPopulator<RecipeData>
    {
        public TMPro.TextMeshPro RequiresLabel;
        public UICraftingRequirement CurrencyReq;

        /// <summary>
        /// Used for a null recipe: hides the currency widget and label and passes zero to Populate.
        /// </summary>
        private void Clear()
        {
            CurrencyReq.gameObject.SetActive(false);
            if(RequiresLabel != null)
                RequiresLabel.gameObject.SetActive(false);
            Populate(0);
        }

        protected override void NotifySelectionChanged(RecipeData selection)
        {
            base.NotifySelectionChanged(selection);

            LoadRequirements(selection);
        }

        public void LoadRequirements(RecipeData recipe)
        {
            // Init runs before any clone is activated, on every load.
            Init();

            // Emptry Callback
            if (recipe == null)
            {
                Clear();
                return;
            }
            
            if(RequiresLabel != null)
                RequiresLabel.gameObject.SetActive(true);

            // Populate Ingredients
            int i = 0;
            for (; i < recipe.Ingredients.Length; i++)
            {
                var req = ActivateClone<UICraftingRequirement>(i);
                req.LoadIngredient(recipe.Ingredients[i]);
            }
            // i ends equal to the ingredient count and is passed to Populate, as Clear passes 0.
            Populate(i);

            // Populate Currency
            OnyxInt cost = recipe.GetCost(UISingletonHudWindow<UIEnchantingManager>.Instance != null ? UISingletonHudWindow<UIEnchantingManager>.Instance.EnchantTarget : null);
            // The cost depends on the enchant target, which is null when no enchanting manager
            // exists; a zero cost hides the currency widget.
            if (cost != 0)
            {
                CurrencyReq.LoadCurrency(cost);
                CurrencyReq.gameObject.SetActive(true);
            }
            else
            {
                CurrencyReq.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Each active child is expected to carry a UICraftingRequirement; the currency widget is
        /// refreshed even while hidden.
        /// </summary>
        public void ReloadRequirements()
        {
            // Reload everything in the Ingredients
            foreach (var c in this.ActiveChildren)
            {
                UICraftingRequirement crafReq = c.GetComponent<UICraftingRequirement>();
                crafReq.ReloadIngredient();
            }
            
            // Reload Currency
            CurrencyReq.ReloadCurrency();
        }
    }
}
