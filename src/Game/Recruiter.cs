/*
 * A vendor component whose two public flags decide whether recruiting adventurers and managing the
 * party are offered at that vendor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	/// <summary>
	/// Placed on NPC vendors and holds the recruiter specific settings.
	/// </summary>
	[RequireComponent(typeof(Vendor))]
	public class Recruiter : MonoBehaviour
	{
		[Tooltip( "Should the player be allowed to recruit adventurers at this store?" )]
		public bool AllowAdventurerRecruit = true;
		[Tooltip( "Should the player be allowed to manage their party at this store?" )]
		public bool AllowPartyManagement = true;
	}
}
