/*
 * Tooltip for one ship crew member, reachable through the static Instance so any widget can open
 * it with GlobalShow. Setting SelectedObject first toggles the culture and injury sections to
 * match the member, then notifies listeners, so bound widgets update against sections already
 * shown or hidden. Injury state is looked up in the SevereInjuryManager table by the member's crew
 * object GUID.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIShipCrewMemberTooltip : UIBaseTooltip, ISelectAnObjectMutable<ShipCrewMember>
    {
        public static UIShipCrewMemberTooltip Instance { get; private set; }

        private ShipCrewMember m_selectedObject;

        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        [Tooltip("Root game object for displaying culture and personality information. Disabled if the selected object has no culture or personality.")]
        public GameObject CultureRoot;

        [Tooltip("Root game object for displaying injury information. Disabled if the selected object has no injuries.")]
        public GameObject InjuryRoot;

        // --------- ISelectAnObject ---------
        public ShipCrewMember SelectedObject
        {
            get
            {
                return m_selectedObject;
            }
            set
            {
                m_selectedObject = value;

                if( CultureRoot != null )
                {
                    CultureRoot.SetActive( HasCulture() );
                }

                if( InjuryRoot != null )
                {
                    InjuryRoot.SetActive( HasInjuries() );
                }

                m_onSelectedObjectChanged.Trigger();
            }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get
            {
                return m_onSelectedObjectChanged;
            }
        }
        // --------- ISelectAnObject ---------

        #region OnyxBehavior

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            Instance = this;
        }

        protected override void OnyxDestroy()
        {
            // Clears the static reference only if it still points here, so destroying an older
            // tooltip cannot clear a newer one registered since.
            if( Instance == this )
            {
                Instance = null;
            }

            base.OnyxDestroy();
        }

        #endregion

        #region UIBaseTooltip

        public static void GlobalShow( IUIWidget widget, ShipCrewMember content )
        {
            // Does nothing when no tooltip exists; content is set before Show so the tooltip opens
            // with the right sections enabled.
            if( Instance )
            {
                Instance.SelectedObject = content;
                Instance.Show( widget );
            }
        }

        #endregion

        #region Helper_Methods

        private bool HasCulture()
        {
            if (m_selectedObject == null) return false;
            // A non-empty culture or at least one personality entry is enough to show the culture
            // section.
            if (!DataObject.IsNullOrEmpty(m_selectedObject.CrewMemberData.CharacterStats.Culture)) return true;
            if (m_selectedObject.CrewMemberData.Personality.Count > 0) return true;
            return false;
        }

        private bool HasInjuries()
        {
            if (m_selectedObject == null) return false;

            var charID = m_selectedObject.CrewObjectGuid;
            // An empty GUID skips the lookup; a table entry with an empty injury list still counts
            // as uninjured.
            if (charID == System.Guid.Empty) return false;

            InjuredCharacter injuries = null;
            return (SevereInjuryManager.Instance.InjuredCharacters.TryGetValue(charID, out injuries) && injuries.Injuries.Count > 0);
        }

        #endregion
    }
}
