/*
 * Holds one pending timed script call: the in-game time that must pass, the world time it was
 * queued at, the id of the global script to run, and whether leaving the zone discards it. All
 * four values live in a nested data object whose fields are excluded from Unity serialization.
 * They survive only through the binary Save and LoadVersion1 pair, which the manager calls for
 * each queued entry. Save and LoadVersion1 must handle the same fields in the same order.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Onyx;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Game.GameData;

namespace Game
{
	[System.Serializable]
	public class TimeBasedScriptCall : IPersistentData, IPersistentDataJson
	{
		/// <summary>
		/// The manager writes this ahead of each entry's data and maps it back to this class on
		/// load, so it must stay unchanged once saves exist.
		/// </summary>
		public readonly static Guid TypeID = new Guid( "ac37b946-c28e-4834-bee1-8a96a03b77c7" );
		/// <summary>
		/// Load accepts only this value, so raising it needs a matching new case there or older
		/// saves throw.
		/// </summary>
		public const int SaveVersion = 1;

		#region IPersistentData Members

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		[System.NonSerialized]
		int m_loadVersion;

		/// <summary>
		/// The public properties below read and write through this object, so it is the single
		/// store for the entry's state.
		/// </summary>
		[UnityEngine.HideInInspector]
		PersistentData m_persistentTimeBasedScriptCall = new PersistentData();
		[System.Serializable]
		class PersistentData
		{
			[System.NonSerialized]
			public GameTimeInterval TimeNeededToPass = new GameTimeInterval();
			[System.NonSerialized]
			public GameDateTime TimeScriptAdded = new GameDateTime();
			[System.NonSerialized]
			public Guid ScriptID = new Guid();
			[System.NonSerialized]
			public bool DeleteOnZoneTransition;
		}
		#endregion

		#region public interface
		public GameTimeInterval TimeNeededToPass
		{
			get { return m_persistentTimeBasedScriptCall.TimeNeededToPass; }
			set { m_persistentTimeBasedScriptCall.TimeNeededToPass = value; }
		}
		public GameDateTime TimeScriptAdded
		{
			get { return m_persistentTimeBasedScriptCall.TimeScriptAdded; }
			set { m_persistentTimeBasedScriptCall.TimeScriptAdded = value; }
		}
		public Guid ScriptID
		{
			get { return m_persistentTimeBasedScriptCall.ScriptID; }
			set { m_persistentTimeBasedScriptCall.ScriptID = value; }
		}
		public bool DeleteOnZoneTransition
		{
			get { return m_persistentTimeBasedScriptCall.DeleteOnZoneTransition; }
			set { m_persistentTimeBasedScriptCall.DeleteOnZoneTransition = value; }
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
		/// Each nested time value is preceded by its own save version, which LoadVersion1 reads
		/// back and hands to that value's Load; the guid and flag follow with no header.
		/// </summary>
		public virtual void Save( BinaryWriter writer )
		{
			writer.WriteInt( m_persistentTimeBasedScriptCall.TimeNeededToPass.GetSaveVersion() );
			m_persistentTimeBasedScriptCall.TimeNeededToPass.PreSave();
			m_persistentTimeBasedScriptCall.TimeNeededToPass.Save( writer );

			writer.WriteInt( m_persistentTimeBasedScriptCall.TimeScriptAdded.GetSaveVersion() );
			m_persistentTimeBasedScriptCall.TimeScriptAdded.PreSave();
			m_persistentTimeBasedScriptCall.TimeScriptAdded.Save( writer );

			writer.WriteGuid( m_persistentTimeBasedScriptCall.ScriptID );
			writer.WriteBool( m_persistentTimeBasedScriptCall.DeleteOnZoneTransition );
		}

		/// <summary>
		/// Fields are written comma-separated with no enclosing object; the manager wraps each
		/// entry in braces.
		/// </summary>
		public virtual void SaveJson( StringBuilder writer )
		{
            m_persistentTimeBasedScriptCall.TimeNeededToPass.PreSave();
            m_persistentTimeBasedScriptCall.TimeNeededToPass.SaveJson( writer );
            writer.WriteJsonComma();

            m_persistentTimeBasedScriptCall.TimeScriptAdded.PreSave();
            m_persistentTimeBasedScriptCall.TimeScriptAdded.SaveJson( writer );
            writer.WriteJsonComma();

            writer.WriteJsonGuid( "ScriptID", m_persistentTimeBasedScriptCall.ScriptID );
            writer.WriteJsonComma();

            writer.WriteJsonBool( "DeleteOnZoneTransition", m_persistentTimeBasedScriptCall.DeleteOnZoneTransition );
        }

		/// <summary>
		/// Registration happens before the version check, so the object is registered even when an
		/// unknown version then throws.
		/// </summary>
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
					throw new Exception( "Invalid version number " + version + " passed into TimeBasedScriptCall." );
			}
		}

		public virtual void LoadJson( JsonTextReader jsonReader )
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, 1 );
		}

		/// <summary>
		/// Reads in exactly the order Save wrote: version and data for the interval, version and
		/// data for the start time, then the guid, then the flag.
		/// </summary>
		void LoadVersion1( BinaryReader reader )
		{
			int theVersion = reader.ReadInt();
			m_persistentTimeBasedScriptCall.TimeNeededToPass.Load( reader, theVersion );

			theVersion = reader.ReadInt();
			m_persistentTimeBasedScriptCall.TimeScriptAdded.Load( reader, theVersion );

			m_persistentTimeBasedScriptCall.ScriptID = reader.ReadGuid();
			m_persistentTimeBasedScriptCall.DeleteOnZoneTransition = reader.ReadBool(); 
		}
		#endregion
	}
}
