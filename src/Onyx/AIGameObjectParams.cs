/*
 * Parameters of a behaviour aimed at an object: its position is the object's.
 */
using UnityEngine;

namespace Onyx
{
	public class AIGameObjectParams : AIParams
	{
		public GameObject GameObject;

		public override void Reset()
		{
			base.Reset();
			GameObject = null;
		}

		public override GameObject GetTargetObject()
		{
			return GameObject;
		}

		public override void SetTargetObject(GameObject targetObject)
		{
			GameObject = targetObject;
		}

		public override Vector3 GetPosition()
		{
			return GameObject != null ? GameObject.transform.position : Vector3.zero;
		}

		public override string GetDebugText()
		{
			return "Target - " + (GameObject != null ? GameObject.name : "None");
		}
	}
}
