/*
 * Parameters of a behaviour aimed at an object: its position is the object's.
 */
using UnityEngine;

namespace Onyx
{
	public class AIGameObjectParams : AIParams
	{
		public GameObject TargetObject;

		public override void Reset()
		{
			base.Reset();
			TargetObject = null;
		}

		public override GameObject GetTargetObject()
		{
			return TargetObject;
		}

		public override void SetTargetObject(GameObject targetObject)
		{
			TargetObject = targetObject;
		}

		public override Vector3 GetPosition()
		{
			return TargetObject != null ? TargetObject.transform.position : Vector3.zero;
		}

		public override string GetDebugText()
		{
			return "Target - " + (TargetObject != null ? TargetObject.name : "None");
		}
	}
}
