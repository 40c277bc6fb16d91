/*
 * Fills a list of colour swatch buttons from a colour list and tracks which colour is selected.
 * Each clone gets a click handler in InitClone. A click copies the swatch's colour into
 * SelectedColor, which re-toggles every active swatch and raises OnColorChanged. A subrace that
 * does not use the colour type gets an empty list, and its content parent is hidden.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [SuggestComponent(typeof(UIColorListPopulatorCharacterConfig))]
	public class UIColorListPopulator : UIPopulator
	{
        public readonly OnyxEvent<UnityEngine.Color> OnColorChanged = new OnyxEvent<UnityEngine.Color>();

        public UnityEngine.Color SelectedColor
        {
            get { return m_selectedColor; }
            set
            {
                m_selectedColor = value;
                // Matching is approximate, so a stored colour that is slightly off still toggles
                // its swatch. A colour absent from the list toggles none.
                foreach (GameObject obj in ActiveChildren)
                {
                    UIColorButton colorButton = obj.GetComponent<UIColorButton>();
                    colorButton.SetToggleState(ColorUtilities.Approximately(colorButton.Color, m_selectedColor));
                }
                // Raised on every assignment, even when the value is unchanged.
                OnColorChanged.Trigger(m_selectedColor);
            }
        }

        [SerializeField, Tooltip("Object to disable if this color list is not used.")]
        private GameObject m_contentParent;
        private UnityEngine.Color m_selectedColor;

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

            // Handlers come off every clone in m_clones, not only the active ones, matching the
            // subscription made in InitClone.
            for (int i = 0; i < m_clones.Count; ++i)
            {
                UIEventListener.Get(m_clones[i]).onClick -= OnChildClick;
            }
		}

        protected override void InitClone ( GameObject clone )
        {
            base.InitClone(clone);
            UIEventListener.Get(clone).onClick += OnChildClick;
        }

        public void Set(CharacterColorType colorType, SubraceGameData subrace)
        {
            bool display = NPCAppearanceOptionsGameData.Instance.GetSubraceAppearanceData(subrace).UsesColorType(colorType);
            if (display)
            {
                Set(ColorListManager.GetColorList(colorType, subrace));
            }
            else
            {
                Populate(0);
                if (m_contentParent != null)
                {
                    m_contentParent.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Rebuilds from scratch, with one activated clone per colour in list order. The stored
        /// selection is not reapplied here, so SelectedColor or RefreshVisuals must follow to set
        /// the toggles.
        /// </summary>
        public void Set(ColorList list)
        {
            Populate(0);

            foreach (UnityEngine.Color color in list)
            {
                UIColorButton button = ActivateClone<UIColorButton>();
                button.Set(color);
            }

            if (m_contentParent != null)
            {
                m_contentParent.SetActive(true);
            }
        }

        /// <summary>
        /// Re-toggles the swatches against the stored selection without raising OnColorChanged.
        /// </summary>
        public void RefreshVisuals()
        {
            foreach (GameObject obj in ActiveChildren)
            {
                UIColorButton colorButton = obj.GetComponent<UIColorButton>();
                colorButton.SetToggleState(ColorUtilities.Approximately(colorButton.Color, m_selectedColor));
            }
        }

        private void OnChildClick(GameObject sender)
        {
            UnityEngine.Color color = sender.GetComponent<UIColorButton>().Color;
            SelectedColor = color;
        }
    }
}
