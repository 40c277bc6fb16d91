/*
 * Keeps a game object's abilities as an ordered list of live ability instances, along with save
 * state for that list. Adding goes through Insert, and removing goes through RemoveAt, so
 * list-change events, deactivation, stat hooks and ownership are handled in one place. Abilities
 * created through AddAbility are also tracked as allocated, so removal returns them to
 * AbilityManager and destroys them, while other abilities only lose their owner. All runtime state
 * sits in one PersistentData object. Save writes it in the version 3 layout; Load reads versions 1
 * to 3, and PostLoad then rebuilds owners, registrations and the allocated set.
 */
namespace Game
{
    using Game.GameData;
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using UnityEngine;
    using UnityEngine.Serialization;

    [Serializable]
    public class AbilityList : OnyxBehavior, IAbilityOwner, IList<GenericAbility>, ICollection<GenericAbility>, IEnumerable<GenericAbility>, IEnumerable, IPersistentDataJson, IPersistentData
    {
        /// <summary>
        /// Matches the value returned by GetSaveVersion; Save only ever writes the version 3 layout
        /// that LoadVersion3 reads.
        /// </summary>
        public const int SaveVersion = 3;
        /// <summary>
        /// Version passed to the most recent Load call; it chooses which LoadVersion method reads
        /// the stream.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;
        /// <summary>
        /// Holds every piece of list state behind the Abilities, HasAddedPermanentAbilities,
        /// m_serializedAllocatedAbilities and AbilitiesLevel1 properties, so Load and Save work on
        /// a single object.
        /// </summary>
        [HideInInspector]
        private AbilityList.PersistentData m_persistentAbilityList = new AbilityList.PersistentData();
        /// <summary>
        /// Type identifier for this class in save streams, returned by GetTypeID; the abilities
        /// inside the list are written with their own type IDs.
        /// </summary>
        public static readonly Guid TypeID = new Guid("34bda2b0-5c56-46ec-ab9d-2392691bfb79");
        /// <summary>
        /// FormerlySerializedAs lets Unity still read data stored under the old field name.
        /// AddPermanentAbilities turns these references into instances with Native source.
        /// </summary>
        [TooltipAttribute("Please use Character Progression Tables when possible. This is for special case specifying always-add abilities or for simple objects like Traps."), FormerlySerializedAs("StartingAbilities")]
        public List<GenericAbilityGameDataReference> PermanentAbilities = new List<GenericAbilityGameDataReference>();
        /// <summary>
        /// The subset of Abilities created by AddAbility. RemoveAt deallocates and destroys only
        /// these; it never destroys abilities that were added from outside.
        /// </summary>
        private List<GenericAbility> AllocatedAbilities = new List<GenericAbility>();
        /// <summary>
        /// Passed to AbilityManager.AllocateAbility each time AddAbility creates an instance.
        /// </summary>
        [NonSerialized]
        public bool ShouldRegisterAbilitiesWithAbilityManager = true;

        /// <summary>
        /// Raised with ItemAdded from Insert and ItemDeleted from RemoveAt, carrying the affected
        /// index. The indexer setter and the raw list edits during load raise nothing.
        /// </summary>
        public event ListChangedEventHandler OnListChanged;

        /// <summary>
        /// Always appends, because the index passed is the current count.
        /// </summary>
        public void Add(GenericAbility ability)
        {
            this.Insert(this.Abilities.Count, ability);
        }

        /// <summary>
        /// An instance already in the list is not inserted again and raises no event. The grimoire
        /// step below still runs for it.
        /// </summary>
        public void Insert(int index, GenericAbility ability)
        {
            // The null check runs before anything is read from the ability, so a null never
            // reaches the list or the grimoire.
            if (ability == null)
            {
                throw new ArgumentNullException("ability");
            }
            if (!this.Abilities.Contains(ability))
            {
                this.Abilities.Insert(index, ability);
                if (this.OnListChanged != null)
                {
                    this.OnListChanged(this, new ListChangedEventArgs(ListChangedType.ItemAdded, index));
                }
            }
            // Spells from any source other than Grimoire, on an object that is not an active party
            // member, are copied into that object's grimoire, but only when its grimoire data says
            // NPCs fill automatically. Party members manage their grimoires themselves.
            if (ability.IsSpell && (ability.Source != AbilitySource.Grimoire) && !SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(base.gameObject))
            {
                Grimoire grimoire = Grimoire.Find(base.gameObject);
                if ((grimoire != null) && grimoire.GrimoireData.NPCsAutomaticallyFill)
                {
                    grimoire.AddSpell(ability.GenericAbilityData, true);
                }
            }
        }

        /// <summary>
        /// The flag is set before the loop. Callers such as OnyxAwake therefore see it as done even
        /// when no reference is valid.
        /// </summary>
        public void AddPermanentAbilities()
        {
            this.HasAddedPermanentAbilities = true;
            for (int i = 0; i < this.PermanentAbilities.Count; i++)
            {
                // Empty references are skipped. Data the list already holds from any source is not
                // added a second time, so calling this again adds nothing new.
                if (!DataReference.IsNullOrEmpty(this.PermanentAbilities[i]) && !this.HasAbility(this.PermanentAbilities[i].Data))
                {
                    this.AddAbility(this.PermanentAbilities[i].Data, AbilitySource.Native);
                }
            }
        }

        /// <summary>
        /// Creates a new instance through AbilityManager and records it as allocated, so a later
        /// RemoveAt deallocates and destroys it. If allocation returns null, nothing is added and
        /// null is returned.
        /// </summary>
        public GenericAbility AddAbility(GenericAbilityGameData abilityData, AbilitySource source)
        {
            GenericAbility ability = AbilityManager.AllocateAbility(abilityData, base.gameObject, this.ShouldRegisterAbilitiesWithAbilityManager);
            if (ability != null)
            {
                ability.Source = source;
                // Level-added is reset to 0 for every ability added this way.
                ability.m_characterLevelAdded = 0;
                this.Add(ability);
                this.AllocatedAbilities.Add(ability);
                // Stat hooks run only after the ability is in both lists, so the list already
                // contains the ability when they fire.
                ability.HandleStatsOnAdded();
                return ability;
            }
            return null;
        }

        /// <summary>
        /// Advances effect time on every ability by one round's worth of tactical effect time.
        /// </summary>
        public void BeginTurnLate()
        {
            // Walks backwards, with the next index clamped to the new last index, so abilities
            // removed by a callback cannot push the index out of range. Example: with 5 abilities
            // at i = 4, if the callback removes two, the next i is min(2, 3) = 2.
            for (int i = this.Abilities.Count - 1; i >= 0; i = Mathf.Min(this.Abilities.Count - 1, i - 1))
            {
                this.Abilities[i].OnTimeElapsed(TimeType.EffectTime, TacticalModeManager.EffectTimePerRound);
            }
        }

        /// <summary>
        /// Compares by instance, not by game data.
        /// </summary>
        public bool Contains(GenericAbility ability)
        {
            return this.HasAbility(ability);
        }

        /// <summary>
        /// Removes each ability through RemoveAt, so events, deactivation, stat removal and
        /// deallocation all happen. It then clears the flag so OnyxAwake or OnyxReset will add
        /// permanent abilities again.
        /// </summary>
        public void Clear()
        {
            if (this.m_persistentAbilityList != null)
            {
                // Uses the same clamped backward walk as BeginTurnLate, in case removal callbacks
                // shrink the list by more than one.
                for (int i = this.Abilities.Count - 1; i >= 0; i = Mathf.Min(this.Abilities.Count - 1, i - 1))
                {
                    this.RemoveAt(i);
                }
                this.HasAddedPermanentAbilities = false;
            }
        }

        public void CopyTo(GenericAbility[] array, int arrayIndex)
        {
            this.Abilities.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Caches the base class's components first, then asks each ability to cache its own.
        /// </summary>
        public override void CacheComponents()
        {
            base.CacheComponents();
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                this.Abilities[i].CacheComponents();
            }
        }

        /// <summary>
        /// Returns the first ability, in list order, that is an instance of the given data, or null
        /// if there is none.
        /// </summary>
        public GenericAbility FindAbilityInstance(GenericAbilityGameData abilityPrefab)
        {
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                GenericAbility ability = this.Abilities[i];
                if (GameDataUtility.IsInstanceOf(ability, abilityPrefab))
                {
                    return ability;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends matches to the caller's list without clearing it first, so results from several
        /// calls can build up in one list.
        /// </summary>
        public void FindAbilityInstances(GenericAbilityGameData abilityPrefab, List<GenericAbility> instanceList)
        {
            List<GenericAbility> abilities = this.Abilities;
            int count = abilities.Count;
            for (int i = 0; i < count; i++)
            {
                GenericAbility ability = abilities[i];
                if (GameDataUtility.IsInstanceOf(ability, abilityPrefab))
                {
                    instanceList.Add(ability);
                }
            }
        }

        /// <summary>
        /// Returns the first ability, in list order, that is of type T or derives from it; returns
        /// null if none is found.
        /// </summary>
        public T FindAbilityByType<T>() where T: GenericAbility
        {
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                GenericAbility ability = this.Abilities[i];
                T typedAbility = ability as T;
                if (typedAbility != null)
                {
                    return typedAbility;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs lazily from the last index down, so matches come newest-first and the list is read
        /// only as the caller enumerates.
        /// </summary>
        public IEnumerable<T> FindAbilitiesByType<T>() where T: GenericAbility
        {
            int index = this.Abilities.Count - 1;
            while (index >= 0)
            {
                GenericAbility ability = this.Abilities[index];
                T typedAbility = ability as T;
                if (typedAbility != null)
                {
                    yield return typedAbility;
                }
                index--;
            }
        }

        /// <summary>
        /// Searches from the end and skips null entries, so the most recently added ability with
        /// the keyword wins.
        /// </summary>
        public GenericAbility FindAbilityByKeyword(KeywordGameData keyword)
        {
            for (int i = this.Abilities.Count - 1; i >= 0; i--)
            {
                GenericAbility ability = this.Abilities[i];
                if ((ability != null) && ability.HasKeyword(keyword))
                {
                    return ability;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the data of spell-usage abilities at or below maxSpellLevel that have a
        /// non-empty ability class. For example, with maxSpellLevel 2, a level 3 spell is skipped.
        /// </summary>
        public void FindNewSpells(List<GenericAbilityGameData> newSpells, AbilityList casterAbilities, int maxSpellLevel)
        {
            // Relies on the implicit bool conversion of the list type, so a missing caster list
            // makes this method do nothing.
            if (casterAbilities)
            {
                int i;
                for (i = 0; i < this.Abilities.Count; i++)
                {
                    GenericAbility ability = this.Abilities[i];
                    if ((ability.GenericAbilityData.IsSpellUsageType && (ability.AbilityLevel <= maxSpellLevel)) && !DataObject.IsNullOrEmpty(ability.AbilityClass))
                    {
                        bool alreadyListed = false;
                        for (int j = 0; j < newSpells.Count; j++)
                        {
                            if (GameDataUtility.IsInstanceOf(ability, newSpells[j]))
                            {
                                alreadyListed = true;
                                break;
                            }
                        }
                        // Data already in newSpells is not listed twice. The caster check uses the
                        // instance overload of HasAbility, so it tests whether the caster holds
                        // this exact instance.
                        if (!alreadyListed && !casterAbilities.HasAbility(ability))
                        {
                            newSpells.Add(ability.GenericAbilityData);
                        }
                    }
                }
            }
        }

        public IEnumerator<GenericAbility> GetEnumerator()
        {
            return this.Abilities.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Abilities.GetEnumerator();
        }

        /// <summary>
        /// Filters lazily in list order. Because foreach is used, changing the list while the
        /// caller enumerates makes the List enumerator throw.
        /// </summary>
        public IEnumerable<GenericAbility> GetAbilities(Predicate<GenericAbility> predicate)
        {
            foreach (GenericAbility ability in this.Abilities)
            {
                if (predicate(ability))
                {
                    yield return ability;
                }
            }
        }

        /// <summary>
        /// Counts every instance of the given data, including duplicates from different sources.
        /// </summary>
        public int GetAbilityInstanceCount(GenericAbilityGameData abilityPrefab)
        {
            int instanceCount = 0;
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                GenericAbility ability = this.Abilities[i];
                if (GameDataUtility.IsInstanceOf(ability, abilityPrefab))
                {
                    instanceCount++;
                }
            }
            return instanceCount;
        }

        public virtual int GetSaveVersion()
        {
            return 3;
        }

        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        /// <summary>
        /// Adds up, as a float, the computed values of all status effects of the given type on all
        /// non-null abilities, then truncates at the end. Example: 1.5 + 1.5 + 0.6 = 3.6 returns 3,
        /// and -2.7 returns -2.
        /// </summary>
        public int GetSumOfStatusEffectsOfTypeFromAllAbilities(StatusEffectType stat)
        {
            float total = 0f;
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                GenericAbility ability = this.Abilities[i];
                if (ability != null)
                {
                    for (int j = 0; j < ability.GenericAbilityData.StatusEffects.Count; j++)
                    {
                        StatusEffectGameData effectData = ability.GenericAbilityData.StatusEffects[j];
                        if (effectData.StatusEffectType == stat)
                        {
                            total += effectData.CalculateValue(ability, null, false, 1f, null);
                        }
                    }
                }
            }
            return (int) total;
        }

        /// <summary>
        /// Checks by reference over the list. Contains and FindNewSpells depend on this instance
        /// check.
        /// </summary>
        public bool HasAbility(GenericAbility ability)
        {
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                GenericAbility existing = this.Abilities[i];
                if (existing == ability)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasAbility(GenericAbilityGameData abilityData)
        {
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                GenericAbility ability = this.Abilities[i];
                if (GameDataUtility.IsInstanceOf(ability, abilityData))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasAbilityOfType<T>() where T: GenericAbility
        {
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                GenericAbility ability = this.Abilities[i];
                T typedAbility = ability as T;
                if (typedAbility != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when a matching instance also has a source that AttackUtils counts as
        /// permanent. A temporary copy of the same data does not count.
        /// </summary>
        public bool HasAbilityPermanently(GenericAbilityGameData abilityData)
        {
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                GenericAbility ability = this.Abilities[i];
                if (GameDataUtility.IsInstanceOf(ability, abilityData) && AttackUtils.IsSourcePermanent(ability))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasAbility(Predicate<GenericAbility> predicate)
        {
            for (int i = 0; i < this.Abilities.Count; i++)
            {
                GenericAbility ability = this.Abilities[i];
                if (predicate(ability))
                {
                    return true;
                }
            }
            return false;
        }

        public int IndexOf(GenericAbility item)
        {
            return this.Abilities.IndexOf(item);
        }

        /// <summary>
        /// Registers this object with SaveLoadManager before reading, so registration happens even
        /// for a version that then throws.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            this.m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (this.m_loadVersion)
            {
                case 1:
                    this.LoadVersion1(reader);
                    return;

                case 2:
                    this.LoadVersion2(reader);
                    return;

                case 3:
                    this.LoadVersion3(reader);
                    return;
            }
            throw new Exception("Invalid version number " + version.ToString() + " passed into AbilityList.");
        }

        /// <summary>
        /// Registers the object as loaded with version 1 and reads nothing from the JSON reader.
        /// </summary>
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Version 1 layout: an ability count, then for each ability its save version, type GUID
        /// and own payload, then the permanent-abilities flag.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            // Abilities returns the list inside m_persistentAbilityList, so clearing it here
            // empties the same list that the loop fills.
            this.Abilities.Clear();
            int abilityCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < abilityCount; i++)
            {
                int version = PersistentUtils.ReadInt(reader);
                // The type GUID is resolved to a type, and an instance is built with its
                // parameterless constructor before it reads its own data. These instances have no
                // owner until PostLoad.
                Type abilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                GenericAbility ability = Activator.CreateInstance(abilityType) as GenericAbility;
                ability.Load(reader, version);
                this.m_persistentAbilityList.Abilities.Add(ability);
            }
            this.m_persistentAbilityList.HasAddedPermanentAbilities = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Version 2 adds the GUIDs of allocated abilities after the flag. PostLoad resolves them
        /// and then clears them.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            this.Abilities.Clear();
            int abilityCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < abilityCount; i++)
            {
                int version = PersistentUtils.ReadInt(reader);
                Type abilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                GenericAbility ability = Activator.CreateInstance(abilityType) as GenericAbility;
                ability.Load(reader, version);
                this.m_persistentAbilityList.Abilities.Add(ability);
            }
            this.m_persistentAbilityList.HasAddedPermanentAbilities = PersistentUtils.ReadBool(reader);
            this.m_serializedAllocatedAbilities.Clear();
            int allocatedCount = PersistentUtils.ReadInt(reader);
            for (int j = 0; j < allocatedCount; j++)
            {
                this.m_persistentAbilityList.m_serializedAllocatedAbilities.Add(PersistentUtils.ReadGuid(reader));
            }
        }

        /// <summary>
        /// Version 3 adds the level-1 ability data IDs at the end, in the same order Save writes
        /// them.
        /// </summary>
        private void LoadVersion3(BinaryReader reader)
        {
            this.Abilities.Clear();
            int abilityCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < abilityCount; i++)
            {
                int version = PersistentUtils.ReadInt(reader);
                Type abilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                GenericAbility ability = Activator.CreateInstance(abilityType) as GenericAbility;
                ability.Load(reader, version);
                this.m_persistentAbilityList.Abilities.Add(ability);
            }
            this.m_persistentAbilityList.HasAddedPermanentAbilities = PersistentUtils.ReadBool(reader);
            this.m_serializedAllocatedAbilities.Clear();
            int allocatedCount = PersistentUtils.ReadInt(reader);
            for (int j = 0; j < allocatedCount; j++)
            {
                this.m_persistentAbilityList.m_serializedAllocatedAbilities.Add(PersistentUtils.ReadGuid(reader));
            }
            this.AbilitiesLevel1.Clear();
            int level1Count = PersistentUtils.ReadInt(reader);
            for (int k = 0; k < level1Count; k++)
            {
                this.m_persistentAbilityList.AbilitiesLevel1.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GenericAbilityGameData);
                // IDs that no longer resolve become the Empty placeholder instead of null. That
                // keeps counts and indices aligned with the saved data, and lets Save read ID from
                // every entry later.
                if (this.m_persistentAbilityList.AbilitiesLevel1[k] == null)
                {
                    this.m_persistentAbilityList.AbilitiesLevel1[k] = GenericAbilityGameData.Empty;
                }
            }
        }

        /// <summary>
        /// Permanent abilities are added only while the flag is unset, so a list whose flag is
        /// already set is not given duplicates.
        /// </summary>
        protected override void OnyxAwake()
        {
            if (!this.HasAddedPermanentAbilities)
            {
                this.AddPermanentAbilities();
            }
            base.OnyxAwake();
        }

        protected override void OnyxDestroy()
        {
            // Subscribers are removed before Clear, so the ItemDeleted events raised during
            // teardown reach no listener.
            this.OnListChanged = null;
            this.Clear();
            base.OnyxDestroy();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            // Deactivation is skipped only when a PartyManager exists and this object is an active
            // party member. In every other case, each active ability is turned off.
            if (!(SingletonBehavior<PartyManager>.Instance != null) || !SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(base.gameObject))
            {
                for (int i = this.Abilities.Count - 1; i >= 0; i--)
                {
                    GenericAbility ability = this.Abilities[i];
                    if (ability.IsActive)
                    {
                        ability.Deactivate(false);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch: Clear destroys allocated abilities and resets the flag,
        /// then the permanent abilities are added again.
        /// </summary>
        protected override void OnyxReset()
        {
            this.Clear();
            this.AddPermanentAbilities();
            base.OnyxReset();
        }

        /// <summary>
        /// Must run before Save or SaveJson, because PostLoad empties the GUID list. It records the
        /// unique IDs of allocated abilities so PostLoad can find them again.
        /// </summary>
        public void PreSave()
        {
            this.m_serializedAllocatedAbilities.Clear();
            for (int i = 0; i < this.AllocatedAbilities.Count; i++)
            {
                this.m_serializedAllocatedAbilities.Add(this.AllocatedAbilities[i].GetUniqueID());
            }
        }

        /// <summary>
        /// Runs after loading. It attaches restored abilities to this object, rebuilds the
        /// allocated set from saved IDs, and applies a fixed replacement rule.
        /// </summary>
        public void PostLoad()
        {
            if (this.Abilities == null)
            {
                UIDebug.LogOnScreenWarning("Null Abilities list found on '" + base.name + "' during PostLoad. This should not happen.", this, UIDebug.Department.Programming, 10f);
                return;
            }
            // Walks backwards so RemoveAt(i) does not skip the next entry. Null entries only log a
            // warning and stay in the list.
            for (int i = this.Abilities.Count - 1; i >= 0; i--)
            {
                if (this.Abilities[i] == null)
                {
                    UIDebug.LogOnScreenWarning("Null Ability found on '" + base.name + "' during PostLoad. This should not happen.", this, UIDebug.Department.Programming, 10f);
                }
                else if (DataObject.IsNullOrEmpty(this.Abilities[i].GenericAbilityData))
                {
                    // Entries whose data is empty are removed straight from the list, so no event,
                    // deactivation or deallocation runs for them.
                    UnityEngine.Debug.LogError("Restored ability with null game data found. Throwing away!");
                    this.Abilities.RemoveAt(i);
                }
                else
                {
                    // Valid entries are given this object as owner and registered with
                    // AbilityManager.
                    this.Abilities[i].Owner = base.gameObject;
                    AbilityManager.AddAbility(this.Abilities[i]);
                }
            }
            for (int j = 0; j < this.m_serializedAllocatedAbilities.Count; j++)
            {
                // IDs that no longer match an ability are skipped, so those abilities are not
                // tracked as allocated.
                GenericAbility allocated = OnyxObject.FindObjectByID(this.m_serializedAllocatedAbilities[j]) as GenericAbility;
                if (allocated != null)
                {
                    this.AllocatedAbilities.Add(allocated);
                }
            }
            // Two ability data objects are looked up by fixed IDs. If the list holds an instance
            // of the first, one instance of the second is removed.
            GenericAbilityGameData replacingAbility = ResourceManager.GetGameDataObject<GenericAbilityGameData>(new Guid("deee5eb1-9bc6-426f-917c-25a31c1916e3"));
            GenericAbilityGameData replacedAbility = ResourceManager.GetGameDataObject<GenericAbilityGameData>(new Guid("9961eff6-f5f8-4c4c-a2e5-8c9a8dc4a6b1"));
            if (this.HasAbility(replacingAbility))
            {
                this.RemoveAbility(replacedAbility);
            }
            // The saved IDs are needed only for the lookup above; PreSave rebuilds them before the
            // next save.
            this.m_serializedAllocatedAbilities.Clear();
        }

        /// <summary>
        /// Removes every occurrence of this instance and returns true if at least one was removed.
        /// The clamped walk handles lists that shrink through removal callbacks.
        /// </summary>
        public bool Remove(GenericAbility removeAbility)
        {
            bool removed = false;
            for (int i = this.Abilities.Count - 1; i >= 0; i = Mathf.Min(this.Abilities.Count - 1, i - 1))
            {
                GenericAbility ability = this.Abilities[i];
                if (ability == removeAbility)
                {
                    this.RemoveAt(i);
                    removed = true;
                }
            }
            return removed;
        }

        /// <summary>
        /// Removes only one instance, the most recently added match found from the end, and reports
        /// whether anything was removed.
        /// </summary>
        public bool RemoveAbility(GenericAbilityGameData abilityData)
        {
            for (int i = this.Abilities.Count - 1; i >= 0; i--)
            {
                GenericAbility ability = this.Abilities[i];
                if (GameDataUtility.IsInstanceOf(ability, abilityData))
                {
                    this.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Like the overload above, but an instance must also have the given source. Example: with
        /// data held as Native and Progression, asking for Progression removes only that copy.
        /// </summary>
        public bool RemoveAbility(GenericAbilityGameData abilityData, AbilitySource source)
        {
            for (int i = this.Abilities.Count - 1; i >= 0; i--)
            {
                GenericAbility ability = this.Abilities[i];
                if (GameDataUtility.IsInstanceOf(ability, abilityData) && (ability.Source == source))
                {
                    this.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every instance of the data, whatever its source, and returns true if any was
        /// removed.
        /// </summary>
        public bool RemoveAllAbilities(GenericAbilityGameData ability)
        {
            bool removed = false;
            for (int i = this.Abilities.Count - 1; i >= 0; i = Mathf.Min(this.Abilities.Count - 1, i - 1))
            {
                GenericAbility existing = this.Abilities[i];
                if (GameDataUtility.IsInstanceOf(existing, ability))
                {
                    this.RemoveAt(i);
                    removed = true;
                }
            }
            return removed;
        }

        /// <summary>
        /// An invalid index throws before anything changes. The ability leaves the list first, so
        /// handlers running during deactivation and the event already see the list without it.
        /// </summary>
        public void RemoveAt(int index)
        {
            GenericAbility ability = this.Abilities[index];
            this.Abilities.RemoveAt(index);
            if (ability.IsActive)
            {
                ability.Deactivate(false);
            }
            if (this.OnListChanged != null)
            {
                // The event carries the index the ability had before it was removed.
                this.OnListChanged(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
            ability.HandleStatsOnRemoved();
            // Allocated abilities go back to AbilityManager and are destroyed. Others only have
            // their owner cleared and stay usable by whoever added them.
            if (this.AllocatedAbilities.Contains(ability))
            {
                AbilityManager.DeallocateAbility(ability);
                this.AllocatedAbilities.Remove(ability);
                ability.Destroy();
            }
            else
            {
                ability.Owner = null;
            }
        }

        /// <summary>
        /// Null entries are skipped and never passed to the predicate. The clamped backward walk
        /// tolerates removal callbacks that shrink the list.
        /// </summary>
        public void RemoveAbilities(Predicate<GenericAbility> predicate)
        {
            for (int i = this.Abilities.Count - 1; i >= 0; i = Mathf.Min(this.Abilities.Count - 1, i - 1))
            {
                if ((this.Abilities[i] != null) && predicate(this.Abilities[i]))
                {
                    this.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes every non-null ability whose source matches exactly.
        /// </summary>
        public void RemoveAbilitiesBySource(AbilitySource source)
        {
            for (int i = this.Abilities.Count - 1; i >= 0; i = Mathf.Min(this.Abilities.Count - 1, i - 1))
            {
                if ((this.Abilities[i] != null) && (this.Abilities[i].Source == source))
                {
                    this.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Created once on first use and then reused, so later calls do not allocate a new
        /// delegate.
        /// </summary>
        private static Predicate<GenericAbility> s_sourcePermanentPredicate;
        /// <summary>
        /// Removes every ability whose source AttackUtils does not count as permanent.
        /// </summary>
        public void RemoveTemporaryAbilities()
        {
            if (s_sourcePermanentPredicate == null)
            {
                s_sourcePermanentPredicate = new Predicate<GenericAbility>(AttackUtils.NotIsSourcePermanent);
            }
            this.RemoveAbilities(s_sourcePermanentPredicate);
        }

        /// <summary>
        /// Writes the version 3 layout in the exact order LoadVersion3 reads it. Each ability's
        /// save version and type GUID come before its payload, so Load can build the right type.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, this.m_persistentAbilityList.Abilities.Count);
            for (int i = 0; i < this.m_persistentAbilityList.Abilities.Count; i++)
            {
                PersistentUtils.WriteInt(writer, this.m_persistentAbilityList.Abilities[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, this.m_persistentAbilityList.Abilities[i].GetTypeID());
                // Each ability runs PreSave right before writing its own payload.
                this.m_persistentAbilityList.Abilities[i].PreSave();
                this.m_persistentAbilityList.Abilities[i].Save(writer);
            }
            PersistentUtils.WriteBool(writer, this.m_persistentAbilityList.HasAddedPermanentAbilities);
            PersistentUtils.WriteInt(writer, this.m_persistentAbilityList.m_serializedAllocatedAbilities.Count);
            for (int j = 0; j < this.m_persistentAbilityList.m_serializedAllocatedAbilities.Count; j++)
            {
                PersistentUtils.WriteGuid(writer, this.m_persistentAbilityList.m_serializedAllocatedAbilities[j]);
            }
            PersistentUtils.WriteInt(writer, this.m_persistentAbilityList.AbilitiesLevel1.Count);
            for (int k = 0; k < this.m_persistentAbilityList.AbilitiesLevel1.Count; k++)
            {
                // Reads ID from each level-1 entry, so entries must be non-null; LoadVersion3 puts
                // the Empty placeholder in place of any null.
                PersistentUtils.WriteGuid(writer, this.m_persistentAbilityList.AbilitiesLevel1[k].ID);
            }
        }

        /// <summary>
        /// Writes the same fields as Save, as named JSON members, with commas only between
        /// elements. Type GUIDs and save versions are not written for abilities.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonArrayBegin(writer, "Abilities");
            for (int i = 0; i < this.m_persistentAbilityList.Abilities.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                this.m_persistentAbilityList.Abilities[i].PreSave();
                this.m_persistentAbilityList.Abilities[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "HasAddedPermanentAbilities", this.m_persistentAbilityList.HasAddedPermanentAbilities);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "m_serializedAllocatedAbilities");
            for (int j = 0; j < this.m_persistentAbilityList.m_serializedAllocatedAbilities.Count; j++)
            {
                if (j != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentAbilityList.m_serializedAllocatedAbilities[j].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "AbilitiesLevel1");
            for (int k = 0; k < this.m_persistentAbilityList.AbilitiesLevel1.Count; k++)
            {
                if (k != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentAbilityList.AbilitiesLevel1[k].ID.ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Records data only for abilities whose source is Progression. Entries are appended
        /// without any duplicate check.
        /// </summary>
        public void TrackLevel1Ability(GenericAbility ability)
        {
            if (ability.Source == AbilitySource.Progression)
            {
                this.AbilitiesLevel1.Add(ability.GenericAbilityData);
            }
        }

        public int Count
        {
            get
            {
                return this.Abilities.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The setter replaces an entry directly. It raises no event, does no duplicate check and
        /// does not touch allocation tracking.
        /// </summary>
        public GenericAbility this[int index]
        {
            get
            {
                return this.Abilities[index];
            }
            set
            {
                this.Abilities[index] = value;
            }
        }

        /// <summary>
        /// Forwards to the persistent data. Setting it swaps in another list object, and later Save
        /// calls write that new list.
        /// </summary>
        public List<GenericAbility> Abilities
        {
            get
            {
                return this.m_persistentAbilityList.Abilities;
            }
            set
            {
                this.m_persistentAbilityList.Abilities = value;
            }
        }

        private bool HasAddedPermanentAbilities
        {
            get
            {
                return this.m_persistentAbilityList.HasAddedPermanentAbilities;
            }
            set
            {
                this.m_persistentAbilityList.HasAddedPermanentAbilities = value;
            }
        }

        /// <summary>
        /// Holds saved allocated-ability IDs only between PreSave and a save, or between Load and
        /// PostLoad.
        /// </summary>
        private List<Guid> m_serializedAllocatedAbilities
        {
            get
            {
                return this.m_persistentAbilityList.m_serializedAllocatedAbilities;
            }
            set
            {
                this.m_persistentAbilityList.m_serializedAllocatedAbilities = value;
            }
        }

        /// <summary>
        /// Level-1 ability data recorded by TrackLevel1Ability and saved only in the version 3
        /// layout.
        /// </summary>
        public List<GenericAbilityGameData> AbilitiesLevel1
        {
            get
            {
                return this.m_persistentAbilityList.AbilitiesLevel1;
            }
            set
            {
                this.m_persistentAbilityList.AbilitiesLevel1 = value;
            }
        }

        /// <summary>
        /// Every field is kept out of Unity and .NET field serialization; this data is persisted
        /// only through Save, SaveJson and Load.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public bool HasAddedPermanentAbilities;
            [NonSerialized]
            public List<GenericAbility> Abilities = new List<GenericAbility>();
            [NonSerialized]
            public List<Guid> m_serializedAllocatedAbilities = new List<Guid>();
            [NonSerialized]
            public List<GenericAbilityGameData> AbilitiesLevel1 = new List<GenericAbilityGameData>();
        }
    }
}
