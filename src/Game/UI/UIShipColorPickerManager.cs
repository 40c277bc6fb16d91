/*
 * Lets the player recolor a ship's sails, hull and name, writing each pick into a
 * ShipConfiguration at once and rolling it back if the window closes without acceptance.
 * ShowWindow loads the ship's colors into the selection fields, and LoadColorLists snapshots them
 * and fills four color lists. Picks from those lists reach the property setters through the
 * handlers subscribed in OnyxStart. Every close goes through Hide, which calls TryCancel, and only
 * the accept button sets Result to Affirmative first, so only then are the edits kept.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIShipColorPickerManager : UISingletonHudWindow<UIShipColorPickerManager>, ISelectAnObject<ShipConfiguration>
    {
        #region Member Fields

        private Color m_sailsMajorColorSelection;
        private Color m_sailsMinorColorSelection;
        private Color m_hullColorSelection;
        private Color m_shipNameColorSelection;

        /// <summary>
        /// Snapshot taken by LoadColorLists at the start of each showing; TryCancel restores these
        /// when the showing ends without acceptance.
        /// </summary>
        private Color m_initialSailsMajorColor;
        private Color m_initialSailsMinorColor;
        private Color m_initialHullColor;
        private Color m_initialShipNameColor;

        private ShipConfiguration m_selectedObject;

        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        #endregion

        #region Serialized Fields

        [SerializeField] private UIColorListPopulator m_sailsMajorColors;
        [SerializeField] private UIColorListPopulator m_sailsMinorColors;
        [SerializeField] private UIColorListPopulator m_hullColors;
        [SerializeField] private UIColorListPopulator m_shipNameColors;

        [SerializeField] private GameObject m_acceptButton;

        #endregion

        #region Properties

        /// <summary>
        /// Raised with the slot and its new color after the configuration is updated, only on a
        /// real change, and also when TryCancel rolls a slot back.
        /// </summary>
        public readonly OnyxEvent<ShipColorType, Color> OnColorChanged = new OnyxEvent<ShipColorType, Color>();

        public Color SailsMajorColor
        {
            get { return m_sailsMajorColorSelection; }
            // Assigning an equal color does nothing, so list echoes and repeated rollbacks write
            // nothing. A differing value needs SelectedObject set, since the configuration is
            // written before the event fires. The other three setters work the same way for their
            // slots.
            private set
            {
                if (m_sailsMajorColorSelection != value)
                {
                    m_sailsMajorColorSelection = value;
                    SelectedObject.SetColor(ShipColorType.SailsMajor, value);
                    OnColorChanged.Trigger(ShipColorType.SailsMajor, m_sailsMajorColorSelection);
                }
            }
        }

        public Color SailsMinorColor
        {
            get { return m_sailsMinorColorSelection; }
            private set
            {
                if (m_sailsMinorColorSelection != value)
                {
                    m_sailsMinorColorSelection = value;
                    SelectedObject.SetColor(ShipColorType.SailsMinor, value);
                    OnColorChanged.Trigger(ShipColorType.SailsMinor, m_sailsMinorColorSelection);
                }
            }
        }

        public Color HullColor
        {
            get { return m_hullColorSelection; }
            private set
            {
                if (m_hullColorSelection != value)
                {
                    m_hullColorSelection = value;
                    SelectedObject.SetColor(ShipColorType.Hull, value);
                    OnColorChanged.Trigger(ShipColorType.Hull, m_hullColorSelection);
                }
            }
        }

        public Color ShipNameColor
        {
            get
            {
                return m_shipNameColorSelection;
            }
            private set
            {
                if (m_shipNameColorSelection != value)
                {
                    m_shipNameColorSelection = value;
                    SelectedObject.SetColor(ShipColorType.ShipName, value);
                    OnColorChanged.Trigger(ShipColorType.ShipName, m_shipNameColorSelection);
                }
            }
        }
        
        /// <summary>
        /// Cancel from ShowWindow until the accept button sets Affirmative; read it after the
        /// window hides to learn whether the new colors were kept.
        /// </summary>
        public UIMessageBox.Result Result
        {
            get;
            private set;
        }

        #endregion

        #region ISelectAnObject

        public ShipConfiguration SelectedObject
        {
            get
            {
                return m_selectedObject;
            }
            set
            {
                m_selectedObject = value;
                OnSelectedObjectChanged.Trigger();
            }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get
            {
                return m_onSelectedObjectChanged;
            }
        }

        #endregion

        #region OnyxBehavior

        /// <summary>
        /// Subscribed once here rather than per showing, so the lists and the accept button stay
        /// wired for the window's lifetime.
        /// </summary>
        protected override void OnyxStart()
        {
            base.OnyxStart();

            m_sailsMajorColors.OnColorChanged.Subscribe(OnSailsMajorColorChanged);
            m_sailsMinorColors.OnColorChanged.Subscribe(OnSailsMinorColorChanged);
            
            m_hullColors.OnColorChanged.Subscribe(OnHullColorChanged);
            m_shipNameColors.OnColorChanged.Subscribe(OnShipNameColorChanged);

            UIEventListener.Get(m_acceptButton).onClick += OnAcceptButtonClicked;
        }
        
        /// <summary>
        /// Must run after the selection fields hold the ship's colors, because the snapshot taken
        /// first becomes the rollback point. If setting a list's SelectedColor raises its change
        /// event, the setter sees an equal value and does nothing. Hull and ship name reuse the
        /// major list; only the minor sails use the minor list.
        /// </summary>
        private void LoadColorLists()
        {
            m_initialSailsMajorColor = SailsMajorColor;
            m_initialSailsMinorColor = SailsMinorColor;
            m_initialHullColor = HullColor;
            m_initialShipNameColor = ShipNameColor;

            m_sailsMajorColors.Set(ColorListManager.GetMajorColorList());
            m_sailsMajorColors.SelectedColor = SailsMajorColor;

            m_sailsMinorColors.Set(ColorListManager.GetMinorColorList());
            m_sailsMinorColors.SelectedColor = SailsMinorColor;

            m_hullColors.Set(ColorListManager.GetMajorColorList());
            m_hullColors.SelectedColor = HullColor;

            m_shipNameColors.Set(ColorListManager.GetMajorColorList());
            m_shipNameColors.SelectedColor = ShipNameColor;
        }

        private void OnSailsMajorColorChanged(Color color)
        {
            SailsMajorColor = color;
        }

        private void OnSailsMinorColorChanged(Color color)
        {
            SailsMinorColor = color;
        }

        private void OnHullColorChanged(Color color)
        {
            HullColor = color;
        }

        private void OnShipNameColorChanged(Color color)
        {
            ShipNameColor = color;
        }

        /// <summary>
        /// Set before hiding so the TryCancel inside Hide sees Affirmative and keeps the edits.
        /// </summary>
        private void OnAcceptButtonClicked(GameObject sender)
        {
            Result = UIMessageBox.Result.Affirmative;

            // Close this window
            HideWindow(false);
        }

        protected override bool Hide(bool forced)
        {
            TryCancel();
            return base.Hide(forced);
        }

        #endregion

        #region HUD Window

        /// <summary>
        /// Rolls back a previous showing that was never accepted, then resets Result so this
        /// showing counts as cancelled until accepted.
        /// </summary>
        public void ShowWindow(ShipConfiguration shipConfig)
        {
            TryCancel();

            Result = UIMessageBox.Result.Cancel;

            SelectedObject = shipConfig;

            ShowWindow();

            // Written to the backing fields, bypassing the setters, so loading the colors neither
            // writes them back to the configuration nor raises OnColorChanged.
            m_sailsMajorColorSelection = shipConfig.GetColor(ShipColorType.SailsMajor);
            m_sailsMinorColorSelection = shipConfig.GetColor(ShipColorType.SailsMinor);
            m_hullColorSelection = shipConfig.GetColor(ShipColorType.Hull);
            m_shipNameColorSelection = shipConfig.GetColor(ShipColorType.ShipName);

            LoadColorLists();
        }

        /// <summary>
        /// Uses the setters, so each slot that differs from its snapshot is written back and
        /// announced, and untouched slots make no calls. After an accepted showing it does nothing.
        /// </summary>
        private void TryCancel()
        {
            if (Result != UIMessageBox.Result.Affirmative)
            {
                SailsMajorColor = m_initialSailsMajorColor;
                SailsMinorColor = m_initialSailsMinorColor;
                HullColor = m_initialHullColor;
                ShipNameColor = m_initialShipNameColor;
            }
        }

        #endregion
    }
}
