/*
 * Part of CharacterStats that rebuilds the persistent stats record from five older binary save
 * layouts, and adds debug switches and properties that pick per-instance overrides before falling
 * back to CharacterStatsData. Each LoadVersionN method first clears m_persistentCharacterStats,
 * then reads fields in a fixed order from the BinaryReader, so the read order is the format.
 * Versions 2 to 5 share one prefix, and each newer one appends sections. Version 1 instead has two
 * class sections after the talents, which it reads and discards. Game data referenced by GUID is
 * resolved through ResourceManager, and missing entries get Empty placeholders. The debug flag
 * word is kept in PlayerPrefs, so it carries over between sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public partial class CharacterStats : OnyxBehavior, IPersistentData, IPersistentDataJson, IDisplayName, IGender, IAbilityTooltipContent, IStatusEffectTarget, IAttacker, IHasCharacterClasses, IGameDataSelectionListener, IGameDataOwner, IIcon, IUniqueID
    {
        #region Legacy load methods

#pragma warning disable CS0612, CS0618
        /// <summary>
        /// Reads the longest legacy layout. The stream has no field markers, so every read must
        /// match the writer's order and type exactly. One extra or missing read shifts every later
        /// value and corrupts the rest of the record.
        /// </summary>
        private void LoadVersion5(System.IO.BinaryReader reader)
		{
			// Clearing first means any field this layout does not contain keeps its cleared value
			// rather than data left over from an earlier load.
			m_persistentCharacterStats.Clear();

			// m_experience
			m_persistentCharacterStats.m_experience = PersistentUtils.ReadInt(reader);

			// m_level
			m_persistentCharacterStats.Level = PersistentUtils.ReadInt(reader);

			// m_notifiedLevel
			m_persistentCharacterStats.m_notifiedLevel = PersistentUtils.ReadInt(reader);

			// m_fatigueAccrued
			m_persistentCharacterStats.m_fatigueAccrued = PersistentUtils.ReadFloat(reader);

			// EvadeEverything
			m_persistentCharacterStats.EvadeEverything = PersistentUtils.ReadBool(reader);

			// AttackerToHitRollOverride
			m_persistentCharacterStats.AttackerToHitRollOverride = PersistentUtils.ReadInt(reader);

			// CurrentGrimoireCooldown
			m_persistentCharacterStats.CurrentGrimoireCooldown = PersistentUtils.ReadFloat(reader);

			// m_detectTimer
			m_persistentCharacterStats.m_detectTimer = PersistentUtils.ReadFloat(reader);

			// RecoveryTimer
			m_persistentCharacterStats.RecoveryTimer = PersistentUtils.ReadFloat(reader);

			// m_hasStartingAbilities
			m_persistentCharacterStats.m_hasStartingAbilities = PersistentUtils.ReadBool(reader);

			// ModalCooldownTimers
			ModalCooldownTimers.Clear();
			// Modal timers are stored as a count, then all N GUIDs, then all N floats, not as
			// interleaved pairs. For example, count 2 followed by GUID A, GUID B, 1.5, 0.0 gives
			// A→1.5 and B→0.0.
			int iModalTimers = PersistentUtils.ReadInt(reader);
			var modalKeys = new List<ModalGroupGameData>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				// The `as` cast yields null when the GUID resolves to nothing or to another type.
				// Replacing null with ModalGroupGameData.Empty keeps index i lined up with its
				// value and avoids a null key.
				modalKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ModalGroupGameData);
				if (modalKeys[i] == null) { modalKeys[i] = ModalGroupGameData.Empty; }
			}
			var modalValues = new List<float>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				modalValues.Add(PersistentUtils.ReadFloat(reader));
			}
			for (int i = 0; i < iModalTimers; ++i)
			{
				// Assignment by indexer means a repeated key keeps only its last value. For
				// example, two unresolved GUIDs both become Empty, and the second timer overwrites
				// the first, so the dictionary can end up smaller than iModalTimers.
				ModalCooldownTimers[modalKeys[i]] = modalValues[i];
			}
			// END ModalCooldownTimers

			// Talents
			m_talents.Clear();
			// The talent list is a count followed by that many GUIDs. Each GUID is resolved to
			// GenericTalentGameData as it is read.
			int talentSize = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < talentSize; ++ii)
			{
				m_persistentCharacterStats.m_talents.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GenericTalentGameData);
				// Unresolved talents become GenericTalentGameData.Empty instead of being dropped,
				// so the loaded list length always equals the saved count.
				if (m_persistentCharacterStats.m_talents[ii] == null) { m_persistentCharacterStats.m_talents[ii] = GenericTalentGameData.Empty; }
			}

			// Ability Cap Points
			int length = PersistentUtils.ReadInt(reader);
			// The length prefix is read here and handed to EmpowerPointsUsed.Load, which consumes
			// that many entries from the same stream.
			m_persistentCharacterStats.EmpowerPointsUsed.Load(reader, length);

			// Active PA
			// count of active pa
			m_activeProficiencyAbilities.Clear();
			// Active proficiency abilities use the same layout as talents: a count, then GUIDs,
			// with GenericAbilityGameData.Empty standing in for any that fail to resolve.
			int activePACount = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < activePACount; ++ii)
			{
				m_persistentCharacterStats.m_activeProficiencyAbilities.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GenericAbilityGameData);
				if (m_persistentCharacterStats.m_activeProficiencyAbilities[ii] == null) { m_persistentCharacterStats.m_activeProficiencyAbilities[ii] = GenericAbilityGameData.Empty; }
			}

			// Ability History
			AbilityHistory.Clear();
			int abilityHistorySize = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < abilityHistorySize; ++ii)
			{
				// History entries stay raw GUIDs and are not resolved, so an entry whose game data
				// no longer exists is still kept.
				m_persistentCharacterStats.AbilityHistory.Add(PersistentUtils.ReadGuid(reader));
			}

			// SpellCastsUsed
			// Cleared as we move to brand new game data when loaded.
			SpellCastsUsed.Clear();
			// Count of each Dictionary
			int spellsUsedCount = PersistentUtils.ReadInt(reader);
			// Keys
			var spellUsedKeys = new List<CharacterClassGameData>();
			// Spell-cast keys are class GUIDs. Unresolved ones become
			// CharacterClassGameData.Empty, like the modal keys above.
			for (int i = 0; i < spellsUsedCount; ++i)
			{
				spellUsedKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CharacterClassGameData);
				if (spellUsedKeys[i] == null) { spellUsedKeys[i] = CharacterClassGameData.Empty; }
			}
			// Values
			var spellUsedValues = new List<IntArray>();
			for (int i = 0; i < spellsUsedCount; ++i)
			{
				// Each value carries its own element count and a GUID naming its concrete type.
				// SaveLoadManager maps that GUID to a Type, Activator builds an instance, and Load
				// then reads count elements into it.
				int count = PersistentUtils.ReadInt(reader);
				Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
				IntArray value = Activator.CreateInstance(type) as IntArray;
				value.Load(reader, count);
				spellUsedValues.Add(value);
			}
			// Place Key/Value within the cleared Dictionary
			for (int i = 0; i < spellsUsedCount; ++i)
			{
				// All keys are read before any values, so key i pairs with value i. Duplicate keys
				// keep the later IntArray.
				SpellCastsUsed[spellUsedKeys[i]] = spellUsedValues[i];
			}

			// AbilityPoolPointsUsed
			// Cleared as we want to start fresh when changing a class, not load old data overtop of it.
			AbilityPoolPointsUsed.Clear();
			// Ability pool points use the same keys-then-values layout as spell casts, but each
			// value is a single int.
			int abilityPoolPointsUsedCount = PersistentUtils.ReadInt(reader);
			// Keys
			var abilityPoolPointsUsedKeys = new List<CharacterClassGameData>();
			for (int i = 0; i < abilityPoolPointsUsedCount; ++i)
			{
				abilityPoolPointsUsedKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as CharacterClassGameData);
				if (abilityPoolPointsUsedKeys[i] == null) { abilityPoolPointsUsedKeys[i] = CharacterClassGameData.Empty; }
			}
			// Values
			var abilityPoolPointsUsedValues = new List<int>();
			for (int i = 0; i < abilityPoolPointsUsedCount; ++i)
			{
				abilityPoolPointsUsedValues.Add(PersistentUtils.ReadInt(reader));
			}
			// Place Key/Value within the cleared Dictionary
			for (int i = 0; i < abilityPoolPointsUsedCount; ++i)
			{
				// The same overwrite rule applies: a repeated or Empty key keeps only the last
				// points value read.
				AbilityPoolPointsUsed[abilityPoolPointsUsedKeys[i]] = abilityPoolPointsUsedValues[i];
			}

			// PerEncounterResetTimer
			m_persistentCharacterStats.PerEncounterResetTimer = PersistentUtils.ReadFloat(reader);
		}
		/// <summary>
		/// Reads the version 5 layout up to and including ability history, then stops. Spell casts
		/// used, ability pool points and PerEncounterResetTimer are not read from a version 4
		/// stream.
		/// </summary>
		private void LoadVersion4(System.IO.BinaryReader reader)
		{
			m_persistentCharacterStats.Clear();

			// m_experience
			m_persistentCharacterStats.m_experience = PersistentUtils.ReadInt(reader);

			// m_level
			m_persistentCharacterStats.Level = PersistentUtils.ReadInt(reader);

			// m_notifiedLevel
			m_persistentCharacterStats.m_notifiedLevel = PersistentUtils.ReadInt(reader);

			// m_fatigueAccrued
			m_persistentCharacterStats.m_fatigueAccrued = PersistentUtils.ReadFloat(reader);

			// EvadeEverything
			m_persistentCharacterStats.EvadeEverything = PersistentUtils.ReadBool(reader);

			// AttackerToHitRollOverride
			m_persistentCharacterStats.AttackerToHitRollOverride = PersistentUtils.ReadInt(reader);

			// CurrentGrimoireCooldown
			m_persistentCharacterStats.CurrentGrimoireCooldown = PersistentUtils.ReadFloat(reader);

			// m_detectTimer
			m_persistentCharacterStats.m_detectTimer = PersistentUtils.ReadFloat(reader);

			// RecoveryTimer
			m_persistentCharacterStats.RecoveryTimer = PersistentUtils.ReadFloat(reader);

			// m_hasStartingAbilities
			m_persistentCharacterStats.m_hasStartingAbilities = PersistentUtils.ReadBool(reader);

			// ModalCooldownTimers
			ModalCooldownTimers.Clear();
			int iModalTimers = PersistentUtils.ReadInt(reader);
			var modalKeys = new List<ModalGroupGameData>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				modalKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ModalGroupGameData);
				if (modalKeys[i] == null) { modalKeys[i] = ModalGroupGameData.Empty; }
			}
			var modalValues = new List<float>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				modalValues.Add(PersistentUtils.ReadFloat(reader));
			}
			for (int i = 0; i < iModalTimers; ++i)
			{
				ModalCooldownTimers[modalKeys[i]] = modalValues[i];
			}
			// END ModalCooldownTimers

			// Talents
			m_talents.Clear();
			int talentSize = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < talentSize; ++ii)
			{
				m_persistentCharacterStats.m_talents.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GenericTalentGameData);
				if (m_persistentCharacterStats.m_talents[ii] == null) { m_persistentCharacterStats.m_talents[ii] = GenericTalentGameData.Empty; }
			}

			// Ability Cap Points
			int length = PersistentUtils.ReadInt(reader);
			m_persistentCharacterStats.EmpowerPointsUsed.Load(reader, length);

			// Active PA
			// count of active pa
			m_activeProficiencyAbilities.Clear();
			int activePACount = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < activePACount; ++ii)
			{
				m_persistentCharacterStats.m_activeProficiencyAbilities.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GenericAbilityGameData);
				if (m_persistentCharacterStats.m_activeProficiencyAbilities[ii] == null) { m_persistentCharacterStats.m_activeProficiencyAbilities[ii] = GenericAbilityGameData.Empty; }
			}

			// Ability History
			AbilityHistory.Clear();
			int abilityHistorySize = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < abilityHistorySize; ++ii)
			{
				m_persistentCharacterStats.AbilityHistory.Add(PersistentUtils.ReadGuid(reader));
			}
		}
		/// <summary>
		/// Reads the shared prefix through active proficiency abilities. AbilityHistory is neither
		/// read nor cleared here, so it only holds whatever the opening Clear leaves.
		/// </summary>
		private void LoadVersion3(System.IO.BinaryReader reader)
		{
			m_persistentCharacterStats.Clear();

			// m_experience
			m_persistentCharacterStats.m_experience = PersistentUtils.ReadInt(reader);

			// m_level
			m_persistentCharacterStats.Level = PersistentUtils.ReadInt(reader);

			// m_notifiedLevel
			m_persistentCharacterStats.m_notifiedLevel = PersistentUtils.ReadInt(reader);

			// m_fatigueAccrued
			m_persistentCharacterStats.m_fatigueAccrued = PersistentUtils.ReadFloat(reader);

			// EvadeEverything
			m_persistentCharacterStats.EvadeEverything = PersistentUtils.ReadBool(reader);

			// AttackerToHitRollOverride
			m_persistentCharacterStats.AttackerToHitRollOverride = PersistentUtils.ReadInt(reader);

			// CurrentGrimoireCooldown
			m_persistentCharacterStats.CurrentGrimoireCooldown = PersistentUtils.ReadFloat(reader);

			// m_detectTimer
			m_persistentCharacterStats.m_detectTimer = PersistentUtils.ReadFloat(reader);

			// RecoveryTimer
			m_persistentCharacterStats.RecoveryTimer = PersistentUtils.ReadFloat(reader);

			// m_hasStartingAbilities
			m_persistentCharacterStats.m_hasStartingAbilities = PersistentUtils.ReadBool(reader);

			// ModalCooldownTimers
			ModalCooldownTimers.Clear();
			int iModalTimers = PersistentUtils.ReadInt(reader);
			var modalKeys = new List<ModalGroupGameData>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				modalKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ModalGroupGameData);
				if (modalKeys[i] == null) { modalKeys[i] = ModalGroupGameData.Empty; }
			}
			var modalValues = new List<float>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				modalValues.Add(PersistentUtils.ReadFloat(reader));
			}
			for (int i = 0; i < iModalTimers; ++i)
			{
				ModalCooldownTimers[modalKeys[i]] = modalValues[i];
			}
			// END ModalCooldownTimers

			// Talents
			m_talents.Clear();
			int talentSize = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < talentSize; ++ii)
			{
				m_persistentCharacterStats.m_talents.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GenericTalentGameData);
				if (m_persistentCharacterStats.m_talents[ii] == null) { m_persistentCharacterStats.m_talents[ii] = GenericTalentGameData.Empty; }
			}

			// Ability Cap Points
			int length = PersistentUtils.ReadInt(reader);
			m_persistentCharacterStats.EmpowerPointsUsed.Load(reader, length);

			// Active PA
			// count of active pa
			m_activeProficiencyAbilities.Clear();
			int activePACount = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < activePACount; ++ii)
			{
				m_persistentCharacterStats.m_activeProficiencyAbilities.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GenericAbilityGameData);
				if (m_persistentCharacterStats.m_activeProficiencyAbilities[ii] == null) { m_persistentCharacterStats.m_activeProficiencyAbilities[ii] = GenericAbilityGameData.Empty; }
			}
		}
		/// <summary>
		/// Reads the shortest of the shared layouts: the scalar fields, modal timers, talents and
		/// empower points, with no proficiency abilities or history.
		/// </summary>
		private void LoadVersion2(System.IO.BinaryReader reader)
		{
			m_persistentCharacterStats.Clear();

			// m_experience
			m_persistentCharacterStats.m_experience = PersistentUtils.ReadInt(reader);

			// m_level
			m_persistentCharacterStats.Level = PersistentUtils.ReadInt(reader);

			// m_notifiedLevel
			m_persistentCharacterStats.m_notifiedLevel = PersistentUtils.ReadInt(reader);

			// m_fatigueAccrued
			m_persistentCharacterStats.m_fatigueAccrued = PersistentUtils.ReadFloat(reader);

			// EvadeEverything
			m_persistentCharacterStats.EvadeEverything = PersistentUtils.ReadBool(reader);

			// AttackerToHitRollOverride
			m_persistentCharacterStats.AttackerToHitRollOverride = PersistentUtils.ReadInt(reader);

			// CurrentGrimoireCooldown
			m_persistentCharacterStats.CurrentGrimoireCooldown = PersistentUtils.ReadFloat(reader);

			// m_detectTimer
			m_persistentCharacterStats.m_detectTimer = PersistentUtils.ReadFloat(reader);

			// RecoveryTimer
			m_persistentCharacterStats.RecoveryTimer = PersistentUtils.ReadFloat(reader);

			// m_hasStartingAbilities
			m_persistentCharacterStats.m_hasStartingAbilities = PersistentUtils.ReadBool(reader);

			// ModalCooldownTimers
			ModalCooldownTimers.Clear();
			int iModalTimers = PersistentUtils.ReadInt(reader);
			var modalKeys = new List<ModalGroupGameData>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				modalKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ModalGroupGameData);
				if (modalKeys[i] == null) { modalKeys[i] = ModalGroupGameData.Empty; }
			}
			var modalValues = new List<float>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				modalValues.Add(PersistentUtils.ReadFloat(reader));
			}
			for (int i = 0; i < iModalTimers; ++i)
			{
				ModalCooldownTimers[modalKeys[i]] = modalValues[i];
			}
			// END ModalCooldownTimers

			// Talents
			m_talents.Clear();
			int talentSize = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < talentSize; ++ii)
			{
				m_persistentCharacterStats.m_talents.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GenericTalentGameData);
				if (m_persistentCharacterStats.m_talents[ii] == null) { m_persistentCharacterStats.m_talents[ii] = GenericTalentGameData.Empty; }
			}

			// Ability Cap Points
			int length = PersistentUtils.ReadInt(reader);
			m_persistentCharacterStats.EmpowerPointsUsed.Load(reader, length);
		}

		/// <summary>
		/// Follows the shared prefix through talents, then reads two class-related sections only to
		/// move the stream past them before the empower points. Their values are never stored.
		/// </summary>
		private void LoadVersion1(System.IO.BinaryReader reader)
		{
			m_persistentCharacterStats.Clear();

			// m_experience
			m_persistentCharacterStats.m_experience = PersistentUtils.ReadInt(reader);

			// m_level
			m_persistentCharacterStats.Level = PersistentUtils.ReadInt(reader);

			// m_notifiedLevel
			m_persistentCharacterStats.m_notifiedLevel = PersistentUtils.ReadInt(reader);

			// m_fatigueAccrued
			m_persistentCharacterStats.m_fatigueAccrued = PersistentUtils.ReadFloat(reader);

			// EvadeEverything
			m_persistentCharacterStats.EvadeEverything = PersistentUtils.ReadBool(reader);

			// AttackerToHitRollOverride
			m_persistentCharacterStats.AttackerToHitRollOverride = PersistentUtils.ReadInt(reader);

			// CurrentGrimoireCooldown
			m_persistentCharacterStats.CurrentGrimoireCooldown = PersistentUtils.ReadFloat(reader);

			// m_detectTimer
			m_persistentCharacterStats.m_detectTimer = PersistentUtils.ReadFloat(reader);

			// RecoveryTimer
			m_persistentCharacterStats.RecoveryTimer = PersistentUtils.ReadFloat(reader);

			// m_hasStartingAbilities
			m_persistentCharacterStats.m_hasStartingAbilities = PersistentUtils.ReadBool(reader);

			// ModalCooldownTimers
			ModalCooldownTimers.Clear();
			int iModalTimers = PersistentUtils.ReadInt(reader);
			var modalKeys = new List<ModalGroupGameData>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				modalKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ModalGroupGameData);
				if (modalKeys[i] == null) { modalKeys[i] = ModalGroupGameData.Empty; }
			}
			var modalValues = new List<float>();
			for (int i = 0; i < iModalTimers; ++i)
			{
				modalValues.Add(PersistentUtils.ReadFloat(reader));
			}
			for (int i = 0; i < iModalTimers; ++i)
			{
				ModalCooldownTimers[modalKeys[i]] = modalValues[i];
			}
			// END ModalCooldownTimers

			// Talents
			m_talents.Clear();
			int talentSize = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < talentSize; ++ii)
			{
				m_persistentCharacterStats.m_talents.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GenericTalentGameData);
				if (m_persistentCharacterStats.m_talents[ii] == null) { m_persistentCharacterStats.m_talents[ii] = GenericTalentGameData.Empty; }
			}

			// m_activeCharacterClasses
			int activeCharClassSize = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < activeCharClassSize; ++ii)
			{
				// The returned enum is discarded. The call exists only so the reader consumes the
				// bytes of each saved class entry.
				PersistentUtils.ReadEnum(reader, typeof(CharacterClass));
			}

			// m_characterClassSpellCapChosen
			int spellCapChosenSize = PersistentUtils.ReadInt(reader);
			for (int ii = 0; ii < spellCapChosenSize; ++ii)
			{
				// A bool flag tells whether this entry has a payload. When it is false nothing
				// more is read; when it is true the count, type GUID and IntArray data are read
				// into temp and thrown away.
				if (PersistentUtils.ReadBool(reader))
				{
					int size = PersistentUtils.ReadInt(reader);
					Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
					IntArray temp = Activator.CreateInstance(type) as IntArray;
					temp.Load(reader, size);
				}
			}

			// Ability Cap Points
			int length = PersistentUtils.ReadInt(reader);
			// As in the other layouts, empower points come last. They can only be read correctly
			// after both skipped class sections have been fully consumed.
			m_persistentCharacterStats.EmpowerPointsUsed.Load(reader, length);
		}
#pragma warning restore CS0612, CS0618

        #endregion

        public string OverrideDisplayNameString { get; set; }

        /// <summary>
        /// Reads and toggles just the Sticky bit. Each set rewrites the whole ActiveDebugFlags
        /// word, so other bits keep their current values.
        /// </summary>
        public static bool DebugSticky
        {
            get
            {
                return (ActiveDebugFlags & DebugFlags.Sticky) != 0;
            }
            set
            {
                if (value)
                {
                    ActiveDebugFlags |= DebugFlags.Sticky;
                }
                else
                {
                    ActiveDebugFlags &= ~DebugFlags.Sticky;
                }
            }
        }

        /// <summary>
        /// Backed by PlayerPrefs, so the flags persist between runs. The get falls back to the
        /// stored default 111 when the key has never been written.
        /// </summary>
        public static DebugFlags ActiveDebugFlags
        {
            get
            {
                return (DebugFlags)PlayerPrefs.GetInt("DEBUG_CStatsDebugFlags", 111);
            }
            set
            {
                PlayerPrefs.SetInt("DEBUG_CStatsDebugFlags", (int)value);
            }
        }

        /// <summary>
        /// Unlike the flags above, this switch lives only in the static field s_debugStats and is
        /// not persisted. Turning it off also removes the text posted under CharacterStatsDebugTag
        /// from UIDebug.
        /// </summary>
        public static bool DebugStats
        {
            get
            {
                return s_debugStats;
            }
            set
            {
                s_debugStats = value;
                if (!value)
                {
                    UIDebug.Instance.RemoveText(CharacterStatsDebugTag);
                }
            }
        }

        #region Static Properties
        /// <summary>
        /// Backer beta mode caps level at 9. Otherwise the cap comes from the global game settings
        /// asset, read on each access.
        /// </summary>
        public static int PlayerLevelCap
        {
            get
            {
                if (GameState.BackerBetaMode)
                {
                    return 9;
                }

                return GlobalGameSettingsGameData.Instance.BasePlayerLevelCap;
            }
        }
        #endregion

        public static event EventHandler OnCharacterStatsStart;

        public event EventHandler OnLevelUp;

        public event DefenseEvent OnDefenseAdjustment;

        public event EventHandler OnWoundAdded;

        #region IDisplayName
        /// <summary>
        /// Falls back to default(Race) when no race data is available, whether from an override or
        /// from CharacterStatsData.
        /// </summary>
        public virtual Race CharacterRace
        {
            get { return RaceData != null ? RaceData.Type : default(Race); }
        }
        #endregion

        #region IGender
        public virtual Subrace CharacterSubrace
        {
            get
            {
                // default(Subrace) means "no override", so an override set to that value cannot be
                // told apart from none and falls through to the data's subrace.
                return OverrideStartingSubrace == default(Subrace) ? CharacterStatsData.Subrace.Type : OverrideStartingSubrace;
            }
        }

        public virtual CreatureTypeGameData CreatureType
        {
            get
            {
                return CharacterStatsData.CreatureTypeGD;
            }
        }

        /// <summary>
        /// A race override is looked up through CustomGameDataLookup on first access and cached in
        /// m_overrideRaceData. Later reads reuse that object without looking it up again.
        /// </summary>
        public virtual RaceGameData RaceData
        {
            get
            {
                if (OverrideStartingRace != default(Race))
                {
                    if (m_overrideRaceData == null)
                    {
                        m_overrideRaceData = CustomGameDataLookup.GetRace(OverrideStartingRace);
                    }
                    return m_overrideRaceData;
                }
                return CharacterStatsData.Race;
            }
        }

        /// <summary>
        /// Same pattern as RaceData: the override subrace is resolved once into
        /// m_overrideSubraceData, and a default override falls back to CharacterStatsData.
        /// </summary>
        public virtual SubraceGameData SubraceData
        {
            get
            {
                if (OverrideStartingSubrace != default(Subrace))
                {
                    if (m_overrideSubraceData == null)
                    {
                        m_overrideSubraceData = CustomGameDataLookup.GetSubrace(OverrideStartingSubrace);
                    }
                    return m_overrideSubraceData;
                }
                return CharacterStatsData.Subrace;
            }
        }

        public virtual CultureGameData Culture
        {
            get { return CharacterStatsData.Culture; }
        }

        public virtual BackgroundGameData Background
        {
            get { return CharacterStatsData.Background; }
        }

        /// <summary>
        /// Precedence is a direct speaker data object first, then the speaker reference's Data, and
        /// only then the speaker from CharacterStatsData.
        /// </summary>
        public virtual SpeakerGameData Speaker
        {
            get
            {
                if (!DataObject.IsNullOrEmpty(OverrideStartingSpeakerData))
                    return OverrideStartingSpeakerData;

                if (!DataReference.IsNullOrEmpty(OverrideStartingSpeaker))
                    return OverrideStartingSpeaker.Data;

                return CharacterStatsData.Speaker;
            }
        }

        public virtual int BaseDexterity
        {
            get { return CharacterStatsData.BaseDexterity; }
        }

        public virtual int BaseMight
        {
            get { return CharacterStatsData.BaseMight; }
        }

        public virtual int BaseResolve
        {
            get { return CharacterStatsData.BaseResolve; }
        }

        public virtual int BaseIntellect
        {
            get { return CharacterStatsData.BaseIntellect; }
        }

        public virtual int BasePerception
        {
            get { return CharacterStatsData.BasePerception; }
        }

        public virtual int BaseConstitution
        {
            get { return CharacterStatsData.BaseConstitution; }
        }

        public virtual PersonalityGameData PersonalityData
        {
            get { return CharacterStatsData.Personality; }
        }

        public virtual AnimationAudioEventListGameData AnimationAudioData
        {
            get { return CharacterStatsData.AnimationAudioEventList; }
        }

        /// <summary>
        /// Any positive OverrideStartingLevel wins. Zero or negative means no override, and the
        /// level comes from the stats data.
        /// </summary>
        public int BaseLevel
        {
            get
            {
                if (OverrideStartingLevel > 0)
                {
                    return OverrideStartingLevel;
                }

                return CharacterStatsData.Data.GetCharacterLevel();
            }
        }

        /// <summary>
        /// This is the gain over the starting level. For example, Level 7 with BaseLevel 5 gives 2,
        /// and the result is negative if Level is below BaseLevel.
        /// </summary>
        public int LevelAdjustment
        {
            get { return Level - BaseLevel; }
        }

        /// <summary>
        /// Uses the character's priest subclass. DeityGameData.Empty is returned when there is no
        /// such subclass or it is not a PriestSubClassGameData.
        /// </summary>
        public DeityGameData Deity
        {
            get
            {
                PriestSubClassGameData cc = IHasCharacterClassesUtility.GetSubClass(this, GlobalReferencesGameData.Instance.PriestClass) as PriestSubClassGameData;
                if (cc != null)
                {
                    return cc.Deity;
                }
                else
                {
                    return DeityGameData.Empty;
                }
            }
        }

        /// <summary>
        /// Mirrors Deity for paladins, returning PaladinOrderGameData.Empty when no
        /// PaladinSubClassGameData is found for the paladin class.
        /// </summary>
        public PaladinOrderGameData PaladinOrder
        {
            get
            {
                PaladinSubClassGameData cc = IHasCharacterClassesUtility.GetSubClass(this, GlobalReferencesGameData.Instance.PaladinClass) as PaladinSubClassGameData;
                if (cc != null)
                {
                    return cc.PaladinOrder;
                }
                else
                {
                    return PaladinOrderGameData.Empty;
                }
            }
        }

        /// <summary>
        /// Gender.Neuter means "no override", so an override cannot force Neuter. Empty stats data
        /// yields Male rather than reading Gender from it.
        /// </summary>
        public virtual Gender Gender
        {
            get
            {
                if (OverrideStartingGender != Gender.Neuter)
                {
                    return OverrideStartingGender;
                }
                else
                {
                    if (CharacterStatsData.IsEmpty())
                    {
                        return Gender.Male;
                    }
                    return CharacterStatsData.Gender;
                }
            }
        }

        public virtual CharacterProgressionTableGameData ProgressionTable
        {
            get
            {
                return CharacterStatsData.CharacterProgressionTable;
            }
        }

        public AttackBase PrimaryUnarmedAttack { get { return m_primaryUnarmedAttack; } }

        public AttackBase SecondaryUnarmedAttack { get { return m_secondaryUnarmedAttack; } }

        /// <summary>
        /// With no equipment component this falls back to the unarmed attack. With equipment, the
        /// choice is left entirely to m_equipment.
        /// </summary>
        public AttackBase PrimaryAttack { get { return m_equipment == null ? PrimaryUnarmedAttack : m_equipment.PrimaryAttack; } }

        /// <summary>
        /// Same fallback as PrimaryAttack, using the secondary unarmed attack when m_equipment is
        /// null.
        /// </summary>
        public AttackBase SecondaryAttack { get { return m_equipment == null ? SecondaryUnarmedAttack : m_equipment.SecondaryAttack; } }

        #endregion

        public int DefenseBonusFromLevel
        {
            get { return CharacterStatsUtility.GetDefenseBonusFromLevel(Level); }
        }

        public int AccuracyBonusFromLevel
        {
            get { return CharacterStatsUtility.GetAccuracyBonusFromLevel(Level); }
        }

        public int Experience
        {
            get { return m_experience; }
            set
            {
                // The value is clamped to GetMaxExperienceObtainable before it is stored, so
                // CheckNotifyLevelUp always sees the clamped amount. For example, if the maximum
                // is 1000, setting 1500 stores 1000.
                m_experience = Mathf.Min(value, GetMaxExperienceObtainable());
                CheckNotifyLevelUp();
            }
        }

        public AbilityList AbilityList
        {
            get
            {
                // The component is fetched or added on first access and cached. Later calls skip
                // the GetOrAddComponent lookup.
                if (m_abilityList == null)
                {
                    m_abilityList = ResourceManager.GetOrAddComponent<AbilityList>(gameObject);
                }
                return m_abilityList;
            }
        }

        public bool IsPartyMember
        {
            get
            {
                return m_isPartyMember;
            }
            set
            {
                // ResetCachedStats runs on every assignment, even when the value does not change.
                m_isPartyMember = value;
                ResetCachedStats();
            }
        }

        public bool IsPartySummon
        {
            get
            {
                // True only when a summoner is found and PartyManager reports it as an active
                // party member. A summon with no summoner returns false.
                GameObject summoner = SummonedCharacter.FindSummoner(this.gameObject);
                return summoner != null && PartyManager.Instance.IsActivePartyMember(summoner);
            }
        }

        public bool IsEquipmentLocked
        {
            // Any nonzero lock value counts as locked. Only zero means the equipment is free.
            get { return m_EquipmentLock != 0; }
        }
    }
}
