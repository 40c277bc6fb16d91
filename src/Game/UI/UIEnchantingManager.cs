/*
 * Singleton HUD window that drives enchanting. It holds the item being enchanted, the chosen
 * recipe and the crafting location, and it raises separate events when the item or the recipe
 * changes, so that tree nodes and lists can refresh. Setting the item clears the recipe, and
 * setting either one reruns the validity check, which enables the craft button or shows why the
 * recipe can't be made. The craft button asks for confirmation when the recipe excludes other
 * recipes, then calls the recipe's Create, reports the result, fires OnRecipeCrafted and checks
 * validity again. Hiding the window resets the item and the location.
 */
using System;
using UnityEngine;
using Game.GameData;
using TMPro;

namespace Game.UI
{
    public class UIEnchantingManager : UISingletonHudWindow<UIEnchantingManager>, Onyx.IMonoBehaviour, ISelectAnObjectMutable<RecipeData>, ISelectAnObjectMutable<Item>, ICraftingWindow
    {
        [SerializeField]
        private TextMeshPro m_messagesLabel;

        [SerializeField]
        private TMP_Text m_recipeNameLabel;

        public UIMultiSpriteImageButton CraftButton;

        /// <summary>
        /// The selected recipe, or null when none is chosen; UpdateRecipeValidity may reset it to
        /// null.
        /// </summary>
        RecipeData m_currentRecipe;
        /// <summary>
        /// Raised after each successful craft; UIEnchantmentTreeGetter subscribes to it and
        /// rebuilds its tree.
        /// </summary>
        private Onyx.OnyxEvent m_onRecipeCrafted = new Onyx.OnyxEvent();

        public Onyx.OnyxEvent OnRecipeCrafted
        {
            get { return m_onRecipeCrafted; }
        }

        /// <summary>
        /// Used in every visibility and creation check. Only the two-argument ShowWindow sets it,
        /// and Hide resets it to None.
        /// </summary>
        public GameData.CraftingLocation ForLocation { get; private set; }

        public RecipeData SelectedObject
        {
            get
            {
                return m_currentRecipe;
            }
            // The order matters: the value is stored first, then validated. If the recipe isn't
            // visible, UpdateRecipeValidity re-enters this setter with null, so the outer call
            // also sees null, clears the label and triggers the event again.
            set
            {
                m_currentRecipe = value;
                UpdateRecipeValidity();
                if (Onyx.DataObject.IsNullOrEmpty(m_currentRecipe))
                    m_recipeNameLabel.text = string.Empty;
                else
                    m_recipeNameLabel.text = GuiStringTable.Format(4977, m_currentRecipe.GetDisplayName());
                m_onSelectedObjectChanged.Trigger();
            }
        }
        private Onyx.OnyxEvent m_onSelectedObjectChanged = new Onyx.OnyxEvent();
        public Onyx.OnyxEvent OnSelectedObjectChanged
        {
            get
            {
                return m_onSelectedObjectChanged;
            }
        }
        /// <summary>
        /// The read-only item selection returns the same field as the mutable one below.
        /// </summary>
        Item ISelectAnObject<Item>.SelectedObject
        {
            get { return m_enchantTarget; }
        }
        Item ISelectAnObjectMutable<Item>.SelectedObject
        {
            get
            {
                return m_enchantTarget;
            }
            set
            {
                // The recipe is cleared whenever the target changes, because visibility and
                // craftability depend on the target. This raises the recipe event before the
                // target event.
                m_enchantTarget = value;
                SelectedObject = null;
                UpdateRecipeValidity();
                m_onEnchantTargetChanged.Trigger();
            }
        }
        private Item m_enchantTarget;
        private Onyx.OnyxEvent m_onEnchantTargetChanged = new Onyx.OnyxEvent();
        /// <summary>
        /// Item-selection event, separate from the recipe event exposed by the public
        /// OnSelectedObjectChanged.
        /// </summary>
        Onyx.OnyxEvent ISelectAnObject<Item>.OnSelectedObjectChanged
        {
            get
            {
                return m_onEnchantTargetChanged;
            }
        }

        /// <summary>
        /// These explicit IMonoBehaviour members forward to the Unity base properties.
        /// </summary>
        bool Onyx.IMonoBehaviour.enabled
        {
            get
            {
                return base.enabled;
            }

            set
            {
                base.enabled = value;
            }
        }

        string Onyx.IMonoBehaviour.name
        {
            get
            {
                return base.name;
            }

            set
            {
                base.name = value;
            }
        }

        GameObject Onyx.IMonoBehaviour.gameObject
        {
            get
            {
                return base.gameObject;
            }
        }

        Transform Onyx.IMonoBehaviour.transform
        {
            get
            {
                return base.transform;
            }
        }

        /// <summary>
        /// A static flag shared by every window instance and flipped by ToggleEnchantingDebug.
        /// </summary>
        public static bool EnchantingDebug { get; set; }
        public static void ToggleEnchantingDebug()
        {
            EnchantingDebug = !EnchantingDebug;
        }

        /// <summary>
        /// Routes through the interface so that setting the target also runs the mutable setter's
        /// side effects.
        /// </summary>
        public Item EnchantTarget
        {
            get { return ((ISelectAnObject<Item>)this).SelectedObject; }
            set { ((ISelectAnObjectMutable<Item>)this).SelectedObject = value; }
        }
        public Item ScriptEnchantTarget { get; set; }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // Craft clicks go to OnCraft, which may defer the actual craft to a confirmation
            // dialog.
            this.CraftButton.onClick += OnCraft;
        }

        public void ClearMessage()
        {
            // The messages label is optional; without it, the message methods do nothing.
            if (m_messagesLabel != null)
            {
                m_messagesLabel.text = string.Empty;
            }
        }
        public void ShowMessage(string msg)
        {
            if (m_messagesLabel != null)
            {
                m_messagesLabel.text = msg;
                m_messagesLabel.color = Color.black;
            }
        }
        public void ShowErrorMessage(string msg)
        {
            if (m_messagesLabel != null)
            {
                m_messagesLabel.text = msg;
                // The error color comes from the crafting manager singleton, so that instance must
                // exist when an error is shown.
                m_messagesLabel.color = UICraftingManager.Instance.ColorInvalid;
            }
        }

        protected override void Show()
        {
            base.Show();
            TutorialManager.STriggerTutorialsOfType(Game.GameData.TutorialEventType.EnchantingUI);
            // A message left over from the last time the window was open is cleared on show.
            ClearMessage();
        }

        /// <summary>
        /// This overload keeps whatever ForLocation holds, which is None after a Hide.
        /// </summary>
        public void ShowWindow(Item enchantTarget)
        {
            EnchantTarget = enchantTarget;
            ShowWindow();
        }
        public void ShowWindow(Item enchantTarget, GameData.CraftingLocation location)
        {
            // The location is set before the target so that the validity check inside the target
            // setter uses the new location.
            ForLocation = location;
            EnchantTarget = enchantTarget;
            ShowWindow();
        }

        protected override bool Hide(bool forced)
        {
            // Clearing the target also clears the recipe through the setter, before the base
            // window hides.
            EnchantTarget = null;
            ForLocation = GameData.CraftingLocation.None;
            return base.Hide(forced);
        }

        /// <summary>
        /// With no recipe selected, a click does nothing; with a recipe but no target, an error
        /// message is shown.
        /// </summary>
        private void OnCraft(GameObject sender)
        {
            if (SelectedObject != null)
            {
                if (EnchantTarget != null)
                {
                    // Recipes that the selected recipe would exclude on this target are listed in
                    // a Yes/No/Cancel box, and crafting goes on only through OnCraftAccept when
                    // the player answers yes.
                    var excludes = SelectedObject.ExcludesRecipes(EnchantTarget);
                    if (!excludes.IsNullOrEmpty())
                    {
                        var displayExcludes = TextUtils.FuncJoin(IDisplayNameUtilities.GetName, excludes, GuiStringTable.Comma());
                        var messageBox = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Yes_NoCancel, GuiStringTable.GetText(1096), GuiStringTable.Format(4995, IDisplayNameUtilities.GetName(SelectedObject), IDisplayNameUtilities.GetName(EnchantTarget), displayExcludes));
                        messageBox.OnDialogAffirmative += OnCraftAccept;
                        // Returning here leaves DoCraft to the dialog, so a declined dialog crafts
                        // nothing.
                        return;
                    }
                    DoCraft();
                }
                else
                {
                    ShowErrorMessage(GuiStringTable.GetText(1336));
                }
            }
        }

        private void OnCraftAccept(UIMessageBox sender)
        {
            DoCraft();
        }

        private void DoCraft()
        {
            GameData.RecipeData.WhyCannotCreate reason;
            // When Create fails, its reason is shown as an error, and the events and refresh below
            // are skipped.
            if (SelectedObject.Create(EnchantTarget, ForLocation, out reason))
            {
                ShowMessage(GuiStringTable.Format(95, IDisplayNameUtilities.GetName(EnchantTarget), IDisplayNameUtilities.GetName(SelectedObject)));
            }
            else
            {
                ShowErrorMessage(GetRecipeFailReasonDescription(reason));
                return;
            }
            // The console copy gets glossary URL tags added, while the message box shows the plain
            // text.
            var message = GuiStringTable.Format(4759, IDisplayNameUtilities.GetName(EnchantTarget), SelectedObject.GetDisplayName());
            var formattedMessage = Glossary.AddUrlTags(message, GlossaryInsertParams.ForMechanics);
            ClearMessage();
            Console.AddMessage(formattedMessage);
            UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(2553), message);
            // Listeners such as the recipe tree rebuild before validity is checked again.
            OnRecipeCrafted.Trigger();
            UpdateRecipeValidity();
            // A target the player can no longer enchant is deselected, which also clears the
            // recipe.
            if (EnchantTarget != null && !EnchantTarget.IsPlayerEnchantableItem())
                EnchantTarget = null;
        }
        /// <summary>
        /// Drops a recipe that isn't visible for the current location and target, then enables the
        /// craft button only if the recipe can be made once. A target that isn't an Equippable
        /// reaches IsVisible as null through the as-cast.
        /// </summary>
        private void UpdateRecipeValidity()
        {
            if (SelectedObject != null && !SelectedObject.IsVisible(ForLocation, EnchantTarget as Equippable))
            {
                SelectedObject = null;
                // The setter has already re-entered this method with null, so the rest would only
                // repeat that work.
                return;
            }
            // Set to None so the variable has a value when there is no recipe and CanCreate is
            // skipped.
            RecipeData.WhyCannotCreate outReason = RecipeData.WhyCannotCreateReason.None;
            bool canCraft = SelectedObject != null && SelectedObject.CanCreate(EnchantTarget, 1, ForLocation, out outReason);
            this.CraftButton.SetEnabled(canCraft);
            if (SelectedObject != null && !canCraft)
            {
                ShowErrorMessage(GetRecipeFailReasonDescription(outReason));
            }
            else
            {
                ClearMessage();
            }
        }
        private string GetRecipeFailReasonDescription(RecipeData.WhyCannotCreate whyCannotCreate)
        {
            // The quantity of 1 matches the single-unit CanCreate check in UpdateRecipeValidity.
            return UICraftingManager.GetRecipeFailReasonDescription(whyCannotCreate, SelectedObject, 1, EnchantTarget);
        }

        /// <summary>
        /// Maps an enchant category to its sprite name; any category not listed gets an empty
        /// string.
        /// </summary>
        public static string GetCategorySpriteName(Game.GameData.EnchantCategory cat)
        {
            switch (cat)
            {
                case Game.GameData.EnchantCategory.Attributes:
                    return "MOD_attribute";
                case Game.GameData.EnchantCategory.Lashing:
                    return "MOD_lash";
                case Game.GameData.EnchantCategory.Proofing:
                    return "MOD_proofing";
                case Game.GameData.EnchantCategory.Quality:
                    return "MOD_quality";
                case Game.GameData.EnchantCategory.Slaying:
                    return "MOD_slaying";
                case Game.GameData.EnchantCategory.WhiteForge:
                    return "MOD_white_forge";
                default:
                    return string.Empty;
            }
        }
    }
}
