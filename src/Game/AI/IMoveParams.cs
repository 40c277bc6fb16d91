/*
 * Move request settings: forced path, movement type, LOS need, destination circle, callback
 * presence.
 */
using Game.GameData;
using UnityEngine;

namespace Game.AI
{
	public interface IMoveParams
	{
		Vector3[] GetForcedPath();

		MovementType GetMovementType();

		bool GetRequiresLOS();

		bool GetShowDestinationCircle();

		bool HasScriptCallback();
	}
}
