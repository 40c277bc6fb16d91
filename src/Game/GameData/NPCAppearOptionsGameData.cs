/*
 * Holds NPC appearance options, all read from an NPCAppearanceOptionsComponent: a nude body visual
 * string, per-subrace appearance entries, male and female hair lists, and colour lists. Besides
 * the shared Empty fallback, the data type offers Instance, which takes the first object of this
 * type that ResourceManager returns and caches it. GetSubraceAppearanceData scans the subrace
 * entries for one matching a subrace's Type. The reference type resolves an object by ID with the
 * same lazy lookup and Empty fallback.
 */
using System;
using OEIFormats;
using Onyx;

namespace Game.GameData
{
    public class NPCAppearanceOptionsGameData : GameDataObject
    {
        public const string DataTypeID = "7b60d776-67ea-42c1-9fbb-c4436dcc130a";
        public const string BundleName = "characters";

        private static NPCAppearanceOptionsGameData s_empty;

        /// <summary>
        /// Separate from s_empty: this caches the object found through ResourceManager, not a built
        /// default.
        /// </summary>
        private static NPCAppearanceOptionsGameData s_instance = null;

        public static NPCAppearanceOptionsGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new NPCAppearanceOptionsGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public static NPCAppearanceOptionsGameData Instance
        {
            get
            {
                // If the lookup returns null nothing is cached, so each later read repeats it.
                if (s_instance == null)
                    s_instance = ResourceManager.GetFirstGameDataObject<NPCAppearanceOptionsGameData>();

                return s_instance;
            }
        }

        public NPCAppearanceOptionsComponent NPCAppearanceOptionsComponent { get; private set; }

        public string NudeBodyVisualData => NPCAppearanceOptionsComponent.NudeBodyVisualData;
        public SubraceAppearanceData[] SubraceAppearanceDatas => NPCAppearanceOptionsComponent.SubraceAppearanceDatas;
        public HairLists MaleHairLists => NPCAppearanceOptionsComponent.MaleHairLists;
        public HairLists FemaleHairLists => NPCAppearanceOptionsComponent.FemaleHairLists;
        public System.Collections.Generic.List<OEIColor> MajorColorList => NPCAppearanceOptionsComponent.MajorColorList;
        public System.Collections.Generic.List<OEIColor> TattooColorList => NPCAppearanceOptionsComponent.TattooColorList;

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            NPCAppearanceOptionsComponent = GetComponent(typeof(NPCAppearanceOptionsComponent)) as NPCAppearanceOptionsComponent;
            if (NPCAppearanceOptionsComponent == null)
                NPCAppearanceOptionsComponent = NPCAppearanceOptionsComponent.Empty;
        }

        public SubraceAppearanceData GetSubraceAppearanceData(SubraceGameData subrace)
        {
            // Linear scan in array order that re-reads SubraceAppearanceDatas through the
            // component on each step. With entries for subraces A, B, A, asking for A returns the
            // entry at index 0, so duplicates after the first are never returned.
            for(int i = 0; i < SubraceAppearanceDatas.Length; i++)
            {
                // subrace is dereferenced only inside the loop, so a null argument throws only
                // when the array has entries.
                if(SubraceAppearanceDatas[i].Subrace == subrace.Type)
                    return SubraceAppearanceDatas[i];
            }

            // Null means no entry matched, including when the array is empty; callers must check
            // for it.
            return null;
        }
    }

    [System.Serializable]
    public class NPCAppearanceOptionsGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(NPCAppearanceOptionsGameData.DataTypeID) };

        private NPCAppearanceOptionsGameData m_data;

        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override GameDataObject GetGameDataObject() { return Data; }

        public NPCAppearanceOptionsGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // This by-ID lookup is independent of Instance; a reference can resolve to a different
            // object than the one Instance returns.
            m_data = ResourceManager.GetGameDataObject(ID) as NPCAppearanceOptionsGameData;
            if (m_data == null)
            {
                m_data = NPCAppearanceOptionsGameData.Empty;
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        public NPCAppearanceOptionsComponent NPCAppearanceOptionsComponent => Data.NPCAppearanceOptionsComponent;
        public string NudeBodyVisualData => NPCAppearanceOptionsComponent.NudeBodyVisualData;
        public SubraceAppearanceData[] SubraceAppearanceDatas => NPCAppearanceOptionsComponent.SubraceAppearanceDatas;
        public HairLists MaleHairLists => NPCAppearanceOptionsComponent.MaleHairLists;
        public HairLists FemaleHairLists => NPCAppearanceOptionsComponent.FemaleHairLists;
        public System.Collections.Generic.List<OEIColor> MajorColorList => NPCAppearanceOptionsComponent.MajorColorList;
        public System.Collections.Generic.List<OEIColor> TattooColorList => NPCAppearanceOptionsComponent.TattooColorList;
    }
}
