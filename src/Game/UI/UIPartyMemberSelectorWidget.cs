
/*
 * Party member slot that both holds its own character and listens to a parent selector. Assigning
 * SelectedObject shows or hides the slot, wires the inventory receiver, fires
 * OnSelectedObjectChanged and refreshes the toggle. A click pushes this slot's character into the
 * parent selector. A double-click takes all items into its inventory when the loot window or the
 * ship duel results window is active.
 */
namespace Game.UI
{
    public class UIPartyMemberSelectorWidget : UIParentSelectorListener<CharacterStats>, ISelectAnObjectMutable<CharacterStats>
    {
        /// <summary>
        /// m_selectedObject is the character this slot shows, while m_selection is the parent's
        /// latest selection; the toggle is on only when both are the same non-null object.
        /// </summary>
        private CharacterStats m_selectedObject;
        private CharacterStats m_selection;

        public UnityEngine.GameObject PortraitContainer;
        public UISprite Background;
        public UnityEngine.Collider Collider;
        public UIInventoryItemReciever Reciever;
        /// <summary>
        /// Fetched lazily in RefreshSelected, and only on a call coming from a selection
        /// notification.
        /// </summary>
        private UIMultiSpriteImageButton m_button;

        private Onyx.OnyxEvent m_onSelectedObjectChanged = new Onyx.OnyxEvent();

        public CharacterStats SelectedObject
        {
            get { return m_selectedObject; }
            set
            {
                m_selectedObject = value;

                // A null character deactivates the whole game object.
                this.gameObject.SetActive(m_selectedObject != null);

                if (Reciever)
                {
                    // Only when a receiver is assigned is it given this character's inventory,
                    // this widget and the parent selector.
                    this.Reciever.Reciever = ComponentUtils.GetComponent<Inventory>(m_selectedObject);
                    this.Reciever.PartyMemberSelectWidget = this;
                    this.Reciever.PartyPopulator = this.ParentSelector;
                }

                OnSelectedObjectChanged.Trigger();

                // Passes false, so if no notification has arrived yet m_button is still null and
                // the toggle is left unchanged.
                RefreshSelected(false);
            }
        }

        public Onyx.OnyxEvent OnSelectedObjectChanged
        {
            get { return m_onSelectedObjectChanged; }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

			if(Collider)
            {
                // The double-click handler is attached once on start, and only when a collider is
                // assigned.
                UIEventListener.Get(Collider).onDoubleClick += OnDoubleClick;
            }
        }

        private void OnClick()
        {
            var selector = ParentSelector as ISelectAnObjectMutable<CharacterStats>;
            if (selector != null)
            {
                (selector).SelectedObject = this.SelectedObject;
            }
        }

        private void OnDoubleClick(UnityEngine.GameObject sender)
        {
            // The loot window is checked first, so when both windows are active only the loot
            // manager takes the items.
            if(UISingletonHudWindow<UILootManager>.Instance.WindowActive())
            {
                var inventory = SelectedObject.GetComponent<Inventory>();

                if(inventory)
                {
                    UISingletonHudWindow<UILootManager>.Instance.TakeAll(inventory);
                }
            }
            else if(UISingletonHudWindow<UIShipDuelResultsManager>.Instance.WindowActive())
            {
                var inventory = SelectedObject.GetComponent<Inventory>();

                if(inventory)
                {
                    UISingletonHudWindow<UIShipDuelResultsManager>.Instance.TakeAll(inventory);
                }
            }
        }

        private void RefreshSelected(bool fromNotification)
        {

            // For example, if the parent selected character A and this slot holds A, b is true; if
            // either is null, or the slot holds B, b is false.
            bool b = m_selection != null && m_selection == this.SelectedObject;
            if (m_button == null && fromNotification)
            {
                m_button = this.GetComponent<UIMultiSpriteImageButton>();
            }
            if (m_button != null)
            {
                m_button.SetToggleState(b);
            }
        }

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);
            m_selection = selection;
            RefreshSelected(true);
        }
    }
}
