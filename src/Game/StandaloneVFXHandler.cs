using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

#if UNITY_EDITOR
using Onyx;
using Onyx.UnityEditor;
using UnityEditor;
#endif

namespace Game
{

	public class StandaloneVFXHandler : MonoBehaviour
	{

		public List<GameObject> Effects = new List<GameObject>();

		public bool RunOnStart;
		public bool UseInterval;
		public float Interval;
		public bool UseRandomInterval;
		public Vector2 RandomInterval = new Vector2();

		private float m_timer;

		private bool m_errorFree;
		private GameObject m_lastEffect;

		#region Accessors

		private GameObject Effect
		{
			get
			{
				if (Effects == null || Effects.Count == 0)
				{
					Debug.LogError("No effect on this Standalone VFX Handler on object[" + gameObject.name + "]");
					return null;
				}

				if (Effects.Count == 1)
				{
					m_lastEffect = Effects[0];
				}
				else
				{
					int randomIndex = OEIRandom.Index(Effects);

					while (Effects[randomIndex] == m_lastEffect && Effects.Any(e => e != m_lastEffect))
					{
						randomIndex = OEIRandom.Index(Effects);
					}

					m_lastEffect = Effects[randomIndex];
				}


				return m_lastEffect;
			}
		}

		#endregion

		#region MonoBehaviour Methods

		void Start()
		{
			m_errorFree = CheckForErrors();
			m_timer = UseInterval ? Interval : OEIRandom.RangeInclusive(RandomInterval.x, RandomInterval.y);

			// Only fire off on start if the we are error free and the flag is true
			if (m_errorFree && RunOnStart)
			{
				FireEffect();
			}
		}


		void Update()
		{

			if (m_errorFree)
			{

				m_timer -= Time.deltaTime;

				if (m_timer <= 0.0f)
				{
					FireEffect();

					if (UseInterval)
					{
						m_timer = Interval;
					}
					else if (UseRandomInterval)
					{
						m_timer = OEIRandom.RangeInclusive(RandomInterval.x, RandomInterval.y);
					}
				}

			}
		}

		#endregion

		#region Unity Methods

		private void FireEffect()
		{
			GameUtilities.LaunchEffect(Effect, 1.0f, gameObject.transform, null, false);
		}

		/// <summary>
		/// These checks are more for the mappers/artists than anything. The asset upgrades are working off an older system
		/// which is why they are not contained here. Any flag/value should either be an assert or have a debug log and a return
		/// </summary>
		/// <returns>True if no error is found</returns>
		private bool CheckForErrors()
		{

			if (Effects == null || Effects.Count == 0)
			{
				Debug.LogError("No effect on this Standalone VFX Handler on object[" + gameObject.name + "]");
				return false;
			}

			if (UseInterval && UseRandomInterval)
			{
				Debug.LogError("You have both 'UseInterval' and 'UseRandomInterval' checked on this Standalone VFX Handler on object[" + gameObject.name + "]");
				return false;
			}

			if (!UseInterval && !UseRandomInterval)
			{
				Debug.LogError("You have both 'UseInterval' and 'UseRandomInterval' unchecked on this Standalone VFX Handler on object[" + gameObject.name + "]");
				return false;
			}

			if (UseInterval && Interval == 0)
			{
				Debug.LogError("You have 'UseInterval' checked but 'Interval' is set to 0 on this Standalone VFX Handler on object[" + gameObject.name + "]");
				return false;
			}

			if (UseRandomInterval)
			{
				if (RandomInterval.x <= 0.0f || RandomInterval.y <= 0.0f)
				{
					Debug.LogError("You have 'UseRandomInterval' checked but 'RandomInterval' has either x or y set to 0 or less than 0 on this Standalone VFX Handler on object[" + gameObject.name + "]");
					return false;
				}
			}

			return true;
		}


		#endregion

	}
}
