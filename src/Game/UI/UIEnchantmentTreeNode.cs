/*
 * Shows one node of the enchantment tree, which holds either a recipe or an item mod. The node
 * looks applied, with active nuggets and an upgraded frame, when the item already has the mod,
 * when it has a recipe's whole result, or when any child node is applied; an applied node then
 * refreshes its ancestors. Clicking a recipe node makes it the manager's selected recipe. The node
 * refreshes when its object changes, when the parent item selection or the manager's recipe
 * changes, and on enable or disable. The item selector is subscribed from awake to destroy, and
 * the manager only while the node is enabled.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIEnchantmentTreeNode : Onyx.OnyxBehavior, ISelectAnObjectMutable<Onyx.GameDataObject>, Onyx.IMonoBehaviour
    {
        [SerializeField]
        private UISprite m_receiverNugget;

        [SerializeField]
        private UISprite m_senderNugget;

        [SerializeField]
        private UIImageButtonRevised m_frameSprite;
        private Onyx.GameDataObject m_selectedObject;
        private UIMultiSpriteImageButton m_button;
        private UITooltipContentElement m_contentElement;

        public UITreeNode Node { get; private set; }

        public Onyx.GameDataObject SelectedObject
        {
            get
            {
                return m_selectedObject;
            }
            set
            {
                // Only a new value causes a refresh: the event is raised, the tooltip loads the
                // object as IAbilityTooltipContent (null when the cast fails), the look is updated
                // and the GameObject is renamed.
                if (m_selectedObject != value)
                {
                    m_selectedObject = value;
                    OnSelectedObjectChanged.Trigger();
                    m_contentElement.Load(m_selectedObject as IAbilityTooltipContent);
                    UpdateSelectionState();
                    m_button.UpdateAllImages();
                    if (m_selectedObject == null)
                    {
                        name = "*null*";
                    }
                    else
                    {
                        name = m_selectedObject.DebugName;
                    }
                }
            }
        }

        private ISelectAnObject<Item> m_parentItemSelector;
        private Onyx.OnyxEvent m_onSelectedObjectChanged = new Onyx.OnyxEvent();

        public Onyx.OnyxEvent OnSelectedObjectChanged
        {
            get
            {
                return m_onSelectedObjectChanged;
            }
        }

        public override void CacheComponents()
        {
            base.CacheComponents();
            m_button = GetComponent<UIMultiSpriteImageButton>();
            m_contentElement = GetComponent<UITooltipContentElement>();
            // ResetData calls this too, so nodes built by the tree getter have these references
            // before their object is assigned.
            Node = GetComponent<UITreeNode>();
        }
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // Finds the nearest item selector up the transform hierarchy; the subscription is kept
            // until OnyxDestroy.
            m_parentItemSelector = UIWindowManager.FindParentISelectAnObject<Item>(transform);
            m_parentItemSelector.OnSelectedObjectChanged.Subscribe(OnSelectedItemChanged);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            if (m_button)
            {
                m_button.SetEnabled(true);
            }
            // The manager's recipe event is followed only while the node is enabled.
            UISingletonHudWindow<UIEnchantingManager>.Instance.OnSelectedObjectChanged.Subscribe(OnSelectedRecipeChanged);
            UpdateSelectionState();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            if (m_button)
            {
                m_button.SetEnabled(false);
            }
            // The instance is checked for null because disable can run when no manager exists.
            if (UISingletonHudWindow<UIEnchantingManager>.Instance != null)
            {
                Onyx.OnyxEventUtility.UnsubscribeSafe<System.Action>(UISingletonHudWindow<UIEnchantingManager>.Instance.OnSelectedObjectChanged, OnSelectedRecipeChanged);
            }
            // Runs after SetEnabled(false), so base.enabled is false here and the appear override
            // is cleared.
            UpdateSelectionState();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            if (m_parentItemSelector != null)
            {
                m_parentItemSelector.OnSelectedObjectChanged.Unsubscribe(OnSelectedItemChanged);
            }
        }

        private void OnClick()
        {
            Game.GameData.RecipeData recipe = SelectedObject as Game.GameData.RecipeData;
            // Clicks on item mod nodes do nothing; only recipe nodes change the manager's recipe.
            if (!Onyx.DataObject.IsNullOrEmpty(recipe))
            {
                UISingletonHudWindow<UIEnchantingManager>.Instance.SelectedObject = recipe;
            }
        }
        private void OnSelectedItemChanged()
        {
            UpdateSelectionState();
        }
        private void OnSelectedRecipeChanged()
        {
            UpdateSelectionState();
        }

        public void ResetData()
        {
            // AlreadyHasEnchantment is only ever set to true in UpdateSelectionState, so this is
            // the only place it becomes false again.
            AlreadyHasEnchantment = false;
            CacheComponents();
        }

        public bool AlreadyHasEnchantment { get; private set; }
        public void UpdateSelectionState()
        {
            // An empty node shows the inactive look, untoggled and not appearing enabled.
            if (SelectedObject == null)
            {
                m_senderNugget.spriteName = "enchant_nugget_inactive";
                m_receiverNugget.spriteName = "enchant_nugget_inactive";
                m_frameSprite.ChangeNormalSprite("abl_square_border");
                m_button.SetToggleState(false);
                m_button.SetAppearEnabled(false);
                return;
            }
            Game.GameData.ItemModGameData itemMod = SelectedObject as Game.GameData.ItemModGameData;
            Game.GameData.RecipeData recipe = SelectedObject as Game.GameData.RecipeData;
            Equippable equippable = (m_parentItemSelector != null) ? m_parentItemSelector.SelectedObject as Equippable : null;

            // If any child is applied, this node counts as applied too, and the item checks below
            // are skipped.
            foreach (var child in Node.Children)
            {
                UIEnchantmentTreeNode chid = child.GetComponent<UIEnchantmentTreeNode>();
                if (chid.AlreadyHasEnchantment)
                {
                    this.AlreadyHasEnchantment = true;
                    break;
                }
            }
            if (!AlreadyHasEnchantment && equippable != null)
            {
                if (!Onyx.DataObject.IsNullOrEmpty(itemMod))
                {
                    // A mod node is applied when any mod on the equippable has the same
                    // ItemModData.
                    foreach (ItemMod mod in equippable)
                    {
                        if (itemMod == mod.ItemModData)
                        {
                            AlreadyHasEnchantment = true;
                            break;
                        }
                    }
                }
                else if (!Onyx.DataObject.IsNullOrEmpty(recipe))
                {
                    // A recipe counts as applied when the item has every mod the recipe adds and
                    // none it removes. If it adds {A} and removes {B}, an item with A and B is not
                    // applied, and an item with only A is. A recipe with both lists empty counts
                    // as applied.
                    bool containsAll = true;
                    foreach (var mod in recipe.ItemModsToAdd)
                    {
                        if (!equippable.HasItemMod(mod))
                        {
                            containsAll = false;
                            break;
                        }
                    }
                    foreach (var mod in recipe.ItemModsToRemove)
                    {
                        if (equippable.HasItemMod(mod))
                        {
                            containsAll = false;
                            break;
                        }
                    }
                    if (containsAll)
                    {
                        AlreadyHasEnchantment = true;
                    }
                }
            }
            UIEnchantingManager manager = UISingletonHudWindow<UIEnchantingManager>.Instance;
            // The toggle is on when this node's object is the manager's selected recipe.
            var selected = manager != null && manager.SelectedObject == SelectedObject;
            m_receiverNugget.spriteName = !AlreadyHasEnchantment ? "enchant_nugget_inactive" : "enchant_nugget_active";
            m_senderNugget.spriteName = !AlreadyHasEnchantment ? "enchant_nugget_inactive" : "enchant_nugget_active";
            m_button.SetToggleState(selected);
            m_frameSprite.ChangeNormalSprite(!AlreadyHasEnchantment ? "abl_square_border" : "abl_square_upgraded");
            // True only for recipe nodes whose recipe can be created for the manager's target and
            // location.
            bool canBeWhiteForged = recipe != null && manager != null && recipe.CanCreate(manager.EnchantTarget, manager.ForLocation);
            // Applied or disabled nodes are made non-interactive and lose the appear override. Any
            // other node is enabled and looks enabled only when it can be crafted.
            bool isEnabled = !AlreadyHasEnchantment && base.enabled;
            m_button.SetEnabled(isEnabled);
            if (isEnabled)
            {
                m_button.SetAppearEnabled(canBeWhiteForged);
            }
            else
            {
                m_button.ClearAppearEnabled();
            }
            //for every parent node, update their images
            for (UITreeNode parent = Node.Parent; parent != null; parent = parent.Parent)
            {
                UIEnchantmentTreeNode enchantTreeNodeParent = parent.GetComponent<UIEnchantmentTreeNode>();
                if (AlreadyHasEnchantment)
                {
                    enchantTreeNodeParent.UpdateSelectionState();
                }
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
    }
}
