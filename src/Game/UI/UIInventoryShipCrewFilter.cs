/*
 * Filter buttons for the crew list by job, all sharing one static current filter. Setting
 * CurrentFilter fires OnCurrentFilterChanged; each button uses it to refresh its selected look,
 * and crew grids use it to reload. Clicking a button toggles between its own job and None, so at
 * most one job is active at a time. When there is no UIMultiSpriteImageButton on the object,
 * clicks and tooltips come from a child sprite through NGUI's UIEventListener.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIInventoryShipCrewFilter : OnyxBehavior
    {
        public static readonly OnyxEvent<ShipCrewJobType> OnCurrentFilterChanged = new OnyxEvent<ShipCrewJobType>();

        /// <summary>
        /// Static, so every instance shares the choice and it outlives any single button; None
        /// means no filter.
        /// </summary>
        private static ShipCrewJobType s_currentFilter = ShipCrewJobType.None;
        public static ShipCrewJobType CurrentFilter
        {
            get
            {
                return s_currentFilter;
            }
            set
            {
                // The event fires on every assignment, even when the value does not change.
                s_currentFilter = value;
                OnCurrentFilterChanged.Trigger(s_currentFilter);
            }
        }

        [SerializeField]
        private ShipCrewJobType m_filterType;

        [SerializeField]
        private UISprite m_selectedSprite;

        [SerializeField]
        private UISprite m_buttonSprite;

        private UIMultiSpriteImageButton m_button;

        public bool Selected
        {
            get
            {
                return CurrentFilter == m_filterType;
            }
            set
            {
                // Setting false clears the filter to None, even if another job's button is the one
                // currently selected.
                CurrentFilter = (!value) ? ShipCrewJobType.None : m_filterType;
            }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            OnCurrentFilterChanged.Subscribe(OnFilterChanged);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            // Without the button component, the child sprite's events drive OnClick and OnTooltip.
            // With it, the selection look is set only through SetOverridePressed in
            // RefreshSelected.
            m_button = GetComponent<UIMultiSpriteImageButton>();
            if (!m_button)
            {
                UIEventListener.Get(m_buttonSprite.gameObject).onClick += OnChildClicked;
                UIEventListener.Get(m_buttonSprite.gameObject).onTooltip += OnChildTooltip;
            }
            RefreshSelected();
        }

        protected override void OnyxDestroy()
        {
            OnCurrentFilterChanged.UnsubscribeSafe(OnFilterChanged);
            base.OnyxDestroy();
        }

        private void OnClick()
        {
            // Clicking the active job turns the filter back to None, while clicking another job
            // replaces the current one.
            Selected = !Selected;
        }

        private void OnChildClicked(GameObject sender)
        {
            OnClick();
        }

        private void OnTooltip(bool over)
        {
            if (over)
            {
                // The tooltip text is the job's display name, looked up from game data for this
                // button's job.
                UIActionBarTooltip.GlobalShow(m_buttonSprite, CustomGameDataLookup.GetShipCrewJobDataObject(m_filterType).GetName());
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        private void OnChildTooltip(GameObject sender, bool over)
        {
            OnTooltip(over);
        }

        private void OnFilterChanged(ShipCrewJobType mask)
        {
            RefreshSelected();
        }

        public void RefreshSelected()
        {
            // The selection marker is shown or hidden through alpha, and when a button component
            // exists, its pressed look follows the same state.
            m_selectedSprite.alpha = (!Selected) ? 0 : 1;
            if (m_button)
            {
                m_button.SetOverridePressed(Selected, false);
            }
        }
    }
}
