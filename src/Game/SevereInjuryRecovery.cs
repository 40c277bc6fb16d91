using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using System.Text;
using Onyx;

namespace Game
{
	/// <summary>
	/// Container for information about the current recovery of a character at a given time.
	/// </summary>
	[Serializable]
	public class SevereInjuryRecovery : Onyx.IPersistentData, Onyx.IPersistentDataJson
	{
		#region Persistence

		/// <summary>
		/// TypeID of this object
		/// </summary>
		public static readonly Guid TypeID = new Guid("488b5a50-b583-4ff0-a73b-4a403631251a");

		/// <summary>
		/// The save version for this object. This is only used for saving and defaults to 0.
		/// If you override this, make sure to add a case to the Load function's switch statement.
		/// </summary>
		public const Int32 SaveVersion = 2;

		/// <see cref="Onyx.BinaryIO.GetTypeID()" />
		public virtual Guid GetTypeID() { return TypeID; }

		[NonSerialized]
		private System.Int32 m_loadVersion;

		[HideInInspector]
		private PersistentData m_persistentSevereInjuryRecovery = new PersistentData();

		/// <see cref="Onyx.BinaryIO.GetSaveVersion()" />
		public virtual Int32 GetSaveVersion() { return SaveVersion; }

		/// <summary>
		/// Data that gets saved using the standard serialization system.
		/// These are authoritative data that are ready to be used at all times.
		/// </summary>
		[Serializable]
		private class PersistentData
		{
			// The injury being recovered from
			[NonSerialized]
			public GameData.AfflictionGameData Injury = GameData.AfflictionGameData.Empty;
			// Use RecoveryDaysRemaining instead... Old save format
			[NonSerialized]
			public Int32 ObsoleteRecoveryDaysRemaining = 0;
			[NonSerialized]
			public float RecoveryDaysRemaining = 0;
			// Use RecoveryDaysMaximum instead... Old save format
			[NonSerialized]
			public Int32 ObsoleteRecoveryDaysMaximum = 0;
			[NonSerialized]
			public float RecoveryDaysMaximum = 0;
		}

		/// <see cref="Onyx.BinaryIO.Save()" />
		public virtual void PreSave() { }
		public virtual Boolean ShouldSave() { return true; }

		/// <see cref="Onyx.BinaryIO.Save()" />
		public virtual void Save(BinaryWriter writer)
		{
			if (m_persistentSevereInjuryRecovery.Injury != null)
			{
				PersistentUtils.WriteGuid(writer, m_persistentSevereInjuryRecovery.Injury.ID);
			}
			else
			{
				PersistentUtils.WriteGuid(writer, Guid.Empty);
			}
			PersistentUtils.WriteInt(writer, m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysRemaining);
			PersistentUtils.WriteFloat(writer, m_persistentSevereInjuryRecovery.RecoveryDaysRemaining);
			PersistentUtils.WriteInt(writer, m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysMaximum);
			PersistentUtils.WriteFloat(writer, m_persistentSevereInjuryRecovery.RecoveryDaysMaximum);
		}

		/// <see cref="Onyx.IPersistentData.SaveJson()" />		
		public virtual void SaveJson(StringBuilder writer)
		{
			if (m_persistentSevereInjuryRecovery.Injury != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "Injury", m_persistentSevereInjuryRecovery.Injury.ID);
			}
			else
			{
				PersistentUtils.WriteJsonGuid(writer, "Injury", Guid.Empty);
			}
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "ObsoleteRecoveryDaysRemaining", m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysRemaining);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "RecoveryDaysRemaining", m_persistentSevereInjuryRecovery.RecoveryDaysRemaining);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "ObsoleteRecoveryDaysMaximum", m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysMaximum);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "RecoveryDaysMaximum", m_persistentSevereInjuryRecovery.RecoveryDaysMaximum);
		}

		/// <see cref="Onyx.BinaryIO.Load()" />
		public virtual void Load(BinaryReader reader, Int32 version)
		{
			m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			switch (m_loadVersion)
			{
				case 2:
					LoadVersion2(reader);
					break;
				
				case 1:
					LoadVersion1(reader);
					break;

				default:
					throw new Exception("Invalid version number " + version.ToString() + " passed into SevereInjuryRecovery.");
			}
		}

        /// <see cref="Onyx.IPersistentDataJson.LoadJson()" />
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }
        
        private void LoadVersion2(BinaryReader reader)
		{
			m_persistentSevereInjuryRecovery.Injury = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GameData.AfflictionGameData;
			if (m_persistentSevereInjuryRecovery.Injury == null)
			{
				m_persistentSevereInjuryRecovery.Injury = GameData.AfflictionGameData.Empty;
			}
			m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysRemaining = PersistentUtils.ReadInt(reader);
			m_persistentSevereInjuryRecovery.RecoveryDaysRemaining = PersistentUtils.ReadFloat(reader);
			m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysMaximum = PersistentUtils.ReadInt(reader);
			m_persistentSevereInjuryRecovery.RecoveryDaysMaximum = PersistentUtils.ReadFloat(reader);
		}

		private void LoadVersion1(BinaryReader reader)
		{
			m_persistentSevereInjuryRecovery.Injury = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GameData.AfflictionGameData;
			if (m_persistentSevereInjuryRecovery.Injury == null)
			{
				m_persistentSevereInjuryRecovery.Injury = GameData.AfflictionGameData.Empty;
			}
			m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysRemaining = PersistentUtils.ReadInt(reader);
			m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysMaximum = PersistentUtils.ReadInt(reader);
		}

		#endregion // Persistence

		/// <summary>
		/// Gets the injury
		/// </summary>
		public GameData.AfflictionGameData Injury
		{
			get
			{
				return m_persistentSevereInjuryRecovery.Injury;
			}
			set
			{
				m_persistentSevereInjuryRecovery.Injury = value;
			}
		}

		/// <summary>
		/// Gets the remaining days to recovery
		/// </summary>
		public int ObsoleteRecoveryDaysRemaining
		{
			get
			{
				return m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysRemaining;
			}
			set
			{
				m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysRemaining = value;
			}
		}

		/// <summary>
		/// Gets the remaining days to recovery
		/// </summary>
		public float RecoveryDaysRemaining
		{
			get
			{
				return m_persistentSevereInjuryRecovery.RecoveryDaysRemaining;
			}
			set
			{
				m_persistentSevereInjuryRecovery.RecoveryDaysRemaining = value;
			}
		}

		/// <summary>
		/// Gets the obsolete maximum days to recovery
		/// </summary>
		public int ObsoleteRecoveryDaysMaximum
		{
			get
			{
				return m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysMaximum;
			}
			set
			{
				m_persistentSevereInjuryRecovery.ObsoleteRecoveryDaysMaximum = value;
			}
		}
		
		/// <summary>
		/// Gets the maximum days to recovery
		/// </summary>
		public float RecoveryDaysMaximum
		{
			get
			{
				return m_persistentSevereInjuryRecovery.RecoveryDaysMaximum;
			}
			set
			{
				m_persistentSevereInjuryRecovery.RecoveryDaysMaximum = value;
			}
		}

		public void PostLoad()
		{
			if (ObsoleteRecoveryDaysMaximum > 0)
			{
				RecoveryDaysMaximum = ObsoleteRecoveryDaysMaximum;
				ObsoleteRecoveryDaysMaximum = 0;
			}
			if (ObsoleteRecoveryDaysRemaining > 0)
			{
				RecoveryDaysRemaining = ObsoleteRecoveryDaysRemaining;
				ObsoleteRecoveryDaysRemaining = 0;
			}
		}
	}
}
