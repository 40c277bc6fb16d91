using UnityEngine.Serialization;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Newtonsoft.Json;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
	[Serializable]
	[ScriptEventType(new ScriptEvent.ScriptEvents[]{ ScriptEvent.ScriptEvents.OnScriptStatusEffectApplied })]
	public partial class CharacterStats : OnyxBehavior, IPersistentData, IPersistentDataJson, IDisplayName, IGender, IAbilityTooltipContent, IStatusEffectTarget, IAttacker, IHasCharacterClasses, IGameDataSelectionListener, IGameDataOwner, IIcon, IUniqueID
	{
		#region IPersistentData
		[NonSerialized]
		int m_loadVersion;
		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public const int SaveVersion = 5; 
		public virtual int GetSaveVersion()
		{
			return CharacterStats.SaveVersion;
		}

		[HideInInspector]
		private PersistentData m_persistentCharacterStats = new PersistentData();

		int m_experience { get { return m_persistentCharacterStats.m_experience; } set { m_persistentCharacterStats.m_experience = value; } }
		public int Level { get { return m_persistentCharacterStats.Level; } set { m_persistentCharacterStats.Level = value; } }
		int m_notifiedLevel { get { return m_persistentCharacterStats.m_notifiedLevel; } set { m_persistentCharacterStats.m_notifiedLevel = value; } }
		float m_fatigueAccrued { get { return m_persistentCharacterStats.m_fatigueAccrued; } set { m_persistentCharacterStats.m_fatigueAccrued = value; } }
		public bool EvadeEverything { get { return m_persistentCharacterStats.EvadeEverything; } set { m_persistentCharacterStats.EvadeEverything = value; } }
		public int AttackerToHitRollOverride { get { return m_persistentCharacterStats.AttackerToHitRollOverride; } set { m_persistentCharacterStats.AttackerToHitRollOverride = value; } }
		public float CurrentGrimoireCooldown { get { return m_persistentCharacterStats.CurrentGrimoireCooldown; } set { m_persistentCharacterStats.CurrentGrimoireCooldown = value; } }
		float m_detectTimer { get { return m_persistentCharacterStats.m_detectTimer; } set { m_persistentCharacterStats.m_detectTimer = value; } }
		public float RecoveryTimer { get { return m_persistentCharacterStats.RecoveryTimer; } set { m_persistentCharacterStats.RecoveryTimer = value; } }
		bool m_hasStartingAbilities { get { return m_persistentCharacterStats.m_hasStartingAbilities; } set { m_persistentCharacterStats.m_hasStartingAbilities = value; } }
		Dictionary<ModalGroupGameData, float> ModalCooldownTimers { get { return m_persistentCharacterStats.ModalCooldownTimers; } set { m_persistentCharacterStats.ModalCooldownTimers = value; } }
		protected List<GenericTalentGameData> m_talents { get { return m_persistentCharacterStats.m_talents; } set { m_persistentCharacterStats.m_talents = value; } }
		OnyxInt EmpowerPointsUsed { get { return m_persistentCharacterStats.EmpowerPointsUsed; } set { m_persistentCharacterStats.EmpowerPointsUsed = value; } }
		List<GenericAbilityGameData> m_activeProficiencyAbilities { get { return m_persistentCharacterStats.m_activeProficiencyAbilities; } set { m_persistentCharacterStats.m_activeProficiencyAbilities = value; } }
		protected List<Guid> AbilityHistory { get { return m_persistentCharacterStats.AbilityHistory; } set { m_persistentCharacterStats.AbilityHistory = value; } }
		Dictionary<CharacterClassGameData, IntArray> SpellCastsUsed { get { return m_persistentCharacterStats.SpellCastsUsed; } set { m_persistentCharacterStats.SpellCastsUsed = value; } }
		Dictionary<CharacterClassGameData, int> AbilityPoolPointsUsed { get { return m_persistentCharacterStats.AbilityPoolPointsUsed; } set { m_persistentCharacterStats.AbilityPoolPointsUsed = value; } }
		float PerEncounterResetTimer { get { return m_persistentCharacterStats.PerEncounterResetTimer; } set { m_persistentCharacterStats.PerEncounterResetTimer = value; } }
		public virtual bool ShouldSave()
		{
			return true;
		}
		
		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.m_experience);
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.Level);
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.m_notifiedLevel);
			PersistentUtils.WriteFloat(writer, m_persistentCharacterStats.m_fatigueAccrued);
			PersistentUtils.WriteBool(writer, m_persistentCharacterStats.EvadeEverything);
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.AttackerToHitRollOverride);
			PersistentUtils.WriteFloat(writer, m_persistentCharacterStats.CurrentGrimoireCooldown);
			PersistentUtils.WriteFloat(writer, m_persistentCharacterStats.m_detectTimer);
			PersistentUtils.WriteFloat(writer, m_persistentCharacterStats.RecoveryTimer);
			PersistentUtils.WriteBool(writer, m_persistentCharacterStats.m_hasStartingAbilities);
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.ModalCooldownTimers.Count);
			foreach (ModalGroupGameData key in ModalCooldownTimers.Keys)
			{
				PersistentUtils.WriteGuid(writer, key.ID);
			}
			foreach (var value in ModalCooldownTimers.Values)
			{
				PersistentUtils.WriteFloat(writer, value);
			}
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.m_talents.Count);
			for (int i = 0; i < m_persistentCharacterStats.m_talents.Count; i++)
			{
				PersistentUtils.WriteGuid(writer, m_persistentCharacterStats.m_talents[i].ID);
			}
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.EmpowerPointsUsed.GetSaveVersion());
			m_persistentCharacterStats.EmpowerPointsUsed.PreSave();
			m_persistentCharacterStats.EmpowerPointsUsed.Save(writer);
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.m_activeProficiencyAbilities.Count);
			for (int j = 0; j < m_persistentCharacterStats.m_activeProficiencyAbilities.Count; j++)
			{
				PersistentUtils.WriteGuid(writer, m_persistentCharacterStats.m_activeProficiencyAbilities[j].ID);
			}
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.AbilityHistory.Count);
			for (int k = 0; k < m_persistentCharacterStats.AbilityHistory.Count; k++)
			{
				PersistentUtils.WriteGuid(writer, m_persistentCharacterStats.AbilityHistory[k]);
			}
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.SpellCastsUsed.Count);
			foreach (CharacterClassGameData key2 in SpellCastsUsed.Keys)
			{
				PersistentUtils.WriteGuid(writer, key2.ID);
			}
			foreach (IntArray value2 in SpellCastsUsed.Values)
			{
				PersistentUtils.WriteInt(writer, value2.GetSaveVersion());
				PersistentUtils.WriteGuid(writer, value2.GetTypeID());
				value2.PreSave();
				value2.Save(writer);
			}
			PersistentUtils.WriteInt(writer, m_persistentCharacterStats.AbilityPoolPointsUsed.Count);
			foreach (CharacterClassGameData key3 in AbilityPoolPointsUsed.Keys)
			{
				PersistentUtils.WriteGuid(writer, key3.ID);
			}
			foreach (int value3 in AbilityPoolPointsUsed.Values)
			{
				PersistentUtils.WriteInt(writer, value3);
			}
			PersistentUtils.WriteFloat(writer, m_persistentCharacterStats.PerEncounterResetTimer);
		}

		public virtual void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonInt(writer, "m_experience", m_persistentCharacterStats.m_experience);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "Level", m_persistentCharacterStats.Level);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "m_notifiedLevel", m_persistentCharacterStats.m_notifiedLevel);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "m_fatigueAccrued", m_persistentCharacterStats.m_fatigueAccrued);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "EvadeEverything", m_persistentCharacterStats.EvadeEverything);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "AttackerToHitRollOverride", m_persistentCharacterStats.AttackerToHitRollOverride);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "CurrentGrimoireCooldown", m_persistentCharacterStats.CurrentGrimoireCooldown);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "m_detectTimer", m_persistentCharacterStats.m_detectTimer);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "RecoveryTimer", m_persistentCharacterStats.RecoveryTimer);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "m_hasStartingAbilities", m_persistentCharacterStats.m_hasStartingAbilities);
			PersistentUtils.WriteJsonComma(writer);
			//write out ModalCooldownTimers
			PersistentUtils.WriteJsonArrayBegin(writer, "ModalCooldownTimers");
			{
				bool first = true;
				foreach (ModalGroupGameData key in ModalCooldownTimers.Keys)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						PersistentUtils.WriteJsonComma(writer);
					}
					PersistentUtils.WriteJsonKeyValuePair(writer, key.ID, ModalCooldownTimers[key].ToString());
				}
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);
			// ### write out list of GUIDs
			PersistentUtils.WriteJsonArrayBegin(writer, "m_talents");
			for (int i = 0; i < m_persistentCharacterStats.m_talents.Count; i++)
			{
				if (i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentCharacterStats.m_talents[i].ID.ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);
			m_persistentCharacterStats.EmpowerPointsUsed.PreSave();
			m_persistentCharacterStats.EmpowerPointsUsed.SaveJson(writer);
			PersistentUtils.WriteJsonComma(writer);
			// ### write out list of GUIDs
			PersistentUtils.WriteJsonArrayBegin(writer, "m_activeProficiencyAbilities");
			for (int j = 0; j < m_persistentCharacterStats.m_activeProficiencyAbilities.Count; j++)
			{
				if (j != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentCharacterStats.m_activeProficiencyAbilities[j].ID.ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);
			//### write out the list of GUIDs for Ability History
			PersistentUtils.WriteJsonArrayBegin(writer, "AbilityHistory");
			for (int k = 0; k < m_persistentCharacterStats.AbilityHistory.Count; k++)
			{
				if (k != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentCharacterStats.AbilityHistory[k].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonArrayBegin(writer, "SpellCastsUsed");
			{
				bool first = true;
				foreach (CharacterClassGameData key in SpellCastsUsed.Keys)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						PersistentUtils.WriteJsonComma(writer);
					}
					PersistentUtils.WriteJsonKeyValuePair(writer, key.ID, SpellCastsUsed[key].ToString());
				}
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);
			//write out AbilityPoolPointsUsed
			PersistentUtils.WriteJsonArrayBegin(writer, "AbilityPoolPointsUsed");
			{
				bool first = true;
				foreach (CharacterClassGameData key in AbilityPoolPointsUsed.Keys)
				{
					if (first)
					{
						first = false;
					}
					else
					{
						PersistentUtils.WriteJsonComma(writer);
					}
					PersistentUtils.WriteJsonKeyValuePair(writer, key.ID, AbilityPoolPointsUsed[key].ToString());
				}
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);
			//save PerEncounterResetTimer
			PersistentUtils.WriteJsonFloat(writer, "PerEncounterResetTimer", m_persistentCharacterStats.PerEncounterResetTimer);
		}

		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			switch (m_loadVersion)
			{
			case 5:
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
				throw new Exception("Invalid version number " + version + " passed into CharacterStats.");
			}
		}

		public virtual void LoadJson(JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}
		#endregion

		#region Gameplay varibles
		/// <summary>
		/// A place for stats things to be saved and compared with DifficultyScaling
		/// </summary>
		protected int m_empowerUsedPerEncounterCount = 0;

		[UnityEngine.Tooltip("If non-zero, this overrides the Game Data Level")]
		[UnityEngine.Range(0, 20)]
		[FormerlySerializedAs("OverrideLevel")]
		public int OverrideStartingLevel = 0;
		[UnityEngine.Tooltip("The GameData object this creature will pull its stats from.")]
		[ExposedGameDataValues(new[]{ "Race", "Subrace", "Gender", "CreatureTypeGD", "BaseClassLevel", "CharacterProgressionTable", "Speaker" })]
		public CharacterStatsGameDataReference CharacterStatsData = new CharacterStatsGameDataReference();
		[UnityEngine.Tooltip("If not None, the character's race will be this, not the Game Data Race")]
		[FormerlySerializedAs("OverrideRace")]
		public GameData.Race OverrideStartingRace;
		[UnityEngine.Tooltip("If not None, the character's subrace will be this, not the Game Data Subrace")]
		[FormerlySerializedAs("OverrideSubrace")]
		public Subrace OverrideStartingSubrace;
		[UnityEngine.Tooltip("If Male or Female, the character's gender will be this, not the Game Data gender")]
		[FormerlySerializedAs("OverrideGender")]
		public GameData.Gender OverrideStartingGender = GameData.Gender.Neuter;
		[UnityEngine.Tooltip("If set, will override the character's speaker on the Game Data. Useful for setting different speaker on an instance (for chatter).")]
		public SpeakerGameDataReference OverrideStartingSpeaker = new SpeakerGameDataReference();
		[HideInInspector]
		public SpeakerGameData OverrideStartingSpeakerData = null;

		[UnityEngine.Tooltip("If set, overrides the display name from the CharacterStatsGameData.")]
		[FormerlySerializedAs("OverrideStartingDisplayName")]
		public DatabaseString OverrideDisplayName = new DatabaseString(StringTableType.Characters);

		/// <summary>
		/// Which defenses individually are known by the player
		/// </summary>
		public BitArray DefensesKnown = new BitArray(4);
		/// <summary>
		/// Which armor ratings are known by the player
		/// </summary>
		public BitArray ArmorRatingsKnown = new BitArray(8);

		/// <summary>
		/// The talents for this character
		/// </summary>
		private ReadOnlyCollection<GenericTalentGameData> m_talentsReadonly = null;

		public OnyxEvent<GameObject, GameObject> OnBeginFlanking = new OnyxEvent<GameObject, GameObject>(); //GameObject is Me, GameObject is Attacker
		public OnyxEvent<GameObject, GameObject> OnEndFlanking = new OnyxEvent<GameObject, GameObject>(); //GameObject is Me, GameObject is Attacker
		public LazyOnyxEvent OnAbilityHistoryChanged = new LazyOnyxEvent();
		public LazyOnyxEvent<GameObject, CombatEventArgs> OnAttackMiss = new LazyOnyxEvent<GameObject, CombatEventArgs>();
		public LazyOnyxEvent<GameObject, CombatEventArgs> OnBeamHits = new LazyOnyxEvent<GameObject, CombatEventArgs>();
		public LazyOnyxEvent<GameObject, CombatEventArgs> OnDamageDealt = new LazyOnyxEvent<GameObject, CombatEventArgs>();
		public LazyOnyxEvent<CombatEventArgs> OnPreIncomingAttackRollCalculated = new LazyOnyxEvent<CombatEventArgs>();
		public readonly OnyxEvent<CharacterStats> OnClassChanged = new OnyxEvent<CharacterStats>();
		public OnyxEvent<GameObject, RestEventArgs> OnResting = new OnyxEvent<GameObject, RestEventArgs>();
		public OnyxEvent<CharacterClassGameData> OnPowerPoolChanged = new OnyxEvent<CharacterClassGameData>();
		public OnyxEvent<CharacterClassGameData, int> OnSpellcastsChanged = new OnyxEvent<CharacterClassGameData, int>();
		public OnyxEvent<GameObject, StatusEffectInstance> OnCausedStatusEffect = new OnyxEvent<GameObject, StatusEffectInstance>();
		public OnyxEvent<GameObject, DamageInfo> OnSuccessfulInterrupt = new OnyxEvent<GameObject, DamageInfo>();

		/// <summary>
		/// Triggers whenever an ability is activated.
		/// </summary>
		public OnyxEvent<GenericAbility, CombatEventArgs> OnActivateAbility = new OnyxEvent<GenericAbility, CombatEventArgs>();
		/// <summary>
		/// Triggers when this character enters an attack animation as the attacker "GameObject"
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnAttackEnter = new OnyxEvent<GameObject, CombatEventArgs>();
		public OnyxEvent<GameObject, CombatEventArgs> OnAttackHitFrame = new OnyxEvent<GameObject, CombatEventArgs>();
		public OnyxEvent<GameObject, CombatEventArgs> OnAttackHits = new OnyxEvent<GameObject, CombatEventArgs>();
		public readonly OnyxEvent<CombatEventArgs> OnPreAttackRollCalculated = new OnyxEvent<CombatEventArgs>();
		/// <summary>
		/// Triggers when this character makes an attack roll.
		/// </summary>
		public readonly OnyxEvent<CharacterStats, CombatEventArgs> OnAttackRollCalculated = new OnyxEvent<CharacterStats, CombatEventArgs>();
		/// <summary>
		/// Triggered after this character deals damage. GameObject is the character the attack hit
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnPostDamageDealt = new OnyxEvent<GameObject, CombatEventArgs>();
		/// <summary>
		/// Triggered when this character applies damage to another character. Will trigger even on a miss.
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnPreCalculateDamageDealt = new OnyxEvent<GameObject, CombatEventArgs>();
		/// <summary>
		/// Will trigger if the character hits
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnPostCalculateDamageDealt = new OnyxEvent<GameObject, CombatEventArgs>();
		public OnyxEvent<GameObject, CombatEventArgs> OnKill = new OnyxEvent<GameObject, CombatEventArgs>();
		/// <summary>
		/// Triggered when this character takes damage from another character. Will trigger even on a miss.
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnPreCalculateDamageTaken = new OnyxEvent<GameObject, CombatEventArgs>();
		public OnyxEvent<GameObject, CombatEventArgs> OnApplyPenetrationRatio = new OnyxEvent<GameObject, CombatEventArgs>();
		/// <summary>
		/// Will trigger if the character was hit
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnPostCalculateDamageTaken = new OnyxEvent<GameObject, CombatEventArgs>();
		/// <summary>
		/// Triggers when this character makes an attack roll from another character and the attack did not miss
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnPostIncomingAttackRollCalculated = new OnyxEvent<GameObject, CombatEventArgs>();
		/// <summary>
		/// Triggers when a character becomes engaged with me (gameobject).
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnEngagement = new OnyxEvent<GameObject, CombatEventArgs>();
		/// <summary>
		/// Triggers when another character becomes engaged with me (gameobject).
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnEngagedByOther = new OnyxEvent<GameObject, CombatEventArgs>();
		/// <summary>
		/// Triggers when a character disengages with me (gameobject)
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnEngagementBreak = new OnyxEvent<GameObject, CombatEventArgs>();
		/// <summary>
		/// Triggers when another character breaks engagement with me (gameobject)
		/// </summary>
		public OnyxEvent<GameObject, CombatEventArgs> OnEngagementByOtherBroken = new OnyxEvent<GameObject, CombatEventArgs>();
		public OnyxEvent<GenericAbility, CombatEventArgs> OnDeactivateAbility = new OnyxEvent<GenericAbility, CombatEventArgs>();
		#endregion

		#region Variables
		#region Character Data

		/// <summary>
		/// Triggers when this character is threatened by another character (GameObject).
		/// </summary>
		public LazyOnyxEvent<GameObject> OnThreat = new LazyOnyxEvent<GameObject>();
		/// <summary>
		/// Triggers when another character (GameObject) is threatened by this character.
		/// </summary>
		public LazyOnyxEvent<GameObject> OnThreatenedByOther = new LazyOnyxEvent<GameObject>();
		/// <summary>
		/// Triggers when a character (GameObject) breaks threatening of this character.
		/// </summary>
		public LazyOnyxEvent<GameObject> OnThreatBreak = new LazyOnyxEvent<GameObject>();
		/// <summary>
		/// Triggers when another character (GameObject) stops threatening this character.
		/// </summary>
		public LazyOnyxEvent<GameObject> OnThreatenedByOtherBroken = new LazyOnyxEvent<GameObject>();
		/// <summary>
		/// Whether the character is in the player's party.
		/// </summary>
		bool m_isPartyMember = false;

		/// <summary>
		/// The default unarmed attack that this character has access to as a primary hand attack.
		/// </summary>
		[System.NonSerialized]
		AttackBase m_primaryUnarmedAttack = null;
		/// <summary>
		/// The default unarmed attack that this character has access to as a secondary hand attack.
		/// </summary>
		[System.NonSerialized]
		AttackBase m_secondaryUnarmedAttack = null;

		/// <summary>
		/// Which attack we are recovering from.
		/// </summary>
		[NonSerialized]
		AttackBase m_recoveringFromAttack = null;

		AbilityList m_abilityList = null;

		/// <summary>
		/// Keeps track of the current state of Invisibility.
		/// </summary>
		int m_invisState = 0;
		
		/// <summary>
		/// Current total time requires for complete form of all recovering attacks
		/// </summary>
		float m_totalRecoveryTime = 0;

		/// <summary>
		/// Timer for weapon switching
		/// </summary>
		float m_weaponSwitchingTimer = 0.0f;

		/// <summary>
		/// Time during which our attack or abilities are interrupted.
		/// </summary>
		float m_interruptTimer = 0.0f;

		float m_invisibleLingerDuration = 0.0f;

		/// <summary>
		/// A lock on equipment that prevents equipping/unequipping items but allows bypass via passing correct unlock code
		/// </summary>
		private uint m_EquipmentLock = 0;

		/// <summary>
		/// Only for serialization if the level editor has an overriden race
		/// </summary>
		private RaceGameData m_overrideRaceData = null;
		
		/// <summary>
		/// Only for serialization if the level editor has an overriden subrace
		/// </summary>
		private SubraceGameData m_overrideSubraceData = null;
		
		/// <summary>
		/// Time (in seconds) since the character's last action or movement.
		/// </summary>
		float m_idleTimer = 0f;

		/// <summary>
		/// Has this character been initialized for the first time yet?
		/// </summary>
		bool m_initialized = false;

		private List<CharacterStats> m_flankers = new List<CharacterStats>();
		private float m_cachedMaxHealth = -1f;
		private float m_cachedMaxHealthNoInjuries = -1f;
		private int m_cachedEngageableCount = -1;
		private int m_cachedPauseRecovery = -1;
		private int m_cachedDisableModalAbilities = -1;
		private int m_cachedHideHealth = -1;
		private float m_fogRevealRadiusBonus = -1f;
		private Dictionary<int, float> m_trapCooldownTimers = new Dictionary<int, float>();
		protected Dictionary<CharacterClassGameData, CharacterClassLevelData> m_allClassLevelData = new Dictionary<CharacterClassGameData, CharacterClassLevelData>(12);
		private AdjustedValue m_baseMaxHealthFromClass = 1f;
		private bool m_baseMaxHealthFromClassDirty = true;
		#endregion

		#region Level-up Notification
		/// <summary>
		/// Is there a status effect in the character's statuses that is a change form effect?
		/// </summary>
		bool m_hasChangeFormEffect = false;

		/// <summary>
		/// The value of m_experience at which the character should be notified of leveling up.
		/// </summary>
		float m_notifyLevelUpAt = 0f;
		#endregion

		#region Component References
		protected Mover m_mover = null;
		protected Equipment m_equipment = null;
		protected ScaledContent m_scaledContent = null;
		protected AIController m_aiController = null;
		protected Health m_health = null;
		protected PartyMember m_partyMember = null;
		StatusEffectManager m_statusEffectManager = null;
		#endregion

        #region Class-related Variables
        #region Helper buffers
        List<Game.GameData.CharacterClassGameData> m_getClassesBuffer;
        #endregion

        /// <summary>
		/// The title string for the primary class. Obtained by estimating the level up text from 0 to this character's level.
		/// </summary>
		protected int m_classTitleStringID = 0;
		#endregion
		#endregion

		#region Public Functions
		#region ComputeDifficultyScale
		public const string CharacterStatsDebugTag = "Character Stats Debug";
		#endregion
		#endregion
	}
}
