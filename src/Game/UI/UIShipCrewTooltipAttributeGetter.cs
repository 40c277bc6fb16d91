/*
 * Crew member selector listener that requires a TextMeshPro and adds no behavior.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(TMPro.TextMeshPro))]
	public class UIShipCrewTooltipAttributeGetter : UIParentSelectorListener<ShipCrewMember>
	{
	}
}
