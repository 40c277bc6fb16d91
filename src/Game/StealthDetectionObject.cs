/*
 * Holds one tracked object's Guid and a float time in a nested PersistentData instance, which the
 * public properties read and write through. Save writes the Guid and then the time in binary, and
 * SaveJson writes them as "Object" and "Time" fields. Load records the given version, registers
 * this object with SaveLoadManager and then hands off to a per-version reader, which must read the
 * fields in the order Save wrote them.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;

namespace Game
{
    [System.Serializable]
    public class StealthDetectionObject : IPersistentData, IPersistentDataJson
    {
        public static readonly Guid TypeID = new Guid("ab84cf40-361b-4b02-a2d5-a9fa3331e1e5");
        /// <summary>
        /// GetSaveVersion reports this, and Load accepts only 1, so raising it needs a matching
        /// case in Load.
        /// </summary>
        public const int SaveVersion = 1;

        /// <summary>
        /// Set only by Load, to the version it was passed.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion = 0;

		[HideInInspector]
		private PersistentData m_persistentStealthDetectionObject = new PersistentData();

        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public Guid Object = new Guid("00000000-0000-0000-0000-000000000000");
            [NonSerialized]
            public float Time = 0.0f;
        }

        /// <summary>
        /// The field initializer runs before this body, so the properties always have a
        /// PersistentData to write into.
        /// </summary>
        public StealthDetectionObject()
        {
            Object = System.Guid.Empty;
            Time = 0.0f;
        }

        public StealthDetectionObject(System.Guid key, float time)
        {
            Object = key;
            Time = time;
        }
        
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        public Guid Object
        {
            get { return m_persistentStealthDetectionObject.Object; }
            set { m_persistentStealthDetectionObject.Object = value; }
        }

        public float Time
        {
            get { return m_persistentStealthDetectionObject.Time; }
            set { m_persistentStealthDetectionObject.Time = value; }
        }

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

        public virtual void Save(BinaryWriter writer)
		{
			// Guid first, then float; LoadVersion1 reads in this same order, so reordering one
			// breaks the other.
			PersistentUtils.WriteGuid(writer, m_persistentStealthDetectionObject.Object);
			PersistentUtils.WriteFloat(writer, m_persistentStealthDetectionObject.Time);
        }

        public virtual void SaveJson(StringBuilder writer)
        {
            // The comma separates the two fields, and none follows Time, the last one.
            PersistentUtils.WriteJsonGuid     (writer, "Object", m_persistentStealthDetectionObject.Object);       PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonFloat    (writer, "Time"  , m_persistentStealthDetectionObject.Time);         
        }

        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Registration happens before the version check, so an unsupported version is still
            // registered before the exception.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                // Any version other than 1, including 0, throws.
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into StealthDetectionObject.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            // Registers under the current SaveVersion rather than a version read from the data.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(BinaryReader reader)
        {
			m_persistentStealthDetectionObject.Object = PersistentUtils.ReadGuid(reader);
            m_persistentStealthDetectionObject.Time = PersistentUtils.ReadFloat(reader);
        }
    }
}
