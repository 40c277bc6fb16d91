/*
 * Runs a HUD window for choosing a character's major and minor colours, for either a live
 * character or a character-creation entry. ShowWindow reverts any unaccepted choice, opens the
 * window, seeds the current colours and fills both colour lists from the subrace. Swatch clicks
 * flow from the lists' OnColorChanged into MajorColor and MinorColor, which raise this class's own
 * OnColorChanged. Accept marks the result Affirmative and hides the window. Any other hide
 * restores the colours snapshotted when the lists were loaded.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterColorPickerManager : UISingletonHudWindow<UICharacterColorPickerManager>
    {
        /// <summary>
        /// Fires only when a property setter sees a different value, so listeners get live previews
        /// but no repeats.
        /// </summary>
        public readonly OnyxEvent<CharacterColorType, Color> OnColorChanged = new OnyxEvent<CharacterColorType, Color>();

        public Color MajorColor
        {
            get { return m_majorColorSelection; }
            private set
            {
                if (m_majorColorSelection != value)
                {
                    m_majorColorSelection = value;
                    OnColorChanged.Trigger(CharacterColorType.Major, m_majorColorSelection);
                }
            }
        }

        public Color MinorColor
        {
            get { return m_minorColorSelection; }
            private set
            {
                if (m_minorColorSelection != value)
                {
                    m_minorColorSelection = value;
                    OnColorChanged.Trigger(CharacterColorType.Minor, m_minorColorSelection);
                }
            }
        }

        public UIMessageBox.Result Result { get; private set; }

        private Color m_majorColorSelection;
        private Color m_minorColorSelection;
        private Color m_initialMajorColor;
        private Color m_initialMinorColor;

        [SerializeField]
        private UIColorListPopulator m_majorColors;
        [SerializeField]
        private UIColorListPopulator m_minorColors;
        [SerializeField]
        private GameObject m_acceptButton;

        protected override void OnyxStart()
        {
            base.OnyxStart();

            m_majorColors.OnColorChanged.Subscribe(OnMajorColorChanged);
            m_minorColors.OnColorChanged.Subscribe(OnMinorColorChanged);
            UIEventListener.Get(m_acceptButton).onClick += OnAcceptButtonClicked;
        }

        protected override void Show()
        {
            base.Show();
            // Every opening starts as a cancel, so closing without Accept reverts the colours.
            Result = UIMessageBox.Result.Cancel;
        }

        /// <summary>
        /// TryCancel runs before the base hide, so listeners receive the restored colours while the
        /// window is still closing.
        /// </summary>
        protected override bool Hide(bool forced)
        {
            TryCancel();
            return base.Hide(forced);
        }

        private void LoadColorLists(Game.GameData.SubraceGameData subrace)
        {
            // The snapshot is taken after ShowWindow seeded the colours, so it is what TryCancel
            // restores.
            m_initialMajorColor = MajorColor;
            m_initialMinorColor = MinorColor;
            m_majorColors.Set(ColorListManager.GetColorList(CharacterColorType.Major, subrace));
            // Setting SelectedColor makes the list raise its change event. That loops back into
            // MajorColor but raises nothing, since the value already matches.
            m_majorColors.SelectedColor = MajorColor;
            m_minorColors.Set(ColorListManager.GetColorList(CharacterColorType.Minor, subrace));
            m_minorColors.SelectedColor = MinorColor;
        }

        private void OnMajorColorChanged(Color color)
        {
            MajorColor = color;
        }

        private void OnMinorColorChanged(Color color)
        {
            MinorColor = color;
        }

        private void OnAcceptButtonClicked(GameObject sender)
        {
            Result = UIMessageBox.Result.Affirmative;
            HideWindow(false);
        }

        public void ShowWindow(CharacterStats character)
        {
            // Reverts an unaccepted choice still pending from the previous opening before the new
            // character's colours replace it.
            TryCancel();
            ShowWindow();
            NPCAppearance appearance = character.GetComponent<NPCAppearance>();
            // Without an NPCAppearance, the colours keep whatever the last selection left, and
            // those become the initial colours.
            if (appearance != null)
            {
                MajorColor = appearance.primaryColor;
                MinorColor = appearance.secondaryColor;
            }
            LoadColorLists(character.SubraceData);
        }

        public void ShowWindow(CharacterCreationCharacter character)
        {
            TryCancel();
            ShowWindow();
            MajorColor = character.MajorColor;
            MinorColor = character.MinorColor;
            LoadColorLists(character.Subrace);
        }

        /// <summary>
        /// After an Accept, Result stays Affirmative until the next Show, so later hides keep the
        /// chosen colours.
        /// </summary>
        private void TryCancel()
        {
            if(Result != UIMessageBox.Result.Affirmative)
            {
                MajorColor = m_initialMajorColor;
                MinorColor = m_initialMinorColor;
            }
        }
    }
}
