using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Text;
using Onyx;
using Game;
using Game.AI;
using Game.GameData;
using Newtonsoft.Json;

/*!
\addtogroup Abilities
@{
*/
namespace Game
{
    /// <summary>
    /// Encapsulation of a player character ability component.
    /// Includes incompatibilities, audio events, state transitions, and attacks.<br/><br/>
    /// An ability begins as a \ref GenericAbilityGameData. This game data is then attached to a character through the \ref AbilityList by either
    /// the starting abilities of the race or class, or through a Talent using a \ref GenericTalentGameData.<br/><br/>
    /// \note Per the data, the \ref GenericAbility can either trigger attacks on its own that are separate from the normal attack values, or it
    /// can work in conjunction with the character's attack to modify the results. The \ref AbilityDefinitionGameData.TooltipData and \ref AbilityDefinitionGameData.Attack
    /// fields are the two values that help to figure out these relationships.
    /// \ingroup Abilities
    /// </summary>
    [Serializable] public class GenericAbility : OnyxObject, IGameDataInstance, IAbilityTooltipContentLive, IInspectable, IStatusEffectOrigin, IAbilityTooltipContent, IDisplayName, IIcon, IKeywordSource, Onyx.IUniqueID, IStatusEffectOriginLite
    {
        public static readonly System.Guid TypeID = new System.Guid("7f2c66cc-7b5a-4a64-b2aa-a67d6a822e1d");
        public const int SaveVersion = 3;
        [Serializable] private class PersistentData
        {
            [NonSerialized] public bool Active;
            [NonSerialized] public string OverrideName = string.Empty;
            [NonSerialized] public Game.GameData.GenericAbilityGameData GenericAbilityData  = Game.GameData.GenericAbilityGameData.Empty;
            [NonSerialized] public Game.GameData.AbilitySource Source;
            [NonSerialized] public int m_useCounter;
            [NonSerialized] public bool IsFree;
            [NonSerialized] public bool m_needsGrimoire = true;
            [NonSerialized] public float m_perEncounterResetTimer;
            [NonSerialized] public bool m_isVisibleOnUI = true;
            [NonSerialized] public List<AbilityMod> AbilityMods = new List<AbilityMod>();
            [NonSerialized] public bool AreStatusEffectsApplied;
            [NonSerialized] public float m_cooldownTimer;
            [NonSerialized] public float m_cooldownDuration;
            [NonSerialized] public System.Guid m_serializedOrigin = new System.Guid("00000000-0000-0000-0000-000000000000");
            [NonSerialized] public int m_characterLevelAdded;
        }
        [HideInInspector] private PersistentData m_persistentGenericAbility = new PersistentData();
        [NonSerialized] private int m_loadVersion;

        [NonSerialized] private AttackBase m_triggeringAttack;   // The attack for this ability that caused it to activate, if any.
        public float ShapeAdjust = 1f; // ShapeAdjust is a damage multipler for AOE/Cone/Wall/Line/Nova attacks

        /// <summary>The object (item, consumable, status effect etc.) this ability originates from, if any.</summary>
        public IStatusEffectOrigin Origin;
        /// <summary>Triggered after this ability has consumed its resources.</summary>
        public LazyOnyxEvent<GenericAbility, CombatEventArgs> OnConsumeResources;
        /// <summary>When set, the next resource consumption is skipped.</summary>
        public bool IgnoreNextResourceCost;

        protected AttackBase m_attack;
        protected bool m_initialized;
        private int m_frameCount;
        protected int m_whyNotReady;
        private int m_eventDrivenWhyNotReady;


        /// <exclude />
        public GenericAbility()
        {
        }
        /// <exclude />
        public override Guid GetTypeID()
        {
            return TypeID;
        }
        /// <exclude />
        public override int GetSaveVersion()
        {
            return 3;
        }


        /////////////
        /// Properties that used to be public or protected variables, but (because of save/load) need to remain serializable
        protected bool Active { get { return m_persistentGenericAbility.Active; } set { m_persistentGenericAbility.Active = value; } }
        public string OverrideName { get { return m_persistentGenericAbility.OverrideName; } set { m_persistentGenericAbility.OverrideName = value; } }
        public Game.GameData.GenericAbilityGameData GenericAbilityData { get { return m_persistentGenericAbility.GenericAbilityData; } set { m_persistentGenericAbility.GenericAbilityData = value; } }
        public Game.GameData.AbilitySource Source { get { return m_persistentGenericAbility.Source; } set { m_persistentGenericAbility.Source = value; } }
        protected int m_useCounter { get { return m_persistentGenericAbility.m_useCounter; } set { m_persistentGenericAbility.m_useCounter = value; } }
        /// <summary>Does this ability consume resources on each usage or not. Mostly used for trap abilities. Is set to false to turn off cost consumption.</summary>
        public bool IsFree { get { return m_persistentGenericAbility.IsFree; } set { m_persistentGenericAbility.IsFree = value; } } // set to false to turn off cost consumption (mostly used for trap abilities)
        private bool m_needsGrimoire { get { return m_persistentGenericAbility.m_needsGrimoire; } set { m_persistentGenericAbility.m_needsGrimoire = value; } }
        protected float m_perEncounterResetTimer { get { return m_persistentGenericAbility.m_perEncounterResetTimer; } set { m_persistentGenericAbility.m_perEncounterResetTimer = value; } }
        private bool m_isVisibleOnUI { get { return m_persistentGenericAbility.m_isVisibleOnUI; } set { m_persistentGenericAbility.m_isVisibleOnUI = value; } }
        protected List<AbilityMod> AbilityMods { get { return m_persistentGenericAbility.AbilityMods; } set { m_persistentGenericAbility.AbilityMods = value; } }
        protected bool AreStatusEffectsApplied { get { return m_persistentGenericAbility.AreStatusEffectsApplied; } set { m_persistentGenericAbility.AreStatusEffectsApplied = value; } }
        private float m_cooldownTimer { get { return m_persistentGenericAbility.m_cooldownTimer; } set { m_persistentGenericAbility.m_cooldownTimer = value; } }
        private float m_cooldownDuration { get { return m_persistentGenericAbility.m_cooldownDuration; } set { m_persistentGenericAbility.m_cooldownDuration = value; } }
        private System.Guid m_serializedOrigin { get { return m_persistentGenericAbility.m_serializedOrigin; } set { m_persistentGenericAbility.m_serializedOrigin = value; } }
        public int m_characterLevelAdded { get { return m_persistentGenericAbility.m_characterLevelAdded; } set { m_persistentGenericAbility.m_characterLevelAdded = value; } }
        /// <exclude />
        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
            PersistentUtils.WriteBool(writer, m_persistentGenericAbility.Active);
            PersistentUtils.WriteString(writer, m_persistentGenericAbility.OverrideName);
            if (m_persistentGenericAbility.GenericAbilityData != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentGenericAbility.GenericAbilityData.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, System.Guid.Empty);
            }
            PersistentUtils.WriteEnum(writer, m_persistentGenericAbility.Source);
            PersistentUtils.WriteInt(writer, m_persistentGenericAbility.m_useCounter);
            PersistentUtils.WriteBool(writer, m_persistentGenericAbility.IsFree);
            PersistentUtils.WriteBool(writer, m_persistentGenericAbility.m_needsGrimoire);
            PersistentUtils.WriteFloat(writer, m_persistentGenericAbility.m_perEncounterResetTimer);
            PersistentUtils.WriteBool(writer, m_persistentGenericAbility.m_isVisibleOnUI);
            PersistentUtils.WriteInt(writer, m_persistentGenericAbility.AbilityMods.Count);
            for (int i = 0; i < m_persistentGenericAbility.AbilityMods.Count; i++)
            {
                PersistentUtils.WriteInt(writer, m_persistentGenericAbility.AbilityMods[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, m_persistentGenericAbility.AbilityMods[i].GetTypeID());
                m_persistentGenericAbility.AbilityMods[i].PreSave();
                m_persistentGenericAbility.AbilityMods[i].Save(writer);
            }
            PersistentUtils.WriteBool(writer, m_persistentGenericAbility.AreStatusEffectsApplied);
            PersistentUtils.WriteFloat(writer, m_persistentGenericAbility.m_cooldownTimer);
            PersistentUtils.WriteFloat(writer, m_persistentGenericAbility.m_cooldownDuration);
            PersistentUtils.WriteGuid(writer, m_persistentGenericAbility.m_serializedOrigin);
            PersistentUtils.WriteInt(writer, m_persistentGenericAbility.m_characterLevelAdded);

        }
        /// <exclude />
        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
            PersistentUtils.WriteJsonBool(writer, "Active", m_persistentGenericAbility.Active);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonString(writer, "OverrideName", m_persistentGenericAbility.OverrideName);
            PersistentUtils.WriteJsonComma(writer);
            if (m_persistentGenericAbility.GenericAbilityData != null)
            {
                PersistentUtils.WriteJsonGuid(writer, "GenericAbilityData", m_persistentGenericAbility.GenericAbilityData.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, "GenericAbilityData", System.Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonEnum(writer, "Source", m_persistentGenericAbility.Source);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_useCounter", m_persistentGenericAbility.m_useCounter);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "IsFree", m_persistentGenericAbility.IsFree);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "m_needsGrimoire", m_persistentGenericAbility.m_needsGrimoire);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonFloat(writer, "m_perEncounterResetTimer", m_persistentGenericAbility.m_perEncounterResetTimer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "m_isVisibleOnUI", m_persistentGenericAbility.m_isVisibleOnUI);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "AbilityMods");
            for (int i = 0; i < m_persistentGenericAbility.AbilityMods.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentGenericAbility.AbilityMods[i].PreSave();
                m_persistentGenericAbility.AbilityMods[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "AreStatusEffectsApplied", m_persistentGenericAbility.AreStatusEffectsApplied);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonFloat(writer, "m_cooldownTimer", m_persistentGenericAbility.m_cooldownTimer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonFloat(writer, "m_cooldownDuration", m_persistentGenericAbility.m_cooldownDuration);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonGuid(writer, "m_serializedOrigin", m_persistentGenericAbility.m_serializedOrigin);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_characterLevelAdded", m_persistentGenericAbility.m_characterLevelAdded);

        }
        /// <exclude />
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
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
                    throw new Exception("Invalid version number " + version + " passed into GenericAbility.");
            }
        }                                

        /// <exclude />
        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
        }

        private void LoadVersion3(BinaryReader reader)
        {
            int modVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, modVersion);
            m_persistentGenericAbility.Active = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.OverrideName = PersistentUtils.ReadString(reader);
            m_persistentGenericAbility.GenericAbilityData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as Game.GameData.GenericAbilityGameData;
            if (m_persistentGenericAbility.GenericAbilityData == null)
            {
                m_persistentGenericAbility.GenericAbilityData = Game.GameData.GenericAbilityGameData.Empty;
            }
            m_persistentGenericAbility.Source = (Game.GameData.AbilitySource)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.AbilitySource));
            m_persistentGenericAbility.m_useCounter = PersistentUtils.ReadInt(reader);
            m_persistentGenericAbility.IsFree = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.m_needsGrimoire = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.m_perEncounterResetTimer = PersistentUtils.ReadFloat(reader);
            m_persistentGenericAbility.m_isVisibleOnUI = PersistentUtils.ReadBool(reader);
            AbilityMods.Clear();
            int modsCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < modsCount; i++)
            {
                int modVers = PersistentUtils.ReadInt(reader);
                System.Guid typeId = PersistentUtils.ReadGuid(reader);
                System.Type t = SaveLoadManager.GetObjectTypeForIPersistentGuid(typeId);
                var am = Activator.CreateInstance(t) as AbilityMod;
                am.Load(reader, modVers);
                m_persistentGenericAbility.AbilityMods.Add(am);
            }
            m_persistentGenericAbility.AreStatusEffectsApplied = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.m_cooldownTimer = PersistentUtils.ReadFloat(reader);
            m_persistentGenericAbility.m_cooldownDuration = PersistentUtils.ReadFloat(reader);
            m_persistentGenericAbility.m_serializedOrigin = PersistentUtils.ReadGuid(reader);
            m_persistentGenericAbility.m_characterLevelAdded = PersistentUtils.ReadInt(reader);
        }

        private void LoadVersion2(BinaryReader reader)
        {
            int modVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, modVersion);
            m_persistentGenericAbility.Active = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.OverrideName = PersistentUtils.ReadString(reader);
            m_persistentGenericAbility.GenericAbilityData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as Game.GameData.GenericAbilityGameData;
            if (m_persistentGenericAbility.GenericAbilityData == null)
            {
                m_persistentGenericAbility.GenericAbilityData = Game.GameData.GenericAbilityGameData.Empty;
            }
            m_persistentGenericAbility.Source = (Game.GameData.AbilitySource)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.AbilitySource));
            m_persistentGenericAbility.m_useCounter = PersistentUtils.ReadInt(reader);
            m_persistentGenericAbility.IsFree = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.m_needsGrimoire = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.m_perEncounterResetTimer = PersistentUtils.ReadFloat(reader);
            m_persistentGenericAbility.m_isVisibleOnUI = PersistentUtils.ReadBool(reader);
            AbilityMods.Clear();
            int modsCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < modsCount; i++)
            {
                int modVers = PersistentUtils.ReadInt(reader);
                System.Guid typeId = PersistentUtils.ReadGuid(reader);
                System.Type t = SaveLoadManager.GetObjectTypeForIPersistentGuid(typeId);
                var am = Activator.CreateInstance(t) as AbilityMod;
                am.Load(reader, modVers);
                m_persistentGenericAbility.AbilityMods.Add(am);
            }
            m_persistentGenericAbility.AreStatusEffectsApplied = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.m_cooldownTimer = PersistentUtils.ReadFloat(reader);
            m_persistentGenericAbility.m_cooldownDuration = PersistentUtils.ReadFloat(reader);
            m_persistentGenericAbility.m_serializedOrigin = PersistentUtils.ReadGuid(reader);
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int modVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, modVersion);
            m_persistentGenericAbility.Active = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.OverrideName = PersistentUtils.ReadString(reader);
            m_persistentGenericAbility.GenericAbilityData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as Game.GameData.GenericAbilityGameData;
            if (m_persistentGenericAbility.GenericAbilityData == null)
            {
                m_persistentGenericAbility.GenericAbilityData = Game.GameData.GenericAbilityGameData.Empty;
            }
            m_persistentGenericAbility.Source = (Game.GameData.AbilitySource)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.AbilitySource));
            m_persistentGenericAbility.m_useCounter = PersistentUtils.ReadInt(reader);
            m_persistentGenericAbility.IsFree = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.m_needsGrimoire = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.m_perEncounterResetTimer = PersistentUtils.ReadFloat(reader);
            m_persistentGenericAbility.m_isVisibleOnUI = PersistentUtils.ReadBool(reader);
            AbilityMods.Clear();
            int modsCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < modsCount; i++)
            {
                int modVers = PersistentUtils.ReadInt(reader);
                System.Guid typeId = PersistentUtils.ReadGuid(reader);
                System.Type t = SaveLoadManager.GetObjectTypeForIPersistentGuid(typeId);
                var am = Activator.CreateInstance(t) as AbilityMod;
                am.Load(reader, modVers);
                m_persistentGenericAbility.AbilityMods.Add(am);
            }
            m_persistentGenericAbility.AreStatusEffectsApplied = PersistentUtils.ReadBool(reader);
            m_persistentGenericAbility.m_cooldownTimer = PersistentUtils.ReadFloat(reader);
            m_persistentGenericAbility.m_cooldownDuration = PersistentUtils.ReadFloat(reader);
        }

        /// <exclude />
        public GameDataObject GetGameData()
        {
            return GenericAbilityData;
        }


        /// <summary>Adds a delta to a cooldown timer position. If the maximum is infinite the delta is simply added, otherwise
        /// the remaining duration is reduced by the delta.</summary>
        /// <param name="current">Current timer position.</param>
        /// <param name="max">Maximum timer value.</param>
        /// <param name="delta">Amount of time in seconds to add.</param>
        /// <returns>New timer position.</returns>
        public static float AddDuration(float current, float max, float delta)
        {
            if (float.IsPositiveInfinity(max))
            {
                return current + delta;
            }
            else
            {
                current = max - current; // Convert from timer's position to duration in seconds.
                current = DeductDuration(current, delta);
                return max - current; // Convert from duration to the timer's new position.
            }
        }
        /// <summary>Adjusts a cooldown timer converted to numeric form down by a given delta.</summary>
        public static float DeductDuration(float current, float delta)
        {
            current -= delta;
            if (TacticalModeManager.IsInTacticalCombat() && (delta == TacticalModeManager.EffectTimePerRound) && (current < TacticalModeManager.EffectTimePerRound))
            {
                return 0f;
            }
            return Mathf.Max(0f, current);
        }

        /// <exclude />
        public String DebugName { get { return GenericAbilityData.DebugName; } }
        /// <exclude />
        public Game.GameData.AbilityAudioEventListGameData AudioEventList { get { return GenericAbilityData.AudioEventList; } }
        /// <exclude />
        public static string Name(GenericAbility abil)
        {
            return IDisplayNameUtilities.GetName(abil);
        }

        /// <exclude />
        public override String ToString() { return DebugName; }

        /// <summary>
        /// Is this ability passive, and does it trigger automatically when its requirements are met? For example, an ability that triggers when enemies are within some range would be passive.
        /// </summary>
        public virtual bool TriggeredAutomatically { get { return false; } }
        /// <summary>
        /// The attack that caused this ability to activate (or null if the ability generated its own attack or was activated by some means other than an attack).
        /// </summary>
        public AttackBase TriggeringAttack
        {
            get { return m_triggeringAttack; }
            set { m_triggeringAttack = value; }
        }

        /// <exclude />
        public bool Empowered { get; set; }

        /// <exclude />
        public Equippable EquippableOrigin
        {
            get { return this.Origin as Equippable; }
        }
        /// <exclude />
        public Consumable ConsumableOrigin
        {
            get { return this.Origin as Consumable; }
        }

        /// <summary>
        /// The type of vocalization for this ability. This is set in the ability data.
        /// </summary>
        public virtual Game.GameData.ChatterAbilityVocalization Vocalization
        {
            get { return GenericAbilityData.Vocalization; }
        }

        /// <summary>Get the power level of this ability. This is the power level of the caster
        /// combined with the level at which the ability was granted. A level of 1 means
        /// this ability is at its base state.</summary>
        public int GetCasterPowerLevel(bool overrideEmpowered = false)
        {
            return GetPowerLevel(Owner, overrideEmpowered);
        }
        /// <summary>Get the power level of this ability as if the specified GameObject was casting
        /// it. If the provided gameobject is null, returns level 1.</summary>
        /// <param name="owner">The GameObject owner.</param>
        /// <param name="overrideEmpowered">Set to true to always consider this empowered abilities empowered. This can be used for UI calculations.</param>
        public int GetPowerLevel(UnityEngine.GameObject owner, bool overrideEmpowered = false, float shapeAdjust = 1f)
        {
            if (owner != null)
            {
                CharacterStats stats = owner.GetComponent<CharacterStats>();
                if(stats != null)
                {
                    // We need to check if this ability is empowered for the purposes of calculating the level.
                    return stats.GetRelatedPowerLevel(this, (this.Empowered) ? true : overrideEmpowered, shapeAdjust);
                }
                // Not a creature, so we check if we are a trap.
                Trap trap = owner.GetComponent<Trap>();
                if(trap != null)
                {
                    return trap.Level;
                }
            }
            return 1; // default to level 1 ability.
        }

        #region IStatusEffectOrigin
        /// <exclude />
        public IStatusEffectOrigin GetOrigin() { return this.Origin; }
        /// <exclude />
        public UnityEngine.GameObject GetStatusEffectOriginGameObjectOwner() { return this.Owner; }
        /// <summary>Status effect's actual duration will be the value returned from this method, or, if
        /// that value is zero, then the StatusEffectGameData.Duration value.</summary>
        public virtual float GetStatusEffectDurationOverride() { return this.GenericAbilityData.DurationOverride; } // An ability can look at its parameter overrides and change an effect's duration
        /// <exclude />
        public virtual void OnEffectClear(StatusEffectInstance statusEffect) { } // An ability is informed that one of its status effects is being cleared
        #endregion IStatusEffectOrigin

        #region KeywordProperties
        /// <exclude />
        public bool HasKeyword(KeywordGameData keyword)
        {
            return GenericAbilityData.Keywords.Contains(keyword);
        }
        /// <exclude />
        public IEnumerable<KeywordGameData> GetKeywords()
        {
            return GenericAbilityData.Keywords;
        }
        /// <exclude />
        public bool HasAdditionalStatusEffectKeyword(KeywordGameData keyword)
        {
            return this.GenericAbilityData.StatusEffectKeywords.Contains(keyword);
        }
        /// <exclude />
        public IEnumerable<KeywordGameData> GetAdditionalStatusEffectKeywords()
        {
            return this.GenericAbilityData.StatusEffectKeywords;
        }
        /// <exclude />
        public FormattableTarget GetSelfTarget() { return GenericAbilityData.GetSelfTarget(); }
        #endregion KeywordProperties

        /// <summary>
        /// Is true if the ability effect was triggered during the frame, but after all attack effects on this frame were applied.
        /// </summary>
        public bool EffectTriggeredThisFrame { get; set; }
        /// <summary>
        /// Is true if the ability effect was ended during the frame, but after all attack effects on this frame were unapplied.
        /// </summary>
        public bool EffectUntriggeredThisFrame { get; set; }
        /// <exclude />
        public bool IsActive { get { return Active; } }  //this is readonly for the world externally - if you want to activate/deactivate abilities, do it through the character's interface
        /// <summary>
        /// This is the status effect with this ability as the origin that is granting the ability.
        ///  It must be reset when the effect is no longer granting the ability.
        ///  It can be null even after the statuseffect removed the ability, since you can gain abilities as talents!
        /// </summary>
        public Game.StatusEffectInstance StatusEffectGrantingAbility
        {
            get { return m_statusEffectGrantingAbility; }
            set { m_statusEffectGrantingAbility = value; }
        }
        [NonSerialized] private Game.StatusEffectInstance m_statusEffectGrantingAbility;
        /// <exclude />
        public GameObject Owner
        {
            get { return m_owner; }
            set
            {
                if (m_owner == value)
                {
                    return;
                }

                DetachEvents();
                m_owner = value;

                CacheComponents();

                if (GameState.InCombat)
                {
                    this.HandleOnCombatStart();
                }
                else
                {
                    this.HandleOnCombatEnd();
                }

                UpdateWhyNotReadyFromStatusEffects();

                if (!UsePrimaryOrFullAttack && Attack != null)
                {
                    Attack.Owner = value;
                }
            }
        }
        private GameObject m_owner;

        public CharacterStats OwnerStats
        {
            get;
            private set;
        }
        public Health OwnerHealth
        {
            get;
            private set;
        }
        public Mover OwnerMover
        {
            get;
            private set;
        }
        public PartyMember OwnerPartyMember
        {
            get;
            private set;
        }
        public AIController OwnerAI
        {
            get;
            private set;
        }

        private bool m_hideActivateEffects;

        /// <exclude />
        public bool RespectGrimoireCooldown { get { return AbilityClass.UsesGrimoires && m_needsGrimoire; } set { m_needsGrimoire = value; } } 
        /// <exclude />
        public bool UsesResources { get { return !IsFree && OwnerStats != null && !OwnerStats.IgnoreResources; } }
        /// <exclude />
        public bool UsesLongTermResource
        {
            get 
            { 
                return 
                    GenericAbilityData.UsageType == CooldownType.Charged
                    || GenericAbilityData.UsageType == CooldownType.PerRest
                    || (GenericAbilityData.UsageType == CooldownType.ClassPowerPool && GlobalGameSettingsGameData.Instance.GetPowerPoolUsageType() != ConsumableUsageType.PerEncounter)
                    || (GenericAbilityData.UsageType == CooldownType.Spell && GlobalGameSettingsGameData.Instance.GetSpellUsageType() != ConsumableUsageType.PerEncounter);
            }
        }
        /// <exclude />
        public bool IsSpell { get { return GenericAbilityData.IsSpell; } }
        /// <exclude />
        public bool IsCooldownUsageType { get { return GenericAbilityData.UsageType == CooldownType.Charged || GenericAbilityData.UsageType == CooldownType.PerEncounter || GenericAbilityData.UsageType == CooldownType.PerRest; } }

        /// <summary>The level granted by the character's class (if any).</summary>
        public int AbilityLevel { get { return GenericAbilityData.AbilityLevel; } } 
        /// <summary>The class associated with the ability.</summary>
        public CharacterClassGameData AbilityClass { get { return GenericAbilityData.AbilityClass; } } 
        /// <summary>The usage value of the ability (number of uses or cost, depending on the cooldown type).</summary>
        public int UsageValue { get { return GenericAbilityData.GetUsageValue(this, Owner); } }
        /// <summary>
        /// Some abilities, such as the armor features, are casted directly but use their equipment's
        /// attacks as part of the ability cast. In these cases, this returns true, and the ability
        /// is triggered with the primary attack of the owner's equipment.
        /// </summary>
        public virtual bool UsePrimaryOrFullAttack { get { return false; } }
        /// <exclude />
        public virtual AttackBase Attack
        {
            get
            {
                if (m_attack == null && !Onyx.DataObject.IsNullOrEmpty(GenericAbilityData.Attack))
                {
                    m_attack = AttackManager.AllocateAttack(GenericAbilityData.Attack, Owner);
                    if (m_attack != null)
                    {
                        m_attack.Origin = this;
                    }
                }

                return m_attack;
            }
        }
        /// <exclude />
        public virtual AttackBase SecondaryAttack { get { return null; } }
        /// <exclude />
        public TacticalActionType ActionType
        {
            get { return (Attack != null) ? Attack.GetTacticalActionType() : TacticalActionType.Free; }
        }
        /// <exclude />
        public float IngestibleDurationMultiplier
        {
            get { return ConsumableOrigin != null && ConsumableOrigin.IsFoodDrugOrPotion ? OwnerStats.StatSurvivalDurationMultiplier : 1f;  }
        }

        /// <exclude />
        ~GenericAbility()
        {
            if (AbilityAudioManager.Instance != null)
            {
                AbilityAudioManager.Instance.UnloadData(this);
            }
        }

        /// <exclude />
        public void CacheComponents()
        {
            if (m_owner == null)
            {
                this.OwnerStats = null;
                this.OwnerHealth = null;
                this.OwnerPartyMember = null;
                this.OwnerMover = null;
                this.OwnerAI = null;
            }
            else
            {
                this.OwnerStats = m_owner.GetComponent<CharacterStats>();
                this.OwnerHealth = m_owner.GetComponent<Health>();
                this.OwnerPartyMember = m_owner.GetComponent<PartyMember>();
                this.OwnerMover = m_owner.GetComponent<Mover>();
                this.OwnerAI = m_owner.GetComponent<AIController>();
            }
        }

        /// <summary>Hook for derived classes to set up default values of the ability.</summary>
        public virtual void InitializeDefaultValues() { }

        /// <exclude />
        public void Initialize()
        {
            if (m_initialized)
            {
                return;
            }
            m_initialized = true;
            this.InitializeImpl();
        }

        /// <exclude />
        protected virtual void InitializeImpl()
        {
            // if we have an attack, we need to set up duration override on it.
            if (Attack != null)
            {
                Attack.SetAbilityParamOverrides(GenericAbilityData.DurationOverride);
            }

            if (AbilityAudioManager.Instance != null)
            {
                AbilityAudioManager.Instance.LoadData(this);
            }
        }

        /// <exclude />
        public override void PreSave()
        {
            base.PreSave();
            m_serializedOrigin = Origin == null ? System.Guid.Empty : Origin.GetUniqueID();
        }

        /// <exclude />
        public override void PostLoad()
        {
            base.PostLoad();
            Origin = StatusEffectManager.GetEffectOriginByGuid(m_serializedOrigin);
            // if we loaded from a version before origin requirements, fix the source.
            if(Source == AbilitySource.Native && GenericAbilityData.GrantedViaScript)
            {
                Source = AbilitySource.Script;
            }
            Initialize();
            if (Active)
            {
                HookupEvents();
            }
        }

        /// <summary>
        /// Does this ability alter its attributes based on the power level of the caster (e.g. does the range increase as the caster gets higher in level)
        ///</summary>
        public bool HasLevelScaling
        {
            get
            {
                //All caster levels currently support progression
                return true;
            }
        }

        /// <summary>
        /// Takes the provided AdjustedValue and applies the adjustments from this specific ability determined from
        ///  the classes that have been modified (via leveling data) and possibly the equipment being used/not used (separate from "owner").
        /// </summary>
        /// <param name="baseValue">Base damage that should be adjusted</param>
        /// <param name="owner">Game object that owns/uses the ability (needed for equipment accurate power level)</param>
        /// <param name="empowered">Is the ability empowered (so that it may break individual power level rules)</param>
        /// <param name="shapeAdjust">Used by aoe attacks to affect the base damage</param>
        /// <param name="breakdown">Stat breakdown if the call requests it.</param>
        /// <returns>The adjusted damage value.</returns>
        public AdjustedValue AdjustDamage(AdjustedValue baseValue, GameObject owner, bool empowered, float shapeAdjust, StatBreakdown breakdown = null)
        {
            return GenericAbilityData.AdjustDamage(baseValue, GetPowerLevel(owner, empowered, shapeAdjust), breakdown);
        }

        /// <summary>
        /// Takes the provided AdjustedValue and applies the adjustments from this specific ability determined from
        ///  the classes that have been modified (via leveling data) and possibly the equipment being used/not used (separate from "owner").
        /// </summary>
        /// <param name="baseValue">Base duration that should be adjusted</param>
        /// <param name="owner">Game object that owns/uses the ability (needed for equipment accurate power level)</param>
        /// <param name="empowered">Is the ability empowered (so that it may break individual power level rules)</param>
        /// <param name="shapeAdjust">Used by aoe attacks to affect the base duration</param>
        /// <param name="breakdown">Stat breakdown if the call requests it.</param>
        /// <returns>The adjusted duration value.</returns>
        public AdjustedValue AdjustDuration(AdjustedValue baseValue, GameObject owner, bool empowered, float shapeAdjust, StatBreakdown breakdown = null)
        {
            return GenericAbilityData.AdjustDuration(baseValue, GetPowerLevel(owner, empowered, shapeAdjust), breakdown);
        }

        /// <summary>
        /// Takes the provided AdjustedValue and applies the adjustments from this specific ability determined from
        ///  the classes that have been modified (via leveling data) and possibly the equipment being used/not used (separate from "owner").
        /// </summary>
        /// <param name="baseValue">Base value that should be modified.</param>
        /// <param name="breakdown">Stat breakdown if the call requests it.</param>
        /// <returns>Adjusted value.</returns>
        public AdjustedValue AdjustBounceCount(AdjustedValue baseValue, GameObject owner, bool empowered, float shapeAdjust, StatBreakdown breakdown = null)
        {
            return GenericAbilityData.AdjustBounceCount(baseValue, GetPowerLevel(owner, empowered, shapeAdjust), breakdown);
        }

        /// <summary>
        /// Takes the provided AdjustedValue and applies the adjustments from this specific ability determined from
        ///  the classes that have been modified (via leveling data) and possibly the equipment being used/not used (separate from "owner").
        /// </summary>
        /// <param name="baseValue">Base value that should be modified.</param>
        /// <param name="owner">Owner of the ability</param>
        /// <param name="empowered">Is the ability empowered</param>
        /// <param name="shapeAdjust">Used by aoe attacks to affect the base value</param>
        /// <param name="breakdown">Stat breakdown if the call requests it.</param>
        /// <returns>The adjusted count value.</returns>
        public AdjustedValue AdjustProjectileCount(AdjustedValue baseValue, GameObject owner, bool empowered, float shapeAdjust, StatBreakdown breakdown = null)
        {
            return GenericAbilityData.AdjustProjectileCount(baseValue, GetPowerLevel(owner, empowered, shapeAdjust), breakdown);
        }

        /// <summary>
        /// Takes the provided AdjustedValue and applies the accuracy adjustments from this specific ability determined from
        /// the classes that have been modified (via leveling data) and possibly the equipment being used/not used (separate from "owner").
        /// </summary>
        /// <param name="value">Base accuracy value.</param>
        /// <param name="breakdown">Stat breakdown if the call requests it.</param>
        /// <returns>The adjusted accuracy value.</returns>
        public virtual AdjustedValue AdjustAccuracy(AdjustedValue value, GameObject owner, bool empowered, float shapeAdjust, StatBreakdown breakdown = null)
        {
            value.Add(StatBreakdown.AddAdditiveBonus(breakdown, AbilitySettingsGameData.Instance.AbilityBaseAccuracyPerAbilityLevel * Mathf.Max(0, AbilityLevel - 1), StringTableType.Gui, 3129));
            value = GenericAbilityData.AdjustAccuracy(value, GetPowerLevel(owner, empowered, shapeAdjust), breakdown);
            return value;
        }

        /// <summary>
        /// Takes the provided AdjustedValue and applies the adjustments from this specific ability determined from
        ///  the classes that have been modified (via leveling data) and possibly the equipment being used/not used (separate from "owner").
        /// </summary>
        /// <param name="value">Base penetration value that should be modified.</param>
        /// <param name="breakdown">Stat breakdown if the call requests it.</param>
        /// <returns>The adjusted penetration value.</returns>
        public virtual AdjustedValue AdjustPenetration(AdjustedValue value, GameObject owner, bool empowered, float shapeAdjust, StatBreakdown breakdown = null)
        {
            value.Add(StatBreakdown.AddAdditiveBonus(breakdown, AbilitySettingsGameData.Instance.AbilityBasePenetrationPerAbilityLevel * Mathf.Max(0, AbilityLevel - 1), StringTableType.Gui, 3129));
            value = GenericAbilityData.AdjustPenetration(value, GetPowerLevel(owner, empowered, shapeAdjust), breakdown);
            return value;
        }

        /// <exclude />
        protected virtual bool ShouldShowActivation { get { return !GenericAbilityData.HideFromCombatLog && Owner.IsFowVisible(); } }
        /// <summary>
        /// Called to add an activation report to the combat report if appropriate.
        /// Derived classes should override this to add the ability info to the report.
        /// </summary>
        protected virtual void ReportActivation(bool overridePassive)
        {
            if (!ShouldShowActivation)
            {
                return;
            }

            // Don't show passive abilities unless overridePassive is true.
            if (GenericAbilityData.IsPassive && !overridePassive)
            {
                return;
            }

            int template = 124;
            if (this.ConsumableOrigin != null && this.ConsumableOrigin.IsFoodDrugOrPotion)
            {
                template = 1982;
            }
            else if (this.IsSpell)
            {
                template = 125;
            }

            Console.AddMessage(Console.Format(
                GuiStringTable.GetText(template),
                CharacterStatsUtility.NameColored(m_owner),
                IDisplayNameUtilities.GetName(this)), this.Owner, Color.white);
        }
        /// <summary>
        /// Called to add a deactivation report to the combat report if appropriate.
        /// Derived classes should override this to add the ability info to the report.
        /// </summary>
        protected virtual void ReportDeactivation(bool overridePassive)
        {
            if (!ShouldShowActivation)
            {
                return;
            }

            if (GenericAbilityData.IsPassive && !overridePassive)
            {
                return;
            }

            Console.AddMessage(
                Console.Format(
                    GuiStringTable.GetTextWithLinks(130, Gender.Neuter),
                    CharacterStatsUtility.NameColored(m_owner),
                    IDisplayNameUtilities.GetName(this)), this.Owner, Color.white);
        }

        /// <summary>
        /// Called by Activate() to tell derived classes to hook up event handlers.
        /// </summary>
        protected virtual void HookupEvents()
        {
            DetachEvents();
            if (this.OwnerStats != null)
            {
                this.OwnerStats.OnActivateAbility += this.HandleStatsOnActivateAbility;
                this.OwnerStats.OnAttackEnter += this.HandleStatsOnAttackEnter;
                this.OwnerStats.OnAttackHitFrame += this.HandleStatsOnAttackHitFrame;
                this.OwnerStats.OnAttackHits += this.HandleStatsOnAttackHits;
                this.OwnerStats.OnApplyPenetrationRatio += this.HandleStatsOnApplyPenetrationRatio;
                this.OwnerStats.OnAttackRollCalculated.Subscribe(this.HandleStatsOnAttackRollCalculated);
                this.OwnerStats.OnPostCalculateDamageTaken += this.HandleStatsOnPostDamageApplied;
                this.OwnerStats.OnPostDamageDealt += this.HandleStatsOnPostDamageDealt;
                this.OwnerStats.OnPreCalculateDamageTaken += this.HandleStatsOnPreDamageApplied;
                this.OwnerStats.OnPreAttackRollCalculated.Subscribe(this.HandleStatsOnPreAttackRollCalculated);
                this.OwnerStats.OnDeactivateAbility += this.HandleStatsOnDeactivate;
                this.OwnerStats.OnPostCalculateDamageDealt += this.HandleStatsOnDamageFinal;
                this.OwnerStats.OnKill += this.HandleStatsOnKill;
            }

            if (this.OwnerHealth)
            {
                this.OwnerHealth.OnDamaged += this.HandleOnDamaged;
                this.OwnerHealth.OnHealed += this.HandleOnHealed;
                this.OwnerHealth.OnDeath += this.HandleOnDeath;
            }
        }
        /// <summary>
        /// Called by Deactivate() to tell derived classes to unhook event handlers.
        /// </summary>
        protected virtual void DetachEvents()
        {
            if (this.OwnerStats != null)
            {
                this.OwnerStats.OnActivateAbility -= this.HandleStatsOnActivateAbility;
                this.OwnerStats.OnAttackEnter -= this.HandleStatsOnAttackEnter;
                this.OwnerStats.OnAttackHitFrame -= this.HandleStatsOnAttackHitFrame;
                this.OwnerStats.OnAttackHits -= this.HandleStatsOnAttackHits;
                this.OwnerStats.OnApplyPenetrationRatio -= this.HandleStatsOnApplyPenetrationRatio;
                Onyx.OnyxEventUtility.UnsubscribeSafe<Action<CharacterStats, CombatEventArgs>>(this.OwnerStats.OnAttackRollCalculated, this.HandleStatsOnAttackRollCalculated);
                this.OwnerStats.OnPostCalculateDamageTaken -= this.HandleStatsOnPostDamageApplied;
                this.OwnerStats.OnPostDamageDealt -= this.HandleStatsOnPostDamageDealt;
                this.OwnerStats.OnPreCalculateDamageTaken -= this.HandleStatsOnPreDamageApplied;
                Onyx.OnyxEventUtility.UnsubscribeSafe<Action<CombatEventArgs>>(this.OwnerStats.OnPreAttackRollCalculated, this.HandleStatsOnPreAttackRollCalculated);
                this.OwnerStats.OnDeactivateAbility -= this.HandleStatsOnDeactivate;
                this.OwnerStats.OnPostCalculateDamageDealt -= this.HandleStatsOnDamageFinal;
                this.OwnerStats.OnKill -= this.HandleStatsOnKill;
            }

            if (this.OwnerHealth)
            {
                this.OwnerHealth.OnDamaged -= this.HandleOnDamaged;
                this.OwnerHealth.OnHealed -= this.HandleOnHealed;
                this.OwnerHealth.OnDeath -= this.HandleOnDeath;
            }
        }

        // Called to determine if the application prerequisites of the ability are met.
        /// <exclude />
        protected virtual bool CanApply()
        {
            return Prerequisites.PassesPrerequisites(Owner, Owner, Owner, GenericAbilityData.ApplicationPrerequisites, ExceptionMode.Catch);
        }

        /// <exclude />
        public virtual void TriggerFromUi(bool empower)
        {
            if (this.OwnerPartyMember == null)
            {
                this.OwnerPartyMember = Owner.GetComponent<PartyMember>();
            }

            // Passive abilities are a special case and can only be activated directly.
            if (GenericAbilityData.IsPassive && Ready)
            {
                Activate(Owner);
            }
            else if (GenericAbilityData.IsModal)
            {
                OwnerPartyMember.TriggerAbility(this, Attack, empower);
            }
            else if (UsePrimaryOrFullAttack)
            {
                Equipment equip = m_owner.GetComponent<Equipment>();
                if (equip != null)
                {
                    AttackBase primaryAttack = equip.PrimaryAttack;
                    if (primaryAttack != null)
                    {
                        OwnerPartyMember.TriggerAbility(this, primaryAttack, empower);
                    }
                }
            }
            else 
            {
                // Just trigger it "normally".
                OwnerPartyMember.TriggerAbility(this, Attack, empower);
            }
        }

        /// <summary>
        /// A script command should call this.
        /// NOTE: This specific GenericAbility will keep track that this specific triggeringAttack was the one to trigger it
        /// This is useful info to have later on.
        /// </summary>
        /// <param name="target">The GameObject target that triggered this attack.</param>
        /// <param name="triggeredBy">The AttackBase that was triggered by this attack.</param>
        public void CastAutomatically(GameObject target, AttackBase triggeredBy)
        {
            // If there is already a triggering attack on this ability do not override it, ever.
            // This is to make it simple to check for "triggering an attack from another attack effect" that
            // might cause an infinite recursion. See CharacterScripting::CastPlayerAbility
            if (TriggeringAttack != null)
            {
                return;
            }

            try
            {
                TriggeringAttack = triggeredBy;
                this.CastImmediately(target);
            }
            finally
            {
                TriggeringAttack = null;
            }
        }

        /// <summary>
        /// A script command should call this.
        /// NOTE: This specific GenericAbility will keep track that this specific triggeringAttack was the one to trigger it
        /// This is useful info to have later on.
        /// </summary>
        /// <param name="target">The 3D coordinates target of the effect (originating from the ground).</param>
        /// <param name="triggeredBy">The AttackBase that was triggered by this attack.</param>
        public void CastAutomatically(Vector3 target, AttackBase triggeredBy)
        {
            // If there is already a triggering attack on this ability do not override it, ever.
            // This is to make it simple to check for "triggering an attack from another attack effect" that
            // might cause an infinite recursion. See CharacterScripting::CastPlayerAbility
            if (TriggeringAttack != null)
            {
                return;
            }

            try
            {
                TriggeringAttack = triggeredBy;
                this.CastImmediately(target);
            }
            finally
            {
                TriggeringAttack = null;
            }
        }

        /// <summary>
        /// A script command should call this. It uses its attack (if any) to do whatever damage it does,
        /// but does not preview the attack with the targeting circle, does not move the creature to
        /// the target, and generally does not follow the "normal" script for casting an ability.
        /// </summary>
        /// <param name="target">The object target of the effect.</param>
        public virtual void CastImmediately(GameObject target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (Attack != null)
            {
                Attack.ResolveImmediately(target);
            }
            else
            {
                // Kind of a hack, but a useful hook for derived classes that want to do something themselves to invoke some
                // effect, and don't need an "attack" per se to do that.
                HitFrame(target, false);
            }
        }

        /// <summary>
        /// A script command should call this. It uses its attack (if any) to do whatever damage it does,
        /// but does not preview the attack with the targeting circle, does not move the creature to
        /// the target, and generally does not follow the "normal" script for casting an ability.
        /// </summary>
        /// <param name="target">The 3D coordinates target of the effect (originating from the ground).</param>
        public virtual void CastImmediately(Vector3 target)
        {
            if (Attack != null)
            {
                Attack.ResolveImmediately(target);
            }
            else
            {
                // Kind of a hack, but a useful hook for derived classes that want to do something themselves to invoke some
                // effect, and don't need an "attack" per se to do that.
                HitFrame(target, false);
            }
        }

        /// <summary>Called itself when the ability is cast. Would be called by derived classes when their particular property goes off,
        /// e.g. if you have to click on a target to get an effect, that would happen here. Subclasses should also
        /// not call Deactivate from HitFrame, since this method will call that itself  (because of CastAutomatically).</summary>
        /// <param name="target">The targeted object to hit during this effect.</param>
        /// <param name="isFromAttack">True if this hit frame is occurring because an attack this ability is associated with has hit a frame.
        /// False if the ability cast itself automatically, e.g., from CastImmediately</param>
        public void HitFrame(GameObject target, bool isFromAttack, bool hideActivation = false)
        {
            HitFrameImpl();
            HitFrameImpl(target);
            Activate(target, isFromAttack, hideActivation);
            if (!isFromAttack)
            {
                if (ShouldAutoDeactivate == true)
                {       //even cooldown based abilities with a duration should be cleared if cast this way, otherwise the ability stays "active" but things don't "cooldown"
                    Deactivate(false); // deactivate without posting a message because an attack message will already be added.
                }
            }
        }

        /// <summary>
        /// Called when the ability is being cast at a position (either by a hard coded method via CastImmediately/CastAutomatically, or potentially by an animation event).
        /// Individual ability types can derive from HitFrameImpl to provide their "Hit" functionality.
        /// </summary>
        /// <param name="target">The (unrotated) position to hit during this effect (originating from the ground).</param>
        public void HitFrame(Vector3 target, bool isFromAttack, bool hideActivation = false)
        {
            HitFrameImpl();
            HitFrameImpl(target);
            Activate(target, isFromAttack, hideActivation);
            if (!isFromAttack)
            {
                if (ShouldAutoDeactivate == true)
                {       //even cooldown based abilities with a duration should be cleared if cast this way, otherwise the ability stays "active" but things don't "cooldown"
                    Deactivate(false); // deactivate without posting a message because attack message will already be added.
                }
            }
        }

        /// <exclude />
        protected virtual void HitFrameImpl() { }
        /// <exclude />
        protected virtual void HitFrameImpl(GameObject target) { }
        /// <exclude />
        protected virtual void HitFrameImpl(Vector3 target) { }

        /// <summary>
        /// Call this method to apply the ability effects on the character.
        /// </summary>
        public void Activate(GameObject target)
        {
            Activate(target, false, false);
        }
        private void Activate(GameObject target, bool fromHitFrame, bool hideActivation)
        {
            // Already active?
            if(Active == true)
            {
                return;
            }

            // Can we actually cast it? (Check prereqs.)
            if(!CanApply())
            {
                return;
            }

            // Ready the attack with parameters from this ability.
            ReadyAttack();

            // Hook up the appropriate events.
            HookupEvents();

            // Passive abilities when used will resolve their attack immediately, but will not call effect methods (ActivateHelper, ActivateImpl)
            // receiving hit frames from the attack will then call those methods.
            if (target && OverrideEffectApplication == false && IsPassiveOrModal == true && fromHitFrame == false && Attack != null)
            {
                if(Attack.HasForcedTarget)
                {
                    Attack.ResolveImmediately(Attack.ForcedTarget);
                }
                else
                {
                    Attack.ResolveImmediately(target);
                }
                // Return (without actually calling the effect methods) because the attack when it hits frame will call this method again with
                // the isFromAttack parameter true.
                return;
            }

            // Do the actual "logical" work of activating (e.g., toggle on the "Active" flag, consume resources, deactivate other abilities etc.)
            ActivateHelper();
            // Activate the ability's effect for those abilities that derive from this class.
            ActivateImpl();

            // More general GUI and report information usually added when we activate
            if (!m_hideActivateEffects)
            {
                if (this.OwnerStats != null)
                {
                    this.OwnerStats.NotifyActivateAbility(this, target);
                }

                // Audio
                AbilityAudioManager.Instance.PlayActivate(this, Owner, target);
                if (IsPassiveOrModal)
                {
                    AbilityAudioManager.Instance.PlayToggleActivate(this, Owner);
                }

                // Report to the combat log
                if (ShowNormalActivationMessages() && !hideActivation)
                {
                    if ((target && target.transform.position.IsFullyVisible()) || (m_owner && m_owner.transform.position.IsFullyVisible()))
                    {
                        if ((this.OwnerStats) && !this.OwnerStats.GetComponent<Trap>())
                        {
                            ReportActivation(false);
                        }
                    }
                }

                // Visual FX
                FireCasterVisualEffect(AbilityVisualEffectEvent.OnActivate);
                FireTargetVisualEffect(AbilityVisualEffectEvent.OnActivate, target);
            }

            m_hideActivateEffects = false;
        }

        /// <summary>
        /// Call this method to apply the ability effects at a position.
        /// </summary>
        public void Activate(Vector3 target)
        {
            Activate(target, false, false);
        }
        private void Activate(Vector3 target, bool fromHitFrame, bool hideActivation)
        {
            // Already active?
            if (Active == true)
            {
                return;
            }

            // Can we actually cast it? (Check prereqs.)
            if(!CanApply())
            {
                return;
            }

            // Ready the attack with parameters from this ability.
            ReadyAttack();

            // Passive abilities when used will resolve their attack immediately, but will not call effect methods (ActivateHelper, ActivateImpl)
            // receiving hit frames from the attack will then call those methods.
            if (OverrideEffectApplication == false && IsPassiveOrModal == true && fromHitFrame == false && Attack != null)
            {
                Attack.ResolveImmediately(target);
                // Return (without actually calling the effect methods) because the attack when it hits frame will call this method again with
                // the isFromAttack parameter true.
                return;
            }

            // Hook up the appropriate events.
            HookupEvents();
            // Do the actual "logical" work of activating (e.g., toggle on the "Active" flag, consume resources, deactivate other abilities etc.)
            ActivateHelper();
            // Activate the ability's effect for those abilities that derive from this class.
            ActivateImpl();

            // More general GUI and report information usually added when we activate
            if (!m_hideActivateEffects)
            {
                if (this.OwnerStats != null)
                {
                    this.OwnerStats.NotifyActivateAbility(this, target);
                }

                // Audio
                AbilityAudioManager.Instance.PlayActivate(this, Owner, target);
                if (IsPassiveOrModal)
                {
                    AbilityAudioManager.Instance.PlayToggleActivate(this, Owner);
                }

                // Report to the combat log
                if (ShowNormalActivationMessages() && !hideActivation)
                {
                    if (target.IsFullyVisible() || (m_owner != null && m_owner.transform.position.IsFullyVisible()))
                    {
                        ReportActivation(false);
                    }
                }

                // Visual FX
                FireCasterVisualEffect(AbilityVisualEffectEvent.OnActivate);
                FireTargetVisualEffect(AbilityVisualEffectEvent.OnActivate, target);
            }

            m_hideActivateEffects = false;
        }

        /// <exclude />
        protected virtual void ReadyAttack()
        {
            if (Attack != null)
            {
                Attack.Empowered = Empowered;
                Attack.ShapeAdjust = ShapeAdjust;
            }
        }
        /// <exclude />
        protected void ActivateHelper()
        {
            Active = true;
            CheckUniqueSet();
            ApplyMaterialReplacement();
            RemoveInvisibility();
            if (OverrideEffectApplication == false)
            {
                ApplyStatusEffects();
            }
            AIController aicontroller = ComponentUtils.GetComponent<AIController>(Owner);
            // We need to check that the caster is an npc/enemy, not in a cutscene, and this is a hostile action
            if (aicontroller != null && IsPassiveOrModal == false
                && !Onyx.SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(Owner)
                && !Cutscene.CutsceneActive) // Don't pause the game (if pause on spell use is enabled and a cutscene is active)
            {
                GameState.AutoPause(AutoPauseOptions.PauseEvent.SpellCast, Owner, aicontroller.CurrentTarget, this);
            }
            if (Onyx.SingletonBehavior<CombatEventManager>.Instance != null)
            {
                Onyx.SingletonBehavior<CombatEventManager>.Instance.OnSpellCast(Owner);
            }

            if (GenericAbilityData.IsModal)
            {
                DeactivateOtherModal();
                if (!DataObject.IsNullOrEmpty(GenericAbilityData.ModalGroup))
                {
                    if (OwnerStats)
                    {
                        OwnerStats.SetModalRecovery(GenericAbilityData.ModalGroup);
                    }
                }
                else
                {
                    StartCooldown(GlobalGameSettingsGameData.Instance.ModalRecoveryTime);
                }
            }
            ConsumeResources();

            if(Owner && GenericAbilityData.MakeNoise)
            {
                AIController.TriggerNoiseReaction(Owner, Owner.transform.position, GenericAbilityData.NoiseLevel, true);
            }
        }

        // Used by derived classes to do their part of the work, since ActivateHelper puts the logic that should happen in all cases.
        /// <exclude />
        protected virtual void ActivateImpl() { }

        /// <exclude />
        public void Deactivate(bool shouldPostMessage = true)
        {
            Empowered = false;
            ShapeAdjust = 1f;

            if (Active == false)
            {
                return;
            }

            if (OwnerStats == null)
            {
                return;
            }

            DeactivateMaterialReplacement();
            OwnerStats.DeactivateAbility(this);
            Active = false;
            if (GenericAbilityData.IsModal)
            {
                if (!DataObject.IsNullOrEmpty(GenericAbilityData.ModalGroup))
                {
                    if (OwnerStats)
                    {
                        OwnerStats.SetModalRecovery(GenericAbilityData.ModalGroup);
                    }
                }
                else
                {
                    StartCooldown(GlobalGameSettingsGameData.Instance.ModalRecoveryTime);
                }
            }

            DetachEvents();
            DeactivateImpl();

            if (IsPassiveOrModal)
            {
                ClearStatusEffects();
                AbilityAudioManager.Instance.PlayToggleDeactivate(this, Owner);
            }
            if (shouldPostMessage && ShowNormalActivationMessages() && Owner.transform.position.IsFullyVisible())
            {
                ReportDeactivation(false);
            }

            FireCasterVisualEffect(AbilityVisualEffectEvent.OnDeactivate);
            if (Attack != null)
            {
                if (Attack.CurrentTargetStyle == TargetStyle.Object)
                {
                    FireTargetVisualEffect(AbilityVisualEffectEvent.OnDeactivate, Attack.TargetObject);
                }
                else // Ground
                {
                    FireTargetVisualEffect(AbilityVisualEffectEvent.OnDeactivate, Attack.TargetLocation);
                }
            }
        }

        /// <exclude />
        protected virtual void DeactivateImpl() { }
        /// <exclude />
        public virtual void AdjustDamage(DamageInfo damage, StatBreakdown breakdown = null)
        {
            //do nothing
        }
            
        //Start a cooldown on this ability.
        private void StartCooldown(float duration)
        {
            float nDuration = duration;
            m_cooldownDuration = nDuration;
            m_cooldownTimer = nDuration;
        }

        private void CheckUniqueSet()
        {
            if (AbilityUniqueSetType.None == GenericAbilityData.UniqueSet)
            {
                return;
            }

            switch(GenericAbilityData.UniqueSet)
            {
                case AbilityUniqueSetType.Walls:
                    {
                        for (int i = 0; i < Trap.ActiveTraps.Count; i++)
                        {
                            var trap = Trap.ActiveTraps[i];
                            if (trap.Owner == m_owner && trap.IsWallTrap == true)
                            {
                                trap.SetSelfDestruct(0);
                            }
                        }
                    }
                    break;
                case AbilityUniqueSetType.Storms:
                    {
                        var projectiles = Projectile.ActiveProjectiles;
                        for (int i = projectiles.Count - 1; i >= 0; i--)
                        {
                            var proj = projectiles[i];
                            if (!proj)
                            {
                                continue;
                            }

                            if (proj.Owner == m_owner && proj.AbilityOrigin != null && proj.AbilityOrigin.GenericAbilityData.UniqueSet == AbilityUniqueSetType.Storms)
                            {
                                proj.Destroy(false);
                            }
                        }
                    }
                    break;
            }
        }

        /// <exclude />
        public void ActivateOneHitStatusEffects()
        {

        }

        // An ability can overrride this to take over the application of its status effects itself.
        /// <exclude />
        protected virtual bool OverrideEffectApplication { get { return false; } }

        /// <summary>
        /// Applies this ability's status effects to its owner.
        /// </summary>
        /// <exclude />
        protected void ApplyStatusEffects()
        {
            this.AreStatusEffectsApplied = true;
            ApplyStatusEffectsTo(this.Owner);           
        }

        /// <summary>
        ///  Clear status effects granted from ability (not from any of this ability's attack volumes.)
        /// </summary>
        /// <exclude />
        protected void ClearStatusEffects()
        {
            if (!this.OwnerStats || !this.OwnerStats.StatusEffectManager)
            {
                return;
            }

            this.AreStatusEffectsApplied = false;
            this.OwnerStats.StatusEffectManager.ClearStatusEffectsOnAbilityDeactivation(this);
            // ability mods being pulled off should clear their status effects.
            for (int i = 0; i < this.AbilityMods.Count; ++i)
            {
                AbilityMod abilityMod = this.AbilityMods[i];
                if(abilityMod.AbilityModData.Type == AbilityModType.AddAbilityStatusEffects)
                {
                    // clear all status effects due to this mod!
                    this.OwnerStats.StatusEffectManager.ClearStatusEffectsByOrigin(abilityMod);
                }
            }
            
        }

        /// <exclude />
        protected void ApplyStatusEffectsTo(UnityEngine.GameObject target)
        {
            StatusEffectManager statusEffectManager = ComponentUtils.GetComponent<StatusEffectManager>(target);
            if (statusEffectManager != null)
            {
                for (int i = 0; i < GenericAbilityData.StatusEffects.Count; i++)
                {
                    // One-hit-use status effects should only apply to attacks.
                    if( this.Attack != null && 
                        GenericAbilityData.StatusEffects[i].DurationType == Game.GameData.StatusEffectDurationType.OneHitUse )
                    {
                        continue;
                    }

                    statusEffectManager.AddNewEffect(GenericAbilityData.StatusEffects[i], this, this.Empowered, ShapeAdjust);
                }
                for (int i = 0; i < this.AbilityMods.Count; ++i)
                {
                    AbilityMod abilityMod = this.AbilityMods[i];
                    if(abilityMod.AbilityModData.Type == AbilityModType.AddAbilityStatusEffects)
                    {
                        for (int j = 0; j < abilityMod.AbilityModData.StatusEffects.Count; ++j)
                        {
                            // One-hit-use status effects should only apply to attacks.
                            if (this.Attack != null &&
                                abilityMod.AbilityModData.StatusEffects[j].DurationType == Game.GameData.StatusEffectDurationType.OneHitUse)
                            {
                                continue;
                            }

                            statusEffectManager.AddNewEffect(abilityMod.AbilityModData.StatusEffects[j], abilityMod, this.Empowered, ShapeAdjust);
                        }
                    }
                }
            }
        }

        /// <exclude />
        public void ApplyOneHitUseStatusEffects(UnityEngine.GameObject target, bool empowered, float shapeAdjust)
        {
            StatusEffectManager statusEffectManager = ComponentUtils.GetComponent<StatusEffectManager>(target);
            if (statusEffectManager != null)
            {
                for (int i = 0; i < GenericAbilityData.StatusEffects.Count; i++)
                {
                    // Only one-hit-use status effects are applied here.
                    if( GenericAbilityData.StatusEffects[i].DurationType != Game.GameData.StatusEffectDurationType.OneHitUse )
                    {
                        continue;
                    }

                    statusEffectManager.AddNewEffect(GenericAbilityData.StatusEffects[i], this, empowered, shapeAdjust);
                }
                for (int i = 0; i < this.AbilityMods.Count; ++i)
                {
                    AbilityMod abilityMod = this.AbilityMods[i];
                    if(abilityMod.AbilityModData.Type == AbilityModType.AddAbilityStatusEffects)
                    {
                        for (int j = 0; j < abilityMod.AbilityModData.StatusEffects.Count; ++j)
                        {
                            // Only one-hit-use status effects are applied here.
                            if (abilityMod.AbilityModData.StatusEffects[j].DurationType != Game.GameData.StatusEffectDurationType.OneHitUse)
                            {
                                continue;
                            }

                            statusEffectManager.AddNewEffect(abilityMod.AbilityModData.StatusEffects[j], abilityMod, empowered, shapeAdjust);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the status effects originating from this ability from the given target.
        /// </summary>
        /// <exclude />
        protected void ClearStatusEffectsFrom(UnityEngine.GameObject target)
        {
            StatusEffectManager statusEffectManager = ComponentUtils.GetComponent<StatusEffectManager>(target);
            if (statusEffectManager != null)
            {
                statusEffectManager.ClearStatusEffectsByOrigin(this);
           }
        }

        /// <exclude />
        protected void ApplyMaterialReplacement()
        {
            if (Owner && !Onyx.DataObject.IsNullOrEmpty(GenericAbilityData.SelfMaterialReplacement))
            {
                this.GenericAbilityData.SelfMaterialReplacement.Replace(Owner);
            }
        }

        /// <exclude />
        public void DeactivateMaterialReplacement()
        {
            if (Owner && !Onyx.DataObject.IsNullOrEmpty(GenericAbilityData.SelfMaterialReplacement))
            {
                this.GenericAbilityData.SelfMaterialReplacement.Restore(Owner);
            }
        }

        /// <exclude />
        public void FireCasterVisualEffect(AbilityVisualEffectEvent effectEvent)
        {
            for (int i = 0; i < GenericAbilityData.VisualEffects.Length; ++i)
            {
                GenericAbilityVisualEffect vfxData = GenericAbilityData.VisualEffects[i];
                if (vfxData.AttachObject == EffectAttachObject.Caster && vfxData.Event == effectEvent)
                {
                    UnityEngine.GameObject primary = Owner;
                    UnityEngine.GameObject secondary = null;
                    if (this.EquippableOrigin != null && this.EquippableOrigin.ItemRenderer != null)
                    {
                        secondary = primary;
                        primary = this.EquippableOrigin.ItemRenderer.gameObject;
                    }
                    FireVisualEffect(vfxData, primary, secondary);
                }
            }
        }

        /// <summary>
        /// Apply effect with target being an object.
        /// </summary>
        public void FireTargetVisualEffect(AbilityVisualEffectEvent effectEvent, UnityEngine.GameObject target)
        {
            //nothing to do if we can't handle effect
            if (effectEvent == AbilityVisualEffectEvent.None)
            {
                return;
            }

            for (int i = 0; i < GenericAbilityData.VisualEffects.Length; ++i)
            {
                GenericAbilityVisualEffect vfxData = GenericAbilityData.VisualEffects[i];
                if (vfxData.AttachObject == EffectAttachObject.Target && vfxData.Event == effectEvent)
                {
                    FireVisualEffect(vfxData, target, null);
                }
            }
        }
        /// <summary>
        /// Apply effect with target being an ground location.
        /// </summary>
        protected void FireTargetVisualEffect(AbilityVisualEffectEvent effectEvent, UnityEngine.Vector3 target)
        {
            //nothing to do if we can't handle effect
            if (effectEvent == AbilityVisualEffectEvent.None)
            {
                return;
            }

            for (int i = 0; i < GenericAbilityData.VisualEffects.Length; ++i)
            {
                GenericAbilityVisualEffect vfxData = GenericAbilityData.VisualEffects[i];
                if (vfxData.AttachObject == EffectAttachObject.Target && vfxData.Event == effectEvent && vfxData.AttachPoint == EffectAttachType.Ground )
                {
                    FireGroundOnlyVisualEffect(vfxData, target);
                }
            }
        }
        private void FireVisualEffect(GenericAbilityVisualEffect effectData, UnityEngine.GameObject primaryMapObj, UnityEngine.GameObject secondaryMapObj)
        {
            if (primaryMapObj == null)
            {
                Debug.LogError("No map object provided.");
                return;
            }

            GameUtilities.FireVisualEffect(effectData.VisualEffect, effectData.AttachPoint, effectData.AttachMode, this, primaryMapObj.transform.position, 1f, primaryMapObj.transform.rotation, primaryMapObj, secondaryMapObj, effectData.MeshType, false);
        }
        private void FireGroundOnlyVisualEffect(GenericAbilityVisualEffect effectData, UnityEngine.Vector3 position)
        {
            GameUtilities.FireVisualEffect(effectData.VisualEffect, effectData.AttachPoint, effectData.AttachMode, this, position, 1f, UnityEngine.Quaternion.identity, null, null, EffectMeshType.None, false);
        }

        /// <summary>
        /// Deactivates all other (active) modal abilities in same group. If onlyUi is true, nothing is deactivated.
        /// </summary>
        public void DeactivateOtherModal(bool onlyUi = false)
        {
            if (DataObject.IsNullOrEmpty(GenericAbilityData.ModalGroup))
            {
                return;
            }

            if (OwnerStats == null)
            {
                return;
            }

            foreach (GenericAbility abil in OwnerStats.AbilityList.Abilities)
            {
                if (abil != this && abil.GenericAbilityData.ModalGroup.Equals(GenericAbilityData.ModalGroup) && !onlyUi)
                {
                    abil.Deactivate();
                }
            }
        }

        /// <exclude />
        public void HideActivateEffects()
        {
            m_hideActivateEffects = true;
        }

        /// <exclude />
        public virtual void OnTimeElapsed(Onyx.TimeType timeType, float seconds)
        {
            if (timeType == Onyx.TimeType.EffectTime)
            {
                if (m_cooldownTimer > 0f)
                {
                    m_cooldownTimer = DeductDuration(m_cooldownTimer, seconds);
                }
            }
        }

        /// <summary>
        /// Per-frame update: resets per-encounter uses after combat, handles deactivation conditions and activates passive abilities.
        /// </summary>
        /// <exclude />
        public void Update()
        {
            if (GenericAbilityData.UsageType == CooldownType.PerEncounter && !GameState.InCombat && m_perEncounterResetTimer > 0f)
            {
                // If we're in an attack intro state, we want to wait for it to end 
                // so that we can hear encounter starting chatter.
                AttackIntroState attackIntroState =
                    (OwnerAI != null && OwnerAI.BehaviorStack.CurrentBehavior != null)
                        ? OwnerAI.BehaviorStack.CurrentBehavior.CurrentState as AttackIntroState
                        : null;

                if (attackIntroState == null || attackIntroState.GetRemainingTime() <= 0f)
                {
                    m_perEncounterResetTimer -= Time.deltaTime;
                    if (m_perEncounterResetTimer <= 0f)
                    {
                        this.ResetPerEncounter();
                    }
                }
            }

            if (Owner == null)
            {
                return; // can't do anything interesting without an owner to attach needed components.
            }

            // Do nothing if we're an object paperdoll
            if (Paperdoll.IsObjectPaperdoll(Owner))
            {
                return;
            }

            // If we've become deactivated, cancel
            if (Active)
            {
                if (GenericAbilityData.IsModal && OwnerStats != null && OwnerStats.GetDisableModalAbilities())
                {
                    Deactivate();
                    return;
                }

                PrerequisiteData dp = GenericAbilityData.DeactivationPrerequisites;
                if (dp.Conditional != null && dp.Conditional.Components != null && dp.Conditional.Components.Count > 0)
                {
                    if (Prerequisites.PassesPrerequisites(Owner, Owner, Owner, dp, ExceptionMode.Catch))
                    {
                        Deactivate();
                        return;
                    }
                }
            }

            if (GenericAbilityData.IsPassive)
            {
                if (!Active)
                {
                    if (CanApply() && Ready == true)
                    {
                        Activate(Owner);
                    }
                }
                else
                {
                    if (PassiveShouldDeactivate == true)
                    {
                        Deactivate();
                    }
                }
            }

            // Passive abilities that deliver status effects report their triggering and untriggering to the combat log.
            if (IsTriggeredPassive)
            {
                if (EffectTriggeredThisFrame)
                {
                    if ((m_owner) && m_owner.transform.position.IsFullyVisible())
                    {
                        ReportActivation(true);
                    }

                    EffectTriggeredThisFrame = false;
                }
                
                if (EffectUntriggeredThisFrame)
                {
                    if ((m_owner) && m_owner.transform.position.IsFullyVisible())
                    {
                        ReportDeactivation(true);
                    }

                    EffectUntriggeredThisFrame = false;
                }
            }

            UpdateImpl(); // Call subclass implementations.
        }

        /// <exclude />
        protected virtual void UpdateImpl() { }

        // Decrements per-X consumables and long-term resources as well. This method does not check for "ready" status, it assumes
        // you've checked that. It still checks other conditions, like if the cast is free or not, and if the owner has unlimited resources.
        /// <exclude />
        public void ConsumeResources()
        {
            if(!UsesResources)
            {
                return;
            }

            if (IgnoreNextResourceCost)
            {
                IgnoreNextResourceCost = false;
                return;
            }

            if (ConsumableOrigin != null)
            {
                ConsumableOrigin.ExpendUse(Owner);
            }

            CharacterStats stats = GetCasterStats();
            if (IsCooldownUsageType)
            {
                m_useCounter++;
                if (GenericAbilityData.UsageType == CooldownType.PerEncounter)
                {
                    m_perEncounterResetTimer = GlobalGameSettingsGameData.Instance.PostCombatRefreshTime;
                }
            }
            else if (stats != null)
            {
                if (!GameState.Instance || GameState.Instance.IgnoreResourceLimits == false)
                {
                    if (GenericAbilityData.IsSpellUsageType)
                    {
                        if (AbilityLevel < 1 || AbilityLevel > GlobalGameSettingsGameData.Instance.MaxSpellLevel)
                        {
                            UIDebug.LogOnceOnlyWarning(
                                "Ability '" + DebugName +
                                "' with UsageType=Spell has out-of-range level " + AbilityLevel +
                                " (valid: 1 - " +
                                GlobalGameSettingsGameData.Instance.MaxSpellLevel + ").",
                                UIDebug.Department.Design,
                                10f);
                        }
                        else
                        {
                            stats.ExpendSpellCast(AbilityClass, AbilityLevel);
                        }
                    }
                    else if (GenericAbilityData.IsClassPoolUsageType)
                    {
                        stats.ConsumeClassAbilityPoolPoints(AbilityClass, UsageValue);
                    }
                    else if (GenericAbilityData.IsAccruedResourceUsageType)
                    {
                        stats.ExpendAccruedResource(AbilityClass, UsageValue);
                    }
                }
            }

            // We need to consume an empower point if we are actually empowering this ability
            if( (stats) && this.Empowered )
            {
                stats.ComsumeEmpowerPoint();
            }

            // Triggered after decrementing so delegates see the state of the ability AFTER the cast.
            OnConsumeResources.Trigger(this, CombatEventArgs.Empty);
        }

        /// <summary>
        /// Based on the "usage", how many uses of this ability are still available. A positive number indicates how many uses of an ability, infinity indicates
        /// an infinite number of uses and that this is not a limited resource.
        /// </summary>
        /// <returns>Number of remaining uses, or positive infinity.</returns>
        public OnyxInt UsesLeft()
        {
            CharacterStats stats = GetCasterStats();

            if (GenericAbilityData.IsSpellUsageType)
            {
                return stats == null ? 0 : stats.GetSpellCastsRemaining(AbilityClass, AbilityLevel);
            }

            if (GenericAbilityData.IsClassPoolUsageType)
            {
                // Avoid div by 0
                if (UsageValue > 0)
                {
                    return stats == null ? 0 : stats.GetClassPowerPoolPointsAvailable(AbilityClass) / UsageValue;
                }
            }
            else if (GenericAbilityData.IsAccruedResourceUsageType)
            {
                if (UsageValue > 0)
                {
                    return stats == null ? 0 : stats.GetAccruedResource(AbilityClass) / UsageValue;
                }
            }
            else if (IsCooldownUsageType)
            {
                int use = MaxUses;
                if (m_useCounter >= use)
                {
                    return 0;
                }

                return use - m_useCounter;
            }

            return OnyxInt.PositiveInfinity;
        }

        /// <summary>
        /// "Resets" an "Per Encounter" ability to begin counting uses again. Will not reset uses of non-'Per Encounter' abilities.
        /// </summary>
        public void ResetPerEncounter()
        {
            if (GenericAbilityData.UsageType == CooldownType.PerEncounter)
            {
                m_useCounter = 0;
            }

            m_perEncounterResetTimer = 0f; //Reset the timer that would restore per encounter
        }

        //Get the correct stats of caster (owner/companion): animal companions consume from their summoner.
        public CharacterStats GetCasterStats()
        {
            SummonedCharacter summonedChar = ComponentUtils.GetComponentUnlikely<SummonedCharacter>(Owner);
            if (summonedChar != null && summonedChar.SummonType == Game.GameData.AISummonType.AnimalCompanion)
            {
                return ComponentUtils.GetComponent<CharacterStats>(summonedChar.Summoner);
            }

            return OwnerStats;
        }

        /// <summary>
        /// Is the owner currently in a recovery period (out-of-action time)? Always false for passive abilities.
        /// </summary>
        public bool IsOwnerInRecovery { get { return !GenericAbilityData.IsPassive && OwnerStats != null && OwnerStats.RecoveryTimer > 0f; } }
        /// <summary>
        /// Is true if the ability has a current cooldown, regardless of why.
        /// </summary>
        public bool IsInTimedCooldown { get { return CooldownTimer > 0; } }
        /// <summary>
        /// Current cooldown timer, including the modal recovery of the ability's modal group.
        /// </summary>
        public float CooldownTimer
        {
            get
            {
                float retVal = m_cooldownTimer;
                if (GenericAbilityData.IsModal && OwnerStats != null)
                {
                    retVal = Mathf.Max(retVal, OwnerStats.GetModalRecovery(GenericAbilityData.ModalGroup));
                }

                return retVal;
            }
        }
        /// <summary>
        /// Cooldown duration; for modal abilities at least the modal recovery time.
        /// </summary>
        public float CooldownDuration
        {
            get
            {
                float retVal = m_cooldownDuration;
                if (GenericAbilityData.IsModal && OwnerStats != null)
                {
                    retVal = Mathf.Max(retVal, GlobalGameSettingsGameData.Instance.ModalRecoveryTime);
                }

                return retVal;
            }
        }
        /// <exclude />
        public int MaxUses { get { return GenericAbilityData.GetUsageValue(this, Owner); } }
        /// <summary>
        /// Checks whether the given object may be targeted by this ability.
        /// </summary>
        /// <param name="target">The potential target.</param>
        /// <returns>False if the ability uses the primary attack and the target is its owner, otherwise true.</returns>
        public bool IsValidTarget(GameObject target)
        {
            if (UsePrimaryOrFullAttack && target != null && target == Owner)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Should be invoked by ANY ability that results in an active state. (Cancels invisible on activation.)
        /// </summary>
        public void RemoveInvisibility()
        {
            if (!GenericAbilityData.IsPassive && OwnerStats != null)
            {
                OwnerStats.StatusEffectManager.ClearStatusEffectsByType(StatusEffectType.Invisible);
            }
        }

        /// <summary>
        /// Adds the talents that provide this ability's mods to the given list.
        /// </summary>
        public void GetTalents(List<GenericTalentGameData> talents)
        {
            for (int i = 0; i < AbilityMods.Count; ++i)
            {
                if(!talents.Contains(AbilityMods[i].TalentOrigin))
                {
                    talents.Add(AbilityMods[i].TalentOrigin);
                }
            }
        }

        /// <exclude />
        public void AddAbilityMod(AbilityModGameData modData, GenericTalentGameData talentOrigin)
        {
            if( DataObject.IsNullOrEmpty(modData) )
            {
                throw new ArgumentNullOrEmptyException("modData");
            }

            var mod = new AbilityMod(modData, talentOrigin, this);
            AbilityMods.Add(mod);
            // We always want to make sure any added "static" state is added immediately
            if(AreStatusEffectsApplied)
            {
                if(modData.Type == AbilityModType.AddAbilityStatusEffects)
                {
                    for (int i = 0; i < modData.StatusEffects.Count; ++i)
                    {
                        OwnerStats.StatusEffectManager.AddNewEffect(modData.StatusEffects[i], mod, this.Empowered, ShapeAdjust);
                    }
                }
            }
        }
        /// <exclude />
        public void RemoveAbilityMod(AbilityModGameData mod, GenericTalentGameData talentOrigin)
        {
            if( DataObject.IsNullOrEmpty(mod) )
            {
                throw new ArgumentNullOrEmptyException("mod");
            }

            // Iterate from back to front because the mods being removed should be recent, thus we could avoid most of the list this way.
            for (int i = AbilityMods.Count - 1; i >= 0; --i)
            {
                AbilityMod existingMod = AbilityMods[i];
                if ( existingMod.AbilityModData == mod && existingMod.TalentOrigin == talentOrigin )
                {
                    // Remove the status effects granted by this mod.
                    OwnerStats.StatusEffectManager.ClearStatusEffectsByOrigin(existingMod);
                    AbilityMods.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// For a given property type (such as damage, duration, etc.), returns a set of bonuses from all AbilityMods associated with an ability.
        /// Mainly useful in getting talents that are generally providing an "across the board" bonus.
        /// </summary>
        /// <param name="value">The AdjustedValue to apply the ability mods to.</param>
        /// <param name="type">The AbilityModType to get the value based on.</param>
        /// <param name="breakdown">Stat breakdown if the call requests it.</param>
        /// <returns>The adjusted value.</returns>
        public AdjustedValue AdjustValueByAbilityMods(AdjustedValue value, AbilityModType type, StatBreakdown breakdown = null)
        {
            for (int i = 0; i < this.AbilityMods.Count; ++i)
            {
                AbilityMod am = this.AbilityMods[i];
                if (am.AbilityModData.Type == type)
                {
                    if (am.AbilityModData.Type == AbilityModType.AttackSpeedMultiplier
                        || am.AbilityModData.Type == AbilityModType.NegativeReligiousTraitMultiplier)
                    {
                        value.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, am.AbilityModData.Value, am.TalentOrigin));
                    }
                    else
                    {
                        value.Add(StatBreakdown.AddAdditiveBonus(breakdown, am.AbilityModData.Value, am.TalentOrigin));
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Apply all status effects (i.e. poison) from all ability mods to current attack victim.
        /// </summary>
        public void ApplyAbilityModAttackStatusEffects(GameObject enemy, DamageInfo hitInfo, List<StatusEffectAddResult> appliedEffects)
        {
            var won = ComponentUtils.GetComponent<StatusEffectManager>(enemy);
            if (won == null)
            {
                return;
            }

            foreach (var ability in AbilityMods)
            {
                if (ability.AbilityModData.Type == AbilityModType.AddAttackStatusEffects)
                {
                    foreach (var effect in ability.AbilityModData.StatusEffects)
                    {
                        var res = won.AddNewEffect(effect, ability, this.Empowered, ShapeAdjust);
                        if (appliedEffects != null)
                        {
                            appliedEffects.Add(res);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check if any ability mod adds the specified effect to attacks.
        /// </summary>
        public bool HasAbilityModAttackStatusEffect(StatusEffectType effectType)
        {
            foreach (var ability in AbilityMods)
            {
                if (ability.AbilityModData.Type == AbilityModType.AddAttackStatusEffects)
                {
                    foreach (var effect in ability.AbilityModData.StatusEffects)
                    {
                        if (effect.StatusEffectType == effectType)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <exclude />
        public GameObject CheckForReplacedParticleFX(GameObject existing)
        {
            GameObject result = existing;
            if (existing != null)
            {
                foreach (var ability in AbilityMods)
                {
                    if (ability.AbilityModData.Type == AbilityModType.ReplaceParticleFX && ability.AbilityModData.ReplacedVisualEffects.Length > 0)
                    {
                        foreach (var effect in ability.AbilityModData.ReplacedVisualEffects)
                        {
                            var check = ResourceManager.LoadAsset(effect.ExistingVisualEffect, AssetBundleHint.VFX) as GameObject;
                            var newObj = ResourceManager.LoadAsset(effect.NewVisualEffect, AssetBundleHint.VFX) as GameObject;
                            if (check.name == existing.name)
                            {
                                return newObj;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Play the vocalization for this ability, if one exists, and the begin-cast audio.
        /// </summary>
        public void PlayVocalization()
        {
            if (this.Vocalization != ChatterAbilityVocalization.NoVocalization)
            {
                Onyx.SingletonBehavior<ChatterManager>.Instance.StartSoundSetChatter(ChatterManager.GetEventFromAbility(this.Vocalization), Owner, false);
            }
            AbilityAudioManager.Instance.PlayBeginCast(this, Owner);
        }

        /// <exclude />
        protected virtual void HandleStatsOnPreAttackRollCalculated(CombatEventArgs args) { }
        /// <exclude />
        protected virtual void HandleStatsOnPreDamageApplied(UnityEngine.GameObject source, CombatEventArgs args) { }
        /// <exclude />
        protected virtual void HandleStatsOnPostDamageDealt(UnityEngine.GameObject source, CombatEventArgs args) { }
        /// <exclude />
        protected virtual void HandleStatsOnPostDamageApplied(UnityEngine.GameObject source, CombatEventArgs args) { }
        /// <exclude />
        protected virtual void HandleStatsOnAttackRollCalculated(CharacterStats source, CombatEventArgs args) { }
        /// <exclude />
        protected virtual void HandleStatsOnApplyPenetrationRatio(UnityEngine.GameObject source, CombatEventArgs args) { }
        /// <exclude />
        protected virtual void HandleStatsOnActivateAbility(GenericAbility source, CombatEventArgs args)   { }
        /// <exclude />
        protected virtual void HandleStatsOnAttackEnter(UnityEngine.GameObject source, CombatEventArgs args)  { }
        /// <exclude />
        public virtual int UIGetBonusAccuracyOnAttack(UnityEngine.GameObject source, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null)   { return 0; }
        /// <exclude />
        protected virtual void HandleStatsOnAttackHitFrame(UnityEngine.GameObject source, CombatEventArgs args)  { }
        /// <exclude />
        protected virtual void HandleStatsOnAttackHits(UnityEngine.GameObject source, CombatEventArgs args)  { }
        /// <exclude />
        protected virtual void HandleStatsOnDeactivate(GenericAbility source, CombatEventArgs args) { }
        /// <exclude />
        protected virtual void HandleStatsOnDamageFinal(UnityEngine.GameObject source, CombatEventArgs args) { }
        /// <exclude />
        public virtual void HandleStatsOnPostDamageDealtCallback(object source, CombatEventArgs args) { }
        /// <exclude />
        public virtual void HandleStatsOnPostDamageDealtCallbackComplete() { }
        /// <exclude />
        public virtual void HandleStatsOnAdded() { }
        /// <exclude />
        public virtual void HandleStatsOnRemoved() { }

        /// <exclude />
        public virtual void HandleOnCombatStart()
        {
            if (this.GenericAbilityData.IsNonCombatOnly)
            {
                Deactivate(true);
                m_eventDrivenWhyNotReady |= NotReadyMask(NotReadyValue.OnlyOutsideCombat);
            }

            if (this.GenericAbilityData.IsCombatOnly)
            {
                m_eventDrivenWhyNotReady &= ~NotReadyMask(NotReadyValue.OnlyInCombat);
            }
        }

        /// <exclude />
        public virtual void HandleOnCombatEnd()
        {
            if (this.GenericAbilityData.IsCombatOnly)
            {
                Deactivate(true);
                m_eventDrivenWhyNotReady |= NotReadyMask(NotReadyValue.OnlyInCombat);
            }

            if (this.GenericAbilityData.IsNonCombatOnly)
            {
                m_eventDrivenWhyNotReady &= ~NotReadyMask(NotReadyValue.OnlyOutsideCombat);
            }
        }

        /// <exclude />
        public void HandleOwnerStartsMoving()
        {
            if (this.GenericAbilityData.ClearsOnMovement)
            {
                m_eventDrivenWhyNotReady |= NotReadyMask(NotReadyValue.NotWhileMoving);
                Deactivate(true);
            }
        }

        /// <exclude />
        public void HandleOwnerStopsMoving()
        {
            if (this.GenericAbilityData.ClearsOnMovement)
            {
                m_eventDrivenWhyNotReady &= ~NotReadyMask(NotReadyValue.NotWhileMoving);
            }
        }

        /// <exclude />
        public virtual void HandleOnMyEffectApplied(StatusEffectInstance statusEffect)
        {
        }

        /// <exclude />
        public virtual void HandleOnMyEffectRemoved(StatusEffectInstance statusEffect)
        {
        }

        /// <exclude />
        protected virtual void HandleStatsOnKill(UnityEngine.GameObject source, CombatEventArgs args)  { }

        /// <summary>
        /// Called because the status effect state of the ability's owner was recalculated (which can occur even when this ability is passive because of stacking rules.)
        /// </summary>
        public void HandleStatusEffectsChanged()
        {
            UpdateWhyNotReadyFromStatusEffects();
        }

        /// <exclude />
        public virtual void HandleOnDamaged(UnityEngine.GameObject myObject, CombatEventArgs args)
        {
            if (GenericAbilityData.TriggerOnHit && args.Attacker != null)
            {
                CastImmediately(args.Attacker);
            }
        }
        /// <exclude />
        protected virtual void HandleOnHealed(UnityEngine.GameObject myObject, CombatEventArgs args) { }
        /// <exclude />
        protected virtual void HandleOnDeath(UnityEngine.GameObject myObject, CombatEventArgs args) { }
        /// <exclude />
        public void HandleGameOnResting()
        {
            if (this.GenericAbilityData.UsageType == CooldownType.PerRest)
            {
                m_useCounter = 0;
            }
        }

        #region UI
        /// <exclude />
        public static int NotReadyMask(NotReadyValue val)
        {
            return 1 << (int)val;
        }

        // Returns true if the ability is ready, but ignores the recovery mask.
        // This should be for UI only, to correctly display the state of the abilities 
        // when they come in and out of combat.
        /// <exclude />
        public bool ReadyIgnoreRecovery
        {
            get
            {
                CalculateWhyNotReady();
                return (WhyNotReady & (~NotReadyMask(NotReadyValue.InRecovery))) == 0;
            }
        }

        /// <summary>
        /// Is true if the ability can be used at all this moment, and false otherwise.
        /// </summary>
        public virtual bool Ready { get { return WhyNotReady == 0; } }

        /// <summary>
        /// Is that ability ready to be used at the moment?
        /// </summary>
        public bool ReadyForUI
        {
            get
            {
                if (TriggeredAutomatically)
                {
                    // Never show as ready in the UI. It won't work anyways.
                    return false;
                }
                else
                {
                    int whyNotReadyMask = WhyNotReady;

                    // Mask out the combat-only reason for modal abilities without a usage limit, so they can still
                    // be toggled outside of combat.
                    if (GenericAbilityData.IsModal && GenericAbilityData.UsageType == CooldownType.None)
                    {
                        whyNotReadyMask &= ~NotReadyMask(NotReadyValue.OnlyInCombat);
                    }

                    // Mask out to for when the player is recovering from attacking, because that should be completely determined
                    // from the attack button itself, and if they are in the middle of that mask then this will always return false,
                    // which can cause some weird states.
                    whyNotReadyMask &= ~NotReadyMask(NotReadyValue.InRecovery);

                    // If we have no reasons why we're not ready then all systems are a go!
                    return whyNotReadyMask == 0;
                }
            }
        }

        /// <summary>
        /// Is true if the ability is ready or is only not ready for reasons other than having reached its maximum uses.
        /// </summary>
        public bool ReadyOrMightBeReadySoon
        {
            get
            {
                bool ready = this.Ready;
                return ready || ((WhyNotReady & NotReadyMask(NotReadyValue.AtMaxPer)) == 0);
            }
        }

        /// <summary>
        /// Is the ability not ready because of a specific resource issue (power pool or accrued resource)?
        /// </summary>
        public bool OutOfResources
        {
            get
            {
                bool ready = this.Ready;
                if (ready)
                {
                    // Obviously can't be out of resources if we're ready.
                    return false;
                }

                return
                     (WhyNotReady & NotReadyMask(NotReadyValue.NotEnoughPowerPool)) != 0
                     || (WhyNotReady & NotReadyMask(NotReadyValue.NotEnoughAccruedResource)) != 0;
            }
        }

        /// <summary>
        /// Returns whether or not this active passive should be deactivated. Returns true
        /// if it's not ready to use for reasons other than the resource-related ones
        /// (max uses, power pool, accrued resource).
        /// </summary>
        public bool PassiveShouldDeactivate
        {
            get
            {
                bool ready = this.Ready;
                if (ready)
                {
                    return false;
                }

                int whyNotReady = this.WhyNotReady;
                int resourcesMask =
                    NotReadyMask(NotReadyValue.AtMaxPer) |
                    NotReadyMask(NotReadyValue.NotEnoughPowerPool) |
                    NotReadyMask(NotReadyValue.NotEnoughAccruedResource);
                whyNotReady &= ~resourcesMask;
                return whyNotReady != 0;
            }
        }

        /// <summary>
        /// Update the value of m_whyNotReady, using the event-driven reasons and calculating all the others every time this method is called.
        /// </summary>
        protected virtual void CalculateWhyNotReady()
        {
            m_whyNotReady = 0;

            // *** ANY CHECKS IN THIS METHOD SHOULD BE MIRRORED (MINUS TIME-RELATED TESTS) IN GetWhyNotReadyDecisionTree ***
            // *** ANY NEW NotReadyValue ADDED TO A CHECK IN THIS METHOD SHOULD BE ADDED TO DecisionTreeEventDrivenWhyNotReadies IF IT IS EVENT-DRIVEN OR OTHERWISE TO GetWhyNotReadyDecisionTree ***

            if (!m_initialized || !IsVisibleOnUI || Owner == null)
            {
                m_whyNotReady |= NotReadyMask(NotReadyValue.NotInitialized);
            }

            if (IsInTimedCooldown)
            {
                m_whyNotReady |= NotReadyMask(NotReadyValue.InModalRecovery);
            }

            bool tacticalCombatActive = TacticalModeManager.IsInTacticalCombat(OwnerAI);

            // If we're in tactical combat and this isn't our turn to go, we shouldn't be able to cast.
            if (tacticalCombatActive && Onyx.SingletonBehavior<TacticalModeManager>.Instance.WhoseTurn != OwnerAI && !IsPassiveOrModal)
            {
                m_whyNotReady |= NotReadyMask(NotReadyValue.NotYourTurn);
            }

            // Active modal abilities need no further checks.
            if (Active && GenericAbilityData.IsModal)
            {
                return;
            }

            if (OwnerAI != null)
            {
                if (tacticalCombatActive && Attack != null && !Attack.IsFreeAction
                    && !OwnerAI.AvailableAction && !IsPassiveOrModal)
                {
                    m_whyNotReady |= NotReadyMask(NotReadyValue.NoAction);
                }
            }

            // Capture NotReadyValues that were set by game events.
            m_whyNotReady |= m_eventDrivenWhyNotReady;

            // an ability is never ready while the caster recovers
            if (IsOwnerInRecovery && !tacticalCombatActive)
            {
                m_whyNotReady |= NotReadyMask(NotReadyValue.InRecovery);
            }

            if (this.UsesResources && !GameState.Instance.IgnoreResourceLimits)
            {
                if (IsCooldownUsageType)
                {
                    if (m_useCounter >= MaxUses)
                    {
                        m_whyNotReady |= NotReadyMask(NotReadyValue.AtMaxPer);
                    }
                }
                else if (GenericAbilityData.IsAccruedResourceUsageType)
                {
                    if (UsesLeft() <= 0)
                    {
                        m_whyNotReady |= NotReadyMask(NotReadyValue.NotEnoughAccruedResource);
                    }
                }
                else if (GenericAbilityData.IsClassPoolUsageType)
                {
                    if (UsesLeft() <= 0)
                    {
                        m_whyNotReady |= NotReadyMask(NotReadyValue.NotEnoughPowerPool);
                    }
                }
                else if (GenericAbilityData.IsSpellUsageType)
                {
                    // Skipping if AbilityLevel is 0 since it indicates that something 
                    // has gone wrong and we don't want to accidentally disable abilities
                    if(AbilityLevel > 0 && UsesLeft( ) <= 0)
                    {
                        m_whyNotReady |= NotReadyMask(NotReadyValue.AtMaxPer);
                    }
                }
            }

            bool passesPrereqs = false;
            try {
                passesPrereqs = Prerequisites.PassesPrerequisites(Owner, Owner, Owner, GenericAbilityData.ActivationPrerequisites, ExceptionMode.RethrowExceptFinal);
            } catch (Exception e){
                Debug.LogError("Error evaluating prerequisites for ability '" + DebugName + "' on object '" + (Owner != null ? Owner.name : "<null>") + "'. See the following exception.", Owner);
                Debug.LogException(e);
            }
            if (!passesPrereqs)
            {
                m_whyNotReady |= NotReadyMask(NotReadyValue.FailedPrerequisite);
            }

            if (GenericAbilityData.CannotActivateWhileInStealth && Owner.IsInStealthMode())
            {
                m_whyNotReady |= NotReadyMask(NotReadyValue.InStealth);
            }

            if (OwnerHealth != null)
            {
                if (OwnerHealth.IsDead)
                {
                    m_whyNotReady |= NotReadyMask(NotReadyValue.Dead);
                }
                else if (this.Attack is AttackPulsedAOE && OwnerHealth.IsUnconscious)
                {
                    // Can't cast a pulse wave while unconscious, because the caster is not moving
                    m_whyNotReady |= NotReadyMask(NotReadyValue.InRecovery);
                }
            }

            if (this.OwnerStats != null)
            {
                if (GenericAbilityData.CannotActivateWhileInvisible && OwnerStats.IsInvisible())
                {
                    m_whyNotReady |= NotReadyMask(NotReadyValue.Invisible);
                }

                if (GenericAbilityData.IsSpellUsageType && RespectGrimoireCooldown && OwnerStats.CurrentGrimoireCooldown > 0f)
                {
                    m_whyNotReady |= NotReadyMask(NotReadyValue.GrimoireCooldown);
                }

                if (Source == AbilitySource.Grimoire && IHasCharacterClassesUtility.GetClassPowerLevel(OwnerStats, GenericAbilityData.AbilityClass) < GenericAbilityData.AbilityLevel)
                {
                    m_whyNotReady |= NotReadyMask(NotReadyValue.InvalidLevel);
                }
            }
        }

        /// <summary>
        /// Calculates and returns a single set of "NotReadyValue" bit flags based solely on states contained in this GenericAbility instance. Does not include global state that could affect
        /// readiness, like Invisible, Dead, OnlyInCombat. Designed for script commands for easily seeing why an
        /// ability is not ready. Also assumes that UpdateWhyNotReadyFromStatusEffects() has been called since status effects changed.
        /// </summary>
        public virtual int GetWhyNotReadyDecisionTree()
        {
            int whyNotReady = 0;

            if (m_initialized == false)
            {
                whyNotReady |= NotReadyMask(NotReadyValue.NotInitialized);
            }

            // Active modal abilities need no further checks.
            if (Active && GenericAbilityData.IsModal)
            {
                return whyNotReady;
            }

            // Capture the event-driven reasons that are relevant for the decision tree.
            whyNotReady |= (m_eventDrivenWhyNotReady & DecisionTreeEventDrivenWhyNotReadies);

            if (UsesResources)
            {
                if (IsCooldownUsageType && m_useCounter >= MaxUses)
                {
                    whyNotReady |= NotReadyMask(NotReadyValue.AtMaxPer);
                }
                if (GenericAbilityData.IsAccruedResourceUsageType && UsesLeft() <= 0)
                {
                    whyNotReady |= NotReadyMask(NotReadyValue.NotEnoughAccruedResource);
                }
                if (GenericAbilityData.IsClassPoolUsageType && UsesLeft() <= 0)
                {
                    whyNotReady |= NotReadyMask(NotReadyValue.NotEnoughPowerPool);
                }
            }

            if (OwnerStats != null) // Only check these next group if there's a stats object, because they might not apply to some objects.
            {
                if (GenericAbilityData.IsSpellUsageType)
                {
                    // Skipping if AbilityLevel is 0 since it indicates that something 
                    // has gone wrong and we don't want to accidentally disable abilities
                    if (UsesResources && AbilityLevel > 0 && OwnerStats.GetSpellCastsRemaining(AbilityClass, AbilityLevel) <= 0)
                    {
                        whyNotReady |= NotReadyMask(NotReadyValue.AtMaxPer);
                    }

                    if (RespectGrimoireCooldown && OwnerStats.CurrentGrimoireCooldown > 0f)
                    {
                        whyNotReady |= NotReadyMask(NotReadyValue.GrimoireCooldown);
                    }
                }

                if (Source == AbilitySource.Grimoire && IHasCharacterClassesUtility.GetClassPowerLevel(OwnerStats, GenericAbilityData.AbilityClass) < GenericAbilityData.AbilityLevel)
                {
                    whyNotReady |= NotReadyMask(NotReadyValue.InvalidLevel);
                }
            }

            return whyNotReady;
        }
        const int DecisionTreeEventDrivenWhyNotReadies = (1 << (int)NotReadyValue.Disabled);

        /// <exclude />
        public int WhyNotReady
        {
            get
            {
                int frameCount = GameState.FrameCount;
                if (frameCount != m_frameCount)  // Calculate only once per frame.
                {
                    m_frameCount = frameCount;
                    CalculateWhyNotReady();
                }
                return m_whyNotReady;
            }
        }

        /// <summary>
        /// Sets up the Disabled bit of m_eventDrivenWhyNotReady from the status effects of the owner: disabled active abilities,
        /// disabled non-spell abilities, disabled hostile abilities, disabled modal abilities, disabled spellcasting and
        /// disabled keyword abilities. Passive and modal abilities are never disabled this way.
        /// </summary>
        private void UpdateWhyNotReadyFromStatusEffects()
        {
            if (OwnerStats != null && !IsPassiveOrModal
                && (OwnerStats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableActiveAbilities)
                    || (!GenericAbilityData.IsSpell && OwnerStats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableNonSpellActiveAbilities))
                    || (IsHostile(null) && OwnerStats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableHostileAbilities))
                    || (GenericAbilityData.IsModal && OwnerStats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableModalAbilities))
                    || (GenericAbilityData.IsSpell && OwnerStats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableSpellcasting))
                    || OwnerStats.StatusEffectManager.HasStatusEffect(StatusEffectType.DisableKeywordAbilities,
                        new StatusEffectQueryParams
                        {
                            KeywordSource = GenericAbilityData,
                            Class = AbilityClass
                        })))
            {
                m_eventDrivenWhyNotReady |= NotReadyMask(NotReadyValue.Disabled);
            }
            else
            {
                m_eventDrivenWhyNotReady &= ~NotReadyMask(NotReadyValue.Disabled);
            }
        }
        #endregion UI

        /// <exclude />
        public bool HasActivationPrerequisite() { return false; }
        /// <exclude />
        public float RequiresCombatTimeAtLeast() { return 0; }

        /// <summary>
        /// Whether the normal activation and deactivation messages are shown. False for triggered passive abilities,
        /// which report their triggering separately.
        /// </summary>
        protected virtual bool ShowNormalActivationMessages() { return !this.IsTriggeredPassive; }
        /// <summary>
        /// Is true for passive abilities that apply status effects. These report to the combat log each time their effects trigger.
        /// </summary>
        private bool IsTriggeredPassive
        {
            get
            {
                if (!GenericAbilityData.IsPassive)
                {
                    return false;
                }

                if (GenericAbilityData.StatusEffects.Count == 0)
                {
                    return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Is this a modal or passive ability (and thus, always on instead of needing a trigger to start).
        /// </summary>
        public bool IsPassiveOrModal
        {
            get
            {
                return GenericAbilityData.IsPassive || GenericAbilityData.IsModal;
            }
        }
        /// <summary>
        /// Returns true if we should automatically deactivate after using this ability.
        /// </summary>
        public virtual bool ShouldAutoDeactivate
        {
            get
            {
                return !this.IsPassiveOrModal;
            }
        }

        /// <summary>Is true if the ability is visible in the UI. Setting it refreshes the ability bar.</summary>
        public bool IsVisibleOnUI
        {
            get { return m_isVisibleOnUI; }
            set
            {
                m_isVisibleOnUI = value;
                if (Game.UI.UIAbilityBar.Instance != null)
                {
                    Game.UI.UIAbilityBar.Instance.RefreshAbilities();
                }
            }
        }

        /// <exclude />
        public bool IsEmpowerable
        {
            get
            {
                if (GenericAbilityData.OverrideEmpower != EmpowerOverride.Default)
                {
                    return GenericAbilityData.OverrideEmpower == EmpowerOverride.CanEmpower;
                }

                return (!IsPassiveOrModal && HasLevelScaling && (Source == AbilitySource.Progression || Source == AbilitySource.Grimoire));
            }
        }

        /// <summary>
        /// Determines if the ability is hostile towards the given object.
        /// </summary>
        /// <param name="enemy">The object that the caster is checking against.</param>
        /// <returns>True if the ability has an attack that is hostile.</returns>
        public virtual bool IsHostile(GameObject enemy)
        {
            return Attack != null && Attack.IsHostile(enemy);
        }

        /// <summary>
        /// Populates the array based on if the spell interacts with that defense.
        /// </summary>
        protected virtual void GetAllDefenses(CharacterStats attacker, bool[] defenses, IList<int> accuracies)
        {
            if (Attack != null)
            {
                Attack.AttackData.GetAllDefenses(attacker, this, Attack, defenses, accuracies);
            }
            foreach (var effect in GenericAbilityData.StatusEffects)
            {
                if (!DataObject.IsNullOrEmpty(effect.AttackValue))
                {
                    effect.GetAllDefenses(attacker, this, defenses, accuracies);
                }
            }
        }

        /// <summary>
        /// Collects the damage and penetration strings of the ability's attack and status effects.
        /// </summary>
        protected virtual void GetAllDamage(CharacterStats attacker, ref List<string> damages, ref List<string> penetrations)
        {
            if (this.Attack != null)
            {
                Attack.AttackData.GetAllDamages(attacker, GenericAbilityData, Attack, ref damages, ref penetrations);
            }
            foreach (var effect in GenericAbilityData.StatusEffects)
            {
                if (!DataObject.IsNullOrEmpty(effect.AttackValue))
                {
                    effect.GetAllDamages(attacker, GenericAbilityData, ref damages, ref penetrations);
                }
            }
        }

        /// <exclude />
        public virtual void Destroy()
        {
            if (m_attack != null)
            {
                m_attack.Destroy();
            }

            Owner = null;

            if (m_attack != null)
            {
                m_attack = null;
            }
        }

        /// <exclude />
        public String GetStatBlock(GameObject owner)
        {
            return GenericAbilityData.GetStatBlockHelper(this, owner != null ? owner : Owner);
        }

        /// <exclude />
        public String GetTypeBlock()
        {
            return GenericAbilityData.GetTypeBlock();
        }

        /// <exclude />
        public String GetFlavorText()
        {
            return GenericAbilityData.GetFlavorText();
        }

        /// <exclude />
        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            return GenericAbilityData.GetStatBlockEffectsHelper(this, owner != null ? owner : Owner, stringEffects);
        }

        // Default inspect behavior - make a big window.
        /// <exclude />
        public virtual InspectWindowType GetInspectWindowType() { return InspectWindowType.Large; }

        /// <exclude />
        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            return GetTooltipContentHelper(owner, StatusEffectFormatMode.Tooltip, advancedMode);
        }
        /// <exclude />
        public virtual string GetTooltipContentHelper(GameObject owner, StatusEffectFormatMode mode, bool advancedMode)
        {
            StringBuilder sb = new StringBuilder();

            AppendActionType(sb, owner);
            AppendAccuracyProperties(sb, owner);
            AppendDamageProperties(sb, owner);

            AttackBase attack = Attack;
            if (attack != null && attack.InterruptsOn != HitType.None)
            {
                sb.AppendLine(StatBlockUtils.FormatPropertyWC(
                    GuiStringTable.GetText(2587),
                    StatBlockUtils.StringKeyColors.Default,
                    GuiStringTable.GetHitTypeString(attack.InterruptsOn)));
            }

            sb.AppendLine(GenericAbilityData.GetTooltipContentHelper(this, Owner, mode, advancedMode));

            return sb.ToString().Trim();
        }

        /// <exclude />
        protected void AppendActionType(StringBuilder stringBuilder, GameObject owner)
        {
            if (!TacticalModeManager.IsTacticalModeEnabled)
            {
                return;
            }

            if (Attack != null)
            {
                Attack.AttackData.AddActionTypeString(
                    stringBuilder, Attack, owner, StatBlockUtils.StringKeyColors.Default);
            }
            else if (!this.GenericAbilityData.IsPassive)
            {
                // Default to Free action type, because some abilities don't define an attack, etc.
                AttackBaseGameData.AddActionTypeString(
                    stringBuilder, TacticalActionType.Free, StatBlockUtils.StringKeyColors.Default);
            }
        }

        /// <exclude />
        protected void AppendAccuracyProperties(StringBuilder sb, GameObject owner)
        {
            var stats = ComponentUtils.GetComponent<CharacterStats>(owner);
            if (stats)
            {
                List<int> accuracies = new List<int>();
                bool[] defenses = new bool[(int)DefenseType.Count];
                GetAllDefenses(stats, defenses, accuracies);
                if (accuracies.Count > 0)
                {
                    string accuracyString = TextUtils.FuncJoin<int>(IntUtils.ToStringObfuscate, accuracies, GuiStringTable.Comma());
                    string defenseList = string.Empty;
                    if (defenses.Length > 0)
                    {
                        for (int i = 0; i < defenses.Length; i++)
                        {
                            if (defenses[i])
                            {
                                defenseList += TextTagging.CreateSpriteTag(
                                    Game.UI.UICharacterStatIconGetter.GetDefenseTypeSprite((DefenseType)i),
                                    Game.UI.UICharacterStatIconGetter.GetDefenseTypeColor((DefenseType)i));
                            }
                        }
                    }
                    sb.AppendLine(
                        StatBlockUtils.FormatPropertyWC(
                            GuiStringTable.GetText(369),
                            StatBlockUtils.StringKeyColors.Default,
                            GuiStringTable.Format(1605, accuracyString, defenseList)));
                }
            }
        }

        /// <exclude />
        protected void AppendDamageProperties(StringBuilder sb, GameObject owner)
        {
            var statSource = ComponentUtils.GetComponent<CharacterStats>(owner);

            List<string> damageList = null;
            List<string> penetrationList = null;

            GetAllDamage(statSource, ref damageList, ref penetrationList);
            if (damageList != null && damageList.Count > 0)
            {
                sb.AppendLine(
                    StatBlockUtils.FormatPropertyWC(
                        GuiStringTable.GetText(428),
                        StatBlockUtils.StringKeyColors.Default,
                        TextUtils.Join(GuiStringTable.Comma(), damageList)));
            }
            if (penetrationList != null && penetrationList.Count > 0) 
            {
                sb.AppendLine(
                    StatBlockUtils.FormatPropertyWC(
                        GuiStringTable.GetText(2585),
                        StatBlockUtils.StringKeyColors.Default,
                        TextUtils.Join(GuiStringTable.Comma(), penetrationList)));
            }
        }

        /// <exclude />
        public string GetName(Gender gender)
        {
            if (!string.IsNullOrEmpty(OverrideName))
            {
                return OverrideName;
            }
            if (!DataObject.IsNullOrEmpty(GenericAbilityData))
            {
                return GenericAbilityData.GetName(gender);
            }
            return string.Empty;
        }

        /// <exclude />
        public SpriteKey GetSpriteIcon()
        {
            if (!string.IsNullOrEmpty(GenericAbilityData.Icon))
            {
                return GenericAbilityData.GetSpriteIcon();
            }
            else if (this.Origin != null)
            {
                return this.Origin.GetSpriteIcon();
            }
            else
            {
                return new SpriteKey(Onyx.SingletonBehavior<Game.UI.UIAtlasManager>.Instance.AbilityIcons, "missing_icon");
            }
        }

        /// <exclude />
        public class AbilityComparer : IEqualityComparer<GenericAbility>
        {
            private static AbilityComparer s_instance;
            /// <exclude />
            public AbilityComparer()
            {
            }
            /// <exclude />
            public static AbilityComparer Instance
            {
                get
                {
                    if (s_instance == null)
                    {
                        s_instance = new AbilityComparer();
                    }

                    return s_instance;
                }
            }

            /// <exclude />
            public bool Equals(GenericAbility a, GenericAbility b)
            {
                if (a == null || b == null)
                {
                    return false;
                }

                return a.GenericAbilityData.ID == b.GenericAbilityData.ID;
            }

            /// <exclude />
            public int GetHashCode(GenericAbility ability)
            {
                return ability.GenericAbilityData.ID.GetHashCode();
            }
        }


        /// <exclude />
        public class HiddenGenericAbility : IAbilityTooltipContent, IDisplayName, IIcon
        {
            /// <exclude />
            public GenericAbility Ability;

            /// <exclude />
            public HiddenGenericAbility(GenericAbility ability) { this.Ability = ability; }

            /// <exclude />
            public string GetTooltipContent(GameObject owner, bool advancedMode) { return string.Empty; }
            /// <exclude />
            public string GetName(Gender gender) { return this.Ability.GetName(gender); }
            /// <exclude />
            public SpriteKey GetSpriteIcon() { return this.Ability.GetSpriteIcon(); }
        }
    } // class GenericAbility
} // namespace Game
/*! @} */
