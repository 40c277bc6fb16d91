/*
 * Order to switch the owner to another weapon set. An index of -1, the value after construction
 * and Reset, means no set: the action then reports type None, is invalid and shows as invalid in
 * debug text. It never counts as hostile and is always ready.
 */
using System;

using Onyx;

using Game.GameData;
using UnityEngine;

namespace Game.AI
{
	public class SwitchWeaponSetAction : Action
	{
		public SwitchWeaponSetAction()
		{
		}

		public int WeaponSetIndex
		{
			get { return m_weaponSetIndex; }
		}

		public override Vector3 GetTargetPosition()
		{
			// When an owner exists, the target position is the owner's own position.
			if (m_owner != null)
				return m_owner.transform.position;

			return m_targetPosition;
		}

		public override ActionType GetActionType()
		{
			// Example: index 0 gives SwitchWeaponSet, while -1 gives None.
			if (0 <= m_weaponSetIndex)
				return ActionType.SwitchWeaponSet;
			else
				return ActionType.None;
		}

		public override void Reset()
		{
			base.Reset();

			m_weaponSetIndex = -1;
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
			// A negative index fails before the base invalidation check is reached.
			return 0 <= m_weaponSetIndex && base.IsValid();
		}

		public void	SetWeaponSetIndex(int weaponSetIndex)
		{
			m_weaponSetIndex = weaponSetIndex;
		}

		public override string GetDebugName()
		{
			if (0 <= m_weaponSetIndex)
				return "Weapon Set " + m_weaponSetIndex;
			else
				return "Invalid Weapon Set";
		}

		public override string GetDebugText()
		{
			if (0 <= m_weaponSetIndex)
				return "Weapon Set - " + m_weaponSetIndex + "\n" + base.GetDebugText();
			else
				return "Weapon Set - Invalid\n" + base.GetDebugText();
		}

		private int m_weaponSetIndex = -1;
	}
}
