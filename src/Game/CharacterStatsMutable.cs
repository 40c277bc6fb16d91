/*
 * Holds a character's changeable identity and stats on top of the template values the base class
 * reads from CharacterStatsData, and stores them in a versioned binary form or as JSON. Every
 * value lives in one PersistentData instance, and the private properties with field-style names
 * forward into it. Each public getter and setter calls Initialize first. Initialize runs once per
 * instance and copies gender, race, subrace, culture, background, personality, progression table,
 * speaker, base attributes and skill levels from the template and the start overrides into that
 * store. Save writes the base version and base state before this class's fields, Load picks a
 * reader by version, and PostLoad rebuilds class levels and race data afterwards.
 */
using UnityEngine;
using System;
using Game.GameData;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Onyx;

namespace Game
{

    /// <summary>
    /// Persisted state sits in m_persistentCharacterStatsMutable, so one object carries what is
    /// saved. m_initialized, m_loadVersion and the race and subrace data objects sit outside it.
    /// They are rebuilt by Initialize, Load and UpdateRaceOverrides, and the binary save never
    /// writes them.
    /// </summary>
    [System.Serializable]
    public class CharacterStatsMutable : CharacterStats
    {
        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        // IPersistent
        //
        public static readonly Guid TypeID = new Guid("0fa0eab6-af51-4903-b47f-fe5136203a70");

        /// <summary>
        /// Version of this class's own binary layout. Load dispatches on it, with 5 going to
        /// LoadVersion5, and each earlier number keeps its own LoadVersionN reader.
        /// </summary>
        public const int SaveVersion = 5;

        public override Guid GetTypeID() { return TypeID; }

        public override int GetSaveVersion() { return SaveVersion; }

        /// <summary>
        /// The version passed to the last Load call. PostLoad reads it to decide whether the legacy
        /// Background enum must be mapped to a BackgroundGameData. It is excluded from Unity
        /// serialization and stays 0 until Load runs on this instance.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;
        /// <summary>
        /// Resolved race data object. Only the Race enum is persisted, so UpdateRaceOverrides
        /// recreates this from the enum during Initialize and PostLoad, and SetCharacterRace sets
        /// the enum and this object together.
        /// </summary>
        private RaceGameData m_raceGameDataOverride;
        /// <summary>
        /// Subrace counterpart of m_raceGameDataOverride, resolved from the Subrace enum by
        /// UpdateRaceOverrides and set together with it by SetCharacterSubrace.
        /// </summary>
        private SubraceGameData m_subraceGameDataOverride;

        /// <summary>
        /// Makes Initialize copy template values only once. It is set before the copying starts, so
        /// the setters Initialize calls, such as ResetAllSkills and SetCharacterFoleyAudio, return
        /// from their own Initialize call at once instead of recursing.
        /// </summary>
        private bool m_initialized = false;

        //we cache put off persistence on the overrides and delayed the init as much as possible so we wouldn't override stuff after loads/inits set other vars
        [Serializable]
        private class PersistentData
        {
            /// <summary>
            /// Each field starts at None, Neuter, Empty, an empty string or zero, the same values
            /// Clear restores. For gender, race and subrace, Initialize and UpdateRaceOverrides
            /// treat a value still at that default as no override and fall back to other sources.
            /// </summary>
            public Gender m_genderOverride = Gender.Neuter;
            public Race m_characterRaceOverride = Race.None;
            public Subrace m_subraceOverride = Subrace.None;
            public CultureGameData m_cultureOverride = CultureGameData.Empty;
            /// <summary>
            /// Excluded from Unity serialization and filled only by the binary readers. PostLoad
            /// turns it into m_backgroundOverride for data older than version 5 and then resets it
            /// to None.
            /// </summary>
            [NonSerialized]
            public Background m_oldBackgroundOverride = GameData.Background.None;
            public BackgroundGameData m_backgroundOverride = BackgroundGameData.Empty;
            public string m_nameOverride = string.Empty;
            public SpeakerGameData m_speakerOverride = SpeakerGameData.Empty;
            public int m_baseDexterity;
            public int m_baseMight;
            public int m_baseResolve;
            public int m_baseIntellect;
            public int m_basePerception;
            public int m_baseConstitution;
            /// <summary>
            /// This field and the other fields marked NonSerialized are skipped by Unity
            /// serialization. The class-level list, skills, personality, animation audio and
            /// progression table therefore travel only through Save, Load and SaveJson.
            /// </summary>
            [NonSerialized]
            public List<CharacterClassLevelData> m_serializedClassLevelDatas = new List<CharacterClassLevelData>();
            [NonSerialized]
            public Dictionary<SkillGameData, int> m_skillsList = new Dictionary<SkillGameData, int>();
            [NonSerialized]
            public PersonalityGameData m_personalityGameDataOverride = PersonalityGameData.Empty;
            [NonSerialized]
            public AnimationAudioEventListGameData m_animationAudioGameDataOverride = AnimationAudioEventListGameData.Empty;
            [NonSerialized]
            public CharacterProgressionTableGameData m_progressionTableOverride = CharacterProgressionTableGameData.Empty;

            /// <summary>
            /// Resets every field to its declared default and empties the two collections in place
            /// instead of replacing them. Each LoadVersionN calls it first, so any field an older
            /// layout lacks stays at its Empty default, for example the progression table in
            /// versions 1 to 3.
            /// </summary>
            public void Clear()
            {
                m_genderOverride = Gender.Neuter;
                m_characterRaceOverride = Race.None;
                m_subraceOverride = Subrace.None;
                m_cultureOverride = CultureGameData.Empty;
                m_oldBackgroundOverride = GameData.Background.None;
                m_backgroundOverride = BackgroundGameData.Empty;
                m_nameOverride = string.Empty;
                m_speakerOverride = SpeakerGameData.Empty;
                m_baseDexterity = 0;
                m_baseMight = 0;
                m_baseResolve = 0;
                m_baseIntellect = 0;
                m_basePerception = 0;
                m_baseConstitution = 0;
                m_serializedClassLevelDatas.Clear();
                m_skillsList.Clear();
                m_personalityGameDataOverride = PersonalityGameData.Empty;
                m_animationAudioGameDataOverride = AnimationAudioEventListGameData.Empty;
                m_progressionTableOverride = CharacterProgressionTableGameData.Empty;
            }
        }

        /// <summary>
        /// Single store behind all the forwarding properties and public getters. SerializeField
        /// lets Unity serialize this private field, which covers the PersistentData fields that are
        /// not marked NonSerialized.
        /// </summary>
        [SerializeField]
        private PersistentData m_persistentCharacterStatsMutable = new PersistentData();

        //Redirecting old members for legacy save game support

        private Gender m_genderOverride
        {
            // These private properties keep field-style names but read and write through
            // m_persistentCharacterStatsMutable. Code that uses the names, such as the skill and
            // class-level loops and Initialize, therefore touches the same persisted data as the
            // public API.
            get { return m_persistentCharacterStatsMutable.m_genderOverride; }
            set { m_persistentCharacterStatsMutable.m_genderOverride = value; }
        }

        private Race m_characterRaceOverride
        {
            get { return m_persistentCharacterStatsMutable.m_characterRaceOverride; }
            set { m_persistentCharacterStatsMutable.m_characterRaceOverride = value; }
        }

        private Subrace m_subraceOverride
        {
            get { return m_persistentCharacterStatsMutable.m_subraceOverride; }
            set { m_persistentCharacterStatsMutable.m_subraceOverride = value; }
        }

        private CultureGameData m_cultureOverride
        {
            get { return m_persistentCharacterStatsMutable.m_cultureOverride; }
            set { m_persistentCharacterStatsMutable.m_cultureOverride = value; }
        }

        private Background m_oldBackgroundOverride
        {
            get { return m_persistentCharacterStatsMutable.m_oldBackgroundOverride; }
            set { m_persistentCharacterStatsMutable.m_oldBackgroundOverride = value; }
        }

        private BackgroundGameData m_backgroundOverride
        {
            get { return m_persistentCharacterStatsMutable.m_backgroundOverride; }
            set { m_persistentCharacterStatsMutable.m_backgroundOverride = value; }
        }

        private string m_nameOverride
        {
            get { return m_persistentCharacterStatsMutable.m_nameOverride; }
            set { m_persistentCharacterStatsMutable.m_nameOverride = value; }
        }

        private SpeakerGameData m_speakerOverride
        {
            get { return m_persistentCharacterStatsMutable.m_speakerOverride; }
            set { m_persistentCharacterStatsMutable.m_speakerOverride = value; }
        }

        private int m_baseDexterity
        {
            get { return m_persistentCharacterStatsMutable.m_baseDexterity; }
            set { m_persistentCharacterStatsMutable.m_baseDexterity = value; }
        }

        private int m_baseMight
        {
            get { return m_persistentCharacterStatsMutable.m_baseMight; }
            set { m_persistentCharacterStatsMutable.m_baseMight = value; }
        }

        private int m_baseResolve
        {
            get { return m_persistentCharacterStatsMutable.m_baseResolve; }
            set { m_persistentCharacterStatsMutable.m_baseResolve = value; }
        }

        private int m_baseIntellect
        {
            get { return m_persistentCharacterStatsMutable.m_baseIntellect; }
            set { m_persistentCharacterStatsMutable.m_baseIntellect = value; }
        }

        private int m_basePerception
        {
            get { return m_persistentCharacterStatsMutable.m_basePerception; }
            set { m_persistentCharacterStatsMutable.m_basePerception = value; }
        }

        private int m_baseConstitution
        {
            get { return m_persistentCharacterStatsMutable.m_baseConstitution; }
            set { m_persistentCharacterStatsMutable.m_baseConstitution = value; }
        }

        private List<CharacterClassLevelData> m_serializedClassLevelDatas
        {
            get { return m_persistentCharacterStatsMutable.m_serializedClassLevelDatas; }
            // Assigning here replaces the list object inside the store. Save, PreSave and PostLoad
            // all reach the list through the store, so they see the replacement.
            set { m_persistentCharacterStatsMutable.m_serializedClassLevelDatas = value; }
        }

        private Dictionary<SkillGameData, int> m_skillsList
        {
            // Returns the live dictionary held by the store. The Load readers clear and refill it
            // through this property, so no new dictionary is allocated on load.
            get { return m_persistentCharacterStatsMutable.m_skillsList; }
            set { m_persistentCharacterStatsMutable.m_skillsList = value; }
        }

        private PersonalityGameData m_personalityGameDataOverride
        {
            get { return m_persistentCharacterStatsMutable.m_personalityGameDataOverride; }
            set { m_persistentCharacterStatsMutable.m_personalityGameDataOverride = value; }
        }

        private AnimationAudioEventListGameData m_animationAudioGameDataOverride
        {
            get { return m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride;}
            set { m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride = value; }
        }

        private CharacterProgressionTableGameData m_progressionTableOverride
        {
            get { return m_persistentCharacterStatsMutable.m_progressionTableOverride; }
            set { m_persistentCharacterStatsMutable.m_progressionTableOverride = value; }
        }

        /// <summary>
        /// The base class's version is written first because every LoadVersionN reads that int back
        /// and hands it to base.Load. The base state follows, then this class's fields in a fixed
        /// order. Reads are positional, so any change to this order has to be mirrored in
        /// LoadVersion5.
        /// </summary>
        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            // Write our super
            base.Save(writer);

            PersistentUtils.WriteEnum(writer, m_persistentCharacterStatsMutable.m_genderOverride);
            PersistentUtils.WriteEnum(writer, m_persistentCharacterStatsMutable.m_characterRaceOverride);
            PersistentUtils.WriteEnum(writer, m_persistentCharacterStatsMutable.m_subraceOverride);
            // preserve null types
            if (m_persistentCharacterStatsMutable.m_cultureOverride != null)
            {
                // Only the data object's ID goes into the stream, never the object itself. A null
                // reference is written as Guid.Empty in the else branch, so this field always
                // takes exactly one GUID. On load, a lookup that yields no CultureGameData becomes
                // CultureGameData.Empty.
                PersistentUtils.WriteGuid(writer, m_persistentCharacterStatsMutable.m_cultureOverride.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, System.Guid.Empty);
            }
            // The legacy enum is written between the culture GUID and the background GUID because
            // that is the order LoadVersion5 reads them in.
            PersistentUtils.WriteEnum(writer, m_persistentCharacterStatsMutable.m_oldBackgroundOverride);
            // preserve null types
            if (m_persistentCharacterStatsMutable.m_backgroundOverride != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentCharacterStatsMutable.m_backgroundOverride.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, System.Guid.Empty);
            }
            // The name override is written as given. An empty string here makes GetName fall back
            // to the template name after loading.
            PersistentUtils.WriteString(writer, m_persistentCharacterStatsMutable.m_nameOverride);
            // preserve null types
            if (m_persistentCharacterStatsMutable.m_speakerOverride != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentCharacterStatsMutable.m_speakerOverride.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, System.Guid.Empty);
            }
            PersistentUtils.WriteInt(writer, m_persistentCharacterStatsMutable.m_baseDexterity);
            PersistentUtils.WriteInt(writer, m_persistentCharacterStatsMutable.m_baseMight);
            PersistentUtils.WriteInt(writer, m_persistentCharacterStatsMutable.m_baseResolve);
            PersistentUtils.WriteInt(writer, m_persistentCharacterStatsMutable.m_baseIntellect);
            PersistentUtils.WriteInt(writer, m_persistentCharacterStatsMutable.m_basePerception);
            PersistentUtils.WriteInt(writer, m_persistentCharacterStatsMutable.m_baseConstitution);
            // Save expects PreSave to have run first, so that this list mirrors
            // m_allClassLevelData. Each entry is prefixed with its own save version and type GUID.
            // The reader can then create the right concrete class through SaveLoadManager and call
            // its Load with that version. PreSave runs on each entry just before the entry writes
            // itself.
            PersistentUtils.WriteInt(writer, m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Count);
            for (int i = 0; i < m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Count; i++)
            {
                PersistentUtils.WriteInt(writer, m_persistentCharacterStatsMutable.m_serializedClassLevelDatas[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, m_persistentCharacterStatsMutable.m_serializedClassLevelDatas[i].GetTypeID());
                m_persistentCharacterStatsMutable.m_serializedClassLevelDatas[i].PreSave();
                m_persistentCharacterStatsMutable.m_serializedClassLevelDatas[i].Save(writer);
            }
            // Skills are written as the count, then all keys as GUIDs, then all values. A
            // Dictionary enumerates Keys and Values in matching order, which lets the reader pair
            // the i-th GUID with the i-th int. Example: {A:3, B:5} is written as 2, A, B, 3, 5.
            PersistentUtils.WriteInt(writer, m_persistentCharacterStatsMutable.m_skillsList.Count);
            foreach (var key in m_skillsList.Keys)
            {
                PersistentUtils.WriteGuid(writer, key.ID);
            }
            foreach (var value in m_skillsList.Values)
            {
                PersistentUtils.WriteInt(writer, value);
            }

            // preserve null types
            if (m_persistentCharacterStatsMutable.m_personalityGameDataOverride != null)
            {
                // The three trailing GUIDs follow the same rule that turns null into Guid.Empty.
                // They are the fields the older layouts lack: version 1 stops before personality,
                // version 2 before animation audio, and version 3 before the progression table.
                PersistentUtils.WriteGuid(writer, m_persistentCharacterStatsMutable.m_personalityGameDataOverride.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, System.Guid.Empty);
            }

            // preserve null types
            if (m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, System.Guid.Empty);
            }

            // preserve null types
            if (m_persistentCharacterStatsMutable.m_progressionTableOverride != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentCharacterStatsMutable.m_progressionTableOverride.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, System.Guid.Empty);
            }
        }

        /// <summary>
        /// Writes the same fields as Save under their field names, starting with the base fields
        /// and separating fields with commas. Unlike Save, it writes no version numbers and no type
        /// GUIDs for class-level entries. Each entry becomes a plain object in the
        /// m_serializedClassLevelDatas array. LoadJson reads none of it back.
        /// </summary>
        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
            PersistentUtils.WriteJsonEnum(writer, "m_genderOverride", m_persistentCharacterStatsMutable.m_genderOverride); PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "m_characterRaceOverride", m_persistentCharacterStatsMutable.m_characterRaceOverride); PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "m_subraceOverride", m_persistentCharacterStatsMutable.m_subraceOverride); PersistentUtils.WriteJsonComma(writer);
            // preserve null types
            if (m_persistentCharacterStatsMutable.m_cultureOverride != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "m_cultureOverride", m_persistentCharacterStatsMutable.m_cultureOverride.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "m_cultureOverride", System.Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "m_oldBackgroundOverride", m_persistentCharacterStatsMutable.m_oldBackgroundOverride); PersistentUtils.WriteJsonComma(writer);
            // preserve null types
            if (m_persistentCharacterStatsMutable.m_backgroundOverride != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "m_backgroundOverride", m_persistentCharacterStatsMutable.m_backgroundOverride.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "m_backgroundOverride", System.Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonString(writer, "m_nameOverride", m_persistentCharacterStatsMutable.m_nameOverride); PersistentUtils.WriteJsonComma(writer);
            // preserve null types
            if (m_persistentCharacterStatsMutable.m_speakerOverride != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "m_speakerOverride", m_persistentCharacterStatsMutable.m_speakerOverride.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "m_speakerOverride", System.Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_baseDexterity", m_persistentCharacterStatsMutable.m_baseDexterity); PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_baseMight", m_persistentCharacterStatsMutable.m_baseMight); PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_baseResolve", m_persistentCharacterStatsMutable.m_baseResolve); PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_baseIntellect", m_persistentCharacterStatsMutable.m_baseIntellect); PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_basePerception", m_persistentCharacterStatsMutable.m_basePerception); PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_baseConstitution", m_persistentCharacterStatsMutable.m_baseConstitution);PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "m_serializedClassLevelDatas");
            
            for (int i = 0; i < m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Count; i++)
            {
                // The comma goes before every element except the first, so an empty list yields an
                // empty array and the array never has a trailing comma.
                if(i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentCharacterStatsMutable.m_serializedClassLevelDatas[i].PreSave();
                m_persistentCharacterStatsMutable.m_serializedClassLevelDatas[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "m_skillsList");
            // The first flag gives the skills array the same comma rule: a comma before every pair
            // except the first. Each pair holds the skill GUID and its value converted to a
            // string.
            bool first = true;
            foreach (var key in m_skillsList.Keys)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                // The value is looked up again through the indexer for the current key, so keys
                // and values cannot drift apart here the way two separate loops could.
                PersistentUtils.WriteJsonKeyValuePair(writer, key.ID, m_skillsList[key].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            // preserve null types
            if (m_persistentCharacterStatsMutable.m_personalityGameDataOverride != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "m_personalityGameDataOverride", m_persistentCharacterStatsMutable.m_personalityGameDataOverride.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "m_personalityGameDataOverride", System.Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);

            // preserve null types
            if (m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "m_animationAudioGameDataOverride", m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "m_animationAudioGameDataOverride", System.Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);

            // preserve null types
            if (m_persistentCharacterStatsMutable.m_progressionTableOverride != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "m_progressionTableOverride", m_persistentCharacterStatsMutable.m_progressionTableOverride.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "m_progressionTableOverride", System.Guid.Empty);
            }
        }

        /// <summary>
        /// Dispatches on the version the caller supplies. Any number outside 1 to 5 throws. Each
        /// reader consumes exactly the bytes its layout holds, so passing the wrong version makes
        /// every later read start at the wrong position.
        /// </summary>
        public override void Load(BinaryReader reader, int version)
        {
            // Kept for PostLoad, which maps the legacy background only when this is below 5.
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion5(reader);
                    break;
                case 4:
                    LoadVersion4(reader);
                    break;
                case 3:
                    LoadVersion3(reader);
                    break;
                case 2:
                    LoadVersion2(reader);
                    break;
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into CharacterStatsMutable.");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {

        }

        /// <summary>
        /// Reads the base version and base state, clears the store, then reads this class's fields
        /// in Save's order. Each data reference is looked up by GUID in ResourceManager and cast
        /// with as. A missing object, or one of another type, is replaced by that type's Empty
        /// value.
        /// </summary>
        private void LoadVersion5(BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, baseVersion);

            // Clearing after base.Load and before any field read means nothing from this object's
            // previous state survives, and every field the layout lacks takes its default.
            m_persistentCharacterStatsMutable.Clear();

            m_persistentCharacterStatsMutable.m_genderOverride = (Gender)PersistentUtils.ReadEnum(reader, typeof(Gender));
            m_persistentCharacterStatsMutable.m_characterRaceOverride = (Race)PersistentUtils.ReadEnum(reader, typeof(Race));
            m_persistentCharacterStatsMutable.m_subraceOverride = (Subrace)PersistentUtils.ReadEnum(reader, typeof(Subrace));
            m_persistentCharacterStatsMutable.m_cultureOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CultureGameData;
            if (m_persistentCharacterStatsMutable.m_cultureOverride == null)
            {
                m_persistentCharacterStatsMutable.m_cultureOverride = CultureGameData.Empty;
            }
            m_persistentCharacterStatsMutable.m_oldBackgroundOverride = (Background)PersistentUtils.ReadEnum(reader, typeof(Background));
            // The only difference from version 4: this BackgroundGameData GUID follows the legacy
            // enum directly.
            m_persistentCharacterStatsMutable.m_backgroundOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as BackgroundGameData;
            if (m_persistentCharacterStatsMutable.m_backgroundOverride == null)
            {
                m_persistentCharacterStatsMutable.m_backgroundOverride = BackgroundGameData.Empty;
            }
            m_persistentCharacterStatsMutable.m_nameOverride = PersistentUtils.ReadString(reader);

            m_persistentCharacterStatsMutable.m_speakerOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SpeakerGameData;
            if (m_persistentCharacterStatsMutable.m_speakerOverride == null)
            {
                m_persistentCharacterStatsMutable.m_speakerOverride = SpeakerGameData.Empty;
            }

            //base stats
            m_persistentCharacterStatsMutable.m_baseDexterity = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseMight = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseResolve = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseIntellect = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_basePerception = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseConstitution = PersistentUtils.ReadInt(reader);

            //classes
            m_serializedClassLevelDatas.Clear();
            // Each entry is read as version, type GUID, then the entry's own data, matching the
            // order Save writes.
            int classLevelCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < classLevelCount; i++)
            {
                int classLevelDataVersion = PersistentUtils.ReadInt(reader);
                var classLevelGuid = PersistentUtils.ReadGuid(reader);
                // The GUID picks the concrete class, and Activator.CreateInstance needs that class
                // to have a parameterless constructor. The new instance then loads itself using
                // the version read just before.
                var obj = System.Activator.CreateInstance(SaveLoadManager.GetObjectTypeForIPersistentGuid(classLevelGuid));
                var classLevelData = obj as CharacterClassLevelData;
                classLevelData.Load(reader, classLevelDataVersion);
                m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Add(classLevelData);
            }

            //skills
            m_skillsList.Clear();
            int skillCount = PersistentUtils.ReadInt(reader);
            List<SkillGameData> skills = new List<SkillGameData>();
            for (int i = 0; i < skillCount; i++)
            {
                // All GUIDs are read before any value because Save writes keys and values as two
                // separate runs. An unresolved skill becomes SkillGameData.Empty. If several are
                // unresolved they share that one key, and the last value read for them wins in the
                // pairing loop below.
                skills.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SkillGameData);
                if (skills[i] == null)
                {
                    skills[i] = SkillGameData.Empty;
                }
            }
            List<int> values = new List<int>();
            for (int i = 0; i < skillCount; i++)
            {
                values.Add(PersistentUtils.ReadInt(reader));
            }
            for (int i = 0; i < skillCount; i++)
            {
                // Pairs by index. The indexer overwrites a repeated key instead of throwing, so
                // duplicate keys collapse to one entry.
                m_skillsList[skills[i]] = values[i];
            }

            m_persistentCharacterStatsMutable.m_personalityGameDataOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as PersonalityGameData;
            if (m_persistentCharacterStatsMutable.m_personalityGameDataOverride == null)
            {
                m_persistentCharacterStatsMutable.m_personalityGameDataOverride = PersonalityGameData.Empty;
            }

            m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as AnimationAudioEventListGameData;
            if (m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride == null)
            {
                m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride = AnimationAudioEventListGameData.Empty;
            }

            m_persistentCharacterStatsMutable.m_progressionTableOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CharacterProgressionTableGameData;
            if (m_persistentCharacterStatsMutable.m_progressionTableOverride == null)
            {
                m_persistentCharacterStatsMutable.m_progressionTableOverride = CharacterProgressionTableGameData.Empty;
            }
        }

        /// <summary>
        /// Same layout as LoadVersion5, except that no BackgroundGameData GUID follows the legacy
        /// Background enum. m_backgroundOverride therefore stays at Empty until PostLoad maps the
        /// enum, which it does because m_loadVersion is 4.
        /// </summary>
        private void LoadVersion4(BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, baseVersion);

            m_persistentCharacterStatsMutable.Clear();

            m_persistentCharacterStatsMutable.m_genderOverride = (Gender)PersistentUtils.ReadEnum(reader, typeof(Gender));
            m_persistentCharacterStatsMutable.m_characterRaceOverride = (Race)PersistentUtils.ReadEnum(reader, typeof(Race));
            m_persistentCharacterStatsMutable.m_subraceOverride = (Subrace)PersistentUtils.ReadEnum(reader, typeof(Subrace));
            m_persistentCharacterStatsMutable.m_cultureOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CultureGameData;
            if (m_persistentCharacterStatsMutable.m_cultureOverride == null)
            {
                m_persistentCharacterStatsMutable.m_cultureOverride = CultureGameData.Empty;
            }
            m_persistentCharacterStatsMutable.m_oldBackgroundOverride = (Background)PersistentUtils.ReadEnum(reader, typeof(Background));
            m_persistentCharacterStatsMutable.m_nameOverride = PersistentUtils.ReadString(reader);

            m_persistentCharacterStatsMutable.m_speakerOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SpeakerGameData;
            if (m_persistentCharacterStatsMutable.m_speakerOverride == null)
            {
                m_persistentCharacterStatsMutable.m_speakerOverride = SpeakerGameData.Empty;
            }

            //base stats
            m_persistentCharacterStatsMutable.m_baseDexterity = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseMight = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseResolve = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseIntellect = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_basePerception = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseConstitution = PersistentUtils.ReadInt(reader);

            //classes
            m_serializedClassLevelDatas.Clear();
            int classLevelCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < classLevelCount; i++)
            {
                int classLevelDataVersion = PersistentUtils.ReadInt(reader);
                var classLevelGuid = PersistentUtils.ReadGuid(reader);
                var obj = System.Activator.CreateInstance(SaveLoadManager.GetObjectTypeForIPersistentGuid(classLevelGuid));
                var classLevelData = obj as CharacterClassLevelData;
                classLevelData.Load(reader, classLevelDataVersion);
                m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Add(classLevelData);
            }

            //skills
            m_skillsList.Clear();
            int skillCount = PersistentUtils.ReadInt(reader);
            List<SkillGameData> skills = new List<SkillGameData>();
            for (int i = 0; i < skillCount; i++)
            {
                skills.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SkillGameData);
                if (skills[i] == null)
                {
                    skills[i] = SkillGameData.Empty;
                }
            }
            List<int> values = new List<int>();
            for (int i = 0; i < skillCount; i++)
            {
                values.Add(PersistentUtils.ReadInt(reader));
            }
            for (int i = 0; i < skillCount; i++)
            {
                m_skillsList[skills[i]] = values[i];
            }

            m_persistentCharacterStatsMutable.m_personalityGameDataOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as PersonalityGameData;
            if (m_persistentCharacterStatsMutable.m_personalityGameDataOverride == null)
            {
                m_persistentCharacterStatsMutable.m_personalityGameDataOverride = PersonalityGameData.Empty;
            }

            m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as AnimationAudioEventListGameData;
            if (m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride == null)
            {
                m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride = AnimationAudioEventListGameData.Empty;
            }

            m_persistentCharacterStatsMutable.m_progressionTableOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CharacterProgressionTableGameData;
            if (m_persistentCharacterStatsMutable.m_progressionTableOverride == null)
            {
                m_persistentCharacterStatsMutable.m_progressionTableOverride = CharacterProgressionTableGameData.Empty;
            }
        }

        /// <summary>
        /// Layout of version 4 without the trailing progression-table GUID, so that field keeps the
        /// Empty value Clear gave it. The background is mapped later by PostLoad as for version 4.
        /// </summary>
        private void LoadVersion3(BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, baseVersion);

            m_persistentCharacterStatsMutable.Clear();

            m_persistentCharacterStatsMutable.m_genderOverride = (Gender)PersistentUtils.ReadEnum(reader, typeof(Gender));
            m_persistentCharacterStatsMutable.m_characterRaceOverride = (Race)PersistentUtils.ReadEnum(reader, typeof(Race));
            m_persistentCharacterStatsMutable.m_subraceOverride = (Subrace)PersistentUtils.ReadEnum(reader, typeof(Subrace));
            m_persistentCharacterStatsMutable.m_cultureOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CultureGameData;
            if (m_persistentCharacterStatsMutable.m_cultureOverride == null)
            {
                m_persistentCharacterStatsMutable.m_cultureOverride = CultureGameData.Empty;
            }
            m_persistentCharacterStatsMutable.m_oldBackgroundOverride = (Background)PersistentUtils.ReadEnum(reader, typeof(Background));
            m_persistentCharacterStatsMutable.m_nameOverride = PersistentUtils.ReadString(reader);

            m_persistentCharacterStatsMutable.m_speakerOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SpeakerGameData;
            if (m_persistentCharacterStatsMutable.m_speakerOverride == null)
            {
                m_persistentCharacterStatsMutable.m_speakerOverride = SpeakerGameData.Empty;
            }

            //base stats
            m_persistentCharacterStatsMutable.m_baseDexterity = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseMight = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseResolve = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseIntellect = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_basePerception = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseConstitution = PersistentUtils.ReadInt(reader);

            //classes
            m_serializedClassLevelDatas.Clear();
            int classLevelCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < classLevelCount; i++)
            {
                int classLevelDataVersion = PersistentUtils.ReadInt(reader);
                var classLevelGuid = PersistentUtils.ReadGuid(reader);
                var obj = System.Activator.CreateInstance(SaveLoadManager.GetObjectTypeForIPersistentGuid(classLevelGuid));
                var classLevelData = obj as CharacterClassLevelData;
                classLevelData.Load(reader, classLevelDataVersion);
                m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Add(classLevelData);
            }

            //skills
            m_skillsList.Clear();
            int skillCount = PersistentUtils.ReadInt(reader);
            List<SkillGameData> skills = new List<SkillGameData>();
            for (int i = 0; i < skillCount; i++)
            {
                skills.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SkillGameData);
                if (skills[i] == null)
                {
                    skills[i] = SkillGameData.Empty;
                }
            }
            List<int> values = new List<int>();
            for (int i = 0; i < skillCount; i++)
            {
                values.Add(PersistentUtils.ReadInt(reader));
            }
            for (int i = 0; i < skillCount; i++)
            {
                m_skillsList[skills[i]] = values[i];
            }

            m_persistentCharacterStatsMutable.m_personalityGameDataOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as PersonalityGameData;
            if (m_persistentCharacterStatsMutable.m_personalityGameDataOverride == null)
            {
                m_persistentCharacterStatsMutable.m_personalityGameDataOverride = PersonalityGameData.Empty;
            }

            m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as AnimationAudioEventListGameData;
            if (m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride == null)
            {
                m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride = AnimationAudioEventListGameData.Empty;
            }
        }

        /// <summary>
        /// Layout of version 3 without the animation-audio GUID. Clear leaves both that field and
        /// the progression table at Empty.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, baseVersion);

            m_persistentCharacterStatsMutable.Clear();

            m_persistentCharacterStatsMutable.m_genderOverride = (Gender)PersistentUtils.ReadEnum(reader, typeof(Gender));
            m_persistentCharacterStatsMutable.m_characterRaceOverride = (Race)PersistentUtils.ReadEnum(reader, typeof(Race));
            m_persistentCharacterStatsMutable.m_subraceOverride = (Subrace)PersistentUtils.ReadEnum(reader, typeof(Subrace));
            m_persistentCharacterStatsMutable.m_cultureOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CultureGameData;
            if (m_persistentCharacterStatsMutable.m_cultureOverride == null)
            {
                m_persistentCharacterStatsMutable.m_cultureOverride = CultureGameData.Empty;
            }
            m_persistentCharacterStatsMutable.m_oldBackgroundOverride = (Background)PersistentUtils.ReadEnum(reader, typeof(Background));
            m_persistentCharacterStatsMutable.m_nameOverride = PersistentUtils.ReadString(reader);

            m_persistentCharacterStatsMutable.m_speakerOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SpeakerGameData;
            if (m_persistentCharacterStatsMutable.m_speakerOverride == null)
            {
                m_persistentCharacterStatsMutable.m_speakerOverride = SpeakerGameData.Empty;
            }

            //base stats
            m_persistentCharacterStatsMutable.m_baseDexterity = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseMight = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseResolve = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseIntellect = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_basePerception = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseConstitution = PersistentUtils.ReadInt(reader);

            //classes
            m_serializedClassLevelDatas.Clear();
            int classLevelCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < classLevelCount; i++)
            {
                int classLevelDataVersion = PersistentUtils.ReadInt(reader);
                var classLevelGuid = PersistentUtils.ReadGuid(reader);
                var obj = System.Activator.CreateInstance(SaveLoadManager.GetObjectTypeForIPersistentGuid(classLevelGuid));
                var classLevelData = obj as CharacterClassLevelData;
                classLevelData.Load(reader, classLevelDataVersion);
                m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Add(classLevelData);
            }

            //skills
            m_skillsList.Clear();
            int skillCount = PersistentUtils.ReadInt(reader);
            List<SkillGameData> skills = new List<SkillGameData>();
            for (int i = 0; i < skillCount; i++)
            {
                skills.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SkillGameData);
                if (skills[i] == null)
                {
                    skills[i] = SkillGameData.Empty;
                }
            }
            List<int> values = new List<int>();
            for (int i = 0; i < skillCount; i++)
            {
                values.Add(PersistentUtils.ReadInt(reader));
            }
            for (int i = 0; i < skillCount; i++)
            {
                m_skillsList[skills[i]] = values[i];
            }

            m_persistentCharacterStatsMutable.m_personalityGameDataOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as PersonalityGameData;
            if (m_persistentCharacterStatsMutable.m_personalityGameDataOverride == null)
            {
                m_persistentCharacterStatsMutable.m_personalityGameDataOverride = PersonalityGameData.Empty;
            }
        }

        /// <summary>
        /// Ends after the skills, so personality, animation audio and progression table all keep
        /// their Clear defaults. Every field it does read sits at the same position as in the later
        /// layouts.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, baseVersion);

            m_persistentCharacterStatsMutable.Clear();

            m_persistentCharacterStatsMutable.m_genderOverride = (Gender)PersistentUtils.ReadEnum(reader, typeof(Gender));
            m_persistentCharacterStatsMutable.m_characterRaceOverride = (Race)PersistentUtils.ReadEnum(reader, typeof(Race));
            m_persistentCharacterStatsMutable.m_subraceOverride = (Subrace)PersistentUtils.ReadEnum(reader, typeof(Subrace));
            m_persistentCharacterStatsMutable.m_cultureOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CultureGameData;
            if (m_persistentCharacterStatsMutable.m_cultureOverride == null)
            {
                m_persistentCharacterStatsMutable.m_cultureOverride = CultureGameData.Empty;
            }
            m_persistentCharacterStatsMutable.m_oldBackgroundOverride = (Background)PersistentUtils.ReadEnum(reader, typeof(Background));
            m_persistentCharacterStatsMutable.m_nameOverride = PersistentUtils.ReadString(reader);

            m_persistentCharacterStatsMutable.m_speakerOverride = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SpeakerGameData;
            if (m_persistentCharacterStatsMutable.m_speakerOverride == null)
            {
                m_persistentCharacterStatsMutable.m_speakerOverride = SpeakerGameData.Empty;
            }

            //base stats
            m_persistentCharacterStatsMutable.m_baseDexterity = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseMight = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseResolve = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseIntellect = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_basePerception = PersistentUtils.ReadInt(reader);
            m_persistentCharacterStatsMutable.m_baseConstitution = PersistentUtils.ReadInt(reader);

            //classes
            m_serializedClassLevelDatas.Clear();
            int classLevelCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < classLevelCount; i++)
            {
                int classLevelDataVersion = PersistentUtils.ReadInt(reader);
                var classLevelGuid = PersistentUtils.ReadGuid(reader);
                var obj = System.Activator.CreateInstance(SaveLoadManager.GetObjectTypeForIPersistentGuid(classLevelGuid));
                var classLevelData = obj as CharacterClassLevelData;
                classLevelData.Load(reader, classLevelDataVersion);
                m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Add(classLevelData);
            }

            //skills
            m_skillsList.Clear();
            int skillCount = PersistentUtils.ReadInt(reader);
            List<SkillGameData> skills = new List<SkillGameData>();
            for (int i = 0; i < skillCount; i++)
            {
                skills.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as SkillGameData);
                if (skills[i] == null)
                {
                    skills[i] = SkillGameData.Empty;
                }
            }
            List<int> values = new List<int>();
            for (int i = 0; i < skillCount; i++)
            {
                values.Add(PersistentUtils.ReadInt(reader));
            }
            for (int i = 0; i < skillCount; i++)
            {
                m_skillsList[skills[i]] = values[i];
            }
        }

        /// <summary>
        /// Each public getter calls Initialize first. The first read on a fresh instance therefore
        /// fills the store from the template, and later reads simply return the stored value.
        /// </summary>
        public override Gender Gender
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_genderOverride;
            }
        }

        public override Race CharacterRace
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_characterRaceOverride;
            }
        }

        public override Subrace CharacterSubrace
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_subraceOverride;
            }
        }

        public override CultureGameData Culture
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_cultureOverride;
            }
        }

        public override BackgroundGameData Background
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_backgroundOverride;
            }
        }

        /// <summary>
        /// Not backed by the store. The value is rebuilt by UpdateRaceOverrides during Initialize
        /// and PostLoad, or set directly by SetCharacterRace.
        /// </summary>
        public override RaceGameData RaceData
        {
            get
            {
                Initialize();
                return m_raceGameDataOverride;
            }
        }

        public override SubraceGameData SubraceData
        {
            get
            {
                Initialize();
                return m_subraceGameDataOverride;
            }
        }

        public override SpeakerGameData Speaker
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_speakerOverride;
            }
        }

        public override int BaseDexterity
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_baseDexterity;
            }
        }

        public override int BaseMight
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_baseMight;
            }
        }

        public override int BaseResolve
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_baseResolve;
            }
        }

        public override int BaseIntellect
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_baseIntellect;
            }
        }

        public override int BasePerception
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_basePerception;
            }
        }

        public override int BaseConstitution
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_baseConstitution;
            }
        }

        public override PersonalityGameData PersonalityData
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_personalityGameDataOverride;
            }
        }

        public override AnimationAudioEventListGameData AnimationAudioData
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride;
            }
        }

        public override CharacterProgressionTableGameData ProgressionTable
        {
            get
            {
                Initialize();
                return m_persistentCharacterStatsMutable.m_progressionTableOverride;
            }
        }

        /// <summary>
        /// Runs at most once per instance. UpdateRaceOverrides must come first because the race and
        /// subrace enums are taken from the objects it resolves. Of the values already in the
        /// store, only gender, race, subrace and name can survive. Animation audio also survives
        /// when the template has no event list ID and the race has no foley entry. Culture,
        /// background, personality, progression table, base attributes, skills and speaker are
        /// always replaced.
        /// </summary>
        public void Initialize()
        {
            if (m_initialized == false)
            {
                // Set before any work, because ResetAllSkills and SetCharacterFoleyAudio below
                // call Initialize, and that call must not re-enter this block.
                m_initialized = true;

                UpdateRaceOverrides();

                // Order of precedence: a non-Neuter OverrideStartingGender wins; otherwise a
                // stored non-Neuter gender is kept; otherwise base.Gender is used. Example: with
                // the start override Neuter, a stored Female stays Female, and a stored Neuter
                // becomes base.Gender.
                m_persistentCharacterStatsMutable.m_genderOverride = (OverrideStartingGender == Gender.Neuter) ? (m_persistentCharacterStatsMutable.m_genderOverride == Gender.Neuter) ? base.Gender : m_persistentCharacterStatsMutable.m_genderOverride : OverrideStartingGender;
                // The enums are rewritten from the resolved data objects, so each enum and its
                // data object agree from here on.
                m_persistentCharacterStatsMutable.m_characterRaceOverride = m_raceGameDataOverride.Type;
                m_persistentCharacterStatsMutable.m_subraceOverride = m_subraceGameDataOverride.Type;
                m_persistentCharacterStatsMutable.m_cultureOverride = CharacterStatsData.Culture;
                m_persistentCharacterStatsMutable.m_backgroundOverride = CharacterStatsData.Background;
                m_persistentCharacterStatsMutable.m_personalityGameDataOverride = CharacterStatsData.Personality;
                // This writes through the forwarding property, so it lands in the same store as
                // the surrounding direct assignments.
                m_progressionTableOverride = CharacterStatsData.CharacterProgressionTable;
                
                //if we have an animation audio override use it otherwise configure it racially
                if (CharacterStatsData.AnimationAudioEventListID != Guid.Empty)
                {
                    m_animationAudioGameDataOverride = CharacterStatsData.AnimationAudioEventList;
                }
                else
                {
                    // SetCharacterFoleyAudio leaves the field untouched when the race has no
                    // usable foley entry. In that case the field keeps whatever it already held.
                    SetCharacterFoleyAudio(CharacterStatsData.Race);
                }

                // Calls with base are non-virtual, so these read the template attributes. The
                // overridden getters would return this store's own values instead.
                m_persistentCharacterStatsMutable.m_baseDexterity = base.BaseDexterity;
                m_persistentCharacterStatsMutable.m_baseMight = base.BaseMight;
                m_persistentCharacterStatsMutable.m_baseResolve = base.BaseResolve;
                m_persistentCharacterStatsMutable.m_baseIntellect = base.BaseIntellect;
                m_persistentCharacterStatsMutable.m_basePerception = base.BasePerception;
                m_persistentCharacterStatsMutable.m_baseConstitution = base.BaseConstitution;

                // Writes an entry for every skill CustomGameDataLookup lists, replacing any skill
                // values already stored for those skills.
                ResetAllSkills();

                // Order of precedence for the speaker: OverrideStartingSpeakerData, then the Data
                // of the OverrideStartingSpeaker reference, then the template's speaker.
                if (DataObject.IsNullOrEmpty(OverrideStartingSpeakerData) == false)
                {
                    m_persistentCharacterStatsMutable.m_speakerOverride = OverrideStartingSpeakerData;
                }
                else if (DataReference.IsNullOrEmpty(OverrideStartingSpeaker) == false)
                {
                    m_persistentCharacterStatsMutable.m_speakerOverride = OverrideStartingSpeaker.Data;
                }
                else
                {
                    m_persistentCharacterStatsMutable.m_speakerOverride = CharacterStatsData.Speaker;
                }
            }
        }

        /// <summary>
        /// Sets up the base defaults first and then runs Initialize, so the store is filled at this
        /// point rather than waiting for the first getter.
        /// </summary>
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();
            Initialize();
        }

        /// <summary>
        /// A non-empty name override is returned for every gender. A null or empty override falls
        /// through to base.GetName with the requested gender.
        /// </summary>
        public override string GetName(Gender gender)
        {
            Initialize();

            if (string.IsNullOrEmpty(m_persistentCharacterStatsMutable.m_nameOverride) == false)
            {
                return m_persistentCharacterStatsMutable.m_nameOverride;
            }

            return base.GetName(gender);
        }

        /// <summary>
        /// Passing null or an empty string makes GetName fall back to the template name again.
        /// </summary>
        public void SetName(string nameOverride)
        {
            Initialize();
            m_persistentCharacterStatsMutable.m_nameOverride = nameOverride;
        }

        public void SetGender(Gender newGender)
        {
            Initialize();
            m_persistentCharacterStatsMutable.m_genderOverride = newGender;
        }

        /// <summary>
        /// Updates the enum and the data object together, then switches animation audio to the new
        /// race's foley. newRace must be non-null, because its Type is read.
        /// </summary>
        public void SetCharacterRace(RaceGameData newRace)
        {
            Initialize();
            m_persistentCharacterStatsMutable.m_characterRaceOverride = newRace.Type;
            m_raceGameDataOverride = newRace;
            SetCharacterFoleyAudio(newRace);
        }

        /// <summary>
        /// Indexes the racial foley table by the race enum's integer value. If the table is too
        /// short, or the entry's event list is null or empty, nothing changes. Example: a race
        /// value of 3 with a two-entry table leaves the current audio in place. When the list does
        /// change, an AnimationAudioPlayer on the same GameObject is reinitialized so it picks up
        /// the new list.
        /// </summary>
        public void SetCharacterFoleyAudio(RaceGameData newRace)
        {
            Initialize();
            
            if (GameAudioManager.Instance.settingsData.FoleySettingsAudioComponent.RacialAnimationAudioData.Length > (int)newRace.Type)
            {
                AnimationAudioEventListGameData foley = GameAudioManager.Instance.settingsData.FoleySettingsAudioComponent.RacialAnimationAudioData[(int)newRace.Type].AudioEventList;
                if (DataObject.IsNullOrEmpty(foley) == false)
                {
                    //put the foley into place.
                    m_persistentCharacterStatsMutable.m_animationAudioGameDataOverride = foley;
                    // GetComponent looks only on this GameObject. A null result means there is no
                    // player to refresh.
                    AnimationAudioPlayer player = GetComponent<AnimationAudioPlayer>();
                    if (player != null)
                    {
                        player.Reinitialize();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the Subrace enum and the resolved subrace object in step. The argument must be
        /// non-null, because its Type is read.
        /// </summary>
        public void SetCharacterSubrace(SubraceGameData newSubrace)
        {
            Initialize();
            m_persistentCharacterStatsMutable.m_subraceOverride = newSubrace.Type;
            m_subraceGameDataOverride = newSubrace;
        }

        public void SetCulture(CultureGameData newCulture)
        {
            Initialize();
            m_persistentCharacterStatsMutable.m_cultureOverride = newCulture;
        }

        public void SetBackground(BackgroundGameData newBackground)
        {
            Initialize();
            m_persistentCharacterStatsMutable.m_backgroundOverride = newBackground;
        }

        /// <summary>
        /// Adds or overwrites the entry. Unlike AddToSkill, it neither checks for null nor skips
        /// Empty skills, and a Dictionary indexer throws ArgumentNullException on a null key.
        /// </summary>
        public void SetSkill(SkillGameData skill, int value)
        {
            Initialize();
            m_persistentCharacterStatsMutable.m_skillsList[skill] = value;
        }

        /// <summary>
        /// A null skill throws, an Empty skill is ignored, and a skill with no entry starts from 0
        /// because TryGetValue leaves oldValue at its default. Example: a stored 3 plus a value of
        /// 2 gives 5, while an absent skill plus 2 gives 2. A negative value subtracts.
        /// </summary>
        public void AddToSkill(SkillGameData skill, int value)
        {
            Initialize();

            if (skill == null)
            {
                throw new ArgumentNullException("skill");
            }

            // Returning here keeps the shared Empty placeholder from building up a value through
            // repeated calls.
            if (skill.IsEmpty())
            {
                return;
            }

            int oldValue;
            m_persistentCharacterStatsMutable.m_skillsList.TryGetValue(skill, out oldValue);
            m_persistentCharacterStatsMutable.m_skillsList[skill] = oldValue + value;
        }

        /// <summary>
        /// Writes one base attribute into the store. Any AttributeType without a case is ignored
        /// without error.
        /// </summary>
        public void SetAttributeValue(AttributeType attribute, int value)
        {
            Initialize();
            switch (attribute)
            {
                case AttributeType.Dexterity:
                    m_persistentCharacterStatsMutable.m_baseDexterity = value;
                    break;
                case AttributeType.Intellect:
                    m_persistentCharacterStatsMutable.m_baseIntellect = value;
                    break;
                case AttributeType.Constitution:
                    m_persistentCharacterStatsMutable.m_baseConstitution = value;
                    break;
                case AttributeType.Might:
                    m_persistentCharacterStatsMutable.m_baseMight = value;
                    break;
                case AttributeType.Perception:
                    m_persistentCharacterStatsMutable.m_basePerception = value;
                    break;
                case AttributeType.Resolve:
                    m_persistentCharacterStatsMutable.m_baseResolve = value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Order matters. The Speaker getter reads the current override, so the object is removed
        /// from the cache under the old speaker ID before the assignment and added under the new ID
        /// after it. Running the removal after the assignment would remove under the new ID and
        /// leave the old entry in the cache.
        /// </summary>
        public void SetSpeaker(SpeakerGameData speaker)
        {
            Initialize();
            ConversationManager.RemoveObjectFromActiveSpeakerGuidCache(Speaker.ID, gameObject);
            m_persistentCharacterStatsMutable.m_speakerOverride = speaker;
            ConversationManager.AddObjectToActiveSpeakerGuidCache(Speaker.ID, gameObject);
        }

        public void SetPersonality(PersonalityGameData personality)
        {
            Initialize();
            m_persistentCharacterStatsMutable.m_personalityGameDataOverride = personality;
        }

        /// <summary>
        /// Uses base.GetBaseSkillLevel to get template levels, because this class's override would
        /// return the stored values being reset. Skills already in the dictionary that the lookup
        /// does not list keep their values.
        /// </summary>
        public void ResetAllSkills()
        {
            Initialize();

            IList<SkillGameData> skills = CustomGameDataLookup.GetAllSkills();

            for (int i = 0; i < skills.Count; i++)
            {
                SkillGameData skill = skills[i];
                int skillLevel = base.GetBaseSkillLevel(skill);
                m_persistentCharacterStatsMutable.m_skillsList[skill] = skillLevel;
            }
        }

        /// <summary>
        /// A stored value wins and is recorded in the breakdown through StatBreakdown.SetBaseValue.
        /// A skill with no entry falls back to the base class, which receives the same breakdown.
        /// </summary>
        public override int GetBaseSkillLevel(SkillGameData skill, StatBreakdown breakdown = null)
        {
            Initialize();

            int value;
            if (m_persistentCharacterStatsMutable.m_skillsList.TryGetValue(skill, out value))
            {
                return StatBreakdown.SetBaseValue(breakdown, value);
            }
            return base.GetBaseSkillLevel(skill, breakdown);
        }

        public override void HandleLoadGameProgression()
        {
        }

        /// <summary>
        /// Replaces the table Initialize took from the template. Save writes it as a GUID, and only
        /// the version 4 and 5 readers read it back.
        /// </summary>
        public void SetProgressionTable(CharacterProgressionTableGameData progressionTable)
        {
            Initialize();
            m_persistentCharacterStatsMutable.m_progressionTableOverride = progressionTable;
        }

        /// <summary>
        /// Returns the stored dictionary itself rather than a copy. Changes made by the caller
        /// alter this character's skills and what Save writes.
        /// </summary>
        public Dictionary<SkillGameData, int> GetSkillData()
        {
            Initialize();
            return m_persistentCharacterStatsMutable.m_skillsList;
        }

        /// <summary>
        /// After the base PreSave, refreshes the list from m_allClassLevelData so that Save and
        /// SaveJson write the current class levels. The list is cleared in place rather than
        /// replaced.
        /// </summary>
        public override void PreSave()
        {
            base.PreSave();
            
            m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Clear();
            m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.AddRange(m_allClassLevelData.Values);
        }

        /// <summary>
        /// Restores live state from the loaded data before base.PostLoad runs: it replays class
        /// levels, re-resolves the race and subrace objects from the stored enums, and maps the
        /// legacy background when the data is older than version 5.
        /// </summary>
        public override void PostLoad()
        {
            ClearClassLevelData();
            for (int i = 0; i < m_persistentCharacterStatsMutable.m_serializedClassLevelDatas.Count; i++)
            {
                // After ClearClassLevelData empties the current set, each loaded entry is replayed
                // through SetClassData with its class, subclass and level.
                SetClassData(m_persistentCharacterStatsMutable.m_serializedClassLevelDatas[i].CharacterClass, m_persistentCharacterStatsMutable.m_serializedClassLevelDatas[i].CharacterSubClass, m_persistentCharacterStatsMutable.m_serializedClassLevelDatas[i].GetClassLevel());
            }

			UpdateRaceOverrides();
			
			// A version below 5 means no BackgroundGameData was stored, so the legacy enum's
			// integer value indexes the mapping table. m_loadVersion is also 0, and therefore
			// below 5, when no Load ran on this instance.
			if (m_loadVersion < 5)
			{
				// setup the background data using the old Background
                m_persistentCharacterStatsMutable.m_backgroundOverride = OldBackgroundMappingsGameData.Instance.Mappings[(int)m_persistentCharacterStatsMutable.m_oldBackgroundOverride].BackgroundGameData;
				// Reset so that a later Save writes None for the legacy field next to the mapped
				// background GUID.
				m_persistentCharacterStatsMutable.m_oldBackgroundOverride = GameData.Background.None;
			}
			
			base.PostLoad();
		}

        /// <summary>
        /// For both race and subrace, precedence is a start override that is not None, then a
        /// stored enum that is not None, then the template's data. Example: with
        /// OverrideStartingRace None and a stored race of None, the result is
        /// CharacterStatsData.Race. With a stored race set, the result is
        /// CustomGameDataLookup.GetRace of that race.
        /// </summary>
        private void UpdateRaceOverrides()
        {
            m_raceGameDataOverride = (OverrideStartingRace == Race.None) ? ((m_persistentCharacterStatsMutable.m_characterRaceOverride == Race.None) ? CharacterStatsData.Race : CustomGameDataLookup.GetRace(m_persistentCharacterStatsMutable.m_characterRaceOverride)) : CustomGameDataLookup.GetRace(OverrideStartingRace);
        m_subraceGameDataOverride = (OverrideStartingSubrace == Subrace.None) ? ((m_persistentCharacterStatsMutable.m_subraceOverride == Subrace.None) ? CharacterStatsData.Subrace : CustomGameDataLookup.GetSubrace(m_persistentCharacterStatsMutable.m_subraceOverride)) : CustomGameDataLookup.GetSubrace(OverrideStartingSubrace);
        }
    }
}
