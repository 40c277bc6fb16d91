/*
 * Shows one requirement of the selected recipe, either an ingredient item or a money cost, with
 * the amount needed and whether the party can cover it. LoadIngredient or LoadCurrency stores
 * which kind the widget is, and Reload picks the matching refresh by whether an ingredient has
 * been stored. Needed amounts are scaled by the crafting window's recipe amount, and ingredient
 * amounts also by the recipe's cost multiplier for the current enchant target. While enabled, the
 * widget listens to the parent crafting window's crafted event so its counts refresh after each
 * craft.
 */
using Onyx;
using Game.GameData;

namespace Game.UI
{
    /// <summary>
    /// Displays a single crafting requirement, can be an item or gold cost
    /// </summary>
    public class UICraftingRequirement : UIParentSelectorListener<RecipeData>
    {
        public UISprite FrameSprite;
        public UISprite IconSprite;
        public TMPro.TextMeshPro QuantityLabel;
        public UnityEngine.Color ValidColor = UnityEngine.Color.black;
        public UnityEngine.Color InvalidColor;

        private RecipeIngredient m_ingredient;
        private OnyxInt m_cost;

        private UITooltipContentTrigger m_tooltipTrigger;

        // To identify if we are in the enchanting window.
        private ICraftingWindow m_parentWindow;

        /// <summary>
        /// The parent window is looked up once here; a tooltip trigger is only added when
        /// FrameSprite is assigned, so widgets without a frame never get a tooltip.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_parentWindow = GetComponentInParent<ICraftingWindow>();
            if(FrameSprite != null)
            {
                m_tooltipTrigger = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(FrameSprite.gameObject);
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // need to update currency costs if we are in the enchanting window & have enchanted an item.
            if (m_parentWindow != null)
            {
                // Subscribing here and unsubscribing in OnyxDisable keeps disabled widgets from
                // refreshing on crafts.
                m_parentWindow.OnRecipeCrafted.Subscribe(Reload);
            }

            Reload();
        }
        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            if (m_parentWindow != null)
            {
                m_parentWindow.OnRecipeCrafted.Unsubscribe(Reload);
            }
        }

        /// <summary>
        /// Nothing in this code clears m_ingredient, so once LoadIngredient has run the widget
        /// stays in ingredient mode; until then, including the Reload at enable, the currency path
        /// runs.
        /// </summary>
        public void Reload()
        {
            // Reload Ingredient if the parent selection is an item (Normal Crafting)
            if (m_ingredient != null)
            {
                ReloadIngredient();
            }
            // Reload Currency if the parent selection is not an item (Enchanting which has recipe and currency type as the parent)
            else
            {
                ReloadCurrency();
            }
        }

        public void LoadIngredient(RecipeIngredient ingredient)
        {
            m_ingredient = ingredient;
            ReloadIngredient();

            if (m_tooltipTrigger != null)
            {
                m_tooltipTrigger.SetTooltipContent(m_ingredient.Item);
            }
        }

        /// <summary>
        /// Needs an ingredient already loaded and a selected recipe on the parent selector.
        /// </summary>
        public void ReloadIngredient()
        {
            InGameHUD.SetWidgetIcon(null, IconSprite, m_ingredient.Item);

            // The batch size comes from the crafting window only while it is active; otherwise one
            // craft is assumed.
            var recipeAmount = UISingletonHudWindow<UICraftingManager>.Instance.WindowActive() ? UISingletonHudWindow<UICraftingManager>.Instance.RecipeAmount : 1;
            // When no enchanting manager exists, a null target is passed to the multiplier lookup.
            var costMulti = ParentSelector.SelectedObject.GetCostMultiplier(UISingletonHudWindow<UIEnchantingManager>.Instance != null ? UISingletonHudWindow<UIEnchantingManager>.Instance.EnchantTarget : null);
            
            // Example: 2 of an item per recipe, multiplier 3, recipe amount 4 gives 2 × 3 × 4 = 24
            // needed.
            int quantity = m_ingredient.Quantity * costMulti * recipeAmount;

            var playerMatCount = PartyManager.Instance.GetPartyItemCount(m_ingredient.Item);

            // Holding exactly the needed count is shown as valid; only fewer turns the label to
            // InvalidColor.
            QuantityLabel.color = playerMatCount < quantity ? InvalidColor : ValidColor;
            // String entry 451 formats the party's count and the needed quantity.
            QuantityLabel.text = GuiStringTable.Format(451, playerMatCount.ToStringLocal(), IntUtils.ToStringObfuscate(quantity));
        }
        
        public void LoadCurrency(OnyxInt amt)
        {
            m_cost = amt;
            ReloadCurrency();
        }

        public void ReloadCurrency()
        {
            var recipeAmount = UISingletonHudWindow<UICraftingManager>.Instance.WindowActive() ? UISingletonHudWindow<UICraftingManager>.Instance.RecipeAmount : 1;
            // Example: a cost of 50 crafted 3 times shows 150.
            var quantity = m_cost * recipeAmount;
            QuantityLabel.text = GuiStringTable.FormatMoney(quantity);

            // Without a player character, money counts as 0, so any positive cost is shown as
            // unaffordable.
            var playerMoney = GameState.PlayerCharacter ? GameState.PlayerCharacter.Inventory.Money : (OnyxInt)0;

            // An affordable cost uses the global money colour rather than ValidColor.
            QuantityLabel.color = playerMoney < quantity ? InvalidColor : UIGlobalColor.SGet(PresetColor.Money);
        }
    }
}
