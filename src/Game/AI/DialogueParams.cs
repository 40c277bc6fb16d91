/*
 * Parameters for an AI in conversation: a target object, a FlowChartPlayer, whether to face the
 * user, and an animation index. The constructor and Reset set the same defaults, and the target
 * getter and setter map to the Target field.
 */
using Onyx;

using UnityEngine;

namespace Game.AI
{
	/// <summary>
	/// Parameters used for dialogue
	/// </summary>
	public class DialogueParams : AIParams
	{
		public GameObject Target;
		public FlowChartPlayer Conversation;
		public bool FaceUser;
		public int DesiredAnimation;

		public DialogueParams()
		{
			Target				= null;
			Conversation		= null;
			this.FaceUser		= false;
			this.DesiredAnimation = 0;
		}

		public override void Reset()
		{
			base.Reset();

			Target				= null;
			Conversation		= null;
			this.FaceUser		= false;
			this.DesiredAnimation = 0;
		}

		public override GameObject GetTargetObject()
		{
			return Target;
		}

		public override void SetTargetObject(GameObject target)
		{
			this.Target = target;
		}

		public override string GetDebugText()
		{
			// Shows the target name before the base class text.
			return "Target - " + (Target == null ? "None" : Target.name) + "\n"
				 + base.GetDebugText();
		}
	}
}
