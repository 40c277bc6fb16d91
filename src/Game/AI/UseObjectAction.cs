/*
 * Use of a world object that is either a Usable or a Waypoint. SetUseObject reads both components
 * from the object, and a Usable takes precedence over a Waypoint for the type, validity and debug
 * text. With neither component the action is type None and invalid.
 */
using System;

using Onyx;

using Game.GameData;
using UnityEngine;

namespace Game.AI
{
	public class UseObjectAction : Action
	{
		public UseObjectAction()
		{
			
		}

		public Usable Usable
		{
			get { return m_usable; }
		}

		public Waypoint Waypoint
		{
			get { return m_waypoint; }
		}

		public override ActionType GetActionType()
		{
			if (m_usable != null)
				return ActionType.UseObject;
			else if (m_waypoint != null)
				return ActionType.UseWaypoint;
			else
				return ActionType.None;
		}

		public override void Reset()
		{
			base.Reset();

			m_usable = null;
			m_waypoint = null;
		}

		public override bool	IsReady()
		{
			return true;
		}

		public override bool IsHostileAction()
		{
			return false;
		}

		public override bool IsValid()
		{
			// Must exist and not be used
			if (m_usable != null)
				return m_usable.IsUsable && base.IsValid();
			else if (m_waypoint != null)
				return base.IsValid();
			else
				return false;
		}

		public void SetUseObject(GameObject useObject)
		{
			// Both components are read, so one object can carry both. useObject must be non-null.
			m_usable = useObject.GetComponent<Usable>();
			m_waypoint = useObject.GetComponent<Waypoint>();
		}

		public override string GetDebugName()
		{
			if (m_usable != null)
				return m_usable.name;
			else if (m_waypoint != null)
				return m_waypoint.name;
			else
				return "Invalid Use Object";
		}

		public override string GetDebugText()
		{
			if (m_usable != null)
				return "Usable - " + GameUtilities.GetDebugNameAndType(m_usable) + "\n" + base.GetDebugText();
			else if (m_waypoint != null)
				return "Waypoint - " + m_waypoint.name + "\n" + base.GetDebugText();
			else
				return "Use Object - None\n" + base.GetDebugText();
		}

		private Usable m_usable;
		private Waypoint m_waypoint;
	}
}
