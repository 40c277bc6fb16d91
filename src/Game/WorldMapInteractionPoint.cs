/*
 * Marks a world-map point tagged with the OnUsed script event type and names the start point for
 * the scene transition. It also moves an old serialized start-point value into the new field and
 * can draw a gizmo circle.
 */
using UnityEngine;
using UnityEngine.AI;
using Onyx;

namespace Game
{
	[ScriptEventType(ScriptEvent.ScriptEvents.OnUsed)]
	public class WorldMapInteractionPoint : OnyxBehavior
	{
		[Tooltip("The start point to use in the Transition To Scene.")]
		public StartPointID TransitionToSceneStartPoint;

		[System.Obsolete]
		[SerializeField, HideInInspector] StartPoint.PointLocation TransitionSceneStartPoint;

		protected override void OnyxValidate()
		{
			base.OnyxValidate();

			// A non-default value in the obsolete field is copied into the new field once, then
			// reset to ReferenceByName so later validation skips it.
			if (TransitionSceneStartPoint != StartPoint.PointLocation.ReferenceByName)
			{
				TransitionToSceneStartPoint.Point = TransitionSceneStartPoint;
				TransitionSceneStartPoint = StartPoint.PointLocation.ReferenceByName;
			}
		}

		#region Gizmos
		public void GizmosCheckSufficientSpace(GameData.WorldMapTransitMode transitMode)
		{
			// Draws the player's nav agent radius around this point; nothing is drawn when the
			// player has no NavMeshAgent.
			NavMeshAgent navAgent = ComponentUtils.GetComponent<NavMeshAgent>(WorldMapPlayer.Instance);

			if (navAgent)
			{
				Gizmos.color = Color.red;
				GUIHelper.DrawCircle(transform.position, navAgent.radius, Color.red);
			}
		}
		#endregion
	}
}
