/*
 * Shows one entry of the tactical event list, choosing among a round marker, a cast marker and a
 * turn marker for the TacticalEvent set through SelectedObject. Assigning a different event
 * reloads the markers and then raises OnSelectedObjectChanged. Assigning the event already held
 * does nothing.
 */
using Game.TacticalMode;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UITacticalModeEvent : OnyxBehavior, ISelectAnObject<TacticalEvent>
    {
        [SerializeField]
        private UITacticalTurnMarker m_turnMarker = null;

        [SerializeField]
        private UITacticalCastMarker m_castMarker = null;

        [SerializeField]
        private GameObject m_roundMarker = null;

        private TacticalEvent m_event = null;

        public TacticalEvent SelectedObject
        {
            get
            {
                return m_event;
            }
            set
            {
                if (m_event != value)
                {
                    m_event = value;

                    // Reload runs before the change event is raised, so listeners see the markers
                    // already updated.
                    Reload();
                    m_onSelectedObjectChanged.Trigger();
                }
            }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get
            {
                return m_onSelectedObjectChanged;
            }
        }
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();


        /// <summary>
        /// Reload UI.
        /// </summary>
        private void Reload()
        {
            // Round-start events show only the round marker and skip the actor and visibility
            // checks that other events need.
            TacticalRoundStartEvent roundStartEvent = m_event as TacticalRoundStartEvent;
            if (roundStartEvent != null)
            {
                m_roundMarker.SetActive(true);
                m_turnMarker.gameObject.SetActive(false);
                m_castMarker.gameObject.SetActive(false);
            }
            else if (m_event != null && m_event.Actor != null && m_event.IsVisible)
            {
                // For visible events with an actor, cast-finished events get the cast marker and
                // every other type gets the turn marker. The chosen marker is then reloaded with
                // the event.
                TacticalCastFinishedEvent castEvent = m_event as TacticalCastFinishedEvent;
                if (castEvent != null)
                {
                    m_roundMarker.SetActive(false);
                    m_turnMarker.gameObject.SetActive(false);
                    m_castMarker.gameObject.SetActive(true);
                    m_castMarker.Reload(m_event as TacticalCastFinishedEvent);
                }
                else
                {
                    m_roundMarker.SetActive(false);
                    m_turnMarker.gameObject.SetActive(true);
                    m_castMarker.gameObject.SetActive(false);
                    m_turnMarker.Reload(m_event);
                }
            }
            else
            {
                // Null events, events without an actor and hidden events leave all three markers
                // off.
                m_roundMarker.SetActive(false);
                m_turnMarker.gameObject.SetActive(false);
                m_castMarker.gameObject.SetActive(false);
            }
        }
    }
}
