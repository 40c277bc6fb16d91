/*
 * Holds a single UsableWithPartyMarkers target. Reset clears it, and the debug text shows None
 * when it is null.
 */
using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class UsableWithPartyMarkersParams : AIParams
	{
		public UsableWithPartyMarkers Usable;

		public UsableWithPartyMarkersParams()
		{
			Usable = null;
		}

		public override void Reset()
		{
			Usable = null;
		}

		public override string GetDebugText()
		{
			return "Target - " + ((Usable != null) ? Usable.name : "None");
		}
	}
}
