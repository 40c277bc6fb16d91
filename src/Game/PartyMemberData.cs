/*
 * Keeps one party member's saved record: status, member type, the GUIDs of the member and its
 * master, rest food preference, auto attack settings, class title, and a cached copy of display
 * data (name, portrait paths, experience, level, gender). All stored values sit in a nested
 * PersistentData object; the properties either forward to it or first refresh it from the live
 * PartyMember's CharacterStats and Portrait components when that reference is set. Save and
 * LoadVersion2 write and read the same field order, and LoadVersion1 reads an older layout that
 * has no large portrait path. InitializePartyMemberData or PostLoad turns GUIDs into live
 * component references. PreSave refreshes the cache before saving.
 */
using Onyx;
using System;
using System.IO;
using Newtonsoft.Json;
using System.Text;

using UnityEngine;

using Game.GameData;

namespace Game
{
    /// <summary>
    /// Every saved value lives in m_persistentPartyMemberData, and the properties below forward to
    /// it. So anything written through those properties, including the private m_cached* ones, is
    /// what Save writes out.
    /// </summary>
    [Serializable]
    public class PartyMemberData : IPersistentData, IPersistentDataJson, IDisplayName, IGender
    {
        //Serialization
        public readonly static Guid TypeID = new Guid("7f60963a-ca29-42aa-be8b-0c73d3d743c3");
        /// <summary>
        /// Returns the static TypeID. Load code turns a GUID like this back into a concrete type,
        /// as LoadVersion2 does with the auto attack settings GUID through
        /// SaveLoadManager.GetObjectTypeForIPersistentGuid.
        /// </summary>
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        /// <summary>
        /// Save always writes the layout that LoadVersion2 reads. Load accepts only 2 and 1, so
        /// changing the field order in Save needs a new version number and a matching case in Load.
        /// </summary>
        public const int SaveVersion = 2;
        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }
        /// <summary>
        /// Set from the version argument of Load and read only by the switch that picks the reader.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Every field is NonSerialized, so attribute-driven serializers skip them and only the
        /// hand-written Save/Load and SaveJson carry the data. The initializers are what a
        /// default-constructed instance holds, and what it saves, until something assigns them.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public PartyMemberStatus MemberStatus;
            [NonSerialized]
            public PartyMemberType MemberType = PartyMemberType.Undefined;
            [NonSerialized]
            public Guid PartyMemberReferenceGuid = new Guid("00000000-0000-0000-0000-000000000000");
            [NonSerialized]
            public Guid MasterReferenceGuid = new Guid("00000000-0000-0000-0000-000000000000");
            [NonSerialized]
            public ConsumableGameData RestFoodPreference = ConsumableGameData.Empty;
            [NonSerialized]
            public string m_cachedName = String.Empty;
            [NonSerialized]
            public string m_cachedSmallPortraitData = String.Empty;
            [NonSerialized]
            public string m_cachedLargePortraitData = String.Empty;
            [NonSerialized]
            public int m_cachedExperience = 0;
            [NonSerialized]
            public int m_cachedLevel = 0;
            [NonSerialized]
            public Game.GameData.Gender m_cachedGender;
            [NonSerialized]
            public AutoAttackSettings AutoAttackSettings = new AutoAttackSettings();
            [NonSerialized]
            public String ClassTitle = string.Empty;
        }
        /// <summary>
        /// A private field that the inspector is told to hide. It is created eagerly, so the
        /// properties never see a null record.
        /// </summary>
        [HideInInspector]
        private PersistentData m_persistentPartyMemberData = new PersistentData();

        //References
        public PartyMember PartyMemberReference = null;
        /// <summary>
        /// A runtime link to the summoner's PartyMember. It is not saved; it is rebuilt from
        /// MasterReferenceGuid in LinkPartyMemberReferences or found in InitializePartyMemberData.
        /// </summary>
        public PartyMember MasterPartyMember = null;

        //Cache
        private Texture m_cachedSmallPortrait = null;
        /// <summary>
        /// Textures loaded from the cached portrait paths. They are not saved; the portrait getters
        /// and SyncDataFromReference fill them lazily.
        /// </summary>
        private Texture m_cachedLargePortrait = null;
        /// <summary>
        /// False until SyncDataFromReference completes or PostLoad runs. SyncDataToReference
        /// refuses to run while it is false, so the default experience of 0 in a fresh record is
        /// never pushed onto a character.
        /// </summary>
        private bool m_dataCached = false;

        //Properties
        public PartyMemberStatus MemberStatus { get { return m_persistentPartyMemberData.MemberStatus; } set { m_persistentPartyMemberData.MemberStatus = value; } }
        public PartyMemberType MemberType { get { return m_persistentPartyMemberData.MemberType; } set { m_persistentPartyMemberData.MemberType = value; } }
        public Guid PartyMemberReferenceGuid { get { return m_persistentPartyMemberData.PartyMemberReferenceGuid; } set { m_persistentPartyMemberData.PartyMemberReferenceGuid = value; } }
        public Guid MasterReferenceGuid { get { return m_persistentPartyMemberData.MasterReferenceGuid; } set { m_persistentPartyMemberData.MasterReferenceGuid = value; } }
        public ConsumableGameData RestFoodPreference { get { return m_persistentPartyMemberData.RestFoodPreference; } set { m_persistentPartyMemberData.RestFoodPreference = value; } }

        /// <summary>
        /// These private properties keep field-like names but read and write the persisted record.
        /// So the assignments in SyncDataFromReference and the Experience setter go straight into
        /// saved data.
        /// </summary>
        private string m_cachedName { get { return m_persistentPartyMemberData.m_cachedName; } set { m_persistentPartyMemberData.m_cachedName = value; } }
        private string m_cachedSmallPortraitData { get { return m_persistentPartyMemberData.m_cachedSmallPortraitData; } set { m_persistentPartyMemberData.m_cachedSmallPortraitData = value; } }
        private string m_cachedLargePortraitData { get { return m_persistentPartyMemberData.m_cachedLargePortraitData; } set { m_persistentPartyMemberData.m_cachedLargePortraitData = value; } }
        private int m_cachedExperience { get { return m_persistentPartyMemberData.m_cachedExperience; } set { m_persistentPartyMemberData.m_cachedExperience = value; } }
        private int m_cachedLevel { get { return m_persistentPartyMemberData.m_cachedLevel; } set { m_persistentPartyMemberData.m_cachedLevel = value; } }
        private GameData.Gender m_cachedGender { get { return m_persistentPartyMemberData.m_cachedGender; } set { m_persistentPartyMemberData.m_cachedGender = value; } }

        public AutoAttackSettings AutoAttackSettings { get { return m_persistentPartyMemberData.AutoAttackSettings; } set { m_persistentPartyMemberData.AutoAttackSettings = value; } }
        public string ClassTitle { get { return m_persistentPartyMemberData.ClassTitle; } set { m_persistentPartyMemberData.ClassTitle = value; } }

        /// <summary>
        /// Leaves every field at its PersistentData default. An instance made this way is filled
        /// later by Load or InitializePartyMemberData.
        /// </summary>
        public PartyMemberData()
        {
            
        }
        public PartyMemberData(PartyMember partyMember, PartyMemberType memberType)
        {
            InitializePartyMemberData(partyMember, memberType);         
        }
        /// <summary>
        /// If no object is registered under objectGuid, nothing is initialized at all. MemberType
        /// and PartyMemberReferenceGuid keep their defaults, unlike a direct call to the Guid
        /// overload of InitializePartyMemberData, which stores the GUID regardless.
        /// </summary>
        public PartyMemberData(Guid objectGuid, PartyMemberType memberType)
        {
            GameObject go = InstanceID.GetObjectByID(objectGuid);
			if (go){
                InitializePartyMemberData(go.GetComponent<PartyMember>(), memberType);
			}
        }

        public virtual bool ShouldSave()
        {
            return true;
        }
        /// <summary>
        /// The order of writes here is the version 2 format and must match LoadVersion2 field for
        /// field. Moving or adding a write without a new SaveVersion would misalign every later
        /// read.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteEnum(writer, m_persistentPartyMemberData.MemberStatus);
            PersistentUtils.WriteEnum(writer, m_persistentPartyMemberData.MemberType);
            PersistentUtils.WriteGuid(writer, m_persistentPartyMemberData.PartyMemberReferenceGuid);
            PersistentUtils.WriteGuid(writer, m_persistentPartyMemberData.MasterReferenceGuid);

            // A null preference is saved as Guid.Empty. On load, any GUID that does not resolve to
            // a ConsumableGameData becomes ConsumableGameData.Empty.
            if (m_persistentPartyMemberData.RestFoodPreference != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentPartyMemberData.RestFoodPreference.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, System.Guid.Empty);
            }

            PersistentUtils.WriteString(writer, m_persistentPartyMemberData.m_cachedName);
            PersistentUtils.WriteString(writer, m_persistentPartyMemberData.m_cachedSmallPortraitData);
            PersistentUtils.WriteString(writer, m_persistentPartyMemberData.m_cachedLargePortraitData);
            PersistentUtils.WriteInt(writer, m_persistentPartyMemberData.m_cachedExperience);
            PersistentUtils.WriteInt(writer, m_persistentPartyMemberData.m_cachedLevel);
            PersistentUtils.WriteEnum(writer, m_persistentPartyMemberData.m_cachedGender);

            // The version and type GUID go before the settings body. That lets LoadVersion2 create
            // the right AutoAttackSettings subclass and hand it the version before it reads its
            // own fields. PreSave runs on the settings before their Save.
            PersistentUtils.WriteInt(writer, m_persistentPartyMemberData.AutoAttackSettings.GetSaveVersion());
            PersistentUtils.WriteGuid(writer, m_persistentPartyMemberData.AutoAttackSettings.GetTypeID());
            m_persistentPartyMemberData.AutoAttackSettings.PreSave();
            m_persistentPartyMemberData.AutoAttackSettings.Save(writer);

            PersistentUtils.WriteString(writer, m_persistentPartyMemberData.ClassTitle);
        }

        /// <summary>
        /// Writes comma-separated name/value pairs with no enclosing braces, so the caller supplies
        /// the object wrapper. The auto attack settings follow their "Type" GUID inline. LoadJson
        /// does not read any of this back.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonEnum(writer, "MemberStatus", m_persistentPartyMemberData.MemberStatus);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "MemberType", m_persistentPartyMemberData.MemberType);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonGuid(writer, "PartyMemberReferenceGuid", m_persistentPartyMemberData.PartyMemberReferenceGuid);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonGuid(writer, "MasterReferenceGuid", m_persistentPartyMemberData.MasterReferenceGuid);
            PersistentUtils.WriteJsonComma(writer);

            if (m_persistentPartyMemberData.RestFoodPreference != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "RestFoodPreference", m_persistentPartyMemberData.RestFoodPreference.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "RestFoodPreference", System.Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonString(writer, "m_cachedName", m_persistentPartyMemberData.m_cachedName);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonString(writer, "m_cachedSmallPortraitData", m_persistentPartyMemberData.m_cachedSmallPortraitData);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonString(writer, "m_cachedLargePortraitData", m_persistentPartyMemberData.m_cachedLargePortraitData);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_cachedExperience", m_persistentPartyMemberData.m_cachedExperience);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_cachedLevel", m_persistentPartyMemberData.m_cachedLevel);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "m_cachedGender", m_persistentPartyMemberData.m_cachedGender);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonGuid(writer, "Type", m_persistentPartyMemberData.AutoAttackSettings.GetTypeID());
            m_persistentPartyMemberData.AutoAttackSettings.PreSave();
            m_persistentPartyMemberData.AutoAttackSettings.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonString(writer, "ClassTitle", m_persistentPartyMemberData.ClassTitle);
        }

        /// <summary>
        /// Registers this object with SaveLoadManager under the given version before reading. Any
        /// version other than 1 or 2 throws, which stops the load of this object.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 2:
                {
                    LoadVersion2(reader);
                    break;
                }
                // Legacy on-disk format version 1
                case 1:
                {
                    LoadVersion1(reader);
                    break;
                }
                default:
                {
                    throw new Exception("Invalid version number " + version.ToString() + " passed into PartyMemberData.");
                }
            }
        }

        /// <summary>
        /// Reads nothing from jsonReader. It only registers the object as loaded with version 1, so
        /// every field keeps whatever value it already had.
        /// </summary>
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Mirror of Save, read in exactly the same order.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            m_persistentPartyMemberData.MemberStatus = (PartyMemberStatus)PersistentUtils.ReadEnum(reader, typeof(PartyMemberStatus));
            m_persistentPartyMemberData.MemberType = (PartyMemberType)PersistentUtils.ReadEnum(reader, typeof(PartyMemberType));
            m_persistentPartyMemberData.PartyMemberReferenceGuid = PersistentUtils.ReadGuid(reader);
            m_persistentPartyMemberData.MasterReferenceGuid = PersistentUtils.ReadGuid(reader);
            System.Guid restFoodGuid = PersistentUtils.ReadGuid(reader);
            // The GUID is resolved through ResourceManager. An unknown GUID, or one for data that
            // is not a ConsumableGameData, gives null, which is replaced by
            // ConsumableGameData.Empty so the preference is not left null after loading.
            m_persistentPartyMemberData.RestFoodPreference = ResourceManager.GetGameDataObject(restFoodGuid) as Game.GameData.ConsumableGameData;
            if (m_persistentPartyMemberData.RestFoodPreference == null)
            {
                m_persistentPartyMemberData.RestFoodPreference = ConsumableGameData.Empty;
            }

            m_persistentPartyMemberData.m_cachedName = PersistentUtils.ReadString(reader);
            m_persistentPartyMemberData.m_cachedSmallPortraitData = PersistentUtils.ReadString(reader); 
            m_persistentPartyMemberData.m_cachedLargePortraitData = PersistentUtils.ReadString(reader); 
            m_persistentPartyMemberData.m_cachedExperience = PersistentUtils.ReadInt(reader);
            m_persistentPartyMemberData.m_cachedLevel = PersistentUtils.ReadInt(reader);
            m_persistentPartyMemberData.m_cachedGender = (Game.GameData.Gender)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.Gender));

            int _autoAttackSettingsVersion = PersistentUtils.ReadInt(reader);
            Guid _autoAttackSettingsGuid = PersistentUtils.ReadGuid(reader);
            // The concrete settings type is looked up from the saved type GUID and created with
            // Activator.CreateInstance. That needs a public parameterless constructor, and the
            // instance then reads its own fields at the saved version.
            Type _autoAttackSettingsType = SaveLoadManager.GetObjectTypeForIPersistentGuid(_autoAttackSettingsGuid);
            
            m_persistentPartyMemberData.AutoAttackSettings = System.Activator.CreateInstance(_autoAttackSettingsType) as AutoAttackSettings;
            m_persistentPartyMemberData.AutoAttackSettings.Load(reader, _autoAttackSettingsVersion);

            m_persistentPartyMemberData.ClassTitle = PersistentUtils.ReadString(reader);
        }

        /// <summary>
        /// Same as LoadVersion2 except that version 1 stored no large portrait path.
        /// m_cachedLargePortraitData keeps its current value (empty on a fresh instance), so
        /// LargePortrait falls back to the small portrait path.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentPartyMemberData.MemberStatus = (PartyMemberStatus)PersistentUtils.ReadEnum(reader, typeof(PartyMemberStatus));
            m_persistentPartyMemberData.MemberType = (PartyMemberType)PersistentUtils.ReadEnum(reader, typeof(PartyMemberType));
            m_persistentPartyMemberData.PartyMemberReferenceGuid = PersistentUtils.ReadGuid(reader);
            m_persistentPartyMemberData.MasterReferenceGuid = PersistentUtils.ReadGuid(reader);
            System.Guid restFoodGuid = PersistentUtils.ReadGuid(reader);
            m_persistentPartyMemberData.RestFoodPreference = ResourceManager.GetGameDataObject(restFoodGuid) as Game.GameData.ConsumableGameData;
            if (m_persistentPartyMemberData.RestFoodPreference == null)
            {
                m_persistentPartyMemberData.RestFoodPreference = ConsumableGameData.Empty;
            }

            m_persistentPartyMemberData.m_cachedName = PersistentUtils.ReadString(reader);
            m_persistentPartyMemberData.m_cachedSmallPortraitData = PersistentUtils.ReadString(reader);
            m_persistentPartyMemberData.m_cachedExperience = PersistentUtils.ReadInt(reader);
            m_persistentPartyMemberData.m_cachedLevel = PersistentUtils.ReadInt(reader);
            m_persistentPartyMemberData.m_cachedGender = (Game.GameData.Gender)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.Gender));


            int _autoAttackSettingsVersion = PersistentUtils.ReadInt(reader);
            Guid _autoAttackSettingsGuid = PersistentUtils.ReadGuid(reader);
            Type _autoAttackSettingsType = SaveLoadManager.GetObjectTypeForIPersistentGuid(_autoAttackSettingsGuid);
 
            m_persistentPartyMemberData.AutoAttackSettings = System.Activator.CreateInstance(_autoAttackSettingsType) as AutoAttackSettings;
            m_persistentPartyMemberData.AutoAttackSettings.Load(reader, _autoAttackSettingsVersion);

            m_persistentPartyMemberData.ClassTitle = PersistentUtils.ReadString(reader);
        }

        //Properties
        public string Name { get { if (PartyMemberReference != null) { SyncDataFromReference(); } return m_cachedName; } }
        /// <summary>
        /// Like Name above, these getters re-read the live character when PartyMemberReference is
        /// set. Otherwise they return the values last saved or loaded, which lets a member with no
        /// object in the scene still show its data.
        /// </summary>
        public string SmallPortraitData { get { if (PartyMemberReference != null) { SyncDataFromReference(); } return m_cachedSmallPortraitData; } }
        public string LargePortraitData { get { if (PartyMemberReference != null) { SyncDataFromReference(); } return m_cachedLargePortraitData; } }
        /// <summary>
        /// The setter stores the value in the cache first, then pushes it to CharacterStats through
        /// SyncDataToReference. That push only happens once data is cached, the status is Active
        /// and a reference exists; otherwise the value lives only in saved data.
        /// </summary>
        public int Experience { 
            get { if (PartyMemberReference != null) { SyncDataFromReference(); } return m_cachedExperience; }
            set { m_cachedExperience = value; if (PartyMemberReference != null) { SyncDataToReference(); } }
        }
        public GameData.Gender Gender { get { if (PartyMemberReference != null) { SyncDataFromReference(); } return m_cachedGender; } }
        public int Level { get { if (PartyMemberReference != null) { SyncDataFromReference(); } return m_cachedLevel; } }
        /// <summary>
        /// The sync may already reload the texture when the portrait path changed. If the texture
        /// is still null and a path is cached, it is loaded here. A load that returns null leaves
        /// the field null, so the load is tried again on the next access.
        /// </summary>
        public Texture SmallPortrait { 
            get 
            { 
                if (PartyMemberReference != null) 
                { 
                    SyncDataFromReference(); 
                } 

                // Try to load the texture once, as needed.
                if (m_cachedSmallPortrait == null)
                {
                    if (!string.IsNullOrEmpty(m_cachedSmallPortraitData))
                    {                        
                        m_cachedSmallPortrait = ResourceManager.LoadTextureFromPath(m_cachedSmallPortraitData);
                    }
                    else
                    {
                        m_cachedSmallPortrait = null;
                    }
                }
                return m_cachedSmallPortrait; 
            } 
        }
        /// <summary>
        /// Resolution order is large path, then small path, then null. For example, a record loaded
        /// from version 1 with an empty large path and a small path set gets the small texture
        /// here.
        /// </summary>
        public Texture LargePortrait { 
            get 
            { 
                if (PartyMemberReference != null) 
                { 
                    SyncDataFromReference(); 
                } 
                // Try to load the texture once, as needed.
                if (m_cachedLargePortrait == null)
                {
                    if (!string.IsNullOrEmpty(m_cachedLargePortraitData))
                    {                        
                        m_cachedLargePortrait = ResourceManager.LoadTextureFromPath(m_cachedLargePortraitData);
                    }
                    // Fallback to the small portrait.
                    else if (!string.IsNullOrEmpty(m_cachedSmallPortraitData))
                    {                        
                        m_cachedLargePortrait = ResourceManager.LoadTextureFromPath(m_cachedSmallPortraitData);
                    }
                    else
                    {
                        m_cachedLargePortrait = null;
                    }
                }
                return m_cachedLargePortrait; 
            }
        }

        /// <summary>
        /// Compares the player's GameObject with the object registered under this member's GUID, so
        /// it depends on that object being found by InstanceID.
        /// </summary>
        public bool IsPlayer { get { return (GameState.PlayerCharacter.gameObject == InstanceID.GetObjectByID(this.PartyMemberReferenceGuid)); } }
        public bool IsCompanion { get { return (!DataObject.IsNullOrEmpty(CompanionManager.GetCompanionData(this.PartyMemberReferenceGuid))); } }
        /// <summary>
        /// True when CompanionManager has no companion data for this GUID, or when the data has
        /// null or empty Topics. So a member that is neither a companion nor found in companion
        /// data also counts as a sidekick.
        /// </summary>
        public bool IsSidekick 
        { 
            get 
            {
                CompanionGameData companionData = CompanionManager.GetCompanionData(this.PartyMemberReferenceGuid);
                if (!DataObject.IsNullOrEmpty(companionData))
                {
                    return (companionData.Topics == null) || (companionData.Topics.Length == 0);
                }
                return true;
            } 
        }
        /// <summary>
        /// Anything that is neither the player nor a companion. Both checks look up the GUID each
        /// time.
        /// </summary>
        public bool IsPlayerMade { get { return (!this.IsPlayer && !this.IsCompanion ); } }
        public bool IsMemberStatusAnyActive { get { return PartyManager.IsActiveStatus(this.MemberStatus); } }
        public bool IsMemberStatusAnyInactive { get { return PartyManager.IsInactiveStatus(this.MemberStatus); } }

        /// <summary>
        /// Copies class title, name, experience, level and gender from CharacterStats, then both
        /// portrait paths from Portrait. It returns early, leaving m_dataCached unchanged, when
        /// there is no reference or no CharacterStats component.
        /// </summary>
        public void SyncDataFromReference()
        {
            if (PartyMemberReference == null)
            {
                return;
            }

            CharacterStats refStats = PartyMemberReference.GetComponent<CharacterStats>();
            if (refStats == null)
            {
                return;
            }

            this.ClassTitle = refStats.CharacterClassTitle;
            m_cachedName = IDisplayNameUtilities.GetName(refStats);
            m_cachedExperience = refStats.Experience;
            m_cachedLevel = refStats.Level;
            m_cachedGender = refStats.Gender;

            // A missing Portrait component clears both paths. A texture is reloaded only when its
            // path string differs from the previous one, so repeated calls from the getters reuse
            // the loaded textures.
            Portrait refPortrait = PartyMemberReference.GetComponent<Portrait>();
            string oldSmallPath = m_cachedSmallPortraitData;
            m_cachedSmallPortraitData = (refPortrait == null) ? string.Empty : refPortrait.TextureSmallPath;
            if (oldSmallPath != m_cachedSmallPortraitData)
            {
                if (!string.IsNullOrEmpty(m_cachedSmallPortraitData))
                {
                    m_cachedSmallPortrait = ResourceManager.LoadTextureFromPath(m_cachedSmallPortraitData);
                }
                else
                {
                    m_cachedSmallPortrait = null;
                }
            }
            string oldLargePath = m_cachedLargePortraitData;
            m_cachedLargePortraitData = (refPortrait == null) ? string.Empty : refPortrait.TextureLargePath;
            if (oldLargePath != m_cachedLargePortraitData)
            {
                if (!string.IsNullOrEmpty(m_cachedLargePortraitData))
                {
                    m_cachedLargePortrait = ResourceManager.LoadTextureFromPath(m_cachedLargePortraitData);
                }
                else
                {
                    m_cachedLargePortrait = null;
                }
            }

            m_dataCached = true;
        }

        /// <summary>
        /// Experience is the only value written back, and only for an Active member whose data has
        /// been cached. Name, level and portraits flow one way, from the character into this
        /// record.
        /// </summary>
        public void SyncDataToReference()
        {
            if (!m_dataCached || this.MemberStatus != PartyMemberStatus.Active || PartyMemberReference == null)
            {
                return;
            }

            CharacterStats refStats = PartyMemberReference.GetComponent<CharacterStats>();
            if (refStats == null)
            {
                return;
            }

            refStats.Experience = m_cachedExperience;
        }

        /// <summary>
        /// True for every member type except Undefined and Primary. This is what makes
        /// InitializePartyMemberData search for a summoner.
        /// </summary>
        public bool IsSecondaryPartyMember()
        {
            return ( (this.MemberType != PartyMemberType.Undefined) && (this.MemberType != PartyMemberType.Primary) );
        }

        /// <summary>
        /// True only for ControlledEnemy, Summon and Pet, all of which also pass
        /// IsSecondaryPartyMember.
        /// </summary>
        public bool IsSecondaryTemporaryPartyMember()
        {
            return (
                (this.MemberType == PartyMemberType.ControlledEnemy) || 
                (this.MemberType == PartyMemberType.Summon) || 
                (this.MemberType == PartyMemberType.Pet)
            );
        }

        /// <summary>
        /// Run after loading, through PostLoad, to turn the saved GUIDs back into components. The
        /// master is resolved only when the member's own object is found. If the master has an
        /// AIController, the member is registered with it as a child summon, the same link
        /// InitializePartyMemberData makes for a new member.
        /// </summary>
        public void LinkPartyMemberReferences()
        {
            GameObject partyMemberGo = InstanceID.GetObjectByID(this.PartyMemberReferenceGuid);
			if (partyMemberGo)
            {
				PartyMemberReference = partyMemberGo.GetComponent<PartyMember>();
                this.AutoAttackSettings.InitializePartyMemberData(PartyMemberReference);
                GameObject masterGo = InstanceID.GetObjectByID(this.MasterReferenceGuid);
				if (masterGo)
                {
					MasterPartyMember = masterGo.GetComponent<PartyMember>();
					AIController aiController = masterGo.GetComponent<AIController>();
					if (aiController)
					{
						aiController.AddChildSummon(partyMemberGo);
					}
				}
			}
        }

        //Setup
        public void InitializePartyMemberData(PartyMember partyMember, PartyMemberType memberType)
        {
            // Does nothing unless the member exists and carries an InstanceID component. Its GUID
            // is then passed to the Guid overload, which does the real setup.
            if (partyMember)
            {
				InstanceID iid = partyMember.GetComponent<InstanceID>();
				if (iid)
				{
					InitializePartyMemberData(iid.Guid, memberType);
				}
            }
        }

        /// <summary>
        /// Stores the GUID even when no object is found; PartyMemberReference is set only when one
        /// is found. For secondary types, the summoner comes from SummonedCharacter.FindSummoner.
        /// The master reference and GUID are copied from the summoner's own PartyMemberData, so
        /// they stay unset if PartyManager has none. The AIController child link is made either
        /// way.
        /// </summary>
        public void InitializePartyMemberData(Guid partyMemberGuid, PartyMemberType memberType)
        {
            this.PartyMemberReferenceGuid = partyMemberGuid;
            GameObject partyMemberGo = InstanceID.GetObjectByID(partyMemberGuid);
            if (partyMemberGo)
            {
                this.PartyMemberReference = partyMemberGo.GetComponent<PartyMember>();
            }
            this.MemberType = memberType;

            if (this.IsSecondaryPartyMember())
            {
                if (partyMemberGo)
                {
                    GameObject masterGo = SummonedCharacter.FindSummoner(partyMemberGo);
                    if (masterGo)
                    {
                        PartyMemberData masterData = PartyManager.Instance.GetPartyMemberData(masterGo);
                        if (masterData != null)
                        {
                            this.MasterPartyMember = masterData.PartyMemberReference;
                            this.MasterReferenceGuid = masterData.PartyMemberReferenceGuid;
                        }

                        
                        AIController aiController = masterGo.GetComponent<AIController>();
					    if (aiController)
					    {
						    aiController.AddChildSummon(partyMemberGo);
					    }
                    }
                }
            }

            // The reference may be null here when the GUID did not resolve. The sync that follows
            // then returns early and leaves the cache and m_dataCached unchanged.
            this.AutoAttackSettings.InitializePartyMemberData(PartyMemberReference);            

            SyncDataFromReference();
        }

        /// <summary>
        /// Refreshes the cached name, stats and portrait paths from the live character, so Save
        /// writes current values rather than those from the last sync.
        /// </summary>
        public void PreSave()
        {
            SyncDataFromReference();
        }
        /// <summary>
        /// Links the references first, then marks the loaded cache as valid. From then on the
        /// Experience setter can push to CharacterStats even if no SyncDataFromReference has run
        /// yet.
        /// </summary>
        public void PostLoad()
        {
            LinkPartyMemberReferences();
            m_dataCached = true;
        }
        /// <summary>
        /// Returns Name, so printing this object may trigger a sync from the live character.
        /// </summary>
        public override string ToString()
		{
			return Name;
		}
        /// <summary>
        /// The gender argument is not used; the result is the same Name value for any gender.
        /// </summary>
        public string GetName(GameData.Gender gender)
        {
            return Name;
        }
    }
}
