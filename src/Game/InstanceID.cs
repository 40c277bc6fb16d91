using System;
using System.Collections;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Assigns a uniqueish, permanent, saveable reference to an individual object.
    /// It has two systems, one for prefab instances, which lets us set references from one prefab instance to another prefab instance without losing reference when one of the instances is destroyed and recreated,
    /// and one for scene objects, which is a garbage collectible single-scene pool where you can quickly get a reference to another object by its guid.
    /// 
    /// For example, a named NPC is a scene object. When I hit the NPC with a bullet, that bullet gets the NPC's instance id.
    /// Then if I save, move to another scene, and come back, the NPC has a different instance id, but the same persistent guid.
    /// So when I hit the first NPC instance with the bullet, I can find the NPC by guid because its ID didn't change.
    /// 
    /// Contrast this with each individual enemy bullet, which may be alive in the saved gamestate, but which will probably be deallocated by the time the player comes back and tries to get them too.
    /// That's why prefab gameobjects exist. For those guids, the ids remain constant, and we track whether they're still alive by their unity instance id, which is less stable.
    /// 
    /// </summary>
    [Serializable]
    [AddComponentMenu("Miscellaneous/Instance ID")]
    public class InstanceID : OnyxBehavior, IPersistentData, IPersistentDataJson, IUniqueID
    {
        public static readonly System.Guid TypeID = new System.Guid("83636f5b-503c-4370-ae3e-03431074615b"); // This *must* be the unique ID for this specific class (reflection does not work).
        public const int SaveVersion = 1; // If you modify the save format, the version number must be incremented. If an old save file does not contain the correct version number, the Load() below will fail and alert the user accordingly.
        #region SAVING/LOADING

        [System.NonSerialized]
        private int m_loadVersion = 0;

        [Serializable]
        private class PersistentData
        {
            [System.NonSerialized]
            public System.Guid m_guid = new System.Guid("00000000-0000-0000-0000-000000000000");
            public string UniqueIDString = string.Empty;
        }

        [SerializeField]
        private PersistentData m_persistentInstanceID = new PersistentData();

        // UniqueIDString is the same as Guid except it is remembered across prefabs.  
        [SerializeField]
        [HideInInspector]
        protected string UniqueID = TextUtils.EmptyGuidString;

        public InstanceID()
        {
        }
        public virtual System.Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        private System.Guid m_guid { get { return m_persistentInstanceID.m_guid; } set { m_persistentInstanceID.m_guid = value; } }
        public string UniqueIDString { get { return m_persistentInstanceID.UniqueIDString; } set { m_persistentInstanceID.UniqueIDString = value; } }

        /// <summary>
        /// Gets called in the save step right before writing out all the data.
        /// </summary>
        public virtual void PreSave()
        {
        }

        /// <summary>
        /// Gets called in the load step right after reading the data into this object.
        /// </summary>
        public virtual void PostLoad()
        {
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        public virtual void Save(System.IO.BinaryWriter writer)
        {
            PersistentUtils.WriteGuid(writer, m_persistentInstanceID.m_guid);
            PersistentUtils.WriteString(writer, m_persistentInstanceID.UniqueIDString);
        }

        public virtual void SaveJson(System.Text.StringBuilder writer)
        {

            PersistentUtils.WriteJsonGuid(writer, "m_guid", m_persistentInstanceID.m_guid);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonString(writer, "UniqueIDString", m_persistentInstanceID.UniqueIDString);
        }

        public virtual void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into InstanceID.");
            }
        }

        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {

            m_persistentInstanceID.m_guid = PersistentUtils.ReadGuid(reader);

            m_persistentInstanceID.UniqueIDString = PersistentUtils.ReadString(reader);

        }

        #endregion

        protected static Dictionary<System.Guid, GameObject> s_extantObjects = new Dictionary<System.Guid, GameObject>();
        protected static Dictionary<System.Guid, GameObject> s_constantGuidObjects = new Dictionary<System.Guid, GameObject>();
        protected static Dictionary<System.Guid, GameObject> s_specialGuidObjects = new Dictionary<System.Guid, GameObject>(); // Player and possibly companion guids

        private bool m_isFromPrefab = false;

        /// <summary>
        /// IsGuidConstant means that this guid never changes, and we always return the same object if someone subsequently looks up that guid.
        /// It works for prefab objects and scene objects, but if you're a scene object, we don't recommend having more than one instance of yourself loaded at once.
        /// The player has IsGuidConstant set to true, for example, by their entire guid being set to all zeroes in SceneContent, but they aren't a prefab.
        /// </summary>
        [HideInInspector]
        public bool IsGuidConstant = false;
        private int m_instanceIdUnityInstanceID = 0;

        public bool IsFromPrefab
        {
            get { return m_isFromPrefab; }
            set
            {
                m_isFromPrefab = value;
                if (m_isFromPrefab)
                {
                    RemoveFromInstanceIDObjectDictionaries();
                }
            }
        }

        /// <summary>
        /// Only GUID set is allowed to update dictionaries (it is also private)
        /// </summary>
        public Guid Guid
        {
            get { return m_guid; }
            private set
            {
                GameObject previousGuidObject = null;
                if (s_extantObjects.TryGetValue(m_guid, out previousGuidObject) && previousGuidObject == gameObject)
                {
                    s_extantObjects.Remove(m_guid);
                }
                m_guid = value;
                if (m_guid == Guid.Empty)
                {
                    SetUniqueID(string.Empty);
                }
                else
                {
                    SetUniqueID(m_guid.ToString());
                }

                if (m_guid != Guid.Empty && !s_constantGuidObjects.ContainsKey(m_guid))
                {
                    GameObject existingGuidObject = null;
                    if (s_extantObjects.TryGetValue(m_guid, out existingGuidObject))
                    {
                        if (existingGuidObject == null)
                        {
                            s_extantObjects[m_guid] = gameObject;
                        }
                        else if (existingGuidObject != gameObject)
                        {
#if UNITY_EDITOR && VERBOSE_LOGGING
                            string existingObjPath = (existingGuidObject.transform.parent == null ? string.Empty : existingGuidObject.transform.parent.name + "/");
                            existingObjPath += existingGuidObject.name + " (" + existingGuidObject.GetInstanceID().ToString() + ")";
                            Debug.LogError("Already found object with guid " + m_guid + " at " + existingObjPath);
#endif
                            m_guid = GenerateGuid();
                            SetUniqueID(m_guid.ToString());
                            s_extantObjects.Add(m_guid, gameObject);
                        }
                    }
                    else
                    {
                        s_extantObjects.Add(m_guid, gameObject);
                    }
                }
            }
        }

        public Guid GetUniqueID()
        {
            return Guid;
        }

        [ContextMenu("Regenerate Guid")]
        void RegenerateGuid()
        {
            SetUniqueID(GenerateGuid());
        }
        Guid GenerateGuid()
        {
            return Guid.NewGuid();
        }

        private bool DoesGuidBelongToCurrentScene(Guid guid)
        {
            return true;
        }
        public void SetUniqueID(Guid uniqueID)
        {
            SetUniqueID(uniqueID.ToString());
        }
        public void SetUniqueID(string uniqueIDString)
        {
            UniqueID = uniqueIDString;
            UniqueIDString = uniqueIDString;
        }
        public string GetUniqueIDString()
        {
            if (string.IsNullOrEmpty(UniqueIDString))
            {
                return TextUtils.EmptyGuidString;
            }
            return UniqueIDString;
        }
        IEnumerator SetDirtyAfterOneFrame(InstanceID id)
        {
            yield return null;
            SetDirty(id);
        }

        protected override void OnyxValidate()
        {
#if UNITY_EDITOR
            EditorValidateGUID();
#endif
        }

        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();
            if (UnityEngine.Application.isPlaying)
            {
                ValidateGUID();
            }
        }

        protected bool EditorValidateGUID()
        {
            // not in a prefab, and not looking at one in the scene!
            if (!UnityEngine.Application.isPlaying)
            {
                bool setDirty = false;

                // if we haven't assigned the unique instance ID yet (because this is the first go round), and we have an invalid GUID. That means this is a new object, so we need to generate a GUID.
                if (m_instanceIdUnityInstanceID == 0)
                {
                    if (string.IsNullOrEmpty(UniqueIDString))
                    {
                        Guid = GenerateGuid();
                        setDirty = true;
                    }
                    else if (!DoesGuidBelongToCurrentScene(new Guid(UniqueIDString))) // Otherwise, we always want to make sure that we have our previously-set guid if we don't have a unique instance yet
                    {
                        Guid = GenerateGuid();
                        setDirty = true;
                    }
                    else if (Guid == Guid.Empty) // unless the UniqueIDString was wrong and didn't set the Guid correctly.
                    {
                        Guid = new Guid(UniqueIDString);
                    }
                    m_instanceIdUnityInstanceID = GetInstanceID();
                }
                else if (m_instanceIdUnityInstanceID != GetInstanceID() && (this.IsNewThisSession() && !IsGuidConstant))
                {
                    // Prefab, since its instance id doesn't match our current id. We don't want to set its guid in the inspector.
                    // Give it a new guid!
                    m_instanceIdUnityInstanceID = GetInstanceID();
                    Guid = GenerateGuid();
                    setDirty = true;
                }
                else if (!DoesGuidBelongToCurrentScene(new Guid(UniqueIDString)))
                {
                    m_instanceIdUnityInstanceID = GetInstanceID();
                    Guid = GenerateGuid();
                    setDirty = true;
                }
                else if (Guid == Guid.Empty) // unless the UniqueIDString was wrong and didn't set the Guid correctly.
                {
                    Guid = new Guid(UniqueIDString);
                }

                if (setDirty)
                {
                    StartCoroutine(SetDirtyAfterOneFrame(this));
                }
                return setDirty;
            }

            return false;

        }

        protected override void OnyxEnable()
        {
            if (UnityEngine.Application.isPlaying)
            {
                ValidateGUID();
            }
        }

        public void Restored()
        {
            if (UnityEngine.Application.isPlaying)
            {
                ValidateGUID();
            }
        }

        protected override void OnyxDestroy()
        {
            RemoveFromInstanceIDObjectDictionaries();
        }

        public void RemoveFromInstanceIDObjectDictionaries()
        {
            s_extantObjects.Remove(Guid);
            s_constantGuidObjects.Remove(Guid);
            s_specialGuidObjects.Remove(Guid);
        }

        public void ForceAssignGuid(Guid guid)
        {
            Guid = guid;
        }

        public void InvalidateGUID()
        {
            InstanceID.AssignEmptyGUID(this);
        }

        public virtual void ValidateGUID()
        {
            // VALIDATE GUID
            // If it's a constant guid, e.g. the player, join the constant guid objects dictionary associated with that guid
            // If it's a prefab, we want to delete its GUID so that it doesn't make copies of itself, because each copy would have the same GUID
            // If it has no GUID and one hasn't been assigned in the inspector, create a new GUID and update the GUID field to display it in the inspector
            // If it has a GUID, but it's not the first one you've created, we need to make a new GUID and then update the GUID field to display it in the inspector

            // This class is not considered a valid Scene Object if we are not playing, so don't assign IDs in the Editor
            if (!UnityEngine.Application.isPlaying)
            {
                return;
            }

            if (IsGuidConstant)
            {
                if (!m_isFromPrefab)
                {
                    AssignConstantGUIDObjectGUID(this, new Guid(GetUniqueIDString()));
                }
            }
            else if (IsFromPrefab)
            {
                if( Guid != Guid.Empty || !string.IsNullOrEmpty(UniqueIDString) )
                {
                    AssignEmptyGUID(this);
                }
            }
            else if (Guid == Guid.Empty && !string.IsNullOrEmpty(UniqueIDString))
            {
                AssignGUID(this, new Guid(GetUniqueIDString()));
            }
            else if (Guid == Guid.Empty)
            {
                AssignNewGUID(this);
            }
            else
            {
                GameObject existingGuidObject = null;
                if (s_extantObjects.TryGetValue(Guid, out existingGuidObject))
                {
                    if (existingGuidObject == null)
                    {
                        s_extantObjects[Guid] = gameObject;
                    }
                    else if (existingGuidObject != gameObject)
                    {
                        AssignNewGUID(this);
                    }
                }
                else
                {
                    s_extantObjects[Guid] = gameObject;
                }
            }
        }

        /// <summary>
        /// This is used for new objects like Scene Objects (which can be either static Prefabs or dynamically Instantiated Objects) that need to be saved and loaded
        /// </summary>
        public static void AssignGUID(InstanceID instID, Guid guid)
        {
            if (instID.Guid != guid || instID.GetUniqueIDString() != guid.ToString())
            {
                instID.Guid = guid;
                InstanceID.SetDirty(instID);
            }
        }
        public static void AssignConstantGUIDObjectGUID(InstanceID instID, Guid guid)
        {
            if (instID.Guid != guid || instID.GetUniqueIDString() != guid.ToString())
            {
                instID.Guid = guid;
                InstanceID.SetDirty(instID);
            }

            GameObject constantGuidObject = null;
            if (!s_constantGuidObjects.TryGetValue(guid, out constantGuidObject))
            {
                s_constantGuidObjects.Add(guid, instID.gameObject);
            }
            else if (constantGuidObject == null)
            {
                s_constantGuidObjects[guid] = instID.gameObject;
            }
            else if (constantGuidObject != instID.gameObject)
            {
#if UNITY_EDITOR && VERBOSE_LOGGING
                string constGuidObjPath = (constantGuidObject.transform.parent == null ? string.Empty : constantGuidObject.transform.parent.name + "/");
                constGuidObjPath += constantGuidObject.name + " (" + constantGuidObject.GetInstanceID().ToString() + ")";
                string thisObjectPath = (instID.Transform.parent == null ? string.Empty : instID.Transform.parent.name + "/");
                thisObjectPath += instID.Transform.name + " (" + instID.GetInstanceID().ToString() + ")";
                Debug.LogError("Already found object with guid " + guid + " at " + constGuidObjPath + " when trying to add " + thisObjectPath);
#endif
            }
        }
        public static Guid AssignNewGUID(InstanceID instID)
        {
            Guid newGuid = instID.GenerateGuid();
            instID.Guid = newGuid;
            SetDirty(instID);
            return newGuid;
        }
        public static void AssignEmptyGUID(InstanceID instID)
        {
            if (instID.Guid != Guid.Empty || !string.IsNullOrEmpty(instID.GetUniqueIDString()) )
            {
                instID.Guid = Guid.Empty;
                SetDirty(instID);
            }
        }
        private static void SetDirty(InstanceID instID)
        {

        }
        public static void ResetExtantList()
        {
            s_extantObjects.Clear();
        }

        public static System.Guid GetObjectID(GameObject obj)
        {
            if (!obj)
            {
                return Guid.Empty;
            }

            InstanceID component = obj.GetComponent<InstanceID>();
            if (component)
            {
                return component.Guid;
            }
            else
            {
                return Guid.Empty;
            }
        }

        static public Guid GetObjectID(Guid guid)
        {
            if (!SpecialCharacterInstanceID.IsSpecialGuid(guid))
            {
                return guid;
            }

            return InstanceID.GetObjectID(InstanceID.GetObjectByID(guid));
        }

        public static GameObject GetObjectByID(Guid id)
        {
            GameObject ret = null;
            if (s_specialGuidObjects.TryGetValue(id, out ret))
            {
                return ret;
            }

            if (s_extantObjects.TryGetValue(id, out ret))
            {
                return ret;
            }

            if (s_constantGuidObjects.TryGetValue(id, out ret))
            {
                return ret;
            }

            return null;
        }

        public static GameObject GetObjectByID(InstanceID p)
        {
            GameObject ret = null;

            if (s_specialGuidObjects.TryGetValue(p.Guid, out ret))
            {
                return ret;
            }

            if (s_extantObjects.TryGetValue(p.Guid, out ret))
            {
                return ret;
            }

            if (s_constantGuidObjects.TryGetValue(p.Guid, out ret))
            {
                return ret;
            }

            return null;
        }

        public static GameObject GetObjectByID(GameObject obj)
        {
            InstanceID component = obj.GetComponent<InstanceID>();
            if (component == null)
            {
                return null;
            }

            GameObject ret = null;

            if (s_specialGuidObjects.TryGetValue(component.Guid, out ret))
            {
                return ret;
            }

            if (s_extantObjects.TryGetValue(component.Guid, out ret))
            {
                return ret;
            }

            if (s_constantGuidObjects.TryGetValue(component.Guid, out ret))
            {
                return ret;
            }

            return null;
        }

        public static bool ObjectExists(System.Guid id)
        {
            GameObject ret = null;
            if (s_specialGuidObjects.TryGetValue(id, out ret))
            {
                if (ret == null)
                {
                    s_specialGuidObjects.Remove(id);
                    return false;
                }
                else
                {
                    return true;
                }
            }

            if (s_extantObjects.TryGetValue(id, out ret))
            {
                if (ret == null)
                {
                    s_extantObjects.Remove(id);
                    return false;
                }
                else
                {
                    return true;
                }
            }

            if (s_constantGuidObjects.TryGetValue(id, out ret))
            {
                if (ret == null)
                {
                    s_constantGuidObjects.Remove(id);
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        public static IEnumerable<GameObject> GetAllObjects()
        {
            return s_extantObjects.Values;
        }

        public static void AddSpecialObjectID(GameObject obj, Guid id)
        {
            s_specialGuidObjects[id] = obj;
        }

        public static void RemoveSpecialObjectID(Guid id)
        {
            s_specialGuidObjects.Remove(id);
        }
    }
}
