/*
 * Lists the crew a recruiter offers on a store page, cloning one row for each member that is set,
 * not yet recruited and visible. A placeholder shows when no row is made. Rows call RefreshItems
 * after a hire, so the list is rebuilt after each one.
 */
using UnityEngine;

namespace Game.UI
{

	public class UIStoreCrewRecruitPage : UIPopulator
	{
		public GameObject				NoneAvailable;	// The object to show and hide when there's no one to recruit

		private CrewRecruiter				m_crewRecruiter;

		// Interface

		public void Set( CrewRecruiter crewRecruiter )
		{
			m_crewRecruiter = crewRecruiter;
			RefreshItems();
		}

		public void RefreshItems()
		{

			int count = 0;
			foreach( GameData.ShipCrewMemberDataReference crewMember in m_crewRecruiter.CrewMembers )
			{
				if ( Onyx.DataReference.IsNullOrEmpty( crewMember ) == false && ( Onyx.SingletonBehavior<ShipCrewManager>.Instance.HasBeenRecruited( crewMember.Data ) == false ) && PassesVisibilityPrerequisites( crewMember ) )
				{
					// count++ gives each kept member the next clone index, so skipped entries
					// leave no gaps.
					UIStoreCrewRecruitRow row = ActivateClone( count++ ).GetComponent< UIStoreCrewRecruitRow >();
					row.SelectedObject = crewMember.Data;
				}
			}
			Populate( count );
			NoneAvailable.SetActive( count == 0 );
		}

		public bool		PassesVisibilityPrerequisites( GameData.ShipCrewMemberDataReference crewMember )
		{
			// A member with no visibility conditions is always listed.
			return	( crewMember.VisibilityConditions == null ) ||
					Prerequisites.PassesPrerequisites( gameObject, null, null, crewMember.VisibilityConditions, Onyx.ExceptionMode.Catch );
		}



	}


} // Game.UI
