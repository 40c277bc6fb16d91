using Game.GameData;

using UnityEngine;

namespace Game.AI
{
	/// <summary>
	/// This class serves as a holder for data and AI functions that are needed for when AI needs to cower.
	/// </summary>
	public class CowerParams : TimerParams
	{
		/// <summary>
		/// The constructor
		/// </summary>
		public CowerParams()
		{
			m_target = null;
			m_inCombatTimer = 0;
		}

		/// <summary>
		/// Resets all variables
		/// </summary>
		public override void Reset()
		{
			m_target = null;
			m_inCombatTimer = 0;

			base.Reset();
		}

		/// <summary>
		/// Returns the object that the AI is cowering from.
		/// </summary>
		/// <returns></returns>
		public override GameObject GetTargetObject()
		{
			return m_target;
		}

		/// <summary>
		/// Sets the object that the AI is cowering from.
		/// </summary>
		/// <param name="targetObject"></param>
		public override void SetTargetObject(GameObject targetObject)
		{
			m_target = targetObject;
		}

		public void ResetInCombatTimer()
		{
			m_inCombatTimer = GlobalGameSettingsGameData.Instance.CowerInCombatDuration;
		}

		public void UpdateInCombatTimer(float deltaTime)
		{
			m_inCombatTimer -= deltaTime;
		}

		public override bool InCombat
		{
			get { return m_inCombatTimer > 0.0f; }
		}

		// Private members.

		private GameObject m_target;
		private float m_inCombatTimer;
	}
}
