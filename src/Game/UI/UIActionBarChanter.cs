/*
 * Shows the chant display while the character selected for the action bars has a ChanterTrait
 * ability, and hides it otherwise. PartyManager selection changes replace SelectedStats, whose
 * setter moves the AbilityList listener to the new character and reloads the display. After that,
 * ability additions and removals update the display without waiting for another selection change.
 */
using Game.GameData;
using Onyx;
using System.ComponentModel;

namespace Game.UI
{
    /// <summary>
    /// This is a simple controller to hook up chant display data and load the display with it as a list change occurs
    /// </summary>
    public class UIActionBarChanter : SingletonBehavior<UIActionBarChanter>
    {
        private CharacterStats m_selectedStats;
        /// <summary>
        /// The setter removes the handler from the old character's AbilityList before adding it to
        /// the new one, then refreshes. Assigning null, as OnyxDestroy does, only detaches the
        /// handler and hides the display.
        /// </summary>
        private CharacterStats SelectedStats
        {
            get { return m_selectedStats; }
            set
            {
                if (m_selectedStats)
                {
                    m_selectedStats.AbilityList.OnListChanged -= OnAbilitiesChanged;
                }
                m_selectedStats = value;
                if (m_selectedStats)
                {
                    m_selectedStats.AbilityList.OnListChanged += OnAbilitiesChanged;
                }
                Refresh();
            }
        }
        public UIActionBarChanterDisplay Display;
        
        public int PixelsPerSecond = 80;
        public int PixelVerticalShift = 12;

        protected override void OnyxStart()
        {
            base.OnyxStart();
            PartyManager.OnAnySelectionChanged.Subscribe(OnSelectionChanged);

            // Loads the current selection at start, since the event reports only later changes.
            SelectedStats = ComponentUtils.GetComponent<CharacterStats>(UIAbilityBar.GetSelectedForBars());
        }

        protected override void OnyxDestroy()
        {
            PartyManager.OnAnySelectionChanged.UnsubscribeSafe(OnSelectionChanged);
            SelectedStats = null;
            base.OnyxDestroy();
        }

        void OnSelectionChanged()
        {
            CharacterStats selectedStats = ComponentUtils.GetComponent<CharacterStats>(UIAbilityBar.GetSelectedForBars());
            // Reassigns only on a real change, which avoids a needless resubscribe and reload.
            if (selectedStats != m_selectedStats)
            {
                SelectedStats = selectedStats;
            }
        }

        void OnAbilitiesChanged(object sender, ListChangedEventArgs e)
        {
            AbilityList list = (AbilityList)sender;
            // An added item is loaded only if it is a chant. A deletion rescans the whole list,
            // since the removed item may have been the chant. Other change types are ignored.
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                ChanterTrait chant = list.Abilities[e.NewIndex] as ChanterTrait;
                if (chant != null)
                {
                    Display.gameObject.SetActive(true);
                    Display.Load(chant);
                }
            }
            else if (e.ListChangedType == ListChangedType.ItemDeleted)
            {
                Refresh();
            }
        }

        void Refresh()
        {
            if (m_selectedStats != null)
            {
                // The first ChanterTrait found is shown; with no selection or no chant, the
                // display is deactivated.
                ChanterTrait chant = m_selectedStats.AbilityList.FindAbilityByType<ChanterTrait>();
                if (chant != null)
                {
                    Display.gameObject.SetActive(true);
                    Display.Load(chant);
                    return;
                }
            }
            Display.gameObject.SetActive(false);
        }
    }
}
