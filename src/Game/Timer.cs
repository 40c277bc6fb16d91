/*
 * A component that counts Delay down on effect-time ticks while running. When Delay reaches zero
 * or below, it fires the OnTimerFinished script event of a ScriptEvent on the same object and
 * stops. StartTimer and StopTimer only toggle the running flag. Ticks arrive through a
 * subscription held while the component is enabled. Delay and the running flag are saved and
 * loaded in binary, in that order.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	[System.Serializable]
	[ScriptEventType( ScriptEvent.ScriptEvents.OnTimerFinished )]
	public class Timer : OnyxBehavior, IPersistentData, IPersistentDataJson
	{
		public readonly static Guid TypeID = new Guid( "e31c5667-7500-4551-aeb8-b664498c53ff" );
		public const int SaveVersion = 1;

		[System.NonSerialized]
		int m_loadVersion;

		ScriptEvent m_scriptEvent = null;

		#region IPersistentData Members

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		[System.Serializable]
		class PersistentData
		{
			/// <summary>
			/// Serialized by Unity so it can be set on the component, and consumed by the
			/// countdown. After finishing it stays at zero or below, so StartTimer without a new
			/// Delay fires on the next effect tick.
			/// </summary>
			public float Delay = 0.0f;
			[System.NonSerialized]
			public bool m_running = false;
		}
		[UnityEngine.SerializeField]
		PersistentData m_persistentTimer = new PersistentData();

		#endregion

		#region public interface
		public float Delay
		{
			get { return m_persistentTimer.Delay; }
			set { m_persistentTimer.Delay = value; }
		}
		bool m_running
		{
			get { return m_persistentTimer.m_running; }
			set { m_persistentTimer.m_running = value; }
		}
		#endregion

		#region IPersistentData Implementation
		public virtual void PreSave()
		{
		}

		public virtual void PostLoad()
		{
		}

		public virtual bool ShouldSave()
		{
			return true;
		}

		public virtual void Save( BinaryWriter writer )
		{
			writer.WriteFloat( m_persistentTimer.Delay );
			writer.WriteBool( m_persistentTimer.m_running );
		}

		public virtual void SaveJson( StringBuilder writer )
		{
			writer.WriteJsonFloat( "Delay", m_persistentTimer.Delay );
			writer.WriteJsonComma();
			writer.WriteJsonBool( "m_running", m_persistentTimer.m_running );
		}

		public virtual void Load( BinaryReader reader, int version )
		{
			m_loadVersion = version;

			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );

			switch( m_loadVersion )
			{
				case SaveVersion:
					LoadVersion1( reader );
					break;

				default:
					throw new Exception( "Invalid version number " + version + " passed into Timer." );
			}
		}

		public virtual void LoadJson( JsonTextReader jsonReader )
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, 1 );
		}

		void LoadVersion1( BinaryReader reader )
		{
			m_persistentTimer.Delay = reader.ReadFloat();
			m_persistentTimer.m_running = reader.ReadBool();
		}
		#endregion

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// Cached once; if no ScriptEvent is found, the timer still counts down and stops but
			// fires nothing.
			m_scriptEvent = GetComponent<ScriptEvent>();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			// Subscribed only while enabled, so a disabled timer does not count down.
			TacticalModeManager.SubscribeTimeElapsed( null, OnTimeElapsed );
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			TacticalModeManager.UnsubscribeTimeElapsed( null, OnTimeElapsed );
		}

		void OnTimeElapsed( TimeType timeType, float deltaTime )
		{
			// Ticks of other time types and ticks during loading are ignored. For example, Delay
			// 2.0 with effect ticks of 0.5 fires on the fourth tick, when Delay reaches 0.0.
			if( ( m_running == true ) &&
				( GameState.IsLoading == false ) &&
				( timeType == TimeType.EffectTime ) )
			{
				Delay -= deltaTime;
				if( Delay <= 0.0f )
				{
					if( m_scriptEvent )
					{
						m_scriptEvent.ExecuteScript( ScriptEvent.ScriptEvents.OnTimerFinished );
					}
					m_running = false;
				}
			}
		}

		public void StartTimer()
		{
			m_running = true;
		}

		public void StopTimer()
		{
			m_running = false;
		}
	}
}
