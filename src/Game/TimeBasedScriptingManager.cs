/*
 * Keeps a list of timed script calls and runs each one's global script once enough in-game time
 * has passed since it was queued. Add stamps an entry with the current world time. Every update
 * scans the list from the end, executes all script calls of each due entry, then removes it. When
 * a level unloads, flagged entries are dropped unless the next map lies in a zone that contains
 * the active scene. The list is saved as a count followed by each entry's version, type id and
 * data.
 */
using UnityEngine;
using System;
using Onyx;
using System.IO;
using System.Collections.Generic;
using Game.GameData;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using System.Text;

namespace Game
{
	[System.Serializable]
	public class TimeBasedScriptingManager : SingletonBehavior<TimeBasedScriptingManager>, IPersistentData, IPersistentDataJson
	{
		public readonly static Guid TypeID = new Guid( "3f9a2c45-2e2c-433c-994c-7bf32cb8b169");
		public const int SaveVersion = 1;

		[System.NonSerialized]
		int m_loadVersion;

		[UnityEngine.HideInInspector]
		PersistentData m_persistentTimeBasedScriptingManager = new PersistentData();
		[System.Serializable]
		class PersistentData
		{
			/// <summary>
			/// Not serialized by Unity; the list persists only through Save and LoadVersion1.
			/// </summary>
			[System.NonSerialized]
			public List< TimeBasedScriptCall > m_timedScriptCalls = new List<TimeBasedScriptCall>();
		}


		#region IPersistentData Members

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		#endregion


		/// <summary>
		/// Setting false after true also removes the on-screen text; DrawDebug runs only while this
		/// is true.
		/// </summary>
		public static bool ShowDebug
		{
			set
			{
				if( value == false && s_showDebug == true )
				{
					UIDebug.Instance.RemoveText( s_debugTextName );
				}
				s_showDebug = value;
			}
			get
			{
				return s_showDebug;
			}
		}
		static string s_debugTextName = "TimeBasedScriptingManager";
		static bool s_showDebug = false;

		#region public interface
		List< TimeBasedScriptCall > m_timedScriptCalls
		{
			get { return m_persistentTimeBasedScriptingManager.m_timedScriptCalls; }
			set { m_persistentTimeBasedScriptingManager.m_timedScriptCalls = value; }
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

		/// <summary>
		/// Each entry is prefixed with its save version and type id, so LoadVersion1 can create the
		/// right class before calling its Load; that class may be a subclass of
		/// TimeBasedScriptCall.
		/// </summary>
		public virtual void Save( BinaryWriter writer )
		{
			writer.WriteInt( m_persistentTimeBasedScriptingManager.m_timedScriptCalls.Count );
			for( int i = 0; i < m_persistentTimeBasedScriptingManager.m_timedScriptCalls.Count; ++i )
			{
				writer.WriteInt(
					m_persistentTimeBasedScriptingManager.m_timedScriptCalls[ i ].GetSaveVersion() );
				writer.WriteGuid(
					m_persistentTimeBasedScriptingManager.m_timedScriptCalls[ i ].GetTypeID() );
				m_persistentTimeBasedScriptingManager.m_timedScriptCalls[ i ].PreSave();
				m_persistentTimeBasedScriptingManager.m_timedScriptCalls[ i ].Save( writer );
			}
		}

		public virtual void SaveJson( StringBuilder writer )
		{
			writer.WriteJsonArrayBegin( "m_timedScriptCalls" );
			for( int i = 0; i < m_persistentTimeBasedScriptingManager.m_timedScriptCalls.Count; ++i )
			{
				if( i != 0 )
				{
					writer.WriteJsonComma();
				}
				writer.WriteJsonObjectBegin();
				m_persistentTimeBasedScriptingManager.m_timedScriptCalls[ i ].PreSave();
				m_persistentTimeBasedScriptingManager.m_timedScriptCalls[ i ].SaveJson( writer );
				writer.WriteJsonObjectEnd();
			}
			writer.WriteJsonArrayEnd();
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
					throw new Exception( "Invalid version number " + version + " passed into TimeBasedScriptingManager." );
			}
		}

		public virtual void LoadJson( JsonTextReader jsonReader )
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, 1 );
		}

		void LoadVersion1( BinaryReader reader )
		{
			// Clearing first makes loading replace the current queue rather than append to it.
			m_timedScriptCalls.Clear();
			int count = reader.ReadInt();
			for( int i = 0; i < count; ++i )
			{
				int theClassVersion = reader.ReadInt();
				Guid theGuid = reader.ReadGuid();

				// Looks up the class registered for this type id and builds it with its
				// parameterless constructor.
				Type subClassType = SaveLoadManager.GetObjectTypeForIPersistentGuid( theGuid );
				TimeBasedScriptCall timedScriptCall = Activator.CreateInstance( subClassType ) as TimeBasedScriptCall;

				timedScriptCall.Load( reader, theClassVersion );
				m_persistentTimeBasedScriptingManager.m_timedScriptCalls.Add( timedScriptCall );
			}
		}
		#endregion

		/// <summary>
		/// The interval counts from the world time at this call. For example, adding 3600 seconds
		/// at time 1000 makes the entry due once current time reaches 4600.
		/// </summary>
		public void Add( Guid id, GameTimeInterval timeNeededToPass, bool deleteOnZoneTransition )
		{
			TimeBasedScriptCall timedScriptCall = new TimeBasedScriptCall();

			timedScriptCall.TimeNeededToPass = timeNeededToPass;
			timedScriptCall.TimeScriptAdded = WorldTime.Instance.CurrentTime;
			timedScriptCall.ScriptID = id;
            timedScriptCall.DeleteOnZoneTransition = deleteOnZoneTransition;

			m_timedScriptCalls.Add( timedScriptCall );
		}

		void ClearAllTimedScriptCallsThatDeleteOnZoneTransition()
		{
			// Walking backwards lets RemoveAt run inside the loop without skipping the entry that
			// shifts into slot i.
			for( int i = m_timedScriptCalls.Count - 1; i >= 0; --i )
			{
				TimeBasedScriptCall scriptCall = m_timedScriptCalls[ i ];
				if( scriptCall.DeleteOnZoneTransition == true )
				{
					m_timedScriptCalls.RemoveAt( i );
					continue;
				}
			}
		}

		void OnLevelUnload( MapGameData nextMap )
		{
			// General Zoneless transitions should ALWAYS clear this data out.
			if( DataObject.IsNullOrEmpty( nextMap ) == true || ( SceneLoadManager.Instance == null ) )
			{
			    ClearAllTimedScriptCallsThatDeleteOnZoneTransition();
				return;
			}

			// A map with no zone, or a zone that does not contain the currently active scene type,
			// counts as leaving the zone; staying within a zone keeps flagged entries.
			ZoneGameData zone = ZoneManager.GetZoneDataForMap( nextMap );
			if( zone == null ||
				( zone.ContainsMap( SceneLoadManager.Instance.GetActiveSceneType() ) == false ) )
			{
				ClearAllTimedScriptCallsThatDeleteOnZoneTransition();
			}
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			// Paired with the removal in OnyxDestroy, so the static event does not keep calling a
			// destroyed manager.
			GameState.OnLevelUnload += OnLevelUnload;
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			GameState.OnLevelUnload -= OnLevelUnload;
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			// Backward iteration keeps removal safe. Any entry a fired script adds is appended
			// past i, so it is first checked on a later update.
			for( int i = m_timedScriptCalls.Count - 1; i >= 0; --i )
			{
				TimeBasedScriptCall scriptCall = m_timedScriptCalls[ i ];
				// An entry is due when elapsed world time reaches the interval. With needed 3600,
				// added 1000 and current 4600, 3600 <= 3600 fires.
				if( scriptCall.TimeNeededToPass.TotalSeconds <=
					( WorldTime.Instance.CurrentTime.TotalSeconds - scriptCall.TimeScriptAdded.TotalSeconds ) )
				{
					OEIFormats.GlobalScripts.GlobalScriptData globalScriptData =
						ResourceManager.GlobalScriptDataManager.GetGlobalScriptData( scriptCall.ScriptID );
					List< ScriptCall > scripts = globalScriptData.ScriptCalls;
					for( int scriptNum = 0; scriptNum < scripts.Count; ++scriptNum )
					{
						// Every script call of the global script runs in order, and the entry is
						// removed only after all of them.
						ScriptManager.ExecuteScript( scripts[ scriptNum ], Onyx.ExceptionMode.Catch );
					}
					m_timedScriptCalls.RemoveAt( i );
					continue;
				}
			}

			if( ShowDebug == true )
			{
				DrawDebug();
			}
		}

		void DrawDebug()
		{
			string debugText = "-- Time Based Scripts Debug --";

			for( int i = m_timedScriptCalls.Count - 1; i >= 0; --i )
			{
				TimeBasedScriptCall scriptCall = m_timedScriptCalls[ i ];
				// Remaining time is start plus interval minus now. With start 1000, interval 3600
				// and now 2000, it shows 2600 seconds; entries are listed newest first.
				GameTimeInterval timeLeft =
					new GameTimeInterval( ( scriptCall.TimeScriptAdded.TotalSeconds + scriptCall.TimeNeededToPass.TotalSeconds ) - WorldTime.Instance.CurrentTime.TotalSeconds );
				debugText += "\n" + scriptCall.ScriptID + " " + timeLeft;
			}

			UIDebug.Instance.SetText( s_debugTextName, debugText, Color.cyan );
		}
	}
}
