/*
 * Base of the game's components. The engine's messages run the Onyx steps in a fixed order:
 * default values (once), cached components, preactivation (once; scene loading may have done it
 * earlier, while the objects were still inactive), then OnyxAwake. OnyxStart, OnyxEnable,
 * OnyxDisable and OnyxDestroy follow the engine's messages; OnyxUpdate, OnyxLateUpdate and OnyxGUI
 * are called by the OnyxBehaviorManager for every enabled, started behaviour, in the script
 * execution order.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using UnityEngine;


namespace Onyx
{
	public abstract class OnyxBehavior : MonoBehaviour
	{
		private bool m_defaultValuesSet;
		private bool m_isPreactivated;
		private bool m_isStarted;
		private bool m_isDestroyed;

		[NonSerialized]
		private OnyxEvent<OnyxBehavior> m_disabledEvent;

		/// <summary>
		/// Raised with this behaviour when it is disabled.
		/// </summary>
		public OnyxEvent<OnyxBehavior> DisabledEvent
		{
			get
			{
				if (m_disabledEvent == null)
				{
					m_disabledEvent = new OnyxEvent<OnyxBehavior>();
				}
				return m_disabledEvent;
			}
		}

		/// <summary>
		/// True once OnyxStart has run; only started behaviours are updated.
		/// </summary>
		public bool IsStarted
		{
			get { return m_isStarted; }
		}

		/// <summary>
		/// Whether the manager calls OnyxGUI on this behaviour.
		/// </summary>
		public virtual bool UsesOnyxGUI
		{
			get { return false; }
		}

		#region Engine messages

		protected void Awake()
		{
			Game.CoroutineUtils.ExecuteAll(PreactivateAllRoutine());
			CacheComponents();
			OnyxAwake();
		}

		protected void Start()
		{
			m_isStarted = true;
			OnyxStart();
		}

		protected void OnEnable()
		{
			OnyxBehaviorManager.Register(this);
			OnyxEnable();
		}

		protected void OnDisable()
		{
			if (m_isDestroyed)
			{
				return;
			}
			OnyxBehaviorManager.Unregister(this);
			OnyxDisable();
			if (m_disabledEvent != null)
			{
				m_disabledEvent.Trigger(this);
			}
		}

		protected void OnDestroy()
		{
			EnsureProperDestruction();
		}

		public void OnValidate()
		{
			OnyxValidate();
		}

		protected void Reset()
		{
			OnyxReset();
		}

		#endregion

		/// <summary>
		/// How many OnyxBehaviors exist, by type, most numerous first (for the debug overlay).
		/// </summary>
		public static string GetCountDebug()
		{
			OnyxBehavior[] behaviors = FindObjectsOfType<OnyxBehavior>();
			StringBuilder text = new StringBuilder();
			text.AppendLine("-- Total OnyxBehaviors " + behaviors.Length + " --");
			foreach (var group in behaviors.GroupBy(behavior => behavior.GetType().Name).OrderByDescending(group => group.Count()))
			{
				text.AppendLine(group.Key + " " + group.Count());
			}
			return text.ToString();
		}

		#region Initialization

		/// <summary>
		/// Sets the values a fresh behaviour starts with, the first time it is asked for.
		/// </summary>
		public void EnsureDefaultValuesSet()
		{
			if (!m_defaultValuesSet)
			{
				m_defaultValuesSet = true;
				InitializeDefaultValues();
			}
		}

		/// <summary>
		/// Runs the preactivation once: default values, cached components, Preactivate, then the
		/// steps of PreactivateRoutine. Later calls return at once.
		/// </summary>
		public IEnumerator PreactivateAllRoutine()
		{
			if (m_isPreactivated)
			{
				yield break;
			}
			m_isPreactivated = true;

			EnsureDefaultValuesSet();
			CacheComponents();
			Preactivate();

			IEnumerator routine = PreactivateRoutine();
			if (routine != null)
			{
				while (routine.MoveNext())
				{
					yield return routine.Current;
				}
			}
		}

		/// <summary>
		/// Runs OnyxDestroy once, also for a behaviour that was initialized while its object was
		/// inactive and is unloaded without ever having been awake; an enabled one is disabled
		/// first, as the engine does, and a destroyed one is not disabled again.
		/// </summary>
		public void EnsureProperDestruction()
		{
			if (m_isDestroyed)
			{
				return;
			}
			if (isActiveAndEnabled)
			{
				OnDisable();
			}
			m_isDestroyed = true;
			OnyxBehaviorManager.Unregister(this);
			OnyxDestroy();
		}

		protected virtual void InitializeDefaultValues()
		{
		}

		public virtual void CacheComponents()
		{
		}

		protected virtual void Preactivate()
		{
		}

		protected virtual IEnumerator PreactivateRoutine()
		{
			return null;
		}

		#endregion

		#region Onyx steps

		protected virtual void OnyxAwake()
		{
		}

		protected virtual void OnyxStart()
		{
		}

		protected virtual void OnyxEnable()
		{
		}

		protected virtual void OnyxDisable()
		{
		}

		protected virtual void OnyxDestroy()
		{
		}

		protected virtual void OnyxUpdate()
		{
		}

		protected virtual void OnyxLateUpdate()
		{
		}

		protected virtual void OnyxGUI()
		{
		}

		protected virtual void OnyxValidate()
		{
		}

		protected virtual void OnyxReset()
		{
		}

		internal void ManagerUpdate()
		{
			OnyxUpdate();
		}

		internal void ManagerLateUpdate()
		{
			OnyxLateUpdate();
		}

		internal void ManagerGUI()
		{
			OnyxGUI();
		}

		#endregion

		#region Character listeners

		/// <summary>
		/// Cheat hook: adds to a character's defense as it is calculated.
		/// </summary>
		public delegate void CalculateDefenseCheatsListener(Game.GameData.DefenseType defenseType, OnyxObject attack, GameObject enemy, bool isSecondary, ref int defense);

		public CalculateDefenseCheatsListener calculateDefenseCheatsListener;

		/// <summary>
		/// Raised when a character finishes levelling up.
		/// </summary>
		public EventHandler LevelUpCompleted;

		/// <summary>
		/// Raised when a character's wounds change.
		/// </summary>
		public EventHandler WoundUpdated;

		#endregion
	}
}
