/*
 * The acoustic environments an emitter is in: those of the trigger volumes it has entered, and
 * the level's global one. UpdateAuxSend works out the effect bus its sound goes to: the entered
 * environment of highest priority, else the global environment.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Onyx
{
	public class AudioEmitterEnvironmentData
	{
		private readonly List<AudioEnvironment> m_environments = new List<AudioEnvironment>();
		private string m_globalEnvironment = string.Empty;
		private bool m_isDirty = true;

		/// <summary>
		/// The effect bus the emitter's sound is sent to; empty for none.
		/// </summary>
		public string AuxBus { get; private set; } = string.Empty;

		public void AddAkEnvironment(GameObject environmentObject, GameObject akGameObject)
		{
			AudioEnvironment[] environments = environmentObject.GetComponents<AudioEnvironment>();
			for (int i = 0; i < environments.Length; ++i)
			{
				if (!m_environments.Contains(environments[i]))
				{
					m_environments.Add(environments[i]);
					m_isDirty = true;
				}
			}
		}

		/// <summary>
		/// Leaves the environments of a volume the emitter has exited; the emitter's own collider
		/// is there to tell whether it is still inside.
		/// </summary>
		public void RemoveAkEnvironment(GameObject environmentObject, GameObject akGameObject, Collider emitterCollider)
		{
			AudioEnvironment[] environments = environmentObject.GetComponents<AudioEnvironment>();
			for (int i = 0; i < environments.Length; ++i)
			{
				if (m_environments.Remove(environments[i]))
				{
					m_isDirty = true;
				}
			}
		}

		public void SetGlobalEnvironment(string globalEnvironment)
		{
			m_globalEnvironment = globalEnvironment ?? string.Empty;
			m_isDirty = true;
		}

		public void UpdateAuxSend(GameObject akGameObject, Vector3 position)
		{
			if (!m_isDirty)
			{
				return;
			}
			m_isDirty = false;

			m_environments.RemoveAll(environment => environment == null);
			AudioEnvironment best = null;
			for (int i = 0; i < m_environments.Count; ++i)
			{
				if (best == null || m_environments[i].priority > best.priority)
				{
					best = m_environments[i];
				}
			}
			AuxBus = best != null ? best.auxBusName : m_globalEnvironment;
		}
	}
}
