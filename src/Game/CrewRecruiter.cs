/*
 * Lists the crew members offered for recruitment at the Vendor component this behavior requires.
 */
using UnityEngine;
using Game.GameData;
using Onyx;
using System.Collections.Generic;

namespace Game
{
	[RequireComponent(typeof(Vendor))]
	public class CrewRecruiter : OnyxBehavior
	{
		[Tooltip("Crew members that can be recruited at the associated vendor.")]
		public List<ShipCrewMemberDataReference> CrewMembers;
	}
}
