/*
 * Tracks a soulbound item's binding to one character and that character's progress through a list
 * of data-defined unlock stages. Initialize links it to an Equippable and its SoulbindComponent;
 * Bind records the character's InstanceID guid and class. While bound, combat events from the
 * equipping character add to per-action counters for the next stage that is valid for the bound
 * class. On each game update, a met requirement is marked pending and is applied once the game is
 * in a safe state: the level advances, item mods change, scripts run and progress resets. The
 * binary save writes the PersistentData fields in a fixed order, and PostLoad must run after
 * loading to relink the Equippable and GameData.
 */
using StringTableId = Game.GuiStrings;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The constructor subscribes to two static events, so every instance must go through Destroy
    /// to release them; otherwise the handlers keep running on a discarded object.
    /// </summary>
    [Serializable]
    public class Soulbind : IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Returned by GetTypeID as this persistent type's identifier.
        /// </summary>
        public static readonly Guid TypeID = new Guid("1d519360-3e73-47fa-86a7-85def40c82a2");

        /// <summary>
        /// Load accepts only version 1. Changing the binary layout in Save needs a new version
        /// value, a new case in Load and a matching LoadVersionN reader.
        /// </summary>
        public const Int32 SaveVersion = 1;

        /// <summary>
        /// Holds the version handed to Load; only that method's switch reads it.
        /// </summary>
        [NonSerialized]
        private Int32 m_loadVersion;

        /// <summary>
        /// Subscriptions are made here, before Initialize has set GameData, and are released only
        /// in Destroy.
        /// </summary>
        public Soulbind()
        {
            PartyManager.OnPartyMemberPermanentDeath.Subscribe(OnPartyMemberPermaDeath);
            GameState.OnUpdate.Subscribe(Update);
        }

        public System.Guid GetTypeID()
        {
            return TypeID;
        }

        public Int32 GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// Holds every value that Save writes and LoadVersion1 restores. The wrapper properties
        /// below all read and write through m_persistentSoulbind, so the saved layout covers
        /// exactly these fields.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public Guid BoundGuid = new Guid("00000000-0000-0000-0000-000000000000");

            [NonSerialized]
            public Game.GameData.CharacterClassGameData BoundClass = Game.GameData.CharacterClassGameData.Empty;

            /// <summary>
            /// -1 means no stage has been unlocked. RecalculateNextLevel scans from UnlockLevel +
            /// 1, so -1 makes stage 0 the first candidate; Unbind sets it back to -1.
            /// </summary>
            [NonSerialized]
            public Int32 UnlockLevel = -1;

            /// <summary>
            /// Parallel to the UnlockActions of the stage at m_NextUnlockLevel: entry i accumulates
            /// progress toward action i's TargetValue. ResetUnlockProgress reallocates it at that
            /// size.
            /// </summary>
            [NonSerialized]
            public float[] UnlockProgress = new float[1];

            /// <summary>
            /// Index of the action that triggered the most recent unlock; GetLastRequirementString
            /// uses it to describe what was achieved.
            /// </summary>
            [NonSerialized]
            public Int32 LastUnlockStageIndex;

            /// <summary>
            /// Name shown by GetBoundCharacterName when the live lookup fails; filled by
            /// CacheOwnerName.
            /// </summary>
            [NonSerialized]
            public String CachedBoundOwnerName = String.Empty;

            /// <summary>
            /// Written in PreSave and read in PostLoad to find the owning Equippable again after a
            /// load.
            /// </summary>
            [NonSerialized]
            public Guid EquippableGuid = new Guid("00000000-0000-0000-0000-000000000000");
        }

        [HideInInspector]
        private PersistentData m_persistentSoulbind = new PersistentData();

        private Guid BoundGuid
        {
            get { return m_persistentSoulbind.BoundGuid; }
            set { m_persistentSoulbind.BoundGuid = value; }
        }
        public Game.GameData.CharacterClassGameData BoundClass
        {
            get { return m_persistentSoulbind.BoundClass; }
            set { m_persistentSoulbind.BoundClass = value; }
        }
        private Int32 UnlockLevel
        {
            get { return m_persistentSoulbind.UnlockLevel; }
            set { m_persistentSoulbind.UnlockLevel = value; }
        }
        protected float[] UnlockProgress
        {
            get { return m_persistentSoulbind.UnlockProgress; }
            set { m_persistentSoulbind.UnlockProgress = value; }
        }
        private Int32 LastUnlockStageIndex
        {
            get { return m_persistentSoulbind.LastUnlockStageIndex; }
            set { m_persistentSoulbind.LastUnlockStageIndex = value; }
        }
        private String CachedBoundOwnerName
        {
            get { return m_persistentSoulbind.CachedBoundOwnerName; }
            set { m_persistentSoulbind.CachedBoundOwnerName = value; }
        }
        public Guid EquippableGuid
        {
            get { return m_persistentSoulbind.EquippableGuid; }
            set { m_persistentSoulbind.EquippableGuid = value; }
        }

        /// <summary>
        /// Always saved, whether bound or not.
        /// </summary>
        public Boolean ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Field order: bound guid, class ID (Guid.Empty if BoundClass is null), unlock level,
        /// progress count followed by that many floats (count 0 if the array is null), last stage
        /// index, cached name, equippable guid. LoadVersion1 reads in exactly this order, so any
        /// change here must be mirrored there.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteGuid(writer, m_persistentSoulbind.BoundGuid);
            if (m_persistentSoulbind.BoundClass != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentSoulbind.BoundClass.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, Guid.Empty);
            }
            PersistentUtils.WriteInt(writer, m_persistentSoulbind.UnlockLevel);
            if (m_persistentSoulbind.UnlockProgress == null)
            {
                PersistentUtils.WriteInt(writer, 0);
            }
            else
            {
                PersistentUtils.WriteInt(writer, m_persistentSoulbind.UnlockProgress.Length);
                for (Int32 i = 0; i < m_persistentSoulbind.UnlockProgress.Length; i++)
                {
                    PersistentUtils.WriteFloat(writer, m_persistentSoulbind.UnlockProgress[i]);
                }
            }
            PersistentUtils.WriteInt(writer, m_persistentSoulbind.LastUnlockStageIndex);
            PersistentUtils.WriteString(writer, m_persistentSoulbind.CachedBoundOwnerName);
            PersistentUtils.WriteGuid(writer, m_persistentSoulbind.EquippableGuid);
        }

        /// <summary>
        /// Writes the same fields as named JSON values separated by commas. The progress floats are
        /// written as bare array values, converted with ToString.
        /// </summary>
        public void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonGuid(writer, "BoundGuid", m_persistentSoulbind.BoundGuid);
            PersistentUtils.WriteJsonComma(writer);
            if (m_persistentSoulbind.BoundClass != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "BoundClass", m_persistentSoulbind.BoundClass.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "BoundClass", Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "UnlockLevel", m_persistentSoulbind.UnlockLevel);
            PersistentUtils.WriteJsonComma(writer);
            if (m_persistentSoulbind.UnlockProgress != null)
            {
                for (Int32 i = 0; i < m_persistentSoulbind.UnlockProgress.Length; i++)
                {
                    if (i != 0)
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }
                    PersistentUtils.WriteJsonArrayValue(writer, m_persistentSoulbind.UnlockProgress[i].ToString());
                }
            }
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "LastUnlockStageIndex", m_persistentSoulbind.LastUnlockStageIndex);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonString(writer, "CachedBoundOwnerName", m_persistentSoulbind.CachedBoundOwnerName);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonGuid(writer, "EquippableGuid", m_persistentSoulbind.EquippableGuid);
        }

        /// <summary>
        /// Registers with SaveLoadManager before reading, then dispatches on version. Any version
        /// other than 1 throws and leaves the fields unread.
        /// </summary>
        public void Load(BinaryReader reader, Int32 version)
        {
            m_loadVersion = version;

            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into Soulbind.");
            }
        }

        /// <summary>
        /// Only registers with SaveLoadManager under the current SaveVersion; it takes no values
        /// from jsonReader.
        /// </summary>
        public void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentSoulbind.BoundGuid = PersistentUtils.ReadGuid(reader);
            // The saved class ID is resolved through ResourceManager. An unknown ID or a non-class
            // object gives null, which is replaced with CharacterClassGameData.Empty so class
            // checks do not receive null.
            m_persistentSoulbind.BoundClass = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CharacterClassGameData;
            if (m_persistentSoulbind.BoundClass == null)
            {
                m_persistentSoulbind.BoundClass = CharacterClassGameData.Empty;
            }
            m_persistentSoulbind.UnlockLevel = PersistentUtils.ReadInt(reader);

            // The stored count decides the array size. For example, a saved count of 3 against the
            // one-element default array resizes it to 3, then three floats are read into it.
            Int32 arrayLength = PersistentUtils.ReadInt(reader);
            if (m_persistentSoulbind.UnlockProgress == null)
            {
                m_persistentSoulbind.UnlockProgress = new float[arrayLength];
            }
            if (m_persistentSoulbind.UnlockProgress.Length != arrayLength)
            {
                // The backing field is passed by ref because a property cannot be used with
                // Array.Resize.
                Array.Resize(ref m_persistentSoulbind.UnlockProgress, arrayLength);
            }
            for (int i = 0; i < arrayLength; i++)
            {
                m_persistentSoulbind.UnlockProgress[i] = PersistentUtils.ReadFloat(reader);
            }
            m_persistentSoulbind.LastUnlockStageIndex = PersistentUtils.ReadInt(reader);
            m_persistentSoulbind.CachedBoundOwnerName = PersistentUtils.ReadString(reader);
            m_persistentSoulbind.EquippableGuid = PersistentUtils.ReadGuid(reader);
        }

        /// <summary>
        /// Set by Initialize or PostLoad and null before that; Unlocks and most methods below
        /// dereference it.
        /// </summary>
        public SoulbindComponent GameData { get; private set; }

        /// <summary>
        /// The stage list from game data, indexed by UnlockLevel (stages already reached) and
        /// m_NextUnlockLevel (the stage being worked on).
        /// </summary>
        private SoulbindStage[] Unlocks
        {
            get { return GameData.UnlockStages; }
        }

        /// <summary>
        /// Prefers the live name from CharacterStatsUtility.TryGetName. When the lookup fails, for
        /// example after the owner has permanently died, it falls back to the cached name.
        /// </summary>
        public String GetBoundCharacterName()
        {
            String foundName;
            if (CharacterStatsUtility.TryGetName(BoundGuid, out foundName))
            {
                return foundName;
            }

            return CachedBoundOwnerName;
        }

        public GameObject BoundCharacter
        {
            // Returns null while unbound; otherwise the object is looked up by the bound guid.
            get { return !IsBound ? null : InstanceID.GetObjectByID(BoundGuid); }
        }

        public CharacterClassGameData GetBoundClass()
        {
            return BoundClass;
        }

        public Boolean IsBound
        {
            get { return BoundGuid != Guid.Empty; }
        }

        /// <summary>
        /// True once m_NextUnlockLevel reaches the stage count. For example, with 3 stages,
        /// UnlockLevel 1 and stage 2 not eligible for the bound class, RecalculateNextLevel sets it
        /// to 3, so this returns true. It is false when Unlocks is null.
        /// </summary>
        public Boolean AreUnlocksComplete
        {
            get { return Unlocks != null && m_NextUnlockLevel >= Unlocks.Length; }
        }

        /// <summary>
        /// An empty BindableClasses list allows every class; otherwise the class must match one
        /// entry with ==.
        /// </summary>
        public Boolean CanBindClass(CharacterClassGameData characterClass)
        {
            if (GameData.BindableClasses.Count == 0)
            {
                return true;
            }

            for (Int32 i = 0; i < GameData.BindableClasses.Count; ++i)
            {
                if (GameData.BindableClasses[i] == characterClass)
                {
                    return true;
                }
            }

            return false;
        }

        public Equippable Equippable { get; private set; }

        /// <summary>
        /// For weapons, damage and kill events only count when they come from this item's own
        /// attack (m_Attack).
        /// </summary>
        private Boolean IsWeapon
        {
            get { return Equippable is Weapon; }
        }

        /// <summary>
        /// Not saved. It is recomputed by RecalculateNextLevel (from Bind, SetUnlockLevel and
        /// PostLoad) and equals Unlocks.Length once every eligible stage is done.
        /// </summary>
        private Int32 m_NextUnlockLevel;

        /// <summary>
        /// Cached from Equippable.Attack and compared by reference with the attack carried in each
        /// damage event.
        /// </summary>
        private AttackBase m_Attack;

        /// <summary>
        /// Unlocks wait for all of these: out of combat, safe to pause, bound, not loading, and
        /// every open window replaceable. The last matters because DoUnlockNext can open an item
        /// inspect window.
        /// </summary>
        private Boolean IsSafeToLevelUp
        {
            get
            {
                return !GameState.InCombat && TimeController.IsSafeToPause && IsBound && !GameState.IsLoading && UIWindowManager.Instance.AllWindowsReplaceable();
            }
        }

        /// <summary>
        /// Must run before anything reads Unlocks. ResetUnlockProgress at the end sizes the
        /// progress array from the stage at m_NextUnlockLevel as it stands at this point.
        /// </summary>
        public void Initialize(Equippable equippable, Game.GameData.SoulbindComponent gamedata)
        {
            GameData = gamedata;
            Equippable = equippable;
            m_Attack = Equippable.Attack;
            ResetUnlockProgress();
        }

        /// <summary>
        /// Unbind is skipped when GameData is null because Unbind reads GameData.ProhibitUnbind
        /// first. If ProhibitUnbind is set, the binding itself is kept; only the subscriptions are
        /// removed.
        /// </summary>
        public void Destroy()
        {
            if (GameData != null)
            {
                Unbind();
            }

            UnsubscribeStatEvents();

            PartyManager.OnPartyMemberPermanentDeath.UnsubscribeSafe(OnPartyMemberPermaDeath);
            GameState.OnUpdate.UnsubscribeSafe(Update);
        }

        /// <summary>
        /// Stores the item's unique ID so PostLoad can find the same Equippable again.
        /// </summary>
        public void PreSave()
        {
            EquippableGuid = Equippable.GetUniqueID();
        }

        /// <summary>
        /// Relinks the item and its data after load. If the item's data no longer has a
        /// SoulbindComponent, this instance detaches itself from the Equippable and destroys
        /// itself.
        /// </summary>
        public void PostLoad()
        {
            Equippable = Equippable.FindObjectByID(EquippableGuid) as Equippable;

            if (Equippable != null)
            {
                GameData = Equippable.ItemData.GetComponent<Game.GameData.SoulbindComponent>();
                if (GameData == null)
                {
                    Equippable.Soulbind = null;
                    Destroy();
                    return;
                }
                m_Attack = Equippable.Attack;
                // Call this here, since we need the GameData loaded.
                RecalculateNextLevel();
            }
            // Matches the loaded progress array to the current stage's action count. For example,
            // 2 saved entries against a stage that now lists 3 actions grows the array to 3,
            // keeping both saved values and adding 0 for the third.
            if (IsBound && !AreUnlocksComplete && UnlockProgress.Length != Unlocks[m_NextUnlockLevel].UnlockActions.Length)
            {
                Array.Resize(ref m_persistentSoulbind.UnlockProgress, Unlocks[m_NextUnlockLevel].UnlockActions.Length);
            }
        }

        /// <summary>
        /// Runs every game update. Detecting a met requirement happens even in combat, but applying
        /// the unlock waits for IsSafeToLevelUp, so a pending unlock stays queued until then.
        /// </summary>
        private void Update()
        {
            if (GameState.IsLoading)
            {
                return;
            }

            if (IsBound)
            {
                TryPreUnlockNext();
                if (IsSafeToLevelUp)
                {
                    TryUnlockNext();
                }
            }
        }

        /// <summary>
        /// Drops any previous character's handlers first, so only one character feeds progress at a
        /// time. A null or destroyed character leaves no subscriptions.
        /// </summary>
        public void NotifyEquipped(GameObject character)
        {
            UnsubscribeStatEvents();

            if (character)
            {
                m_SubscribedToCharacter = character;
                CharacterStats stats = m_SubscribedToCharacter.GetComponent<CharacterStats>();
                Health health = m_SubscribedToCharacter.GetComponent<Health>();
                if (stats)
                {
                    stats.OnPostCalculateDamageDealt += OnEquippedCharacterDealsDamage;
                    stats.OnPostCalculateDamageTaken += OnEquippedCharacterIsDealtDamage;
                    stats.OnCausedStatusEffect += OnCharacterCausedStatusEffect;
                    stats.OnKill += OnEquippedCharacterKill;
                    stats.OnDamageDealt += OnEquippedCharacterDealsDirectDamage;
                }
                if (health)
                {
                    health.OnRevived += OnEquippedCharacterRevived;
                }
            }
        }

        /// <summary>
        /// The character argument is ignored; the handlers are removed from the tracked
        /// m_SubscribedToCharacter.
        /// </summary>
        public void NotifyUnequipped(GameObject character)
        {
            UnsubscribeStatEvents();
        }

        /// <summary>
        /// The name is cached while the guid still resolves, and then Unbind runs. If
        /// ProhibitUnbind is set, Unbind returns early and both the binding and the cached name
        /// remain.
        /// </summary>
        private void OnPartyMemberPermaDeath(GameObject member)
        {
            if (IsBound && InstanceID.GetObjectID(member) == BoundGuid)
            {
                CacheOwnerName();
                Unbind();
            }
        }
        
        /// <summary>
        /// Mirror of NotifyEquipped: it must remove exactly the handlers added there, then forget
        /// the character so a second call does nothing.
        /// </summary>
        private void UnsubscribeStatEvents()
        {
            if (m_SubscribedToCharacter)
            {
                CharacterStats stats = m_SubscribedToCharacter.GetComponent<CharacterStats>();
                Health health = m_SubscribedToCharacter.GetComponent<Health>();
                if (stats)
                {
                    stats.OnPostCalculateDamageDealt -= OnEquippedCharacterDealsDamage;
                    stats.OnPostCalculateDamageTaken -= OnEquippedCharacterIsDealtDamage;
                    stats.OnCausedStatusEffect -= OnCharacterCausedStatusEffect;
                    stats.OnKill -= OnEquippedCharacterKill;
                    stats.OnDamageDealt -= OnEquippedCharacterDealsDirectDamage;
                }
                if (health)
                {
                    health.OnRevived -= OnEquippedCharacterRevived;
                }
                m_SubscribedToCharacter = null;
            }
        }

        /// <summary>
        /// The character whose CharacterStats and Health events currently have handlers from this
        /// instance.
        /// </summary>
        private GameObject m_SubscribedToCharacter;

        /// <summary>
        /// For every Damage action whose hit type and data prerequisites pass, it adds the
        /// armor-adjusted damage if the damage type matches, plus each proc entry whose index, read
        /// as a DamageType, matches. For example, with a Fire requirement, a 10-point slash hit
        /// with 4 Fire proc adds 4.
        /// </summary>
        private void OnEquippedCharacterDealsDamage(GameObject source, CombatEventArgs args)
        {
            if (!IsBound || AreUnlocksComplete)
            {
                return;
            }
            // Ignores hits from any other attack the character makes, such as a different weapon.
            if (IsWeapon && args.Damage.Attack != m_Attack)
            {
                return;
            }
            // Events without a victim add nothing.
            if (args.Victim)
            {
                if (!IsValidAttackTarget(args.Victim))
                {
                    return;
                }

                for (int i = 0; i < Unlocks[m_NextUnlockLevel].UnlockActions.Length; ++i)
                {
                    if (Unlocks[m_NextUnlockLevel].UnlockActions[i].StatType == Game.GameData.SoulbindUnlockType.Damage && CheckOtherPrerequisites(Unlocks[m_NextUnlockLevel].UnlockActions[i], args.Attacker, args.Victim, args.Damage))
                    {
                        if (CheckDamageTypePrerequisite(Unlocks[m_NextUnlockLevel].UnlockActions[i], args.Damage))
                        {
                            UnlockProgress[i] += args.Damage.ArmorAdjustedDamage;
                        }
                        if (args.Damage != null)
                        {
                            for (Int32 j = 0; j < args.Damage.ProcDamage.Length; ++j)
                            {
                                if (CheckDamageTypePrerequisite(Unlocks[m_NextUnlockLevel].UnlockActions[i], (DamageType)j))
                                {
                                    UnlockProgress[i] += args.Damage.ProcDamage[j];
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the final adjusted damage toward Damage actions. Here the sender is treated as
        /// the target, both for the target check and for prerequisites. An invalid target returns
        /// at the first Damage action, so no action gains progress from that event.
        /// </summary>
        private void OnEquippedCharacterDealsDirectDamage(GameObject sender, CombatEventArgs args)
        {
            if (!IsBound || AreUnlocksComplete)
            {
                return;
            }
            DamageInfo dealt = args.Damage;
            if (dealt == null)
            {
                return;
            }

            for (int i = 0; i < Unlocks[m_NextUnlockLevel].UnlockActions.Length; ++i)
            {
                if (Unlocks[m_NextUnlockLevel].UnlockActions[i].StatType == Game.GameData.SoulbindUnlockType.Damage)
                {
                    if (!IsValidAttackTarget(sender))
                    {
                        return;
                    }
                    if (CheckOtherPrerequisites(Unlocks[m_NextUnlockLevel].UnlockActions[i], args.Attacker, sender, dealt) && CheckDamageTypePrerequisite(Unlocks[m_NextUnlockLevel].UnlockActions[i], dealt))
                    {
                        UnlockProgress[i] += args.Damage.FinalAdjustedDamage;
                    }
                }
            }
        }
        
        /// <summary>
        /// Counts damage the wearer takes toward TakeDamage actions. Roles are swapped for
        /// prerequisites: the victim (the wearer) is the owner and the attacker is the target, and
        /// the attacker must pass IsValidAttackTarget.
        /// </summary>
        private void OnEquippedCharacterIsDealtDamage(GameObject source, CombatEventArgs args)
        {
            if (!IsBound || AreUnlocksComplete)
            {
                return;
            }
            for (Int32 i = 0; i < Unlocks[m_NextUnlockLevel].UnlockActions.Length; ++i)
            {
                if (Unlocks[m_NextUnlockLevel].UnlockActions[i].StatType == Game.GameData.SoulbindUnlockType.TakeDamage)
                {
                    if (!IsValidAttackTarget(args.Attacker))
                    {
                        return;
                    }
                    if (CheckOtherPrerequisites(Unlocks[m_NextUnlockLevel].UnlockActions[i], args.Victim, args.Attacker, args.Damage))
                    {
                        if (CheckDamageTypePrerequisite(Unlocks[m_NextUnlockLevel].UnlockActions[i], args.Damage))
                        {
                            UnlockProgress[i] += args.Damage.ArmorAdjustedDamage;
                        }
                        if (args.Damage != null)
                        {
                            for (Int32 j = 0; j < args.Damage.ProcDamage.Length; ++j)
                            {
                                if (CheckDamageTypePrerequisite(Unlocks[m_NextUnlockLevel].UnlockActions[i], (DamageType)j))
                                {
                                    UnlockProgress[i] += args.Damage.ProcDamage[j];
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each qualifying kill adds exactly 1 to every Kills action whose prerequisites pass. A
        /// null DamageInfo skips the weapon check and counts as DamageType.None, which only
        /// satisfies actions requiring All or None.
        /// </summary>
        private void OnEquippedCharacterKill(GameObject source, CombatEventArgs args)
        {
            DamageInfo damage = args.Damage;
            GameObject victim = args.Victim;

            if (!IsBound || AreUnlocksComplete)
            {
                return;
            }
            if (damage != null && IsWeapon && damage.Attack != m_Attack)
            {
                return;
            }
            if (!IsValidAttackTarget(victim))
            {
                return;
            }

            for (Int32 i = 0; i < Unlocks[m_NextUnlockLevel].UnlockActions.Length; ++i)
            {
                if (Unlocks[m_NextUnlockLevel].UnlockActions[i].StatType == Game.GameData.SoulbindUnlockType.Kills && CheckPrerequisites(Unlocks[m_NextUnlockLevel].UnlockActions[i], source, victim, damage))
                {
                    ++UnlockProgress[i];
                }
            }
        }

        /// <summary>
        /// Adds progress from outside the combat handlers. An index at or beyond the current
        /// stage's action count is ignored, and nothing is added while unbound.
        /// </summary>
        public void AddUnlockProgress(float value, Int32 index)
        {
            if (!IsBound)
            {
                return;
            }

            SoulbindStage stage = Unlocks[m_NextUnlockLevel];
            if (index < stage.UnlockActions.Length)
            {
                UnlockProgress[index] += value;
            }
        }

        /// <summary>
        /// Progress only counts against targets outside the player's faction that have no
        /// Destructible component.
        /// </summary>
        private Boolean IsValidAttackTarget(GameObject target)
        {
            Faction faction = ComponentUtils.GetComponent<Faction>(target);
            if (faction.IsInPlayerFaction)
            {
                return false;
            }
            Destructible destructible = ComponentUtils.GetComponent<Destructible>(target);
            if (destructible != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds one to every BeRevived action each time the wearer is revived.
        /// </summary>
        private void OnEquippedCharacterRevived(GameObject source, CombatEventArgs args)
        {
            if (!IsBound || AreUnlocksComplete)
            {
                return;
            }

            for (Int32 i = 0; i < Unlocks[m_NextUnlockLevel].UnlockActions.Length; ++i)
            {
                if (Unlocks[m_NextUnlockLevel].UnlockActions[i].StatType == Game.GameData.SoulbindUnlockType.BeRevived)
                {
                    ++UnlockProgress[i];
                }
            }
        }

        /// <summary>
        /// Each status effect applied adds one to the actions that meet the condition below,
        /// comparing the effect's GameData with the action's StatusEffectValue.
        /// </summary>
        private void OnCharacterCausedStatusEffect(GameObject enemy, StatusEffectInstance effectInstance)
        {
            if (!IsBound || AreUnlocksComplete)
            {
                return;
            }

            for (Int32 i = 0; i < Unlocks[m_NextUnlockLevel].UnlockActions.Length; ++i)
            {
                if (Unlocks[m_NextUnlockLevel].UnlockActions[i].StatType == Game.GameData.SoulbindUnlockType.BeRevived && effectInstance.GameData == Unlocks[m_NextUnlockLevel].UnlockActions[i].StatusEffectValue)
                {
                    ++UnlockProgress[i];
                }
            }
        }

        /// <summary>
        /// A null or empty EligibleClasses list makes a stage valid for every class; otherwise the
        /// class must equal one entry. Ineligible stages are skipped when picking the next stage
        /// and when reading lore and overrides.
        /// </summary>
        private bool IsStageValidForClass(SoulbindStage stage, CharacterClassGameData cclass)
        {
            if (stage.EligibleClasses == null || stage.EligibleClasses.Count == 0)
            {
                return true;
            }
            for (int i = 0; i < stage.EligibleClasses.Count; ++i)
            {
                if (stage.EligibleClasses[i].Equals(cclass))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requirements of All or None accept any damage, including null. Any other requirement
        /// needs a non-null DamageInfo whose DamageType is equal to it.
        /// </summary>
        public bool CheckDamageTypePrerequisite(SoulbindStageUnlock unlock, DamageInfo damage)
        {
            if (unlock.RequireDamageType != DamageType.All && unlock.RequireDamageType != DamageType.None)
            {
                if (damage == null || damage.DamageType != unlock.RequireDamageType)
                {
                    return false;
                }   
            }
            return true;
        }

        /// <summary>
        /// Overload for a bare type, used for proc damage where the array index stands for the
        /// DamageType.
        /// </summary>
        public bool CheckDamageTypePrerequisite(SoulbindStageUnlock unlock, DamageType damageType)
        {
            if (unlock.RequireDamageType != DamageType.All && unlock.RequireDamageType != DamageType.None && damageType != unlock.RequireDamageType)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A RequireHitType of None accepts any hit; otherwise the damage must carry that hit type.
        /// Data prerequisites are then evaluated with the target passed in both target slots, and
        /// exceptions are caught in the ExceptionMode.Catch mode.
        /// </summary>
        public bool CheckOtherPrerequisites(SoulbindStageUnlock unlock, GameObject owner, GameObject target, DamageInfo damage)
        {
            if (unlock.RequireHitType != HitType.None)
            {
                if (damage == null || damage.HitType != unlock.RequireHitType)
                {
                    return false;
                }
            }
            return Prerequisites.PassesPrerequisites(owner, target, target, unlock.Prerequisites, ExceptionMode.Catch);
        }

        /// <summary>
        /// Damage-type check plus the hit-type and data prerequisites; only the kill handler uses
        /// this combined form.
        /// </summary>
        public bool CheckPrerequisites(SoulbindStageUnlock unlock, GameObject owner, GameObject target, DamageInfo damage)
        {
            if (!CheckDamageTypePrerequisite(unlock, damage != null ? damage.DamageType : DamageType.None))
            {
                return false;
            }
            return CheckOtherPrerequisites(unlock, owner, target, damage);
        }

        public Int32 GetUnlockLevel()
        {
            return UnlockLevel;
        }

        /// <summary>
        /// Returns 0 when there is no current stage (complete or out of range) instead of indexing
        /// Unlocks.
        /// </summary>
        public Int32 GetUnlockActionCount()
        {
            if (m_NextUnlockLevel < 0 || m_NextUnlockLevel >= Unlocks.Length)
            {
                return 0;
            }
            return Unlocks[m_NextUnlockLevel].UnlockActions.Length;
        }

        /// <summary>
        /// Completion is captured before the change, so the achievement stat is incremented only on
        /// the step from incomplete to complete. For example, Unbind's SetUnlockLevel(-1) never
        /// counts, and a final unlock counts once.
        /// </summary>
        private void SetUnlockLevel(Int32 value)
        {
            Boolean shouldPostAchievement = !AreUnlocksComplete;

            UnlockLevel = value;
            RecalculateNextLevel();

            if (shouldPostAchievement && AreUnlocksComplete && Onyx.SingletonBehavior<AchievementTracker>.Instance)
            {
                Onyx.SingletonBehavior<AchievementTracker>.Instance.IncrementTrackedStat(TrackedAchievementStat.NumSoulboundWeaponsFullyUnlocked);
            }
        }

        /// <summary>
        /// Picks the first stage after UnlockLevel that is valid for BoundClass, or Unlocks.Length
        /// if none is. For example, with UnlockLevel -1, stage 0 restricted to another class and
        /// stage 1 open, the result is 1. Stays 0 when Unlocks is null.
        /// </summary>
        private void RecalculateNextLevel()
        {
            m_NextUnlockLevel = 0;
            if (Unlocks != null)
            {
                m_NextUnlockLevel = Unlocks.Length;
                for (Int32 i = UnlockLevel + 1; i < Unlocks.Length; ++i)
                {
                    if (IsStageValidForClass(Unlocks[i], BoundClass))
                    {
                        m_NextUnlockLevel = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Forces the next unlock without meeting requirements, recording action 0 as the trigger.
        /// </summary>
        public void DebugLevelUp()
        {
            if (IsBound && !AreUnlocksComplete)
            {
                DoUnlockNext(0);
            }
        }

        /// <summary>
        /// -1 means no unlock is pending; otherwise it holds the index of the action that met its
        /// requirement. Once set, only DoUnlockNext clears it.
        /// </summary>
        private Int32 m_UnlockNextWhenAllowed = -1;

        /// <summary>
        /// Marks an unlock as pending without applying it. Conditional actions whose expression is
        /// true set the index but let the loop continue, so a later match can replace it. A
        /// non-conditional action stops the loop at the first whose progress reached its target.
        /// </summary>
        private void TryPreUnlockNext()
        {
            if (AreUnlocksComplete || Unlocks == null || !IsBound)
            {
                return;
            }
            SoulbindStage stage = Unlocks[m_NextUnlockLevel];
            if (stage.UnlockActions.Length == 0)
            {
                // Special case if it has no unlocks to work on: Just level up right away.
                m_UnlockNextWhenAllowed = 0;
            }
            else
            {
                for (int i = 0; i < stage.UnlockActions.Length; ++i)
                {
                    if (stage.UnlockActions[i].StatType == Game.GameData.SoulbindUnlockType.Conditional)
                    {
                        if (ScriptManager.EvaluateExpression(stage.UnlockActions[i].Conditional))
                        {
                            m_UnlockNextWhenAllowed = i;
                        }
                    }
                    else if (UnlockProgress[i] >= stage.UnlockActions[i].TargetValue)
                    {
                        // For example, a target of 500 with progress of 512.3 makes this action
                        // the recorded trigger.
                        m_UnlockNextWhenAllowed = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the pending unlock, if any; Update calls this only when IsSafeToLevelUp holds.
        /// </summary>
        private void TryUnlockNext()
        {
            if (AreUnlocksComplete)
            {
                return;
            }
            if (m_UnlockNextWhenAllowed >= 0)
            {
                DoUnlockNext(m_UnlockNextWhenAllowed);
            }
        }

        /// <summary>
        /// Order matters: SetUnlockLevel moves to the reached stage and recomputes the next one,
        /// then progress is sized for that next stage. The reached stage's mods, UI and scripts are
        /// applied after that. The trailing TryUnlockNext only unlocks again if a new pending index
        /// was set during these steps.
        /// </summary>
        private void DoUnlockNext(Int32 action)
        {
            LastUnlockStageIndex = action;
            SetUnlockLevel(m_NextUnlockLevel);
            ResetUnlockProgress();
            m_UnlockNextWhenAllowed = -1;
            // All removals run before additions. Empty entries are reported on screen and skipped.
            foreach (var itemModToRemove in Unlocks[UnlockLevel].ItemModsToRemove)
            {
                if (DataObject.IsNullOrEmpty(itemModToRemove))
                {
                    UIDebug.LogOnScreenWarning("Soulbind on '" + GameDataUtility.GetDebugName(Equippable) + " has a null Item Mod To Remove at level " + UnlockLevel + ".", UIDebug.Department.Design, 10);
                    continue;
                }
                Equippable.DestroyFirstMod(itemModToRemove);
            }
            foreach (var itemModToAdd in Unlocks[UnlockLevel].ItemModsToAdd)
            {
                if (DataObject.IsNullOrEmpty(itemModToAdd))
                {
                    UIDebug.LogOnScreenWarning("Soulbind on '" + GameDataUtility.GetDebugName(Equippable) + " has a null Item Mod To Add at level " + UnlockLevel + ".", UIDebug.Department.Design, 10);
                    continue;
                }
                Equippable.AttachItemMod(itemModToAdd);
            }
            // When ReloadWindowsForObject returns false, the unlock inspect view is opened for the
            // item's current owner.
            if (!UIItemInspectManager.ReloadWindowsForObject(Equippable, true))
            {
                UIItemInspectManager.ExamineSoulbindUnlock(Equippable, Equippable.EquippedOwner);
            }
            ScriptManager.ExecuteScripts(Unlocks[UnlockLevel].Scripts);
            
            TryUnlockNext();
        }

        /// <summary>
        /// Only overwrites the cached name when the bound guid still resolves to an object;
        /// otherwise the previous value stays.
        /// </summary>
        private void CacheOwnerName()
        {
            var onyx = InstanceID.GetObjectByID(BoundGuid);
            if (onyx)
            {
                var stats = onyx.GetComponent<CharacterStats>();
                CachedBoundOwnerName = IDisplayNameUtilities.GetName(stats);
            }
        }

        /// <summary>
        /// Leaves UnlockProgress null once all stages are complete, which is why the handlers check
        /// AreUnlocksComplete before indexing it. Otherwise it gives a zeroed array, one entry per
        /// action of the next stage.
        /// </summary>
        private void ResetUnlockProgress()
        {
            UnlockProgress = null;
            if (!AreUnlocksComplete)
            {
                UnlockProgress = new Single[Unlocks[m_NextUnlockLevel].UnlockActions.Length];
            }
        }

        /// <summary>
        /// Unbind runs first so a new binding starts from level -1 with the item's mods reset. A
        /// null character leaves the item unbound; a character without an InstanceID logs an error
        /// and is not bound.
        /// </summary>
        public void Bind(GameObject character, CharacterClassGameData characterClass)
        {
            Unbind();

            if (!character)
            {
                return;
            }
            InstanceID guid = character.GetComponent<InstanceID>();
            if (!guid)
            {
                Debug.LogError("'" + Equippable.ItemData.DebugName + "': Can't soulbind to a character with no InstanceID ('" + character.name + "').");
                return;
            }

            BoundGuid = guid.Guid;
            BoundClass = characterClass;
            RecalculateNextLevel();
            CacheOwnerName();
            UIAudioManager.Instance.Play(UIAudioEventType.BindSoul);
            GameDataUtility.CallDataEvent(Equippable, DataScriptEvent.OnItemBind, Equippable.EquippedOwner);
            UIItemInspectManager.ReloadWindowsForObject(Equippable, false);
        }

        /// <summary>
        /// Does nothing when the data prohibits unbinding or when nothing is bound. Otherwise it
        /// restores the item's mods, clears the guid, returns to level -1 (which also recomputes
        /// the next stage), resets progress and clears the cached name.
        /// </summary>
        public void Unbind()
        {
            if (GameData.ProhibitUnbind)
            {
                return;
            }

            if (!IsBound)
            {
                return;
            }
            Equippable.ResetItemMods();
            BoundGuid = Guid.Empty;
            SetUnlockLevel(-1);
            ResetUnlockProgress();
            CachedBoundOwnerName = String.Empty;
            UIAudioManager.Instance.Play(UIAudioEventType.UnbindSoul);
            GameDataUtility.CallDataEvent(Equippable, DataScriptEvent.OnItemUnbind, Equippable.EquippedOwner);
            UIItemInspectManager.ReloadWindowsForObject(Equippable, false);
        }

        /// <summary>
        /// Collects lore from every reached stage, 0 through UnlockLevel, that is valid for the
        /// class and has LoreToAdd &gt;= 0. Each entry ends in a newline, and an extra newline
        /// between entries leaves a blank line. The result is empty at level -1.
        /// </summary>
        public String GetExtraDescription()
        {
            StringBuilder sb = new StringBuilder();
            for (Int32 i = 0; i <= UnlockLevel; ++i)
            {
                if (IsStageValidForClass(Unlocks[i], BoundClass) && Unlocks[i].LoreToAdd >= 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.AppendLine();
                    }
                    sb.AppendLine(Unlocks[i].GetLoreToAdd());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Walks back from the newest reached stage, so the most recent valid stage with a small
        /// icon override wins. Returns an empty string when none has one.
        /// </summary>
        public string GetSmallIconOverride()
        {
            for (Int32 i = UnlockLevel; i >= 0; --i)
            {
                if (IsStageValidForClass(Unlocks[i], BoundClass) && !String.IsNullOrEmpty(Unlocks[i].OverrideIconTextureSmall))
                {
                    return Unlocks[i].OverrideIconTextureSmall;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Same backward search as the small icon, using the large icon override.
        /// </summary>
        public string GetLargeIconOverride()
        {
            for (Int32 i = UnlockLevel; i >= 0; --i)
            {
                if (IsStageValidForClass(Unlocks[i], BoundClass) && !String.IsNullOrEmpty(Unlocks[i].OverrideIconTextureLarge))
                {
                    return Unlocks[i].OverrideIconTextureLarge;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Same backward search, returning the newest valid model override.
        /// </summary>
        public string GetModelOverride()
        {
            for (Int32 i = UnlockLevel; i >= 0; --i)
            {
                if (IsStageValidForClass(Unlocks[i], BoundClass) && !String.IsNullOrEmpty(Unlocks[i].OverrideItemModel))
                {
                    return Unlocks[i].OverrideItemModel;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns the floored progress of the first current-stage action of the given type. If no
        /// action has that type, it logs an on-screen warning and returns 0.
        /// </summary>
        public Int32 GetUnlockProgress(SoulbindUnlockType type)
        {
            if (AreUnlocksComplete || !IsBound)
            {
                return 0;
            }

            SoulbindStage stage = Unlocks[m_NextUnlockLevel];
            if (stage.UnlockActions.Length == 0)
            {
                return 0;
            }

            for (Int32 i = 0; i < stage.UnlockActions.Length; ++i)
            {
                if (stage.UnlockActions[i].StatType == type)
                {
                    return Mathf.FloorToInt(UnlockProgress[i]);
                }
            }

            UIDebug.LogOnScreenWarning("Soulbind on '" + GameDataUtility.GetDebugName(Equippable) + " does not track type " + type + ".", UIDebug.Department.Design, 10);
            return 0;
        }

        /// <summary>
        /// The target is rounded up, the progress rounded down, and the shown progress capped at
        /// the target. For example, a target of 99.5 becomes 100 and progress of 120.7 becomes 120,
        /// shown as 100 of 100. A target of 0 gives an empty string.
        /// </summary>
        public String GetProgressString(Int32 unlockIndex)
        {
            if (AreUnlocksComplete || !IsBound)
            {
                return String.Empty;
            }

            SoulbindStage stage = Unlocks[m_NextUnlockLevel];
            if (stage.UnlockActions.Length == 0 || stage.UnlockActions[unlockIndex].TargetValue == 0)
            {
                return String.Empty;
            }

            Int32 targetValue = Mathf.CeilToInt(stage.UnlockActions[unlockIndex].TargetValue);
            Int32 remaining = Mathf.Min(targetValue, Mathf.FloorToInt(UnlockProgress[unlockIndex]));

            return GuiStringTable.Format(StringTableId.SoulboundProgress,
                GuiStringTable.Format(StringTableId.ProgressXofY, IntUtils.ToStringObfuscate(remaining), IntUtils.ToStringObfuscate(targetValue))
            );
        }

        /// <summary>
        /// Describes an action of the stage currently being worked on.
        /// </summary>
        public String GetNextRequirementString(Int32 unlockIndex)
        {
            return GetRequirementString(m_NextUnlockLevel, unlockIndex);
        }

        /// <summary>
        /// Searches backward from the stage before the next one for the latest stage valid for the
        /// class, and describes its recorded trigger action. Returns an empty string when no
        /// earlier stage qualifies.
        /// </summary>
        public String GetLastRequirementString()
        {
            for (Int32 i = m_NextUnlockLevel - 1; i >= 0; --i)
            {
                if (IsStageValidForClass(Unlocks[i], BoundClass))
                {
                    return GetRequirementString(i, LastUnlockStageIndex);
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// A negative level, a stage without actions, or an unbound item gives the initial text; a
        /// level past the last stage gives the final text. An override string is formatted with the
        /// rounded-up target; otherwise the text is built from the action's type.
        /// </summary>
        public String GetRequirementString(Int32 unlockLevel, Int32  unlockIndex)
        {
            if (unlockLevel < 0)
            {
                return GuiStringTable.Format(StringTableId.SoulboundRequirementsPrefix, GuiStringTable.GetText(StringTableId.SoulboundRequirementsInitial));
            }
            if (unlockLevel >= Unlocks.Length)
            {
                return GuiStringTable.GetText(StringTableId.SoulboundRequirementsFinal);
            }
            if (Unlocks[unlockLevel].UnlockActions.Length == 0 || !IsBound)
            {
                return GuiStringTable.Format(StringTableId.SoulboundRequirementsPrefix, GuiStringTable.GetText(StringTableId.SoulboundRequirementsInitial));
            }

            if (Unlocks[unlockLevel].UnlockActions[unlockIndex].OverrideRequirementString >= 0)
            {
                return StringUtility.Format(Unlocks[unlockLevel].UnlockActions[unlockIndex].GetOverrideRequirementString(), IntUtils.ToStringObfuscate(Mathf.CeilToInt(Unlocks[unlockLevel].UnlockActions[unlockIndex].TargetValue)));
            }
            else
            {
                SoulbindStage stage = Unlocks[unlockLevel];
                SoulbindStageUnlock unlock = stage.UnlockActions[unlockIndex];

                // The target is rounded up before formatting, so 12.2 displays as 13.
                var targetValueString = IntUtils.ToStringObfuscate(Mathf.CeilToInt(unlock.TargetValue), "#0");
                switch (unlock.StatType)
                {
                    case Game.GameData.SoulbindUnlockType.Damage:
                        var damageString = GuiStringTable.GetText(StringTableId.SoulboundKeywordDamage);
                        String prereqString;
                        if (unlock.RequireDamageType != DamageType.All && unlock.RequireDamageType != DamageType.None)
                        {
                            // Weapons and other equippables use different text keys, both naming
                            // the item.
                            var weaponOrEquippableKey = IsWeapon ? StringTableId.SoulboundRequirementDamageOfTypeBy : StringTableId.SoulboundRequirementDamageOfTypeToTargetsBy;
                            prereqString = GuiStringTable.Format(weaponOrEquippableKey, targetValueString, damageString, GuiStringTable.GetDamageTypeString(unlock.RequireDamageType), IDisplayNameUtilities.GetName(Equippable));
                        }
                        else
                        {
                            var weaponOrEquippableKey = IsWeapon ? StringTableId.SoulboundRequirementDamageWith : StringTableId.SoulboundRequirementDamageToTargetsWith;
                            prereqString = GuiStringTable.Format(weaponOrEquippableKey, targetValueString, damageString, IDisplayNameUtilities.GetName(Equippable));
                        }
                        // A crit requirement wraps the built sentence in one more format step.
                        if (unlock.RequireHitType == HitType.Crit)
                        {
                            prereqString = GuiStringTable.Format(StringTableId.SoulboundRequirementREffect, prereqString);
                        }
                        return GuiStringTable.Format(StringTableId.SoulboundRequirementsPrefix, prereqString);
                    case Game.GameData.SoulbindUnlockType.Kills:
                        var killString = GuiStringTable.GetText(StringTableId.SoulboundKeywordDamage);
                        var killPrereqString = GuiStringTable.Format(StringTableId.SoulboundRequirementEnemyWith, targetValueString, killString, IDisplayNameUtilities.GetName(Equippable));
                        if (unlock.RequireHitType == HitType.Crit)
                        {
                            killPrereqString = GuiStringTable.Format(StringTableId.SoulboundRequirementREffect, killPrereqString);
                        }
                        return GuiStringTable.Format(StringTableId.SoulboundRequirementsPrefix, killPrereqString);
                    case Game.GameData.SoulbindUnlockType.BeRevived:
                        return GuiStringTable.Format(StringTableId.SoulboundRequirementsPrefix, GuiStringTable.Format(StringTableId.SoulboundRequirementRevive, targetValueString));
                    // Conditional and Custom actions have no generated text and return an error
                    // string unless they set an override string.
                    case Game.GameData.SoulbindUnlockType.Conditional:
                        return "*ERROR*: GlobalVariable unlocks must override display string.";
                    case Game.GameData.SoulbindUnlockType.Custom:
                        return "*ERROR*: Custom unlocks must override display string.";
                    // The taken-damage text does not name the item, unlike the dealt-damage text.
                    case SoulbindUnlockType.TakeDamage:
                        var damageTkString = GuiStringTable.GetText(StringTableId.SoulboundKeywordDamage);
                        String prereqTkString;
                        if (unlock.RequireDamageType != DamageType.All && unlock.RequireDamageType != DamageType.None)
                        {
                            prereqTkString = GuiStringTable.Format(StringTableId.SoulboundRequirementDamageOfTypeFrom, targetValueString, damageTkString, GuiStringTable.GetDamageTypeString(unlock.RequireDamageType));
                        }
                        else
                        {
                            prereqTkString = GuiStringTable.Format(StringTableId.SoulboundRequirementDamageFrom, targetValueString, damageTkString);
                        }
                        if (unlock.RequireHitType == HitType.Crit)
                        {
                            prereqTkString = GuiStringTable.Format(StringTableId.SoulboundRequirementREffect, prereqTkString);
                        }
                        return GuiStringTable.Format(StringTableId.SoulboundRequirementsPrefix, prereqTkString);
                    default:
                        return "*ERROR*: Unlock '" + unlock.StatType + "' is unrecognized by GetRequirementString.";
                }
            }
        }
    }
}
