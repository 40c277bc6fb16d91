/*
 * Drives one cell of an inventory grid. Awake finds the owning zone, registers with it, builds or
 * finds the hover, selection and glow widgets, and subscribes to filter changes; Destroy undoes
 * each of these. Pointer events from the background objects go to click, drag, drop, tooltip and
 * inspect handlers, and every frame the hover sprite is recolored from the blocked, hovered and
 * dragging state. Subclasses supply the item, its stack size, emptiness, filter match and the
 * actual drop. A set of static checks (take, drop, swap, transfer, player take, remove) decides
 * whether an item may leave a cell or enter a cell or zone, and fills in a localized error for
 * some refusals.
 */
using UnityEngine;

using System;
using Game;
using Game.GameData;
using Onyx;
using TMPro;

namespace Game.UI
{
    /// <summary>
    /// Derived cells must supply item data, emptiness, stack size, inspectable content, filter
    /// match, the tooltip and the drop itself; the base class calls these from its refresh, event
    /// and validation paths.
    /// </summary>
    public abstract class UIInventoryBaseGridItem : OnyxBehavior 
    {
        /// <summary>
        /// Icon alpha used for a cell that is filtered out. RefreshFiltered multiplies it by
        /// m_iconAlpha, so a filled cell with base alpha 1 ends at 0.3, and an empty cell ends at
        /// 0.
        /// </summary>
        private const float FilteredAlpha = 0.3f;
        /// <summary>
        /// Length, in seconds, of the tween that fades the hover sprite back to the normal item
        /// color.
        /// </summary>
        private const float FadeDuration = 0.085f;
        /// <summary>
        /// Text shown in QuantityLabel once a stack is larger than 999 and not positive infinity.
        /// </summary>
        private static string s_maxInt = "999+";

        public UISprite Icon;

        /// <summary>
        /// When set, RefreshIconBase gives it the item's large icon and alpha 1 for a filled cell,
        /// and alpha 0 otherwise; Icon is still updated either way.
        /// </summary>
        [Tooltip("If set, uses the big icon instead of the small one")]
        public UITexture BigIcon;
               
        public GameObject Background;
        public GameObject NonDragBackground;

        [Tooltip("Label to show the quantity of the item stack.")]
        public TextMeshPro QuantityLabel;

        [Tooltip("Overlay shown to indicate that the item has not been seen by the player.")]
        public UISprite UnseenItemOverlay;

        [Tooltip("Overlay shown to indicate that the item is being stolen.")]
        public UISprite StealingOverlay;

        [Tooltip("Overlay shown to indicate that the item cannot be taken")]
        public UISprite CantTakeOverlay;

        /// <summary>
        /// If left unset, SetGlowType creates it the first time a glow other than None is requested
        /// and Icon exists; a None request never creates it.
        /// </summary>
        [Tooltip("Quality/enchantment level glow background sprite. Automatically created if not set.")]
        [SerializeField] private UISprite m_qualityGlow;  

        /// <summary>
        /// Tween on the hover sprite's object that animates from the current color to
        /// ItemNormalColor. InitWidgets creates it only if the inventory manager instance exists at
        /// that moment.
        /// </summary>
        TweenColor m_BackgroundFadeOut;

        /// <summary>
        /// Sprite on Background, cached by InitWidgets; the glow sprite's depth is set one above
        /// it.
        /// </summary>
        UISprite m_BackgroundSprite;
        /// <summary>
        /// Overlay whose color RefreshColor sets. InitWidgets first looks for a child named
        /// CT_Hovered and otherwise creates one. Every color update is skipped while this is null.
        /// </summary>
        protected UISprite m_HoveredSprite;
        /// <summary>
        /// Highlight shown when Selected is true. InitWidgets first looks for a child named
        /// Selected and otherwise creates one.
        /// </summary>
        UISprite m_SelectedSprite;
        /// <summary>
        /// Drag component taken from Background. It is re-enabled on OnyxEnable, and its
        /// DragEnabled flag is recomputed on every hover.
        /// </summary>
        UIDragPanelContents m_DragComponent;

        /// <summary>
        /// Nearest UIInventoryItemZone among the parents, found once in OnyxAwake; it stays null
        /// when there is none. Many validation paths dereference it.
        /// </summary>
        public UIInventoryItemZone Owner { get; private set; }
        /// <summary>
        /// When set, this is the parent of the hover, selection and glow sprites that the cell
        /// creates. TransplantWidgets moves it under this cell.
        /// </summary>
        public GameObject WidgetOwner;

        /// <summary>
        /// Set at the end of the hover handler, after OnHovered has fired; RefreshColor reads it
        /// every frame.
        /// </summary>
        bool m_Hovered;
        /// <summary>
        /// True while the first tooltip is showing; it keeps the tooltip handler from restarting
        /// the tooltip on repeated hover-in events.
        /// </summary>
        bool m_Tooltipped;
        /// <summary>
        /// Countdown to the second tooltip, reduced with unscaled time in OnyxUpdate; a negative
        /// value stops the countdown.
        /// </summary>
        float m_SecondTooltipTimer;

        [Tooltip("Restrict items that can go here based on their equip type.")]
        public EquipmentSlot EquipmentSlot = EquipmentSlot.None;

        [Tooltip("Restrict items that can go here based on their ship upgrade type.")]
        public ShipUpgradeSlotType ShipUpgradeSlot;

        [Tooltip("Identify this slot as being aligned with a particular crew job.")]
        public ShipCrewJobType ShipCrewSlot;

        [Tooltip("The type of items to allow in this slot.")]
        public ItemType ItemType;

        /// <summary>
        /// Paired with ShipUpgradeSlot or ShipCrewSlot to build the slot keys used for ship lock
        /// lookups.
        /// </summary>
        [Tooltip("The index of the slot (for example, the cannon index for ship cannons).")]
        public int SlotIndex = -1;

        [Tooltip("Restrict items that can go here based on their filter type.")]
        [EnumFlags]
        public ItemFilter RestrictByFilter;

        /// <summary>
        /// Checked only after RestrictByFilter has rejected an item: an equippable that can use
        /// this slot is then let through anyway.
        /// </summary>
        [Tooltip("Another equipment filter - this one acts as an OR on RestrictByFilter.")]
        public EquipmentSlot OrAllowEquipment = EquipmentSlot.None;

        [Tooltip("If set, the cell cannot be modified.")]
        public bool Locked;

        [Tooltip("If set, hovering the cell will never display a tooltip.")]
        public bool TooltipDisabled;

        [Tooltip("If set, the cell will never be alpha'd out by filters.")]
        public bool FilterDisabled;

        /// <summary>
        /// In code this swaps the background sprite to inv_lockedSlot while the cell is blocked,
        /// and restores the remembered sprite when the cell is unblocked.
        /// </summary>
        [Tooltip("If set, the cell is hidden altogether when blocked.")]
        public bool ChangeBackgroundWhenBlocked = true;

        [Tooltip("If the player tries to drag this cell, they will only pick up the 'data' from the cell, not the item instance.")]
        public bool DragDataOnly;

        bool m_Selected;
        /// <summary>
        /// Drag state captured from the drag component in InitWidgets. A hover enables dragging
        /// only when this was true and the cell is not empty.
        /// </summary>
        bool m_initialDragEnabled = true;
        /// <summary>
        /// Base icon alpha before filtering. RefreshIconBase sets it to 0 and raises it to
        /// IconBaseAlpha only for a filled cell, so an empty cell's icon ends fully transparent.
        /// </summary>
        protected float m_iconAlpha = 1.0f;
        /// <summary>
        /// Set by Init so that later calls return at once unless forced.
        /// </summary>
        private bool m_Initted;

        /// <summary>
        /// Fired by Block and Unblock with the new Blocked value, after the icon has been
        /// refreshed.
        /// </summary>
        public readonly OnyxEvent<UIInventoryBaseGridItem, bool> OnBlockStateChanged = new OnyxEvent<UIInventoryBaseGridItem, bool>();
        public readonly OnyxEvent<UIInventoryBaseGridItem, bool> OnHovered = new OnyxEvent<UIInventoryBaseGridItem, bool>();
        /// <summary>
        /// Fired by Block, Unblock and TransplantWidgets just before RefreshIcon.
        /// </summary>
        public readonly OnyxEvent<UIInventoryBaseGridItem> OnItemReload = new OnyxEvent<UIInventoryBaseGridItem>();
        /// <summary>
        /// Triggered from scroll events with this cell's game object, not the sender, together with
        /// the scroll delta.
        /// </summary>
        public LazyOnyxEvent<GameObject, float> OnScrolled;
        
        /// <summary>
        /// The setter shows or hides the selection sprite through its alpha, 1 or 0. OnyxUpdate
        /// clears the flag whenever the cell becomes empty.
        /// </summary>
        public bool Selected
        {
            get
            {
                return m_Selected;
            }
            set
            {
                m_Selected = value;
                if (m_SelectedSprite != null)
                {
                    m_SelectedSprite.alpha = m_Selected ? 1 : 0;
                }
            }
        }
        
        /// <summary>
        /// Changed only through Block and Unblock, which also refresh the icon and background.
        /// </summary>
        public bool Blocked { get; private set; }

        /// <summary>
        /// Last background sprite name that was not the locked one, so that unblocking can restore
        /// it.
        /// </summary>
        string m_OriginalBgSpriteName = string.Empty;

        /// <summary>
        /// Alpha given to a filled cell's icon before the filter multiplier is applied.
        /// </summary>
        public virtual float IconBaseAlpha { get { return 1; } }

        /// <summary>
        /// Consulted by ItemDropValid while a ghost item is being dragged. The base class refuses
        /// every source, so only subclasses that override this can receive ghosts.
        /// </summary>
        public virtual bool CanReceiveGhostFrom(UIInventoryBaseGridItem other)
        {
            return false;
        }

        /// <summary>
        /// Key made of the ship upgrade slot type and SlotIndex, used by the ship-slot lock checks
        /// in the take and transfer validation.
        /// </summary>
        public ShipUpgradeSlotKey GetShipUpgradeSlotKey()
        {
            return new ShipUpgradeSlotKey(ShipUpgradeSlot, SlotIndex);
        }

        public ShipCrewSlotKey GetShipCrewSlotKey()
        {
            return new ShipCrewSlotKey(ShipCrewSlot, SlotIndex);
        }

        /// <summary>
        /// The drag component exists only after InitWidgets has run, so on the first enable this
        /// may do nothing.
        /// </summary>
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            if(m_DragComponent != null)
            {
                m_DragComponent.enabled = true;
            }
        }

        /// <summary>
        /// Clears the hover and tooltip flags so that RefreshColor treats the cell as idle, which
        /// may start the fade back to the normal color.
        /// </summary>
        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            m_Hovered = false;
            m_Tooltipped = false;
            RefreshColor();
        }
        
        /// <summary>
        /// Owner is found before Init because Init checks whether the owner is a recycling grid
        /// before it builds any widgets.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            Owner = NGUITools.FindInParents<UIInventoryItemZone>(gameObject);
            if (Owner != null)
            {
                Owner.RegisterChild(this);
            }
            Init();
            UIInventoryFilterManager.FilterChanged.Subscribe(OnFilterChanged);
        }

        /// <summary>
        /// Icon refresh waits until Start, by which point the owner and subclasses have had their
        /// Awake.
        /// </summary>
        protected override void OnyxStart()
        {
            base.OnyxStart();
            
            // Turn on inspect state for all image buttons (so that icon clicks work)
            UIImageButtonRevised[] iButtons = GetComponentsInChildren<UIImageButtonRevised>();
            foreach (UIImageButtonRevised btn in iButtons)
            {
                btn.IsInspectable = true;
            }

            RefreshIcon();
        }

        /// <summary>
        /// Reverses OnyxAwake: the cell leaves its zone, drops its filter subscription and detaches
        /// its listener handlers before base teardown.
        /// </summary>
        protected override void OnyxDestroy()
        {
            if (Owner != null)
            {
                Owner.UnregisterChild(this);
            }

            UIInventoryFilterManager.FilterChanged.UnsubscribeSafe(OnFilterChanged);
            UnsubscribeEvents();
            base.OnyxDestroy();
        }
        
        /// <summary>
        /// Per frame this clears selection on an emptied cell and runs the second-tooltip
        /// countdown. For example, with a tooltip delay of 0.5 the timer starts at 0.6, and once it
        /// reaches zero or below ShowSecondTooltip runs; a negative timer then stops the countdown.
        /// Finally the hover color is refreshed.
        /// </summary>
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (Selected && IsEmpty)
            {
                Selected = false;
            }

            if (m_SecondTooltipTimer >= 0f && m_Tooltipped)
            {
                m_SecondTooltipTimer -= TimeController.UnscaledDeltaTime;
                if (m_SecondTooltipTimer <= 0f && !TooltipDisabled)
                {
                    ShowSecondTooltip();
                }
            }

            RefreshColor();
        }

        /// <summary>
        /// Setting this reruns RefreshFiltered at once. A forced filter dims the icon even when
        /// FilterDisabled is set.
        /// </summary>
        public bool ForceFiltered
        {
            get
            {
                return m_forceFiltered;
            }
            set
            {
                m_forceFiltered = value;
                OnFilterChanged(ItemFilter.None);
            }
        }

        /// <summary>
        /// The mask is ignored; the filter state is re-read from FilterMatches.
        /// </summary>
        void OnFilterChanged(ItemFilter mask)
        {
            RefreshFiltered();
        }

        /// <summary>
        /// Runs once unless forceInit is set. When the owner is a grid with RecycleWidgets set,
        /// widget lookup and creation are skipped, and the cell gets its widgets through
        /// TransplantWidgets, which also subscribes the events. Selection is reset every time the
        /// body runs.
        /// </summary>
        public void Init(bool forceInit = false)
        {
            if (m_Initted && !forceInit)
            {
                return;
            }

            var grid = Owner as UIInventoryItemGrid;
            if (grid == null || !grid.RecycleWidgets || forceInit)
            {
                InitWidgets();
            }

            Selected = false;
            m_Initted = true;
        }

        /// <summary>
        /// Existing children named CT_Hovered and Selected are reused before anything is created.
        /// The rest of the setup runs only when both Background and Icon exist. It places the
        /// background at z 0, the icon at z -3 and the selection sprite at z -4, and takes the drag
        /// state from the background.
        /// </summary>
        void InitWidgets()
        {
            if (m_HoveredSprite == null)
            {
                var hoveredTrans = transform.Find("CT_Hovered");
                if (hoveredTrans)
                {
                    m_HoveredSprite = hoveredTrans.GetComponent<UISprite>();
                }
            }

            if (m_SelectedSprite == null)
            {
                var selectedTrans = base.transform.Find("Selected");
                if (selectedTrans)
                {
                    m_SelectedSprite = selectedTrans.GetComponent<UISprite>();
                }
            }

            if (Background && Icon)
            {
                Vector3 p = Background.transform.localPosition;
                p.z = 0;
                Background.transform.localPosition = p;
                
                m_BackgroundSprite = Background.GetComponent<UISprite>();

                p = Icon.transform.localPosition;
                p.z = -3;
                Icon.transform.localPosition = p;

                if (QuantityLabel)
                {
                    p = QuantityLabel.transform.localPosition;
                    QuantityLabel.transform.localPosition = p; 
                }

                m_DragComponent = Background.GetComponent<UIDragPanelContents>();
                // A missing drag component counts as not draggable, so a later hover never enables
                // dragging.
                m_initialDragEnabled = m_DragComponent != null && m_DragComponent.DragEnabled;

                // Created sprites go under WidgetOwner when there is one, so they move with it if
                // the widgets are transplanted.
                Transform parent = WidgetOwner == null ? gameObject.transform : WidgetOwner.transform;

                // The hover sprite copies the icon's position and scale, uses the tinted white
                // sprite at depth 2 and starts transparent; RefreshColor gives it its colors.
                if (m_HoveredSprite == null)
                {
                    GameObject hoverTemp = ResourceManager.CreateEmptyGameObject("CT_Hovered");
                    Transform hoverTrans = hoverTemp.transform;
                    hoverTrans.parent = parent;
                    hoverTrans.localPosition = Icon.transform.localPosition;
                    hoverTrans.localScale = Icon.transform.localScale;
                    hoverTrans.localRotation = Quaternion.identity;
                    hoverTemp.layer = Background.gameObject.layer;
                    m_HoveredSprite = ResourceManager.AddComponent<UISprite>(hoverTemp);
                    m_HoveredSprite.atlas = SingletonBehavior<UIAtlasManager>.Instance.CommonTinted;
                    m_HoveredSprite.spriteName = "white";
                    m_HoveredSprite.depth = 2;
                    m_HoveredSprite.alpha = 0;
                }
                
                // The selection sprite sits at the icon's x and y with a lower z than the icon,
                // and stays hidden by alpha 0 until Selected is set.
                if (m_SelectedSprite == null)
                {
                    GameObject selectedTemp = ResourceManager.CreateEmptyGameObject("Selected");
                    Transform selectedTrans = selectedTemp.transform;
                    selectedTrans.parent = parent;
                    selectedTrans.localPosition = new Vector3(Icon.transform.localPosition.x, Icon.transform.localPosition.y, -4);
                    selectedTrans.localRotation = Quaternion.identity;
                    selectedTemp.layer = Background.gameObject.layer;
                    m_SelectedSprite = ResourceManager.AddComponent<UISprite>(selectedTemp);
                    m_SelectedSprite.atlas = SingletonBehavior<UIAtlasManager>.Instance.InventoryTop;
                    m_SelectedSprite.spriteName = "weaponSetSelected";
                    m_SelectedSprite.color = Color.white;
                    m_SelectedSprite.MakePixelPerfect();
                    m_SelectedSprite.depth = 2;
                    m_SelectedSprite.alpha = 0;
                }
                
                // The fade tween targets the manager's normal color, and RefreshColor sets its
                // start color each time it plays.
                if (m_BackgroundFadeOut == null && m_HoveredSprite && UISingletonHudWindow<UIInventoryManager>.Instance != null)
                {
                    m_BackgroundFadeOut = ResourceManager.AddComponent<TweenColor>(m_HoveredSprite.gameObject);
                    m_BackgroundFadeOut.to = UISingletonHudWindow<UIInventoryManager>.Instance.ItemNormalColor;
                    m_BackgroundFadeOut.duration = FadeDuration;
                }
            }

            // Events are subscribed even when Background or Icon is missing; only the objects that
            // exist receive handlers.
            SubscribeEvents();
        }

        /// <summary>
        /// Unsubscribes first, so repeated calls from InitWidgets or TransplantWidgets never stack
        /// duplicate handlers. NonDragBackground gets click, right click, double click, scroll and
        /// drop, but no hover, tooltip or drag start.
        /// </summary>
        protected virtual void SubscribeEvents()
        {
            UnsubscribeEvents();
            
            if (Background)
            {
                UIEventListener listener = UIEventListener.Get(Background);
                listener.onClick += OnListenerClick;
                listener.onRightClick += OnListenerRightClick;
                listener.onDoubleClick += OnListenerDoubleClick;
                listener.onScroll += OnListenerScroll;
                listener.onHover += OnListenerHover;
                listener.onTooltip += OnListenerTooltip;
                listener.onDragStart += OnListenerDragStart;
                listener.onDrop += OnListenerDrop;
            }

            if (NonDragBackground)
            {
                UIEventListener listener = UIEventListener.Get(NonDragBackground);
                listener.onClick += OnListenerClick;
                listener.onRightClick += OnListenerRightClick;
                listener.onDoubleClick += OnListenerDoubleClick;
                listener.onScroll += OnListenerScroll;
                listener.onDrop += OnListenerDrop;
            }

            var multiSpriteButton = GetComponent<UIMultiSpriteImageButton>();
            if (multiSpriteButton != null)
            {
                // Lets a multi-sprite button on this object pick up child sprites that may have
                // been created or transplanted.
                multiSpriteButton.ReFindChildren();
            }
        }

        /// <summary>
        /// Mirrors SubscribeEvents. Removing a handler that was never added does nothing, so this
        /// is also called before any subscription.
        /// </summary>
        protected virtual void UnsubscribeEvents()
        {
            if (Background)
            {
                UIEventListener listener = UIEventListener.Get(Background);
                listener.onClick -= OnListenerClick;
                listener.onRightClick -= OnListenerRightClick;
                listener.onDoubleClick -= OnListenerDoubleClick;
                listener.onScroll -= OnListenerScroll;
                listener.onHover -= OnListenerHover;
                listener.onTooltip -= OnListenerTooltip;
                listener.onDragStart -= OnListenerDragStart;
                listener.onDrop -= OnListenerDrop;
            }

            if (NonDragBackground)
            {
                UIEventListener listener = UIEventListener.Get(NonDragBackground);
                listener.onClick -= OnListenerClick;
                listener.onRightClick -= OnListenerRightClick;
                listener.onDoubleClick -= OnListenerDoubleClick;
                listener.onScroll -= OnListenerScroll;
                listener.onDrop -= OnListenerDrop;
            }
        }

        /// <summary>
        /// Priority is blocked, then hovered, then idle. A blocked cell shows the invalid color
        /// when filled and the normal color when empty. A hovered cell shows the valid or invalid
        /// drop color while an item is dragged, and the normal color otherwise. This runs every
        /// frame, so ItemDropValid is evaluated every frame for hovered or restricted cells during
        /// a drag.
        /// </summary>
        void RefreshColor()
        {
            if (m_HoveredSprite == null)
            { 
                return;
            }

            if (Blocked)
            {
                if (!IsEmpty)
                {
                    m_HoveredSprite.color = UISingletonHudWindow<UIInventoryManager>.Instance.ItemInvalidDropColor;
                }
                else
                {
                    m_HoveredSprite.color = UISingletonHudWindow<UIInventoryManager>.Instance.ItemNormalColor;
                }
            }
            else if (m_Hovered)
            {
                bool dropping = SingletonBehavior<UIGlobalInventory>.Instance != null && SingletonBehavior<UIGlobalInventory>.Instance.IsDraggingItem;
                if (dropping)
                {
                    if (ItemDropValid(this))
                    {
                        m_HoveredSprite.color = UISingletonHudWindow<UIInventoryManager>.Instance.ItemValidDropColor;
                    }
                    else
                    {
                        m_HoveredSprite.color = UISingletonHudWindow<UIInventoryManager>.Instance.ItemInvalidDropColor;
                    }
                }
                else
                {
                    m_HoveredSprite.color = UISingletonHudWindow<UIInventoryManager>.Instance.ItemNormalColor;
                }
            }
            else
            {
                // An idle cell with any slot, type or filter restriction is highlighted as a valid
                // target while a drag is in progress and the dragged item may be dropped here;
                // unrestricted cells are not highlighted.
                if (((EquipmentSlot != EquipmentSlot.None || ShipUpgradeSlot != ShipUpgradeSlotType.None || ShipCrewSlot != ShipCrewJobType.None || OrAllowEquipment != EquipmentSlot.None || 
                    RestrictByFilter != ItemFilter.None || ItemType != ItemType.Any))
                    && SingletonBehavior<UIGlobalInventory>.Instance != null 
                    && SingletonBehavior<UIGlobalInventory>.Instance.IsDraggingItem
                    && ItemDropValid(this))
                {
                    m_HoveredSprite.color = UISingletonHudWindow<UIInventoryManager>.Instance.ItemValidDropColor;
                }
                else if (m_BackgroundFadeOut && !m_BackgroundFadeOut.enabled && m_HoveredSprite.color != UISingletonHudWindow<UIInventoryManager>.Instance.ItemNormalColor)
                {
                    m_BackgroundFadeOut.from = m_HoveredSprite.color;
                    m_BackgroundFadeOut.ResetToStart();
                    m_BackgroundFadeOut.Play(true);
                }
            }
        }
        
        public enum GlowType
        {
            None,
            Enchanted,
            Unique,
            Soulbound,
        };

        /// <summary>
        /// Sprite name for an item's glow; it is empty for items that get no glow.
        /// </summary>
        public static string GetGlowSpriteName(Item item)
        {
            return GetGlowSpriteName(GetGlowType(item));
        }

        public static string GetGlowSpriteName(GlowType type)
        {
            switch (type)
            {
                case GlowType.Enchanted:
                    return "magicItemGlow";
                case GlowType.Unique:
                    return "magicItemGlowUnique";
                case GlowType.Soulbound:
                    return "magicItemGlowSoulbound";
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Only equippables glow. Precedence is soulbound, then unique, then enchanted (any
        /// positive item-mod total). For example, a unique item that is also soulbound gets the
        /// Soulbound glow.
        /// </summary>
        public static GlowType GetGlowType(Item item)
        {
            var equipItem = item as Equippable;

            if (equipItem == null)
            {
                return GlowType.None;
            }

            if (equipItem.Soulbind != null)
            {
                return GlowType.Soulbound;
            }

            if (equipItem.ItemData.IsUnique)
            {
                return GlowType.Unique;
            }

            if (equipItem.GetTotalItemModValue() > 0)
            {
                return GlowType.Enchanted;
            }

            return GlowType.None;
        }

        protected void SetGlowType(Equippable equipItem)
        {
            SetGlowType(GetGlowType(equipItem));
        }

        /// <summary>
        /// A None request with no glow sprite returns early, so plain items never create one.
        /// Otherwise the glow is created under WidgetOwner or the icon's parent, 0.5 lower in z
        /// than the icon, at the background depth plus one (or 3 without a background), and sliced.
        /// Init runs first so that the background sprite is already cached.
        /// </summary>
        void SetGlowType(GlowType type)
        {
            if (m_qualityGlow == null && type == GlowType.None)
            {
                return;
            }

            Init();
            
            if (m_qualityGlow == null && Icon != null)
            {
                m_qualityGlow = NGUITools.AddChild<UISprite>(WidgetOwner == null ? Icon.transform.parent.gameObject : WidgetOwner);
                m_qualityGlow.atlas = SingletonBehavior<UIAtlasManager>.Instance.Inventory;
                m_qualityGlow.color = Color.white;
                m_qualityGlow.transform.localPosition = Icon.transform.localPosition + new Vector3(0, 0, -0.5f);
                m_qualityGlow.transform.localScale = Icon.transform.localScale;
                m_qualityGlow.depth = m_BackgroundSprite == null ? 3 : m_BackgroundSprite.depth + 1;
                m_qualityGlow.type = UISprite.Type.Sliced;
            }

            if (m_qualityGlow)
            {
                m_qualityGlow.spriteName = GetGlowSpriteName(type);
                // None hides the glow with alpha 0 instead of destroying it, so the sprite is
                // reused on the next refresh.
                m_qualityGlow.alpha = type == GlowType.None ? 0 : 1;
            }
        }

        /// <summary>
        /// Takes over another cell's widgets. The other cell's handlers are detached first so it no
        /// longer reacts to the shared objects. The other cell's WidgetOwner must be non-null,
        /// since it is reparented here and then searched for children that re-find their parent.
        /// This cell then subscribes, announces the reload and refreshes its icon.
        /// </summary>
        public void TransplantWidgets(UIInventoryBaseGridItem other)
        {
            other.UnsubscribeEvents();
            DoTransplantWidgets(other);

            var parentDependents = WidgetOwner.GetComponentsInChildren<IParentDependentBehaviour>(true);
            foreach (var child in parentDependents)
            {
                child.FindParent();
            }

            SubscribeEvents();

            OnItemReload.Trigger(this);
            RefreshIcon();
        }

        /// <summary>
        /// Each reference is moved, then cleared on the source, so exactly one cell holds the
        /// widgets afterwards. WidgetOwner is reparented to this cell at local position zero.
        /// Overrides can move extra widgets.
        /// </summary>
        protected virtual void DoTransplantWidgets(UIInventoryBaseGridItem other)
        {
            Icon = other.Icon;
            Background = other.Background;
            NonDragBackground = other.NonDragBackground;
            CantTakeOverlay = other.CantTakeOverlay;
            m_BackgroundFadeOut = other.m_BackgroundFadeOut;
            m_HoveredSprite = other.m_HoveredSprite;
            m_SelectedSprite = other.m_SelectedSprite;
            m_DragComponent = other.m_DragComponent;
            m_qualityGlow = other.m_qualityGlow;
            StealingOverlay = other.StealingOverlay;
            UnseenItemOverlay = other.UnseenItemOverlay;

            other.Icon = null;
            other.Background = null;
            other.NonDragBackground = null;
            other.CantTakeOverlay = null;
            other.m_BackgroundFadeOut = null;
            other.m_HoveredSprite = null;
            other.m_SelectedSprite = null;
            other.m_DragComponent = null;
            other.m_qualityGlow = null;
            other.StealingOverlay = null;
            other.UnseenItemOverlay = null;

            WidgetOwner = other.WidgetOwner;
            WidgetOwner.transform.parent = transform;
            WidgetOwner.transform.localPosition = Vector3.zero;
            other.WidgetOwner = null;
        }

        /// <summary>
        /// Does nothing if the cell is already blocked. The icon refresh comes before the state
        /// event, so listeners see the locked background already applied. Unblock follows the same
        /// order.
        /// </summary>
        public void Block()
        {
            if (!Blocked)
            {
                Blocked = true;
                OnItemReload.Trigger(this);
                RefreshIcon();
                OnBlockStateChanged.Trigger(this, Blocked);
            }
        }

        public void Unblock()
        {
            if (Blocked)
            {
                Blocked = false;
                OnItemReload.Trigger(this);
                RefreshIcon();
                OnBlockStateChanged.Trigger(this, Blocked);
            }
        }

        /// <summary>
        /// With tooltips disabled, any tooltip shown is hidden and the timer is zeroed. Entering
        /// shows the first tooltip and arms the second-tooltip timer at the option delay plus 0.1
        /// seconds; leaving zeroes the timer and hides the tooltip. The m_Tooltipped checks make
        /// repeated events in the same direction do nothing.
        /// </summary>
        void OnListenerTooltip(GameObject sender, bool over)
        {
            if (TooltipDisabled)
            {
                m_SecondTooltipTimer = 0;
                UIBaseTooltip.GlobalHide();
                return;
            }

            if (over && !m_Tooltipped)
            {
                m_SecondTooltipTimer = GameState.Option.TooltipDelay + 0.1f;
                m_Tooltipped = true;
                ShowTooltip(false);
            }
            else if (!over && m_Tooltipped)
            {
                m_SecondTooltipTimer = 0;
                m_Tooltipped = false;
                UIBaseTooltip.GlobalHide();
            }
        }

        /// <summary>
        /// Dragging is enabled only when the initial drag state allowed it and the cell holds
        /// something. Any hover marks the item as seen. Leaving always goes through the tooltip
        /// handler to hide the tooltip. OnHovered fires before m_Hovered is updated, so subscribers
        /// that read it still see the previous state.
        /// </summary>
        void OnListenerHover(GameObject go, bool over)
        {
            if (m_DragComponent)
            {
                m_DragComponent.DragEnabled = m_initialDragEnabled && !IsEmpty;
            }

            SetHasSeen();

            if (over)
            {
                if(UIBaseTooltip.WasVisibleRecently)
                {
                    // While un-hiding the tooltip, we pass this on to our own OnTooltip handler to
                    // check if we're allowed to do so.
                    OnListenerTooltip(go, over);
                }
            }
            else
            {
                OnListenerTooltip(go, false);
            }

            OnHovered.Trigger(this, over);
            m_Hovered = over;
        }

        /// <summary>
        /// Every selection is cleared before the activation hook runs.
        /// </summary>
        void OnListenerDoubleClick(GameObject go)
        {
            SingletonBehavior<UIGlobalInventory>.Instance.UnselectAll();
            OnActivate();
        }

        /// <summary>
        /// Ignored while another drag is running or while the control key is held. Placeholder
        /// items cannot be picked up. Otherwise the drag starts only if the take check passes, and
        /// the take error is discarded.
        /// </summary>
        void OnListenerDragStart(GameObject go)
        {
            UIGlobalInventory gInv = SingletonBehavior<UIGlobalInventory>.Instance;
            if (!gInv.IsDraggingItem && !GameInput.GetControlkey())
            {
                SetHasSeen();

                ItemGameData item = this.GetItemData();
                if(!Onyx.DataObject.IsNullOrEmpty(item) && item.IsPlaceholder)
                {
                    return;
                }

                string error;
                if (ItemTakeValid(this, out error))
                {
                    gInv.BeginDrag(this, true);
                }
            }
        }

        /// <summary>
        /// The drop is handled only when the global inventory accepts TryDragDrop.
        /// </summary>
        void OnListenerDrop(GameObject go, GameObject other)
        {
            if (SingletonBehavior<UIGlobalInventory>.Instance.TryDragDrop())
            {
                DoDrop(other);
            }
        }

        void OnListenerRightClick(GameObject go)
        {
            DoRightClick();
        }

        void OnListenerScroll(GameObject go, float delta)
        {
            OnScrolled.Trigger(gameObject, delta);
        }

        /// <summary>
        /// Inspect mode takes precedence over finishing a drag, and a plain click runs only when
        /// neither applies; the color is refreshed at once so a click does not wait for the next
        /// frame.
        /// </summary>
        void OnListenerClick(GameObject go)
        {
            if (SingletonBehavior<InGameHUD>.Instance.InspectMode && InspectableContent != null) // If we are currently inspecting things we need to do that
            {
                Inspect();
            }
            else if (SingletonBehavior<UIGlobalInventory>.Instance.IsDraggingItem)
            {
                TryDropItem();
            }
            else
            {
                DoClick();
                RefreshColor();
            }
        }

        /// <summary>
        /// Only UIInventoryGridItem cells holding an item are affected, and the unseen overlay is
        /// refreshed only the first time the item turns seen.
        /// </summary>
        public virtual void SetHasSeen()
        {
            // When this item has been hovered, mark it as 'seen', and remove the 'unseen' overlay sprite if set
            bool hasChanged = true;
            if (this is UIInventoryGridItem)
            {
                UIInventoryGridItem item = this as UIInventoryGridItem;
                if (item.Item != null)
                {
                    hasChanged = item.Item.HasSeen != true;
                    item.Item.HasSeen = true;
                    if (hasChanged)
                    {
                        item.RefreshUnseenItemOverlay();
                    }
                }
            }
        }

        /// <summary>
        /// Hook for double click, run after every selection is cleared; the base does nothing.
        /// </summary>
        protected virtual void OnActivate()
        {

        }

        protected virtual void DoDrop(GameObject dragged)
        {
            TryDropItem();
        }

        /// <summary>
        /// Right click inspects only when nothing is being dragged.
        /// </summary>
        protected virtual void DoRightClick()
        {
            if (!SingletonBehavior<UIGlobalInventory>.Instance.IsDraggingItem)
            {
                Inspect();
            }
        }

        protected virtual void ShowSecondTooltip()
        {

        }

        protected virtual void DoClick()
        {

        }

        /// <summary>
        /// Drops the whole held stack; the overload with true asks the subclass to split it.
        /// </summary>
        public void TryDropItem()
        {
            TryDropItem(false);
        }

        /// <summary>
        /// A multi-item drag is finished at the owner zone if it allows multi-drops, and cancelled
        /// otherwise; either way no single-item logic runs. A single drag must pass ValidateDrag
        /// and ItemDropValid. On refusal the drag is cancelled and the error is posted next to the
        /// icon. On success the message is hidden and the subclass completes the drop.
        /// </summary>
        public void TryDropItem(bool splitStack)
        {
            UIGlobalInventory gInv = SingletonBehavior<UIGlobalInventory>.Instance;
            if(gInv.MultiDrag)
            {
                if(Owner == null || !Owner.AllowMultiDrop)
                {
                    gInv.CancelDrag();
                }
                else
                {
                    gInv.FinishMultidragAt(Owner);
                }
                return;
            }
            else if(!gInv.ValidateDrag())
            {
                return;
            }

            string error = string.Empty;
            if (!ItemDropValid(this, out error))
            {
                gInv.CancelDrag();
                gInv.PostMessage(error, Icon);
                return;
            }

            gInv.HideMessage();

            TryDropItemImpl(splitStack);
        }

        protected abstract void TryDropItemImpl(bool splitStack);

        /// <summary>
        /// The base implementation returns the given item unchanged.
        /// </summary>
        public virtual Item TryPutItem(Item item)
        {
            return item;
        }

        /// <summary>
        /// Only filled cells with inspectable content open the inspector. Outside the stash case,
        /// the owner zone's game object is passed, or null when there is no owner.
        /// </summary>
        void Inspect()
        {
            if (InspectableContent != null && !IsEmpty)
            {
                // Special case, if the parent store inv is selected use the party member
                // to pass to the inspect window
                if (Owner != null && Owner.IsInventoryOfType<StashInventory>())
                {
                    UIItemInspectManager.Examine(InspectableContent, SingletonBehavior<UIGlobalSelectAPartyMember>.Instance.SelectedObject.GetGameObject(), false);
                }
                else
                {
                    UIItemInspectManager.Examine(InspectableContent, Owner == null ? null : Owner.OwnerGameObject, false);
                }
            }
        }

        private bool m_forceFiltered;

        protected abstract bool FilterMatches { get; }

        /// <summary>
        /// Example: a filled cell with IconBaseAlpha 1 whose filter does not match gets 0.3 times
        /// 1, which is 0.3. A matching cell gets 1. An empty cell gets 0 in both cases because
        /// m_iconAlpha is 0. Forcing the filter overrides FilterDisabled.
        /// </summary>
        void RefreshFiltered()
        {
            if (Icon)
            {
                if (m_forceFiltered || (!FilterDisabled && !FilterMatches))
                {
                    Icon.alpha = FilteredAlpha;
                }
                else
                {
                    Icon.alpha = 1f;
                }
                
                Icon.alpha *= m_iconAlpha;
            }
        }

        public virtual void RefreshIcon()
        {
            RefreshIconBase();
        }

        /// <summary>
        /// Suppressed for every cell while the static refresh block is set, and skipped when the
        /// cell has neither icon. The alpha and glow are reset first, then the quantity, large
        /// icon, background and small icon are set, then the subclass runs its hook, and the filter
        /// alpha is applied last. A subclass hook that sets m_iconAlpha or a glow therefore
        /// overrides the reset.
        /// </summary>
        public void RefreshIconBase()
        {
            if (s_BlockRefresh)
            {
                return;
            }
            
            if (!Icon && !BigIcon)
            {
                return;
            }

            Init();

            m_iconAlpha = 0;
            SetGlowType(GlowType.None);

            if (QuantityLabel != null)
            {
                // Example: a stack of 5 shows "5", 1500 shows "999+", and 1 or fewer hides the
                // label.
                if (StackSize > 1)
                {
                    QuantityLabel.text = StackSize.IsPositiveInfinity || StackSize <= 999 ? StackSize.ToStringLocal() : s_maxInt;
                    QuantityLabel.gameObject.SetActive(true);
                }
                else
                {
                    QuantityLabel.gameObject.SetActive(false);
                }
            }

            if (BigIcon != null)
            {
                BigIcon.alpha = 0;
            }

            var bgSprite = Background.GetComponent<UISprite>();
            if (bgSprite)
            {
                // The current name is saved only when it is not the locked sprite, so refreshes
                // while blocked keep the pre-block name for restoring.
                if (bgSprite.spriteName != "inv_lockedSlot")
                {
                    m_OriginalBgSpriteName = bgSprite.spriteName;
                }

                if (Blocked && ChangeBackgroundWhenBlocked)
                {
                    bgSprite.spriteName = "inv_lockedSlot";
                } 
                else
                {
                    bgSprite.spriteName = m_OriginalBgSpriteName;
                }
            }

            if (!IsEmpty)
            {
                m_iconAlpha = IconBaseAlpha;
                if (BigIcon != null)
                {
                    BigIcon.alpha = 1;
                    BigIcon.mainTexture = GetItemData().GetLargeIcon();
                }

                // The small icon is assigned only for a filled cell. An empty cell keeps whatever
                // sprite it had but is made invisible through the alpha of 0.
                InGameHUD.SetWidgetIcon(null, Icon, (IIcon)InspectableContent);
            }

            RefreshIconImpl();
            RefreshFiltered();
        }

        protected virtual void RefreshIconImpl()
        {

        }

        protected abstract void ShowTooltip(bool noRecurse = false);

        public abstract ItemGameData GetItemData();

        protected abstract OnyxInt StackSize { get; }

        public abstract bool IsEmpty { get; }
        
        public abstract IInspectable InspectableContent { get; }

        /// <summary>
        /// Static, so setting it pauses icon refreshes for every cell until it is cleared.
        /// </summary>
        static bool s_BlockRefresh = false;
        public static void SetRefreshBlock(bool block)
        {
            s_BlockRefresh = block;
        }

        public static bool ItemTakeValid(UIInventoryBaseGridItem from)
        {
            string error;
            return ItemTakeValid(from, out error);
        }

        /// <summary>
        /// A null cell fails. An empty cell passes. A data-only cell passes without the owner
        /// checks. Otherwise an owner is required: grid item cells are checked against their item
        /// instance, and other cells against their item data.
        /// </summary>
        public static bool ItemTakeValid(UIInventoryBaseGridItem from, out string error)
        {
            error = string.Empty;

            if (from == null)
            {
                return false;
            }

            if (from.IsEmpty)
            {
                return true;
            }

            var dataProvider = from as UIInventoryGridDataItem;
            if (dataProvider != null)
            {
                return true;
            }

            if (from.Owner == null)
            {
                return false;
            }

            var invProvider = from as UIInventoryGridItem;
            if (invProvider != null)
            {
                if (!ItemTakeValid(invProvider, invProvider.Item, out error))
                {
                    return false;
                }
            }
            else
            {
                if (!ItemTakeValid(from, from.GetItemData(), out error))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool ItemTakeValid(UIInventoryGridItem from, Item item)
        {
            string error;
            return ItemTakeValid(from, item, out error);
        }

        /// <summary>
        /// Expects from.Owner to be set, because pickpocket and store checks read it. A null item
        /// passes. The data-level checks run first. Then an equippable in an equipment slot must be
        /// unequippable (error 2049 with its name), pickpocket modes must allow the item, and items
        /// shown as locked in a store cannot be taken.
        /// </summary>
        public static bool ItemTakeValid(UIInventoryGridItem from, Item item, out string error)
        {
            error = string.Empty;

            if (from == null)
            {
                return false;
            }

            if (item == null)
            {
                return true;
            }

            if(!ItemTakeValid(from, item.ItemData, out error))
            {
                return false;
            }

            if (from.EquipmentSlot != EquipmentSlot.None)
            {
                var eq = item as Equippable;
                if(eq != null)
                {
                    if (!eq.CanUnequip())
                    {
                        error = GuiStringTable.Format(2049, eq.GetName());
                        return false;
                    }
                }
            }

            if (from.Owner.Pickpocket == PickpocketType.Pickpocket)
            {
                if (!item.IsPickpocketAllowed())
                {
                    return false;
                }
            }
            else if (from.Owner.Pickpocket == PickpocketType.ReversePickpocket)
            {
                if (!item.IsReversePickpocketAllowed())
                {
                    return false;
                }
            }

            if (from.Owner.IsStore && item.LockedVisible)
            {
                return false;
            }
            
            return true;
        }

        public static bool ItemTakeValid(UIInventoryBaseGridItem from, ItemGameData item)
        {
            string error;
            return ItemTakeValid(from, item, out error);
        }

        /// <summary>
        /// Empty data passes, and a locked cell fails without an error. For an equipment slot, the
        /// error is set to string 214 before the checks, so both a locked character and a locked
        /// equipment slot report it. Access fails only when both internal move and external take
        /// are denied. The removal rules run last.
        /// </summary>
        public static bool ItemTakeValid(UIInventoryBaseGridItem from, ItemGameData item, out string error)
        {
            error = string.Empty;

            if (from == null)
            {
                return false;
            }

            if (Onyx.DataObject.IsNullOrEmpty(item))
            {
                return true;
            }

            if (from.Locked)
            {
                return false;
            }

            if (from.EquipmentSlot != EquipmentSlot.None)
            {
                error = GuiStringTable.GetText(214); // Display "Equipment Locked" when trying to remove equipment that is locked
                if (!from.EquipmentModifyValid())
                {
                    return false;
                }

                var eqManager = ComponentUtils.GetComponent<Equipment>(from.Owner.OwnerGameObject);
                if(eqManager && eqManager.IsSlotLocked(from.EquipmentSlot))
                {
                    return false;
                }
            }

            if (from.ShipUpgradeSlot != ShipUpgradeSlotType.None)
            {
                // A ship upgrade slot needs the owner's object to be a ship whose data does not
                // lock this slot key; a non-ship owner also fails.
                ShipConfiguration ship = from.Owner.OwnerObject as ShipConfiguration;
                if (ship == null || ship.ShipData.IsSlotLocked(from.GetShipUpgradeSlotKey()))
                {
                    error = GuiStringTable.GetText(214); // Display "Equipment Locked" when trying to remove equipment that is locked
                    return false;
                }
            }
            
            if (!from.Owner.InternalMoveRestriction.CanAccess && !from.Owner.ExternalTakeRestriction.CanAccess)
            {
                error = from.Owner.InternalMoveRestriction.GetAccessError();
                return false;
            }

            if (!ItemRemoveValid(from, item, out error))
            {
                return false;
            }

            return true;
        }

        public static bool ItemDropValid(UIInventoryBaseGridItem at)
        {
            string error;
            return ItemDropValid(at, out error);
        }

        /// <summary>
        /// Ghost drags need the target to accept ghosts from the source; data-only drags check the
        /// dragged data; anything else checks the dragged item. Each passes alreadyHeld as true, so
        /// the take check on the source is skipped.
        /// </summary>
        public static bool ItemDropValid(UIInventoryBaseGridItem at, out string error)
        {
            UIGlobalInventory globalInventory = SingletonBehavior<UIGlobalInventory>.Instance;
            
            if (globalInventory.IsDraggingGhostItem)
            {
                if (at.CanReceiveGhostFrom(globalInventory.DraggedSource))
                {
                    return ItemTransferValid(globalInventory.DraggedItem, globalInventory.DraggedSource, at, out error, true);
                }
                else
                {
                    error = string.Empty;
                    return false;
                }
            }

            if (globalInventory.IsDraggingDataItem)
            {
                return ItemTransferValid(globalInventory.DraggedItemData, globalInventory.DraggedSource, at, out error, true);
            }

            return ItemTransferValid(globalInventory.DraggedItem, globalInventory.DraggedSource, at, out error, true);
        }

        /// <summary>
        /// Checks both directions: first with the take check on the source, then in reverse. The
        /// first error is kept unless it is empty, in which case the reverse error is used. If the
        /// first direction fails without a message, the result is null, since the reverse check
        /// never ran.
        /// </summary>
        public static bool ItemSwapValid(UIInventoryBaseGridItem from, UIInventoryBaseGridItem to, out string error)
        {
            string toError = null;
            bool fromToTo = false;

            if (from is UIInventoryGridItem && to is UIInventoryGridItem)
            {
                fromToTo = ItemTransferValid(((UIInventoryGridItem)from).Item, from, to, out error, false) && ItemTransferValid(((UIInventoryGridItem)to).Item, to, from, out toError);
            }
            else
            {
                fromToTo = ItemTransferValid(from.GetItemData(), from, to, out error, false) && ItemTransferValid(to.GetItemData(), to, from, out toError);
            }
           
            if (string.IsNullOrEmpty(error))
            {
                error = toError;
            }

            return fromToTo;
        }

        public static bool ItemTransferValid(Item item, UIInventoryBaseGridItem from, UIInventoryItemZone to, out string error, bool alreadyHeld = true)
        {
            return ItemTransferValid(item, null, from, to, out error, alreadyHeld);
        }

        public static bool ItemTransferValid(ItemGameData itemData, UIInventoryBaseGridItem from, UIInventoryItemZone to, out string error, bool alreadyHeld = true)
        {
            return ItemTransferValid(null, itemData, from, to, out error, alreadyHeld);
        }

        /// <summary>
        /// Zone-level check. The item data is filled in from the item when only the item is given.
        /// When the item is not already held, the source must pass the take check. Removal and
        /// insertion locks apply only when both the source owner and the target exist. The
        /// RestrictTransferTo whitelist always admits the source's own zone. Store-ness must match
        /// on both sides, so moving between a store and a non-store fails, and the
        /// ProhibitTransferTo list refuses its zones.
        /// </summary>
        public static bool ItemTransferValid(Item item, ItemGameData itemData, UIInventoryBaseGridItem from, UIInventoryItemZone to, out string error, bool alreadyHeld = true)
        {
            if (from == null)
            {
                throw new ArgumentNullException("from");
            }

            error = string.Empty;

            if(item != null && itemData == null)
            {
                itemData = item.ItemData;
            }

            if (!alreadyHeld)
            {
                if (!ItemTakeValid(from, out error))
                {
                    return false;
                }
            }

            if (from.Owner && to != null)
            {
                if (!ItemRemoveValid(from, itemData, out error))
                {
                    return false;
                }
                
                if((to.InsertionLocked & itemData.FilterType) != 0)
                {
                    return false;
                }
            }

            if (from.Owner.RestrictTransferTo.Length > 0)
            {
                if (!from.Owner.RestrictTransferTo.Contains(to) && from.Owner != to)
                {
                    return false;
                }
            }

            if ((from.Owner && from.Owner.IsStore) != (to && to.IsStore))
            {
                return false;
            }

            if (from.Owner.ProhibitTransferTo.Contains(to))
            {
                return false;
            }
            
            // Quickbar targets refuse food. They refuse ingestibles, potions or scrolls when the
            // owner has the matching status effect, with a formatted error naming the character.
            // They also refuse equippables limited to the grimoire-or-trinket slot that are not
            // grimoires.
            if (to && to.IsInventoryOfType<QuickbarInventory>())
            {
                var cons = itemData as ConsumableGameData;
                if (cons != null)
                {
                    if (Consumable.IsFoodType(cons.Type))
                    {
                        return false;
                    }

                    var stats = ComponentUtils.GetComponent<CharacterStats>(to.OwnerGameObject);
                    if (stats && stats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.CannotUseFoodDrinkDrugs) && Consumable.IsIngestibleType(cons.Type))
                    {
                        error = GuiStringTable.Format(2230, stats.Name());
                        return false;
                    }

                    if (stats && stats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.CannotUsePotions) && cons.Type == ConsumableType.Potion)
                    {
                        error = GuiStringTable.Format(3187, stats.Name());
                        return false;
                    }

                    if (stats && stats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.CannotUseScrolls) && cons.Type == ConsumableType.Scroll)
                    {
                        error = GuiStringTable.Format(3189, stats.Name());
                        return false;
                    }
                }

                var equippable = item as Equippable;
                if (equippable != null && equippable.EquippableGameData.EquipmentSlot == PermittedEquipmentSlot.GrimoireOrTrinket && !equippable.IsGrimoire)
                {
                    return false;
                }
            }

            // A null target counts as external. External moves need place access on the target and
            // take access on the source; moves within one zone need internal move access on both
            // source and target.
            bool toExternal = to != from.Owner;
            if (toExternal)
            {
                if (to != null && !to.ExternalPlaceRestriction.CanAccess)
                    {
                        error = to.ExternalPlaceRestriction.GetAccessError();
                        return false;
                    }
                    if(!from.Owner.ExternalTakeRestriction.CanAccess)
                    {
                        error = from.Owner.ExternalTakeRestriction.GetAccessError();
                        return false;
                    }
                }
                else
                {
                    if (!from.Owner.InternalMoveRestriction.CanAccess)
                    {
                        error = from.Owner.InternalMoveRestriction.GetAccessError();
                        return false;
                    }
                    if (to != null)
                    {
                        if (!to.InternalMoveRestriction.CanAccess)
                    {
                        error = to.InternalMoveRestriction.GetAccessError();
                        return false;
                    }
                }
            }

            return true;
        }

        public static bool ItemTransferValid(Item item, UIInventoryBaseGridItem from, UIInventoryBaseGridItem to, out string error, bool alreadyHeld = false)
        {
            return ItemTransferValid(item, null, from, to, out error, alreadyHeld);
        }

        public static bool ItemTransferValid(ItemGameData itemData, UIInventoryBaseGridItem from, UIInventoryBaseGridItem to, out string error, bool alreadyHeld = false)
        {
            return ItemTransferValid(null, itemData, from, to, out error, alreadyHeld);
        }

        /// <summary>
        /// Cell-level check. Nothing to move passes, and a drop back onto the same cell passes when
        /// the drag owner is unchanged. The zone rules run when the source has an owner. The target
        /// cell must then pass the take check on its own content, so a null target or a cell
        /// holding something unremovable rejects the drop. Empty target cells pass that step.
        /// </summary>
        public static bool ItemTransferValid(Item item, ItemGameData itemData, UIInventoryBaseGridItem from, UIInventoryBaseGridItem to, out string error, bool alreadyHeld = false)
        {
            error = string.Empty;

            if (item == null && Onyx.DataObject.IsNullOrEmpty(itemData))
            {
                return true;
            }

            if(itemData == null)
            {
                itemData = item.ItemData;
            }

            if (from == to && SingletonBehavior<UIGlobalInventory>.Instance.DragOwnerIsSame())
            {
                return true;
            }

            if (from.Owner != null && !ItemTransferValid(item, itemData, from, to == null ? null : to.Owner, out error, alreadyHeld))
            {
                return false;
            }
            
            if (!ItemTakeValid(to, out error))
            {
                return false;
            }

            if (to)
            {
                // Locked or blocked target cells refuse drops, and so do equipment slots whose
                // character has equipment locked.
                if (to.Locked || to.Blocked || !to.EquipmentModifyValid())
                {
                    return false;
                }
            }

            if (to && !itemData.IsOfType(to.ItemType))
            {
                return false;
            }

            if (to && to.ShipCrewSlot != ShipCrewJobType.None && !itemData.IsOfType(Game.ItemType.ShipCrew))
            {
                return false;
            }

            // A ship upgrade target needs the item's upgrade component to fit the slot type and
            // the ship slot to be unlocked. The source slot's lock is checked the same way, so an
            // item cannot leave a locked ship slot either.
            if (to && to.ShipUpgradeSlot != ShipUpgradeSlotType.None)
            {
                var comp = itemData.GetComponent<ShipUpgradeComponent>();
                if (comp == null || !to.ShipUpgradeSlot.CanAcceptType(comp.UpgradeType))
                {
                    return false;
                }

                ShipConfiguration ship = to.Owner.OwnerObject as ShipConfiguration;
                if (ship == null || ship.ShipData.IsSlotLocked(to.GetShipUpgradeSlotKey()))
                {
                    error = GuiStringTable.GetText(214); // Display "Equipment Locked" when trying to remove equipment that is locked
                    return false;
                }
            }

            if (from.ShipUpgradeSlot != ShipUpgradeSlotType.None)
            {
                ShipConfiguration ship = from.Owner.OwnerObject as ShipConfiguration;
                if (ship == null || ship.ShipData.IsSlotLocked(from.GetShipUpgradeSlotKey()))
                {
                    error = GuiStringTable.GetText(214); // Display "Equipment Locked" when trying to remove equipment that is locked
                    return false;
                }
            }

            // The error is preset to string 217 so any plain false below reports it. Only
            // equippables that can use the slot pass. If the other slot of the weapon set is
            // filled, either item being permitted in both primary and secondary fails with string
            // 1737. Then the character's slot lock and WhyCantEquip for the selected character are
            // checked, with a formatted error per reason.
            if (to && to.EquipmentSlot != EquipmentSlot.None)
            {
                error = GuiStringTable.GetText(217);
                var equipItem = item as Equippable;
                var soulbind = equipItem == null ? null : equipItem.Soulbind;
                if (equipItem != null)
                {
                    if (!equipItem.CanUseSlot(to.EquipmentSlot))
                    {
                        return false;
                    }
                    
                    var gridItem = to as UIInventoryGridItem;
                    if(gridItem != null && gridItem.WeaponSetBuddy != null && !gridItem.WeaponSetBuddy.IsEmpty)
                    {
                        if(equipItem.PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary)
                        {
                            error = GuiStringTable.GetText(1737);
                            return false;
                        }
                        else
                        {
                            var buddyEquipIfAny = gridItem.WeaponSetBuddy.Item as Equippable;

                            if (buddyEquipIfAny != null && buddyEquipIfAny.PermittedEquipmentSlot == PermittedEquipmentSlot.BothPrimaryAndSecondary)
                            {
                                error = GuiStringTable.GetText(1737);
                                return false;
                            }
                        }
                    }

                    if (to != null && to.Owner != null)
                    {
                        var eqManager = ComponentUtils.GetComponent<Equipment>(to.Owner.OwnerGameObject);
                        if (eqManager && eqManager.IsSlotLocked(to.EquipmentSlot))
                        {
                            return false;
                        }
                    }

                    var why = equipItem.WhyCantEquip(UISingletonHudWindow<UIInventoryManager>.Instance.SelectedObject.gameObject, to.EquipmentSlot);
                    if (why != CannotEquipReason.DontCare)
                    {
                        var selectedChar = UISingletonHudWindow<UIInventoryManager>.Instance.SelectedObject;
                        switch (why)
                        {
                            case CannotEquipReason.ClassMismatch:
                                error = GuiStringTable.Format(1003, item.GetName(), selectedChar.CharacterClassTitle);
                                break;
                            case CannotEquipReason.SoulboundToOther:
                                error = GuiStringTable.Format(2038, equipItem.GetName(), soulbind.GetBoundCharacterName());
                                break;
                            default:
                                error = GuiStringTable.Format(1003, item.GetName(), selectedChar.Name());
                                break;
                        }
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            if (from.EquipmentSlot != EquipmentSlot.None && to != null && to.Owner != null)
            {
                var eqManager = ComponentUtils.GetComponent<Equipment>(to.Owner.OwnerGameObject);
                if (eqManager && eqManager.IsSlotLocked(to.EquipmentSlot))
                {
                    return false;
                }
            }

            // Grimoire-or-trinket targets refuse everything while the selected character has
            // spellcasting disabled.
            if (to && to.EquipmentSlot == EquipmentSlot.GrimoireOrTrinket)
            {
                var selectedChar = UISingletonHudWindow<UIInventoryManager>.Instance.SelectedObject;
                if(selectedChar.StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableSpellcasting))
                {
                    error = GuiStringTable.GetText(1738);
                    return false;
                }
            }

            // Example: if the item's filter bits do not overlap RestrictByFilter, the drop fails
            // unless OrAllowEquipment is set and the item is an equippable that can use that slot.
            if (to && to.RestrictByFilter != ItemFilter.None && (itemData.FilterType & to.RestrictByFilter) == 0)
            {
                var eq = item as Equippable;
                if (to.OrAllowEquipment != EquipmentSlot.None && eq != null && eq.CanUseSlot(to.OrAllowEquipment))
                {
                    // Skip falling through to the return false because its equipment that is cool
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stricter than the take check: the source zone must have no transfer whitelist, must not
        /// be a store while the store window is visible, and must grant external take access.
        /// </summary>
        public static bool ItemPlayerTakeValid(Item invitem, UIInventoryGridItem from, out string error)
        {
            error = string.Empty;

            if (!ItemTakeValid(from, invitem, out error))
            {
                return false;
            }

            if (from.Owner.RestrictTransferTo.Length > 0)
            {
                return false;
            }

            if (from.Owner && from.Owner.IsStore && UISingletonHudWindow<UIStoreManager>.Instance != null && UISingletonHudWindow<UIStoreManager>.Instance.IsVisible)
            {
                return false;
            }

            if (!from.Owner.ExternalTakeRestriction.CanAccess)
            {
                error = from.Owner.ExternalTakeRestriction.GetAccessError();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cells without an owner, and non-equipment slots, are always modifiable. Equipment slots
        /// also need CharacterStats on the owner's object that do not report locked equipment; a
        /// missing stats component counts as locked.
        /// </summary>
        public bool EquipmentModifyValid()
        {
            if (Owner)
            {
                CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(Owner.OwnerGameObject);
                return EquipmentSlot == EquipmentSlot.None || (stats && !stats.IsEquipmentLocked);
            }

            return true;
        }

        /// <summary>
        /// Quest items outside external containers cannot be removed while the inventory window is
        /// inactive (string 4802), but only if the manager exists. Any overlap between the zone's
        /// removal lock and the item's filter then fails. A food overlap sets string 4152. A
        /// quest-only overlap is allowed for quest equippables. For example, an overlap of Quest
        /// alone on a quest equippable passes, but an overlap of food and Quest together fails.
        /// </summary>
        static bool ItemRemoveValid(UIInventoryBaseGridItem from, ItemGameData item, out string error)
        {
            error = string.Empty;

            if (item.IsQuestItem && !from.Owner.IsExternalContainer)
            {
                if(UISingletonHudWindow<UIInventoryManager>.Instance && !UISingletonHudWindow<UIInventoryManager>.Instance.WindowActive())
                {
                    error = GuiStringTable.GetText(4802);
                    return false;
                }
            }

            var temp = from.Owner.RemovalLocked & item.FilterType;
            if (temp != ItemFilter.None)
            {
                if ((temp & ItemFilter.FoodOrDrink) != 0)
                {
                    error = GuiStringTable.GetText(4152);
                }
                else if ((temp & ItemFilter.Quest) != 0)
                {
                    if(item.IsOfType(Game.ItemType.QuestEquippable))
                    {
                        return true;
                    }
                }

                return false;
            }
            return true;
        }
    }
}
