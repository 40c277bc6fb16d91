/*
 * Fills a list with one clone per crew member of the active player ship who holds Job, plus an
 * empty hire slot while the job has room. It rebuilds on enable and whenever any member moves into
 * or out of Job, and drops that subscription on disable.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
    public class UIShipCrewPopulator : UIPopulator
    {
        // Members

        [Tooltip("Job for crew members associated with this populator")]
        public ShipCrewJobType Job;

        // ---------- Start OnyxBehaviour Functions ----------    

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            ShipCrewManager.OnCrewMemberJobChanged.Subscribe(OnCrewMemberJobChanged);
            InitializeCrew();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            ShipCrewManager.OnCrewMemberJobChanged.UnsubscribeSafe(OnCrewMemberJobChanged);
        }

        // ---------- End OnyxBehaviour Functions ----------

        private void OnCrewMemberJobChanged( ShipCrewMember crewMember, ShipCrewJobType newJob, ShipCrewJobType oldJob )
        {
            // Both directions matter: a member joining Job adds an entry and one leaving removes
            // one.
            if (Job == newJob || Job == oldJob)
            {
                InitializeCrew();
            }
        }

        private void InitializeCrew()
        {
            // Called before any clones are added, so each rebuild begins from zero entries.
            Populate( 0 );

            List<ShipCrewMember> crewMembers = ShipManager.Instance.GetActivePlayerShip().GetCrewMembers(Job).ToList();
            for( int crewIndex = 0; crewIndex < crewMembers.Count; crewIndex++ )
            {
                AddCrewMember(crewMembers[crewIndex]);
            }

            // If this is the Count job type, or its slots are not all filled,
            // then put up the new hire slot.
            if (Job == ShipCrewJobType.Count || crewMembers.Count < ShipManager.Instance.GetActivePlayerShip().ShipData.GetSlotCount(Job))
            {
                AddCrewMember( null );
            }
        }

        private void AddCrewMember( ShipCrewMember crewMember )
        {
            // A null member passes straight through, so the clone for the hire slot gets a null
            // selection.
            var selectable = ActivateClone<ISelectAnObjectMutable<ShipCrewMember>>();
            if( selectable != null )
            {
                selectable.SelectedObject = crewMember;
            }
        }
    }
}
