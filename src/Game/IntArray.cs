/*
 * Wraps an int array for the save system, keeping it inside a nested holder and exposing it
 * through a property, an indexer, Length, Resize and an implicit conversion to int[]. Binary
 * saving writes the element count followed by each value, and binary loading reads the same layout
 * back, reusing or resizing the held array. JSON saving writes the values separated by commas.
 * Load registers the object with SaveLoadManager before choosing a reader by version, and it
 * accepts only version 1.
 */
namespace Game
{
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.IO;
    using System.Text;
    using UnityEngine;

    [Serializable]
    public class IntArray : IPersistentData, IPersistentDataJson
    {
        public static readonly Guid TypeID = new Guid("d2d47e12-c414-4a2c-aa8a-5a8544dc5fef");
        public const int SaveVersion = 1;
        /// <summary>
        /// Holds the version passed to the last Load call; Save does not write it.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;
        [HideInInspector]
        private PersistentData m_persistentIntArray = new PersistentData();

        /// <summary>
        /// Keeps the holder's default one-element array, so a new IntArray has Length 1, not 0.
        /// </summary>
        public IntArray()
        {
        }

        public IntArray(int count)
        {
            this.ArrayData = new int[count];
        }

        public IntArray(int[] array)
        {
            this.ArrayData = array;
        }

        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            // This literal matches SaveVersion and the only case that Load accepts.
            return 1;
        }

        public int[] ArrayData
        {
            get
            {
                return this.m_persistentIntArray.ArrayData;
            }
            set
            {
                this.m_persistentIntArray.ArrayData = value;
            }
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
            // A null array is written as count 0, so it loads back as an empty array rather than
            // null.
            if (this.m_persistentIntArray.ArrayData == null)
            {
                PersistentUtils.WriteInt(writer, 0);
            }
            else
            {
                // The layout is the count followed by the values, so {5, 7} is written as 2, 5, 7.
                PersistentUtils.WriteInt(writer, this.m_persistentIntArray.ArrayData.Length);
                for (int i = 0; i < this.m_persistentIntArray.ArrayData.Length; i++)
                {
                    PersistentUtils.WriteInt(writer, this.m_persistentIntArray.ArrayData[i]);
                }
            }
        }

        public virtual void SaveJson(StringBuilder writer)
        {
            if (this.m_persistentIntArray.ArrayData != null)
            {
                for (int i = 0; i < this.m_persistentIntArray.ArrayData.Length; i++)
                {
                    // The comma goes before every value except the first, so there is no leading
                    // or trailing comma; a null array writes nothing.
                    if (i != 0)
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }
                    PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentIntArray.ArrayData[i].ToString());
                }
            }
        }

        public virtual void Load(BinaryReader reader, int version)
        {
            this.m_loadVersion = version;
            // Registration happens before the version check, so an object with an unsupported
            // version is registered before the exception is thrown.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (this.m_loadVersion)
            {
                case 1:
                    this.LoadVersion1(reader);
                    break;

                default:
                    throw new Exception("Invalid version number " + version + " passed into IntArray.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            // Registers the object at version 1 without reading anything from jsonReader.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int elementCount = PersistentUtils.ReadInt(reader);
            // A null array is allocated at the stored count; otherwise the existing array is
            // reused, and a held length of 3 with a stored count of 2 is cut to 2 before both
            // slots are overwritten.
            if (this.m_persistentIntArray.ArrayData == null)
            {
                this.m_persistentIntArray.ArrayData = new int[elementCount];
            }
            if (this.m_persistentIntArray.ArrayData.Length != elementCount)
            {
                // Array.Resize swaps in a new array, so references taken earlier through ArrayData
                // or the implicit conversion no longer see this object's data.
                Array.Resize<int>(ref this.m_persistentIntArray.ArrayData, elementCount);
            }
            for (int i = 0; i < elementCount; i++)
            {
                this.m_persistentIntArray.ArrayData[i] = PersistentUtils.ReadInt(reader);
            }
        }

        public int Length
        {
            get
            {
                return this.ArrayData.Length;
            }
        }

        public int this[int index]
        {
            get
            {
                return this.ArrayData[index];
            }
            set
            {
                this.ArrayData[index] = value;
            }
        }

        public void Resize(int size)
        {
            // The array is copied to a local because a property cannot be passed by ref; growing
            // pads with zeros and shrinking drops trailing elements.
            int[] numArray = this.ArrayData;
            Array.Resize<int>(ref numArray, size);
            this.ArrayData = numArray;
        }

        /// <summary>
        /// Returns the held array itself, so writes through the result change this object.
        /// </summary>
        public static implicit operator int[](IntArray array)
        {
            return array.ArrayData;
        }

        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public int[] ArrayData = new int[1];
        }
    }
}
