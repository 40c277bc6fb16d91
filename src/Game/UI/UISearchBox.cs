/*
 * Debounces search input. Each text change, clear-button press or empty deselect stores the text,
 * marks the box dirty and restarts a half-second cooldown. OnyxUpdate raises OnSearch once, after
 * the cooldown runs out with no newer edit. Listeners added in OnyxAwake are removed again in
 * OnyxDestroy. Consumers read SearchText and UseFilter when OnSearch fires.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UISearchBox : OnyxBehavior
    {
        [SerializeField]
        private TMP_InputField InputField;

        [SerializeField]
        private UIMultiSpriteImageButton ClearButton;

        private bool m_dirty;
        /// <summary>
        /// Counts down in unscaled time, so the delay holds while the game is paused or
        /// time-scaled; starting at 0.5 also blocks any OnSearch in the first half second.
        /// </summary>
        private float m_refreshCooldown = 0.5f;
        private float m_refreshDuration = 0.5f;

        public OnyxEvent OnSearch = new OnyxEvent();
        private string m_searchText = string.Empty;
        public bool UseFilter => !string.IsNullOrEmpty(SearchText);
        public string SearchText => m_searchText;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            if (InputField)
            {
                InputField.onValueChanged.AddListener(OnTextUpdate);
                InputField.onDeselect.AddListener(OnDeselect);
            }

            if (ClearButton)
            {
                ClearButton.onClick += OnClearSearchButtonClicked;
            }

        }

        protected override void OnyxDestroy()
        {
            if (InputField)
            {
                InputField.onValueChanged.RemoveListener(OnTextUpdate);
                InputField.onDeselect.RemoveListener(OnDeselect);
            }

            if(ClearButton)
            {
                ClearButton.onClick -= OnClearSearchButtonClicked;
            }

            base.OnyxDestroy();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Example: three keystrokes 0.2 s apart each reset the cooldown, so OnSearch fires
            // once, about 0.5 s after the last one; the dirty flag is only checked once the
            // cooldown reaches zero or below.
            if (m_refreshCooldown > 0)
            {
                m_refreshCooldown -= Time.unscaledDeltaTime;
            }
            else
            {
                if (m_dirty)
                {
                    m_dirty = false;
                    OnSearch.Trigger();
                }
            }
        }

        private void MarkAsDirty()
        {
            m_dirty = true;
            m_refreshCooldown = m_refreshDuration;
        }

        private void OnTextUpdate(string str)
        {
            m_searchText = str;
            MarkAsDirty();
        }

        private void OnDeselect(string str)
        {
            // An empty field on deselect still runs ResetFields, which marks the box dirty, so a
            // refresh is raised even if the text was already empty.
            if (string.IsNullOrEmpty(str))
            {
                ResetFields();
            }
        }

        private void OnClearSearchButtonClicked(GameObject go)
        {
            ResetFields();
        }

        private void ResetFields()
        {
            // Setting text may also raise onValueChanged and so OnTextUpdate; either path leaves
            // m_searchText empty and the box dirty.
            InputField.text = string.Empty;
            m_searchText = string.Empty;
            MarkAsDirty();
        }
    }
}
