/*
 * The parameters a behaviour runs with (where to go, what to use or attack, how long to wait),
 * shared by all of its states. Subclasses keep their own values; the base answers as a behaviour
 * with no target.
 */
using UnityEngine;

namespace Onyx
{
	public class AIParams
	{
		public virtual void Reset()
		{
		}

		public virtual Vector3 GetPosition()
		{
			return Vector3.zero;
		}

		public virtual void SetPosition(Vector3 position)
		{
		}

		public virtual GameObject GetTargetObject()
		{
			return null;
		}

		public virtual void SetTargetObject(GameObject targetObject)
		{
		}

		public virtual float GetRadius()
		{
			return 0f;
		}

		public virtual void SetRadius(float radius)
		{
		}

		/// <summary>
		/// Whether reaching the target needs a line of sight to it.
		/// </summary>
		public virtual bool RequiresLOS
		{
			get { return false; }
		}

		/// <summary>
		/// Whether the behaviour belongs to combat.
		/// </summary>
		public virtual bool InCombat
		{
			get { return false; }
		}

		public virtual bool IsWaitingToMove
		{
			get { return false; }
		}

		public virtual string GetDebugText()
		{
			return string.Empty;
		}
	}
}
