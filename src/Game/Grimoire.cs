using UnityEngine;
using Newtonsoft.Json;
using Game.GameData;

namespace Game
{
    /// <summary>
    /// Container class for storing spell circle configurations.
    /// </summary>
    [System.Serializable]
    public class Grimoire : Onyx.IPersistentData, Onyx.IPersistentDataJson, System.Collections.Generic.IEnumerable<GenericAbilityGameData>
    {
        public static readonly System.Guid TypeID = new System.Guid("55c23720-5272-45ab-b1b3-6c18954cb62a");
        public const int SaveVersion = 1;

        public Grimoire()
        {
            // Nothing.
        }

        #region IPersistentData and IPersistentDataJson methods

        public virtual System.Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        System.Guid OwnerItemID
        {
            get
            {
                return m_persistentGrimoire.OwnerItemID;
            }
            set
            {
                m_persistentGrimoire.OwnerItemID = value;
            }
        }

        bool[] ModifiedSpellLevels
        {
            get
            {
                return m_persistentGrimoire.ModifiedSpellLevels;
            }
            set
            {
                m_persistentGrimoire.ModifiedSpellLevels = value;
            }
        }

        System.Collections.Generic.List<GenericAbilityGameData> SpellsFlat
        {
            get
            {
                return m_persistentGrimoire.SpellsFlat;
            }
            set
            {
                m_persistentGrimoire.SpellsFlat = value;
            }
        }

        int MaxSpellLevel
        {
            get
            {
                return m_persistentGrimoire.MaxSpellLevel;
            }
            set
            {
                m_persistentGrimoire.MaxSpellLevel = value;
            }
        }

        int MaxSpellsPerLevel
        {
            get
            {
                return m_persistentGrimoire.MaxSpellsPerLevel;
            }
            set
            {
                m_persistentGrimoire.MaxSpellsPerLevel = value;
            }
        }

        public string OriginalOwnerName
        {
            get
            {
                return m_persistentGrimoire.OriginalOwnerName;
            }
            set
            {
                m_persistentGrimoire.OriginalOwnerName = value;
            }
        }

        public virtual bool ShouldSave()
        {
            return true;   // Not a singleton - the manager is responsible for saves.
        }

        public virtual void Save(System.IO.BinaryWriter writer)
        {
            Onyx.PersistentUtils.WriteGuid(writer, m_persistentGrimoire.OwnerItemID);

            if (m_persistentGrimoire.ModifiedSpellLevels == null)
            {
                Onyx.PersistentUtils.WriteInt(writer, 0);
            }
            else
            {
                Onyx.PersistentUtils.WriteInt(writer, m_persistentGrimoire.ModifiedSpellLevels.Length);
                for (int i = 0; i < m_persistentGrimoire.ModifiedSpellLevels.Length; ++i)
                {
                    Onyx.PersistentUtils.WriteBool(writer, m_persistentGrimoire.ModifiedSpellLevels[i]);
                }
            }

            Onyx.PersistentUtils.WriteInt(writer, m_persistentGrimoire.SpellsFlat.Count);
            for (int i = 0; i < m_persistentGrimoire.SpellsFlat.Count; ++i)
            {
                Onyx.PersistentUtils.WriteGuid(writer, m_persistentGrimoire.SpellsFlat[i].ID);
            }

            Onyx.PersistentUtils.WriteInt(writer, m_persistentGrimoire.MaxSpellLevel);
            Onyx.PersistentUtils.WriteInt(writer, m_persistentGrimoire.MaxSpellsPerLevel);

            Onyx.PersistentUtils.WriteString(writer, m_persistentGrimoire.OriginalOwnerName);
        }

        public virtual void SaveJson(System.Text.StringBuilder writer)
        {
            Onyx.PersistentUtils.WriteJsonGuid(writer, "OwnerItemID", m_persistentGrimoire.OwnerItemID);
            
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonArrayBegin(writer, "ModifiedSpellLevels");
            if (m_persistentGrimoire.ModifiedSpellLevels != null)
            {
                for (int i = 0; i < m_persistentGrimoire.ModifiedSpellLevels.Length; ++i)
                {
                    if (i != 0)
                        Onyx.PersistentUtils.WriteJsonComma(writer);
                    Onyx.PersistentUtils.WriteJsonArrayValue(writer, (m_persistentGrimoire.ModifiedSpellLevels[i]).ToString());
                }
            }
            Onyx.PersistentUtils.WriteJsonArrayEnd(writer);

            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonArrayBegin(writer, "SpellsFlat");
            for (int i = 0; i < m_persistentGrimoire.SpellsFlat.Count; ++i)
            {
                if (i != 0)
                    Onyx.PersistentUtils.WriteJsonComma(writer);
                Onyx.PersistentUtils.WriteJsonArrayValue(writer, (m_persistentGrimoire.SpellsFlat[i].ID).ToString());
            }
            Onyx.PersistentUtils.WriteJsonArrayEnd(writer);
            
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonInt(writer, "MaxSpellLevel", m_persistentGrimoire.MaxSpellLevel);
            
            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonInt(writer, "MaxSpellsPerLevel", m_persistentGrimoire.MaxSpellsPerLevel);

            Onyx.PersistentUtils.WriteJsonComma(writer);
            Onyx.PersistentUtils.WriteJsonString(writer, "OriginalOwnerName", m_persistentGrimoire.OriginalOwnerName);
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
                    throw new System.Exception("Invalid version number " + version + " passed into Grimoire.");
            }
        }

        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            // Perform POST processing actions - all of the data is loaded.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        void LoadVersion1(System.IO.BinaryReader reader)
        {
            m_persistentGrimoire.OwnerItemID = Onyx.PersistentUtils.ReadGuid(reader);
            int spellsLength = Onyx.PersistentUtils.ReadInt(reader);
            if (m_persistentGrimoire.ModifiedSpellLevels == null)
            {
                m_persistentGrimoire.ModifiedSpellLevels = new bool[spellsLength];
            }
            if (m_persistentGrimoire.ModifiedSpellLevels.Length != spellsLength)
            {
                System.Array.Resize(ref m_persistentGrimoire.ModifiedSpellLevels, spellsLength);
            }
            for (int i = 0; i < spellsLength; ++i)
            {
                m_persistentGrimoire.ModifiedSpellLevels[i] = Onyx.PersistentUtils.ReadBool(reader);
            }

            SpellsFlat.Clear();
            int spellsFlatCount = Onyx.PersistentUtils.ReadInt(reader);
            for (int i = 0; i < spellsFlatCount; ++i)
            {
                m_persistentGrimoire.SpellsFlat.Add(ResourceManager.GetGameDataObject(Onyx.PersistentUtils.ReadGuid(reader)) as GenericAbilityGameData);

                if (m_persistentGrimoire.SpellsFlat[i] == null)
                {
                    m_persistentGrimoire.SpellsFlat[i] = GenericAbilityGameData.Empty;
                }
            }

            m_persistentGrimoire.MaxSpellLevel = Onyx.PersistentUtils.ReadInt(reader);
            m_persistentGrimoire.MaxSpellsPerLevel = Onyx.PersistentUtils.ReadInt(reader);

            m_persistentGrimoire.OriginalOwnerName = Onyx.PersistentUtils.ReadString(reader);
        }

        #endregion

        [System.NonSerialized]
        int m_loadVersion; // Remembers during gameplay the loaded save version for backwards compatibility: assume saves are backwards compatible but not forwards.

        [System.Serializable]
        private class PersistentData
        {
            [System.NonSerialized]
            public System.Guid OwnerItemID = System.Guid.Empty;
            [System.NonSerialized]
            public bool[] ModifiedSpellLevels = new bool[8];
            [System.NonSerialized]
            public System.Collections.Generic.List<GenericAbilityGameData> SpellsFlat = new System.Collections.Generic.List<GenericAbilityGameData>();
            [System.NonSerialized]
            public int MaxSpellLevel = 0;
            [System.NonSerialized]
            public int MaxSpellsPerLevel = 0;
            [System.NonSerialized]
            public string OriginalOwnerName = string.Empty;
        }
        [UnityEngine.HideInInspector]
        PersistentData m_persistentGrimoire = new PersistentData();

        System.Collections.Generic.List<GenericAbilityGameData>[] m_spells;

        [System.NonSerialized]
        Equippable m_attachedItem = null;

        /// <summary>
        /// The Equippable this is a component of.
        /// </summary>
        public Equippable AttachedItem
        {
            get
            {
                return m_attachedItem;
            }
            private set
            {
                m_attachedItem = value;
            }
        }

        /// <summary>
        /// Returns true if the character (of the item it is attached to) is casting
        /// </summary>
        public bool IsCasting
        {
            get;
            set;
        }

        /// <summary>
        /// The data from the attached item.
        /// </summary>
        public GrimoireComponent GrimoireData
        {
            get
            {
                if (AttachedItem != null)
                {
                    return AttachedItem.GetGameData().GetComponent<GrimoireComponent>();
                }

                return null;
            }
        }

        /// <summary>
        /// Ensures that the spell array is the appropriate size.
        /// </summary>
        void ValidateArraySize()
        {
            if (m_spells == null)
            {
                m_spells = new System.Collections.Generic.List<GenericAbilityGameData>[GlobalGameSettingsGameData.Instance.MaxSpellLevel];
            }
            for (int i = 0; i < m_spells.Length; ++i)
            {
                if (m_spells[i] == null)
                {
                    m_spells[i] = new System.Collections.Generic.List<GenericAbilityGameData>();
                }
            }
        }

        /// <summary>
        /// Hook to do any processing of data before save.
        /// </summary>
        public void PreSave()
        {
            OwnerItemID = AttachedItem.GetUniqueID();
            MaxSpellLevel = m_spells.Length;
            MaxSpellsPerLevel = GlobalGameSettingsGameData.Instance.GrimoireMaxSpellsPerLevel;
            SpellsFlat.Clear();
            for (int i = 0; i < m_spells.Length; ++i)
            {
                for (int j = 0; j < m_spells[i].Count; ++j)
                {
                    
                    if (!Onyx.DataObject.IsNullOrEmpty(m_spells[i][j]))
                    {
                        SpellsFlat.Add(m_spells[i][j]);
                    }
                }
            }
        }

        /// <summary>
        /// Hook to do any processing of data after load.
        /// </summary>
        public void PostLoad()
        {
            AttachedItem = Onyx.OnyxObject.FindObjectByID(OwnerItemID) as Equippable;
            ValidateArraySize();
            foreach(GenericAbilityGameData spell in SpellsFlat)
            {
                AddSpell(spell, false);
            }
        }

        #region Related to Attaching the Grimoire to the Equippable Items

        /// <summary>
        /// Initializes the component based on another grimoire - basically copies the grimoire.
        /// </summary>
        /// <param name="gamedata">Template to copy from.</param>
        public void Initialize(Equippable owner, ItemGameData gamedata)
        {
            AttachedItem = owner;

            System.Array.Clear(ModifiedSpellLevels, 0, ModifiedSpellLevels.Length);
            FillGrimoireFromData(gamedata.GetComponent<GrimoireComponent>(), gamedata.DebugName);
            ValidateSpellLevels();
        }

        /// <summary>
        /// Adds the grimoire abilities to a character, if the character does not have them 
        /// (and doesn't have another of the same ability).  
        /// </summary>
        /// <param name="character">The character with the grimoire.</param>
        public void NotifyEquipped(GameObject character)
        {
            CharacterStats characterStats = character.GetComponent<CharacterStats>();
            if (characterStats && !GameUtilities.IsSummon(character))
            {
                // Move all abilities to the character's ability list if they do not already have one of that type: same type won't cancel.
                foreach (GenericAbilityGameData genericAbilityGameData in this)
                {
                    if (!characterStats.AbilityList.HasAbility(genericAbilityGameData))
                    {
                        characterStats.AbilityList.AddAbility(genericAbilityGameData, AbilitySource.Grimoire);
                    }
                }
            }
        }

        /// <summary>
        /// Removes all abilities given from this grimoire from a character.
        /// </summary>
        /// <param name="character">The character that is removing the grimoire.</param>
        public void NotifyUnequipped(GameObject character)
        {
            CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(character);
            if (characterStats != null)
            {
                // Remove any generic abilities from grimoire, regardless of current grimoire.
                characterStats.AbilityList.RemoveAbilitiesBySource(AbilitySource.Grimoire);
            }
        }

        #endregion
        #region Copying other grimoires, character abilities...

        public static Grimoire Find(GameObject character)
        {
            var equipment = character.GetComponent<Equipment>();
            if (equipment)
            {
                var item = equipment.CurrentItems.GrimoireOrTrinket;
                if (item != null && item.IsGrimoire)
                {
                    return item.Grimoire;
                }
            }

            return null;
        }

        /// <summary>
        /// This grimoire will gain the given abilities from the game data provided.
        /// </summary>
        /// <param name="gamedata">The input grimoire.</param>
        void FillGrimoireFromData(GrimoireComponent gamedata, string debugName)
        {
            ValidateArraySize();

            if ((gamedata.Spells != null) && (gamedata.Spells.Count > 0))
            {
                for (int i = 0; i < gamedata.Spells.Count; ++i)
                {
                    int level = gamedata.Spells[i].AbilityLevel;
                    if (level <= 0)
                    {
                        Debug.LogError(string.Format("Grimoire '{0}' game data contains ability '{1}' that isn't a spell.", debugName, gamedata.Spells[i].DebugName));
                        continue;
                    }

                    int arrayIndex = level - 1;
                    if ((arrayIndex < ModifiedSpellLevels.Length) && (ModifiedSpellLevels[arrayIndex]))
                    {
                        continue;   // The level has been modified: do not allow this to overwrite.
                    }
                    if (!HasSpell(gamedata.Spells[i]) && !AddSpell(gamedata.Spells[i], setModified: false))
                    {
                        Debug.LogError(string.Format("Too many spell slots in grimoire '{0}' for level {1}: some will be dropped!", debugName, level));
                    }
                }
            }
        }

        /// <summary>
        /// This grimoire will gain the given abilities from the character what equipped the grimoire originally.  
        /// This should be called when the character both has the grimoire and has been saved or loaded.  This is 
        /// useful if this grimoire is initialized with a different grimoire than the one the current character has.
        /// </summary>
        /// <param name="character">The character with the grimoire.</param>
        public void FillGrimoireFromCharacter(GameObject character)
        {
            AbilityList abilityList = ComponentUtils.GetComponent<AbilityList>(character);
            for (int i = 0; i < abilityList.Abilities.Count; ++i)
            {
                GenericAbilityGameData ag = abilityList.Abilities[i].GenericAbilityData;
                if (ag.IsSpell && !HasSpell(ag))
                {
                    AddSpell(ag, setModified: true);
                }
            }
        }

        void ValidateSpellLevels()
        {
            ValidateArraySize();
            for (int i = 0; i < m_spells.Length; ++i)
            {
                for (int j = 0; j < m_spells[i].Count; ++j)
                {
                }
            }
        }

        /// <summary>
        /// Gets the data of the spell at the given level position.
        /// </summary>
        /// <param name="level">The level of the spell.</param>
        /// <param name="index">The order of the spell on its spell circle.</param>
        /// <returns>The GenericAbilityGameData of the spell, or null if there is none.</returns>
        public GenericAbilityGameData GetSpell(int level, int index)
        {
            level--;
            if ((level < 0) || (level >= m_spells.Length))
            {
                throw new System.ArgumentOutOfRangeException("level", level, string.Empty);
            }

            if (index < 0)
            {
                throw new System.ArgumentOutOfRangeException("index", index, string.Empty);
            }

            if (index < m_spells[level].Count)
            {
                return m_spells[level][index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the data of the grimoire at the given spell level, skipping over empty entries.
        /// </summary>
        /// <param name="level">The level of the spell.</param>
        /// <returns>The GenericAbilityGameData of the spell, or null if there is none.</returns>
        public System.Collections.Generic.IEnumerable<GenericAbilityGameData> GetSpellsInLevel(int level)
        {
            if (m_spells == null)
            {
                yield break;
            }

            level--;
            if ((level < 0) || (level >= m_spells.Length))
            {
                throw new System.ArgumentOutOfRangeException("level", level, string.Empty);
            }

            for (int i = 0; i < m_spells[level].Count; ++i)
            {
                if (!Onyx.DataObject.IsNullOrEmpty(m_spells[level][i]))
                {
                    yield return m_spells[level][i];
                }
            }
        }

        /// <summary>
        /// Adds a spell to the first free slot in the first spell circle with a free slot.
        /// </summary>
        /// <param name="spell">The spell to add.</param>
        /// <returns>True if it is able to add the spell.</returns>
        public bool AddSpell(GenericAbilityGameData spell, bool setModified = true)
        {
            ValidateArraySize();

            int level = spell.AbilityLevel;
            if (IsLevelFull(level))
            {
                return false;
            }
            level--;

            if (m_spells[level].Count < GlobalGameSettingsGameData.Instance.GrimoireMaxSpellsPerLevel)
            {
                m_spells[level].Add(spell);

                if (setModified)
                {
                    SetSpellLevelModified(level);
                }

                // Modify the associated character as well.
                CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(AttachedItem.EquippedOwner);
                if (characterStats)
                {
                    if (!characterStats.AbilityList.HasAbility(spell))    // All generic abilities must be unique.
                    {
                        characterStats.AbilityList.AddAbility(spell, AbilitySource.Grimoire);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes a spell from every spell circle that holds it.
        /// </summary>
        /// <returns>Returns true if the ability is successfully removed; false otherwise.</returns>
        public bool RemoveSpell(GenericAbilityGameData spell, bool setModified = true)
        {
            bool removed = false;

            for (int i = 0; i < m_spells.Length; ++i)
            {
                if (m_spells[i].Remove(spell))
                {
                    if (setModified)
                    {
                        SetSpellLevelModified(i);
                    }

                    // Modify the associated character as well.
                    removed = true;
                    CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(AttachedItem.EquippedOwner);
                    if (characterStats)
                    {
                        characterStats.AbilityList.RemoveAbility(spell, AbilitySource.Grimoire);
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// For all levels, removes all spells from the spell circle.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_spells.Length; ++i)
            {
                m_spells[i].Clear();
                SetSpellLevelModified(i);
            }
        }
        /// <summary>
        /// If the level is being modified without using the AddSpell or RemoveSpell function, this must be called.
        /// </summary>
        /// <param name="level">The level that was modified.</param>
        void SetSpellLevelModified(int level)
        {
            if (level < 0)
            {
                throw new System.ArgumentOutOfRangeException("level", level, string.Empty);
            }
            if (ModifiedSpellLevels.Length <= level) // Ensure the length of the array is the correct size.
            {
                var newResized = new bool[level + 1]; // Array is indexed starting at value zero.
                ModifiedSpellLevels.CopyTo(newResized, 0);
                ModifiedSpellLevels = newResized;
            }
            ModifiedSpellLevels[level] = true;
        }

        /// <summary>
        /// Returns true if the level is full.
        /// </summary>
        /// <param name="level">The level to be checked.</param>
        /// <returns>True if the level (from 1 to MaxSpellLevel) is full.</returns>
        public bool IsLevelFull(int level)
        {
            ValidateArraySize();
            level--;
            if ((level < 0) || (level >= m_spells.Length))
            {
                throw new System.ArgumentOutOfRangeException("level", level, string.Empty);
            }
            var numSpellsInLevel = m_spells[level].Count;
            return numSpellsInLevel >= GlobalGameSettingsGameData.Instance.GrimoireMaxSpellsPerLevel;
        }



        /// <summary>
        /// Returns whether or not the grimoire has a spell in it.
        /// </summary>
        public bool HasSpell(GenericAbilityGameData spell)
        {
            if (!Onyx.DataObject.IsNullOrEmpty(spell)) 
            {
                int level = spell.AbilityLevel - 1;
                
                if (level >= 0 && level < m_spells.Length)
                {
                    return m_spells[level].Contains(spell);
                }
            }
            return false;
        }

        /// <summary>
        /// Adds to the list the grimoire's spells up to the given level that are not in the list yet and that the caster doesn't already know.
        /// </summary>
        public void FindNewSpells(System.Collections.Generic.List<GenericAbilityGameData> newSpells, AbilityList casterAbilities, int maxSpellLevel)
        {
            if (!casterAbilities)
            {
                return;
            }

            int spellLevel = Mathf.Min(maxSpellLevel, GlobalGameSettingsGameData.Instance.MaxSpellLevel); // The character should not be able to learn spells above the maximum grimoire spell level.
            for (int i = 0; i < spellLevel; ++i)
            {
                for (int j = 0; j < m_spells[i].Count; ++j)
                {
                    var curSpell = m_spells[i][j];
                    if (!Onyx.DataObject.IsNullOrEmpty(curSpell))
                    {
                        // Below check is O(N^2) algorithm; could be O(2N) by searching the collection of new spells after this loop (if new spells > 1),
                        // But then all grimoire ability reporting would be duplicatively computed.

                        // Do not add already in the list
                        bool alreadyFoundBasedOnSpellID = false;
                        for (int k = 0; k < newSpells.Count; ++k)
                        {
                            if (newSpells[k].ID == curSpell.ID)    // This could be changed to something else - the generic ability type or something... but then it would show up twice, once in the list of character abilities, though hidden.
                            {
                                alreadyFoundBasedOnSpellID = true;
                                break;
                            }
                        }
                        if (alreadyFoundBasedOnSpellID)
                        {
                            continue;
                        }

                        // Do not add if already in the character's ability list.
                        var hasSpell = casterAbilities.HasAbility(curSpell);
                        if (!hasSpell)
                        {
                            newSpells.Add(curSpell);
                        }
                    }
                }
            }
        }
        #endregion

        #region IEnumerable<GenericAbilityGameData> Members

        /// <summary>
        /// Returns an enumerator over all of the spells in the grimoire.
        /// </summary>
        public System.Collections.Generic.IEnumerator<GenericAbilityGameData> GetEnumerator()
        {
            foreach (var level in m_spells)
            {
                foreach (var abilityData in level)
                {
                    if (!Onyx.DataObject.IsNullOrEmpty(abilityData))
                    {
                        yield return abilityData;
                    }
                }
            }
        }
        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator over all of the spells in the grimoire.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
