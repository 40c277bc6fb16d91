/*
 * Defines a world map icon that saves its own map visibility state and a manual on/off flag. Both
 * values live in a small record that is written in binary or JSON and read back for version 1.
 * Discovery and identification move Visibility between hidden, unidentified and unlocked. Every
 * write to Visibility or to the manual flag calls UpdateVisibility, which turns the child
 * NavMeshObstacle on or off to match the manual flag. Showing on the map needs the base check, a
 * visible type and the manual flag; identification needs the base check and an identified type.
 */
#pragma warning disable
namespace Game
{
    using Game.GameData;
    using Game.UI;
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.IO;
    using System.Text;
    using UnityEngine;
    using UnityEngine.AI;

    /// <summary>
    /// A World Map icon that saves its own visibility information.
    /// </summary>
    [Serializable]
    [ClassTooltip("A World Map icon that saves its own visibility information.")]
    public class WorldMapPersistentUsable : WorldMapUsable, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Load accepts only this version and throws for any other.
        /// </summary>
        public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion = 0;

        [HideInInspector]
        private PersistentData m_persistentWorldMapPersistentUsable = new PersistentData();

        /// <summary>
        /// First NavMeshObstacle found among the children. It may be absent, and UpdateVisibility
        /// checks for that.
        /// </summary>
        private NavMeshObstacle m_obstacle;

        public static readonly Guid TypeID = new Guid("697f6b93-2d7b-46fb-b72f-a00f4dd7cc0a");
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }
        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }
        private bool ManualVisibility
        {
            get
            {
                return this.m_persistentWorldMapPersistentUsable.ManualVisibility;
            }
            set
            {
                this.m_persistentWorldMapPersistentUsable.ManualVisibility = value;
            }
        }
        private Game.GameData.MapVisibilityType m_visibility
        {
            get
            {
                return this.m_persistentWorldMapPersistentUsable.m_visibility;
            }
            set
            {
                this.m_persistentWorldMapPersistentUsable.m_visibility = value;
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
        /// <summary>
        /// Write order (bool, then enum) must match LoadVersion1.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteBool(writer, this.m_persistentWorldMapPersistentUsable.ManualVisibility);
            PersistentUtils.WriteEnum(writer, this.m_persistentWorldMapPersistentUsable.m_visibility);
        }
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonBool(writer, "ManualVisibility", this.m_persistentWorldMapPersistentUsable.ManualVisibility);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "m_visibility", this.m_persistentWorldMapPersistentUsable.m_visibility);
        }
        public virtual void Load(BinaryReader reader, int version)
        {
            this.m_loadVersion = version;
            // Registration happens before the version switch, so it occurs even when an unknown
            // version then throws.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);            // All loads more complex than just reading out values should be done in the PostLoad call-in
            switch (this.m_loadVersion)
            {
                case 1:
                    this.LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into WorldMapPersistentUsable.");
            }
        }
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            // Only registers the object; the JSON fields are not read back here.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }
        private void LoadVersion1(BinaryReader reader)
        {
            this.m_persistentWorldMapPersistentUsable.ManualVisibility = PersistentUtils.ReadBool(reader);
            this.m_persistentWorldMapPersistentUsable.m_visibility = (Game.GameData.MapVisibilityType)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.MapVisibilityType));
        }


        public override bool IsVisibleOnMap
        {
            get
            {
                // All three checks must pass; SetEnabled(false) hides the icon whatever its
                // visibility type.
                return base.IsVisibleOnMap && WorldMap.IsVisibleType(Visibility) && ManualVisibility;
            }
        }

        public override bool IsIdentifiedOnMap
        {
            get
            {
                return base.IsIdentifiedOnMap && WorldMap.IsIdentifiedType(Visibility);
            }
        }

        protected override bool DiscoverFromMapImpl()
        {
            // Any state other than Unlocked becomes Unidentified and reports true, so repeated
            // discovery of an unidentified icon still returns true. An unlocked icon is left
            // unchanged and reports false.
            if (Visibility != MapVisibilityType.Unlocked)
            {
                Visibility = MapVisibilityType.Unidentified;
                return true;
            }
            else return false;
        }

        protected override bool IdentifyFromMapImpl()
        {
            // Only Hidden or Unidentified icons become Unlocked; any other state is left as it is
            // and reports false.
            if (Visibility == MapVisibilityType.Hidden || Visibility == MapVisibilityType.Unidentified)
            {
                Visibility = MapVisibilityType.Unlocked;
                return true;
            }
            else return false;
        }

        public Game.GameData.MapVisibilityType Visibility
        {
            get { return m_visibility; }
            // UpdateVisibility runs on every assignment, even when the value does not change.
            set
            {
                m_visibility = value;
                UpdateVisibility();
            }
        }


        public override void CacheComponents()
        {
            base.CacheComponents();
            m_obstacle = GetComponentInChildren<NavMeshObstacle>();
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            UpdateVisibility();
        }

        public void SetEnabled(bool state)
        {
            ManualVisibility = state;
            UpdateVisibility();
        }

        /// <summary>
        /// The obstacle follows only the manual flag, not the visibility type, so a hidden but
        /// enabled icon still blocks navigation.
        /// </summary>
        protected virtual void UpdateVisibility()
        {
            if (m_obstacle)
            {
                m_obstacle.enabled = ManualVisibility;
            }
        }


        [Serializable]
        private class PersistentData
        {
            /// <summary>
            /// Defaults until a load or change: enabled manually, visibility Hidden.
            /// </summary>
            [NonSerialized]
            public bool ManualVisibility = true;
            [NonSerialized]
            public Game.GameData.MapVisibilityType m_visibility = Game.GameData.MapVisibilityType.Hidden;
        }
    }
}
