using Ionic.Zip;
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Game.GameData;

namespace Game
{
    // Top level singleton for managing all save games and object serialization
    public static class SaveLoadManager
    {
        // Event and notifiers
        #region Events & Notifiers

        /// <summary>
        /// Event that fires before saving.
        /// Listeners should prepare as necessary, but should NOT actually perform any "saving" like
        /// operations yet.
        /// </summary>
        public static readonly OnyxEvent OnPreSave = new OnyxEvent();

        /// <summary>
        /// Event that fires after saving (code execution will not return from SaveGame*() calls until
        /// this event fires and all listeners finish executing). At the time this event fires, the
        /// save file is not actually written to disk, because writing the save file happens on a
        /// separate thread (after this event fires).
        /// </summary>
        public static readonly OnyxEvent OnSaveComplete = new OnyxEvent();
        #endregion

        // New Serialization Methods:
        #region Serialization

        // This is the stored list of serialized types
        private static Dictionary<Guid, Type> s_guidToIPersistentDataType = new Dictionary<Guid, Type>();   // TypeID => SerializableType
        private static List<KeyValuePair<Guid, int>> s_persistentDataSaveVersions = new List<KeyValuePair<Guid, int>>();
        private static Dictionary<Guid, int> s_persistentDataSaveOrdering = new Dictionary<Guid, int>();

        // These lists are used when restoring save data, to ensure certain operations happen in a
        // specific order (such as restoring active states).
        // Do NOT clear these collections & release their memory each time a save is loaded; instead,
        // just Clear() them so the list objects can persist on the heap between restores. This will
        // result in much less memory fragmentation & memory regeneration over the life of the program.
        private static List<KeyValuePair<GameObject, bool>> s_loadedObjectActiveStates = new List<KeyValuePair<GameObject, bool>>(500);
        private static List<ComponentHeaderData> s_loadedComponentHeaders = new List<ComponentHeaderData>(1000);
        private static List<IPersistentDataLoadInfo> s_loadedIPersistentDataObjects = new List<IPersistentDataLoadInfo>(5000);

        // This dictionary holds the version numbers of all serializable IPersistent object types that had data loaded from a save.
        private static Dictionary<Type, int> s_persistentDataLoadVersions = new Dictionary<Type, int>();

        // Determines how many of each collections were used on a previous restore.
        // This is used to help set the capacity of the same collections on subsequent loads, to
        // avoid capacity re-allocations after a call to Insert that hits the capacity length.
        private static int s_highWaterMarkLoadedObjectActiveStates = 0;
        private static int s_highWaterMarkLoadedComponentActiveStates = 0;

        /// <summary>
        /// True if the save game system has been initialized.
        /// </summary>
        private static bool s_initialized = false;

        private static byte[] s_lax1StartedGlobal = Encoding.Default.GetBytes("LAX1_n_talked_to_steward");
        private static byte[] s_lax2StartedGlobal = Encoding.Default.GetBytes("LAX2_n_cpq_02_stage");

        // Known file names
        public const string CrossSceneObjectsSaveFileName = "CrossSceneObjects";
        public const string GameGlobalObjectsSaveFileName = "GameGlobalObjects";

        // Serialization dictionaries
        private static List<Persistence> s_persistenceComponentsUnderObject = new List<Persistence>(1000);

        struct ComponentHeaderData
        {
            public MonoBehaviour ComponentReference;
            public int LoadVersion;
            public bool Enabled;
            public ComponentHeaderData(MonoBehaviour reference, int loadVersion, bool enabled)
            {
                ComponentReference = reference;
                LoadVersion = loadVersion;
                Enabled = enabled;
            }
        }

        // Holds an IPersistentData object saved version when deserializing and enough other info to
        // restore it to the object manager (if necessary).
        struct IPersistentDataLoadInfo
        {
            public IPersistentData PersistentDataObject;
            public int LoadVersion;
            public IPersistentDataLoadInfo(IPersistentData data, int loadVersion)
            {
                PersistentDataObject = data;
                LoadVersion = loadVersion;
            }
        }

        /// <summary>
        /// Registers a serializable IPersistentData type: its save ordering (in registration order),
        /// its current save version and the mapping from its type ID to the type.
        /// </summary>
        private static void RegisterPersistentType(Guid typeId, Type type, int saveVersion)
        {
            s_persistentDataSaveOrdering.Add(typeId, s_persistentDataSaveOrdering.Count + 1);
            s_persistentDataSaveVersions.Add(new KeyValuePair<Guid, int>(typeId, saveVersion));
            s_guidToIPersistentDataType.Add(typeId, type);
        }

        /// <summary>
        /// Registers every serializable type with its save order and save version.
        /// </summary>
        private static void RegisterSaveLoadSettings()
        {
            RegisterPersistentType(Player.TypeID, typeof(Player), 4);
            RegisterPersistentType(PointOfInterest.TypeID, typeof(PointOfInterest), 1);
            RegisterPersistentType(InstanceID.TypeID, typeof(InstanceID), 1);
            RegisterPersistentType(Stealth.TypeID, typeof(Stealth), 1);
            RegisterPersistentType(Timer.TypeID, typeof(Timer), 1);
            RegisterPersistentType(TileFlipper.TypeID, typeof(TileFlipper), 1);
            RegisterPersistentType(Detectable.TypeID, typeof(Detectable), 1);
            RegisterPersistentType(ItemMod.TypeID, typeof(ItemMod), 2);
            RegisterPersistentType(Grimoire.TypeID, typeof(Grimoire), 1);
            RegisterPersistentType(OCL.TypeID, typeof(OCL), 1);
            RegisterPersistentType(BaseInventory.TypeID, typeof(BaseInventory), 3);
            RegisterPersistentType(Inventory.TypeID, typeof(Inventory), 1);
            RegisterPersistentType(QuickbarInventory.TypeID, typeof(QuickbarInventory), 1);
            RegisterPersistentType(StashInventory.TypeID, typeof(StashInventory), 1);
            RegisterPersistentType(Store.TypeID, typeof(Store), 3);
            RegisterPersistentType(CombinedInventory.TypeID, typeof(CombinedInventory), 1);
            RegisterPersistentType(PlayerInventory.TypeID, typeof(PlayerInventory), 1);
            RegisterPersistentType(Equipment.TypeID, typeof(Equipment), 2);
            RegisterPersistentType(TeamManager.TypeID, typeof(TeamManager), 1);
            RegisterPersistentType(ReputationManager.TypeID, typeof(ReputationManager), 1);
            RegisterPersistentType(AbilityList.TypeID, typeof(AbilityList), 3);
            RegisterPersistentType(Sigil.TypeID, typeof(Sigil), 2);
            RegisterPersistentType(Disposition.TypeID, typeof(Disposition), 1);
            RegisterPersistentType(EquipmentSet.TypeID, typeof(EquipmentSet), 1);
            RegisterPersistentType(GameDateTime.TypeID, typeof(GameDateTime), 1);
            RegisterPersistentType(GenericAbility.TypeID, typeof(GenericAbility), 3);
            RegisterPersistentType(Reputation.TypeID, typeof(Reputation), 1);
            RegisterPersistentType(SaveGameMetadata.TypeID, typeof(SaveGameMetadata), 4);
            RegisterPersistentType(Soulbind.TypeID, typeof(Soulbind), 1);
            RegisterPersistentType(StealthDetectionObject.TypeID, typeof(StealthDetectionObject), 1);
            RegisterPersistentType(TeamInstance.TypeID, typeof(TeamInstance), 1);
            RegisterPersistentType(WeaponSet.TypeID, typeof(WeaponSet), 1);
            RegisterPersistentType(WorldMapGlobal.TypeID, typeof(WorldMapGlobal), 9);
            RegisterPersistentType(Vendor.TypeID, typeof(Vendor), 1);
            RegisterPersistentType(Trap.TypeID, typeof(Trap), 2);
            RegisterPersistentType(StatusEffectInstance.TypeID, typeof(StatusEffectInstance), 4);
            RegisterPersistentType(StatusEffectManager.TypeID, typeof(StatusEffectManager), 2);
            RegisterPersistentType(Onyx.OnyxObject.TypeID, typeof(Onyx.OnyxObject), 1);
            RegisterPersistentType(OVS.TypeID, typeof(OVS), 1);
            RegisterPersistentType(CharacterHotkeyBindings.TypeID, typeof(CharacterHotkeyBindings), 1);
            RegisterPersistentType(NPCInteraction.TypeID, typeof(NPCInteraction), 1);
            RegisterPersistentType(PartyMemberStats.TypeID, typeof(PartyMemberStats), 1);
            RegisterPersistentType(AppearancePiece.TypeID, typeof(AppearancePiece), 2);
            RegisterPersistentType(GameTimeInterval.TypeID, typeof(GameTimeInterval), 1);
            RegisterPersistentType(Health.TypeID, typeof(Health), 2);
            RegisterPersistentType(CharacterStats.TypeID, typeof(CharacterStats), 5);
            RegisterPersistentType(AIController.TypeID, typeof(AIController), 3);
            RegisterPersistentType(PartyMemberToken.TypeID, typeof(PartyMemberToken), 1);
            RegisterPersistentType(PartyMemberData.TypeID, typeof(PartyMemberData), 2);
            RegisterPersistentType(PartyManager.TypeID, typeof(PartyManager), 4);
            RegisterPersistentType(Encounter.TypeID, typeof(Encounter), 1);
            RegisterPersistentType(Loot.TypeID, typeof(Loot), 1);
            RegisterPersistentType(Container.TypeID, typeof(Container), 1);
            RegisterPersistentType(Trigger.TypeID, typeof(Trigger), 1);
            RegisterPersistentType(Switch.TypeID, typeof(Switch), 1);
            RegisterPersistentType(Portrait.TypeID, typeof(Portrait), 1);
            RegisterPersistentType(WorldTime.TypeID, typeof(WorldTime), 1);
            RegisterPersistentType(Faction.TypeID, typeof(Faction), 1);
            RegisterPersistentType(TutorialManager.TypeID, typeof(TutorialManager), 2);
            RegisterPersistentType(WaterLevelController.TypeID, typeof(WaterLevelController), 1);
            RegisterPersistentType(ConditionalToggle.TypeID, typeof(ConditionalToggle), 1);
            RegisterPersistentType(FormationManager.TypeID, typeof(FormationManager), 2);
            RegisterPersistentType(ConversationManager.TypeID, typeof(ConversationManager), 1);
            RegisterPersistentType(QuestSerializerPacket.TypeID, typeof(QuestSerializerPacket), 1);
            RegisterPersistentType(QuestExperienceData.TypeID, typeof(QuestExperienceData), 2);
            RegisterPersistentType(ExperienceTable.TypeID, typeof(ExperienceTable), 2);
            RegisterPersistentType(QuestTracker.TypeID, typeof(QuestTracker), 1);
            RegisterPersistentType(QuestTimestamps.TypeID, typeof(QuestTimestamps), 1);
            RegisterPersistentType(QuestManager.TypeID, typeof(QuestManager), 3);
            RegisterPersistentType(WorldMap.TypeID, typeof(WorldMap), 5);
            RegisterPersistentType(NotesManager.TypeID, typeof(NotesManager), 2);
            RegisterPersistentType(NotesPage.TypeID, typeof(NotesPage), 1);
            RegisterPersistentType(NoteEntry.TypeID, typeof(NoteEntry), 2);
            RegisterPersistentType(BestiaryManager.TypeID, typeof(BestiaryManager), 2);
            RegisterPersistentType(GlobalVariables.TypeID, typeof(GlobalVariables), 1);
            RegisterPersistentType(GameState.TypeID, typeof(GameState), 8);
            RegisterPersistentType(BaseAppearance.TypeID, typeof(BaseAppearance), 1);
            RegisterPersistentType(NPCAppearance.TypeID, typeof(NPCAppearance), 2);
            RegisterPersistentType(FocusTrait.TypeID, typeof(FocusTrait), 1);
            RegisterPersistentType(WoundsTrait.TypeID, typeof(WoundsTrait), 1);
            RegisterPersistentType(ChanterTrait.TypeID, typeof(ChanterTrait), 2);
            RegisterPersistentType(Collider2D.TypeID, typeof(Collider2D), 1);
            RegisterPersistentType(JournalBiographyManager.TypeID, typeof(JournalBiographyManager), 1);
            RegisterPersistentType(AchievementTracker.TypeID, typeof(AchievementTracker), 1);
            RegisterPersistentType(Phrase.TypeID, typeof(Phrase), 1);
            RegisterPersistentType(Chant.TypeID, typeof(Chant), 1);
            RegisterPersistentType(CharacterClassLevelData.TypeID, typeof(CharacterClassLevelData), 2);
            RegisterPersistentType(CharacterStatsMutable.TypeID, typeof(CharacterStatsMutable), 5);
            RegisterPersistentType(CompanionRelationship.TypeID, typeof(CompanionRelationship), 2);
            RegisterPersistentType(CompanionAttitude.TypeID, typeof(CompanionAttitude), 1);
            RegisterPersistentType(CompanionConversation.TypeID, typeof(CompanionConversation), 4);
            RegisterPersistentType(EmergeController.TypeID, typeof(EmergeController), 1);
            RegisterPersistentType(AutoAttackSettings.TypeID, typeof(AutoAttackSettings), 4);
            RegisterPersistentType(RandomEncounterSpawner.TypeID, typeof(RandomEncounterSpawner), 2);
            RegisterPersistentType(AbilityMod.TypeID, typeof(AbilityMod), 1);
            RegisterPersistentType(AITownieSchedule.TypeID, typeof(AITownieSchedule), 1);
            RegisterPersistentType(GameObjectList.TypeID, typeof(GameObjectList), 1);
            RegisterPersistentType(ZoneManager.TypeID, typeof(ZoneManager), 1);
            RegisterPersistentType(IntArray.TypeID, typeof(IntArray), 1);
            RegisterPersistentType(WeatherManager.TypeID, typeof(WeatherManager), 1);
            RegisterPersistentType(ShipManager.TypeID, typeof(ShipManager), 1);
            RegisterPersistentType(AnimalCompanionManager.TypeID, typeof(AnimalCompanionManager), 8);
            RegisterPersistentType(Usable.TypeID, typeof(Usable), 1);
            RegisterPersistentType(AttackAOE.TypeID, typeof(AttackAOE), 1);
            RegisterPersistentType(AttackBase.TypeID, typeof(AttackBase), 1);
            RegisterPersistentType(AttackBeam.TypeID, typeof(AttackBeam), 1);
            RegisterPersistentType(AttackFirearm.TypeID, typeof(AttackFirearm), 1);
            RegisterPersistentType(AttackGrapple.TypeID, typeof(AttackGrapple), 1);
            RegisterPersistentType(AttackMelee.TypeID, typeof(AttackMelee), 1);
            RegisterPersistentType(AttackPulsedAOE.TypeID, typeof(AttackPulsedAOE), 1);
            RegisterPersistentType(AttackRandomAOE.TypeID, typeof(AttackRandomAOE), 1);
            RegisterPersistentType(AttackRanged.TypeID, typeof(AttackRanged), 1);
            RegisterPersistentType(AttackRangedHorizontal.TypeID, typeof(AttackRangedHorizontal), 1);
            RegisterPersistentType(AttackWall.TypeID, typeof(AttackWall), 1);
            RegisterPersistentType(AttackSummon.TypeID, typeof(AttackSummon), 2);
            RegisterPersistentType(AttackSummonRandom.TypeID, typeof(AttackSummonRandom), 1);
            RegisterPersistentType(TeleportAttack.TypeID, typeof(TeleportAttack), 1);
            RegisterPersistentType(HazardAttack.TypeID, typeof(HazardAttack), 1);
            RegisterPersistentType(CompanionInstanceID.TypeID, typeof(CompanionInstanceID), 1);
            RegisterPersistentType(MemorialContainer.TypeID, typeof(MemorialContainer), 1);
            RegisterPersistentType(AccruedResourceTrait.TypeID, typeof(AccruedResourceTrait), 1);
            RegisterPersistentType(ApplyOnDamageThreshold.TypeID, typeof(ApplyOnDamageThreshold), 1);
            RegisterPersistentType(AuraAbility.TypeID, typeof(AuraAbility), 2);
            RegisterPersistentType(AttackLowestDefenseAbility.TypeID, typeof(AttackLowestDefenseAbility), 1);
            RegisterPersistentType(Bloodlust.TypeID, typeof(Bloodlust), 1);
            RegisterPersistentType(Carnage.TypeID, typeof(Carnage), 1);
            RegisterPersistentType(DragonLeap.TypeID, typeof(DragonLeap), 1);
            RegisterPersistentType(Frenzy.TypeID, typeof(Frenzy), 1);
            RegisterPersistentType(HeartOfFury.TypeID, typeof(HeartOfFury), 1);
            RegisterPersistentType(OneStandsAlone.TypeID, typeof(OneStandsAlone), 1);
            RegisterPersistentType(VengefulDefeat.TypeID, typeof(VengefulDefeat), 1);
            RegisterPersistentType(BorrowedInstinct.TypeID, typeof(BorrowedInstinct), 1);
            RegisterPersistentType(PsychicBacklashTrait.TypeID, typeof(PsychicBacklashTrait), 1);
            RegisterPersistentType(TacticalMeld.TypeID, typeof(TacticalMeld), 1);
            RegisterPersistentType(Wildstrike.TypeID, typeof(Wildstrike), 1);
            RegisterPersistentType(CripplingGuard.TypeID, typeof(CripplingGuard), 1);
            RegisterPersistentType(TriggeredImmunity.TypeID, typeof(TriggeredImmunity), 1);
            RegisterPersistentType(GenericAbilityWithPrimaryAttackOverrides.TypeID, typeof(GenericAbilityWithPrimaryAttackOverrides), 1);
            RegisterPersistentType(ImmediateReloadAbility.TypeID, typeof(ImmediateReloadAbility), 1);
            RegisterPersistentType(MirrorAbility.TypeID, typeof(MirrorAbility), 1);
            RegisterPersistentType(CrucibleOfSuffering.TypeID, typeof(CrucibleOfSuffering), 1);
            RegisterPersistentType(EnervatingBlows.TypeID, typeof(EnervatingBlows), 1);
            RegisterPersistentType(RootingPain.TypeID, typeof(RootingPain), 1);
            RegisterPersistentType(SoulMirror.TypeID, typeof(SoulMirror), 1);
            RegisterPersistentType(RighteousSoul.TypeID, typeof(RighteousSoul), 1);
            RegisterPersistentType(SwornEnemyTrait.TypeID, typeof(SwornEnemyTrait), 1);
            RegisterPersistentType(MoonGodlikeTrait.TypeID, typeof(MoonGodlikeTrait), 1);
            RegisterPersistentType(MastersCallAttack.TypeID, typeof(MastersCallAttack), 1);
            RegisterPersistentType(PowderBurns.TypeID, typeof(PowderBurns), 1);
            RegisterPersistentType(StunningShots.TypeID, typeof(StunningShots), 1);
            RegisterPersistentType(BackStabAbility.TypeID, typeof(BackStabAbility), 1);
            RegisterPersistentType(CoordinatedPositioning.TypeID, typeof(CoordinatedPositioning), 1);
            RegisterPersistentType(Deathblows.TypeID, typeof(Deathblows), 1);
            RegisterPersistentType(DeepWounds.TypeID, typeof(DeepWounds), 1);
            RegisterPersistentType(FinishingBlow.TypeID, typeof(FinishingBlow), 1);
            RegisterPersistentType(FlankingAbility.TypeID, typeof(FlankingAbility), 1);
            RegisterPersistentType(Opportunist.TypeID, typeof(Opportunist), 1);
            RegisterPersistentType(Riposte.TypeID, typeof(Riposte), 1);
            RegisterPersistentType(TriggeredOnDeathAbility.TypeID, typeof(TriggeredOnDeathAbility), 1);
            RegisterPersistentType(TriggeredOnKillAbility.TypeID, typeof(TriggeredOnKillAbility), 1);
            RegisterPersistentType(WeaponAttackAbility.TypeID, typeof(WeaponAttackAbility), 1);
            RegisterPersistentType(Blast.TypeID, typeof(Blast), 1);
            RegisterPersistentType(DrainingTouch.TypeID, typeof(DrainingTouch), 1);
            RegisterPersistentType(GenericAbilityWithExtraAttackOnMissAndEnd.TypeID, typeof(GenericAbilityWithExtraAttackOnMissAndEnd), 1);
            RegisterPersistentType(GenericAbilityWithPositionSwap.TypeID, typeof(GenericAbilityWithPositionSwap), 1);
            RegisterPersistentType(GrimoireSlam.TypeID, typeof(GrimoireSlam), 1);
            RegisterPersistentType(MinorBlights.TypeID, typeof(MinorBlights), 1);
            RegisterPersistentType(Safeguard.TypeID, typeof(Safeguard), 1);
            RegisterPersistentType(Animate.TypeID, typeof(Animate), 1);
            RegisterPersistentType(ScriptedInteraction.TypeID, typeof(ScriptedInteraction), 1);
            RegisterPersistentType(WeaponFocus.TypeID, typeof(WeaponFocus), 1);
            RegisterPersistentType(WeaponSpecialization.TypeID, typeof(WeaponSpecialization), 1);
            RegisterPersistentType(WeaponTypeSpecialization.TypeID, typeof(WeaponTypeSpecialization), 1);
            RegisterPersistentType(InfiniteStackingInventory.TypeID, typeof(InfiniteStackingInventory), 1);
            RegisterPersistentType(TriggerRepeatedAttack.TypeID, typeof(TriggerRepeatedAttack), 1);
            RegisterPersistentType(AutoLootContainer.TypeID, typeof(AutoLootContainer), 1);
            RegisterPersistentType(Door.TypeID, typeof(Door), 1);
            RegisterPersistentType(Examinable.TypeID, typeof(Examinable), 1);
            RegisterPersistentType(SceneTransition.TypeID, typeof(SceneTransition), 1);
            RegisterPersistentType(UsableWithExposedRadius.TypeID, typeof(UsableWithExposedRadius), 1);
            RegisterPersistentType(UsableWithPartyMarkers.TypeID, typeof(UsableWithPartyMarkers), 1);
            RegisterPersistentType(ShipCrewManager.TypeID, typeof(ShipCrewManager), 5);
            RegisterPersistentType(Onyx.OnyxInt.TypeID, typeof(Onyx.OnyxInt), 2);
            RegisterPersistentType(LinkedEffectAbility.TypeID, typeof(LinkedEffectAbility), 1);
            RegisterPersistentType(AIConditionalSet.TypeID, typeof(AIConditionalSet), 1);
            RegisterPersistentType(AIActionSet.TypeID, typeof(AIActionSet), 3);
            RegisterPersistentType(AIConditionalActionSet.TypeID, typeof(AIConditionalActionSet), 1);
            RegisterPersistentType(CustomAIBehavior.TypeID, typeof(CustomAIBehavior), 3);
            RegisterPersistentType(Onyx.SavedGameObject.TypeID, typeof(Onyx.SavedGameObject), 1);
            RegisterPersistentType(SevereInjuryRecovery.TypeID, typeof(SevereInjuryRecovery), 2);
            RegisterPersistentType(InjuredCharacter.TypeID, typeof(InjuredCharacter), 1);
            RegisterPersistentType(SevereInjuryManager.TypeID, typeof(SevereInjuryManager), 1);
            RegisterPersistentType(TimeBasedScriptCall.TypeID, typeof(TimeBasedScriptCall), 1);
            RegisterPersistentType(TimeBasedScriptingManager.TypeID, typeof(TimeBasedScriptingManager), 1);
            RegisterPersistentType(GlobalAchievementData.TypeID, typeof(GlobalAchievementData), 2);
            RegisterPersistentType(WorldMapPersistentUsable.TypeID, typeof(WorldMapPersistentUsable), 1);
            RegisterPersistentType(WorldMapAutoLootContainer.TypeID, typeof(WorldMapAutoLootContainer), 1);
            RegisterPersistentType(WorldMapEmbarkPoint.TypeID, typeof(WorldMapEmbarkPoint), 1);
            RegisterPersistentType(TalkingItemManager.TypeID, typeof(TalkingItemManager), 2);
            RegisterPersistentType(TalkingItem.TypeID, typeof(TalkingItem), 1);
            RegisterPersistentType(SharedTargetAbility.TypeID, typeof(SharedTargetAbility), 1);
            RegisterPersistentType(WeaponSlotPointer.TypeID, typeof(WeaponSlotPointer), 1);
            RegisterPersistentType(GrimoireCollectionManager.TypeID, typeof(GrimoireCollectionManager), 1);
            RegisterPersistentType(ShipConfiguration.TypeID, typeof(ShipConfiguration), 6);
            RegisterPersistentType(PartyAuraAbility.TypeID, typeof(PartyAuraAbility), 2);
            RegisterPersistentType(AttackAura.TypeID, typeof(AttackAura), 1);
            RegisterPersistentType(BeamTeleportAttack.TypeID, typeof(BeamTeleportAttack), 1);
            RegisterPersistentType(LegacyGameHistory.TypeID, typeof(LegacyGameHistory), 1);
            RegisterPersistentType(ShipUpgradeSlotKey.TypeID, typeof(ShipUpgradeSlotKey), 1);
            RegisterPersistentType(ShipCrewSlotKey.TypeID, typeof(ShipCrewSlotKey), 1);
            RegisterPersistentType(WorldMapEncounterUsable.TypeID, typeof(WorldMapEncounterUsable), 1);
            RegisterPersistentType(GenericAppearance.TypeID, typeof(GenericAppearance), 1);
            RegisterPersistentType(ShipCrewInventory.TypeID, typeof(ShipCrewInventory), 1);
            RegisterPersistentType(ShipUpgradeInventory.TypeID, typeof(ShipUpgradeInventory), 1);
            RegisterPersistentType(ShipCrewMemberArray.TypeID, typeof(ShipCrewMemberArray), 1);
            RegisterPersistentType(ShipCrewLayout.TypeID, typeof(ShipCrewLayout), 1);
            RegisterPersistentType(ShipConsumableQueueInventory.TypeID, typeof(ShipConsumableQueueInventory), 1);
            RegisterPersistentType(ShipDrinkQueueInventory.TypeID, typeof(ShipDrinkQueueInventory), 1);
            RegisterPersistentType(ShipFoodQueueInventory.TypeID, typeof(ShipFoodQueueInventory), 1);
            RegisterPersistentType(DeadBody.TypeID, typeof(DeadBody), 2);
            RegisterPersistentType(WorldMapNPC.TypeID, typeof(WorldMapNPC), 1);
            RegisterPersistentType(RandomEncounterManager.TypeID, typeof(RandomEncounterManager), 1);
            RegisterPersistentType(ShipDuelManager.TypeID, typeof(ShipDuelManager), 1);
            RegisterPersistentType(PromotionalUnlockTracker.TypeID, typeof(PromotionalUnlockTracker), 2);
            RegisterPersistentType(Consumable.TypeID, typeof(Consumable), 3);
            RegisterPersistentType(Equippable.TypeID, typeof(Equippable), 6);
            RegisterPersistentType(ShipCrewMember.TypeID, typeof(ShipCrewMember), 3);
            RegisterPersistentType(ShipUpgradeItem.TypeID, typeof(ShipUpgradeItem), 1);
            RegisterPersistentType(Weapon.TypeID, typeof(Weapon), 1);
            RegisterPersistentType(Item.TypeID, typeof(Item), 7);
            RegisterPersistentType(CinematicIntroduction.TypeID, typeof(CinematicIntroduction), 1);
            RegisterPersistentType(WorldMapAIController.TypeID, typeof(WorldMapAIController), 4);
            RegisterPersistentType(PushedItemData.TypeID, typeof(PushedItemData), 1);
            RegisterPersistentType(RelationshipHistoryNode.TypeID, typeof(RelationshipHistoryNode), 3);
            RegisterPersistentType(ModScriptHookManager.TypeID, typeof(ModScriptHookManager), 1);
            RegisterPersistentType(EncounterWaveManager.TypeID, typeof(EncounterWaveManager), 1);
            RegisterPersistentType(CombatPetManager.TypeID, typeof(CombatPetManager), 1);
            RegisterPersistentType(SpoilTimer.TypeID, typeof(SpoilTimer), 1);
            RegisterPersistentType(FleeAbility.TypeID, typeof(FleeAbility), 1);
            RegisterPersistentType(TacticalModeManager.TypeID, typeof(TacticalModeManager), 3);
            RegisterPersistentType(SummonedCharacter.TypeID, typeof(SummonedCharacter), 1);
        }

        /// <summary>
        /// Initializes the save game system. This method can be called more than once safely, as
        /// it checks its own initialized flag.
        /// </summary>
        public static void Init()
        {
            if (!s_initialized)
            {
                RegisterSaveLoadSettings();
                s_initialized = true;
            }
        }

        /// <summary>
        /// Deletes any save data in the current working save data directory, creating the directory
        /// if it doesn't exist. Calling this method will NOT delete any files in the current lodaed
        /// save directory, just the ones in the working directory.
        /// </summary>
        public static void ClearWorkingSaveData()
        {
            if (!Directory.Exists(SaveLoadUtils.WorkingSaveGamePath))
            {
                Directory.CreateDirectory(SaveLoadUtils.WorkingSaveGamePath);
            }
            FileUtility.ClearDirectory(SaveLoadUtils.WorkingSaveGamePath);
        }

        /// <summary>
        /// Returns true if a save game of that name exists in the save game directory.
        /// </summary>
        public static bool DoesSaveFileExist(string saveName)
        {
            bool result = File.Exists(FileUtility.CombinePath(SaveLoadUtils.SaveGamePath, saveName));
            return result;
        }

        /// <summary>
        /// Returns true if there is at least one save file with a valid SaveGameMetadata file.
        /// </summary>
        public static bool DoesAnyValidSaveFileExist()
        {
            for (int i = 0; i < CachedSaveGameMetadata.Count; i++)
            {
                if (CachedSaveGameMetadata[i] != null && CachedSaveGameMetadata[i].IsSaveValidForCurrentPackage())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if there is at least one save file, even if it is corrupt or for an invalid
        /// version/package mode.
        /// </summary>
        public static bool DoesAnySaveFileExist()
        {
            return CachedSaveGameMetadata.Count > 0;
        }
        
        public static bool DoesSaveExist(string filename)
        {
            SaveGameMetadata cachedSaveOfThatName = CachedSaveGameMetadata.Find(delegate(SaveGameMetadata sv) { return sv.FileName == filename; });
            return cachedSaveOfThatName != null;
        }

        /// <summary>
        /// Loads each save game's metadata and returns the list of loaded metadata. Stops early when
        /// the abort signal is set.
        /// </summary>
        public static List<SaveGameMetadata> LoadAllSaveGameMetadatas(SaveGameMetadata.SizeStyle sizeStyle, ref bool abortSignal)
        {
            string[] allFiles = Directory.GetFiles(SaveLoadUtils.SaveGamePath, "*.savegame", SearchOption.TopDirectoryOnly);
            List<SaveGameMetadata> allMetadata = new List<SaveGameMetadata>();
            foreach (string fileName in allFiles)
            {
                if (abortSignal)
                    break;

                SaveGameMetadata saveMetadata = LoadSaveGameMetadata(fileName, sizeStyle);
                if (saveMetadata != null)
                {
                    allMetadata.Add(saveMetadata);
                }
            }
            return allMetadata;
        }

        /// <summary>
        /// An alternate entry to the real implementation to load all the save game metadata. This version cannot be cancelled mid-process.
        /// </summary>
        public static List<SaveGameMetadata> LoadAllSaveGameMetadatas(SaveGameMetadata.SizeStyle sizeStyle)
        {
            bool abortSignal = false;
            return LoadAllSaveGameMetadatas(sizeStyle, ref abortSignal);
        }

        public static SaveGameMetadata LoadSaveGameMetadata(string filename, SaveGameMetadata.SizeStyle sizeStyle)
        {
            // Clean the temp path:
            string tempSavePath = SaveLoadUtils.TempSavePath;
            string localZipFile = FileUtility.CombinePath(SaveLoadUtils.TemporaryCachePath, "loadedSave.zip"); // Residing in local storage.
            string zipPathFilename = FileUtility.CombinePath(SaveLoadUtils.SaveGamePath, filename); // Residing on player storage.

            if (!File.Exists(zipPathFilename))
                return null;

            if (Directory.Exists(tempSavePath))
            {
                FileUtility.DeleteDirectory(tempSavePath, true);
            }
            Directory.CreateDirectory(tempSavePath);

            try
            {
                if (File.Exists(localZipFile))
                {
                    File.Delete(localZipFile);
                }

                // Copy the save game to a local cache location.
                File.Copy(zipPathFilename, localZipFile);

                // Decompress just the metadata and any screenshot files into the temp path.
                using (ZipFile zip = new ZipFile(localZipFile, System.Text.Encoding.UTF8))
                {
                    ExtractEntriesWithinFolder(zip.SelectEntries("name = metadata.sav OR name = *.png"), tempSavePath);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
                UnityEngine.Debug.LogError("ZIP FILE WAS CORRUPT! Save File: '" + zipPathFilename + "'.");
                return null;
            }

            try
            {
                SaveGameMetadata metadata = SaveGameMetadata.ReadSaveGameMetadata(tempSavePath, sizeStyle);
                if (metadata != null)
                {
                    bool testForLAX2 = !metadata.IsSaveValidForPackage(GameData.ProductPackage.BackerBeta);
                    if (metadata.SaveGameVersion >= 1 && metadata.SaveGameVersion <= 7)
                    {
                        // If the flags don't match up with the save version we reset them to be safe
                        if (testForLAX2)
                        {
                            metadata.FileName = Path.GetFileName(filename);
                            GameData.ProductPackage packages = GameData.ProductPackage.LAX1 | GameData.ProductPackage.LAX2;
                            if ((metadata.ProductPackage & packages) != 0)
                            {
                                try
                                {
                                    using (ZipFile saveZip = new ZipFile(localZipFile, System.Text.Encoding.UTF8))
                                    {
                                        ExtractEntriesWithinFolder(saveZip.SelectEntries("name = " + GameGlobalObjectsSaveFileName.ToLowerInvariant() + ".lvl"), tempSavePath);
                                    }

                                    string gamegloballvl = FileUtility.CombinePath(tempSavePath, GameGlobalObjectsSaveFileName.ToLowerInvariant() + ".lvl");
                                    using (FileStream fs = new FileStream(gamegloballvl, FileMode.Open, FileAccess.Read))
                                    {
                                        int result = StreamUtilities.MultiContains(fs, new byte[][] { s_lax1StartedGlobal, s_lax2StartedGlobal });
                                        bool foundLax1 = (result & 1) != 0;
                                        bool foundLax2 = (result & 2) != 0;

                                        if (!foundLax1)
                                            metadata.ProductPackage &= ~GameData.ProductPackage.LAX1;
                                        if (!foundLax2)
                                            metadata.ProductPackage &= ~GameData.ProductPackage.LAX2;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UnityEngine.Debug.LogException(ex);
                                    UnityEngine.Debug.LogError("Exception while checking save for LAX2. Save File: '" + zipPathFilename + "'.");
                                }
                            }

                            if (metadata.SaveGameVersion < 7) // There was a weird bug where this was possible in LAX.
                            {
                                metadata.ProductPackage &= ~(GameData.ProductPackage.MistsOfRaema | GameData.ProductPackage.MistsOfRaemaRt);
                            }

                            return metadata;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
                UnityEngine.Debug.LogError("Error deserializing save game. Skipping.");
                return null;
            }
        }

        #endregion Serialization

        #region Saving
        /// <summary>
        /// Saves the persistent data of the current scene to the working save game path.
        /// </summary>
        public static void SaveCurrentSceneData()
        {
            if (!s_initialized)
            {
                UnityEngine.Debug.LogError("SaveGameManager has not been initialized! Cannot call SaveCurrentSceneData!");
                return;
            }

            SaveLocalScenePersistentData();
        }

        /// <summary>
        /// Saves the persistent data of the cross scene, game global and current scene containers
        /// to the working save game path, writes the save game metadata, and then zips the working
        /// save game path into the save file on a separate thread.
        /// </summary>
        /// <returns>Save filename</returns>
        public static string SaveGame(SaveGameType saveGameType, string userSaveName = "")
        {
            if (!s_initialized)
            {
                UnityEngine.Debug.LogError("SaveGameManager has not been initialized! Cannot call SaveGame!");
                return string.Empty;
            }

            WaitUntilSafeToSaveLoad();

            // Execute save events
            OnPreSave.Trigger();
            
            // Get save game name
            string saveGameFileName = SaveLoadUtils.GetSaveGameNameFromType(saveGameType);

            // Delete existing metadata cache
            SaveGameMetadata oldMetadata = CachedSaveGameMetadata.Find(delegate(SaveGameMetadata sv) { return sv.FileName == saveGameFileName; });
            if (oldMetadata != null)
            {
                CachedSaveGameMetadata.Remove(oldMetadata);
                oldMetadata.Cleanup();
                oldMetadata = null;
            }

            // Save current scene data, 
            // again in the order in which it will be restored.
            SaveNonLocalScenePersistentData();
            SaveCurrentSceneData();

            // Save out metadata
            SaveGameMetadata newSaveMetadata = SaveGameMetadata.CreateSaveGameMetadata(saveGameFileName, userSaveName, SaveLoadUtils.WorkingSaveGamePath);
            if(!newSaveMetadata.GameComplete) // Don't bother to cache a completed game, as it will no longer show up in the new save/load menu.)
                CachedSaveGameMetadata.Add(newSaveMetadata);

            // zip up level files, any pdata files, plus the metadata into the save directory
            lock (s_savingLock)
            {
                string saveGamePath = SaveLoadUtils.GetSaveGamePath(saveGameType);
                s_saveGamePath = FileUtility.CombinePath(saveGamePath, saveGameFileName);
            }

            // Kick off the (possibly lenghty) write of the save file while we continue with the game:
            s_savingThread = new Thread(ZipAndSaveFileToDiskThread);
            s_savingThread.IsBackground = false;
            s_savingThread.Start();
            

            // Fire save complete events.
            OnSaveComplete.Trigger();

            if(AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.SavedGame(newSaveMetadata.SaveGameID, saveGameFileName, saveGameType);
            }
            return saveGameFileName;
        }

        public static void DeleteSavedGame(string filename)
        {
            WaitUntilSafeToSaveLoad();

            try
            {
                SaveGameMetadata oldMetadata = CachedSaveGameMetadata.Find(delegate(SaveGameMetadata sv) { 
                    return sv != null && sv.FileName == filename;
                });

                if (oldMetadata != null)
                {
                    CachedSaveGameMetadata.Remove(oldMetadata);
                    oldMetadata.Cleanup();
                    oldMetadata = null;
                }

                if (!Path.GetExtension(filename).Equals(".savegame"))
                {
                    filename += ".savegame";
                }

                // Use FileUtility to locate main storage
                string path = FileUtility.CombinePath(SaveLoadUtils.SaveGamePath, filename);
                File.Delete(path);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Error while delete save file:");
                UnityEngine.Debug.Log(e);
            }
        }

        public static SaveGameMetadata LoadSaveFileFromDisk(string filename)
        {
            WaitUntilSafeToSaveLoad();

            string zipPathFilename = FileUtility.CombinePath(SaveLoadUtils.SaveGamePath, filename);
            if (!File.Exists(zipPathFilename))
                return null;
            
            string tempZipfile;
            try
            {
                ClearWorkingSaveData();

                // Copy the save game to a local cache location.
                tempZipfile = FileUtility.CombinePath(SaveLoadUtils.TemporaryCachePath, "loadedSave.zip");
                if (File.Exists(tempZipfile))
                {
                    File.Delete(tempZipfile);
                }

                // Clean up the memory file path:
                Directory.Delete(SaveLoadUtils.TempSavePath, true);

                File.Copy(zipPathFilename, tempZipfile);

                // Decompress the file into the path:
                using (ZipFile zip = new ZipFile(tempZipfile, System.Text.Encoding.UTF8))
                {
                    ExtractEntriesWithinFolder(zip.Entries, SaveLoadUtils.WorkingSaveGamePath);
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
                UnityEngine.Debug.LogError(zipPathFilename + " ZIP FILE IS CORRUPT!");
                return null;
            }

            SaveGameMetadata metadata = SaveGameMetadata.ReadSaveGameMetadata(SaveLoadUtils.WorkingSaveGamePath, SaveGameMetadata.SizeStyle.Full);
            if (metadata != null)
            {
                metadata.FileName = Path.GetFileName(filename);
            }
            return metadata;
        }

        /// <summary>
        /// Extracts the given zip entries into the target folder, refusing any entry whose path
        /// would resolve outside of that folder.
        /// </summary>
        private static void ExtractEntriesWithinFolder(IEnumerable<ZipEntry> entries, string targetPath)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(targetPath) ? "." : targetPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            foreach (ZipEntry entry in entries)
            {
                string entryPath = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
                if (!entryPath.StartsWith(basePath, StringComparison.Ordinal))
                {
                    throw new IOException("Zip entry '" + entry.FileName + "' lies outside of the extraction folder.");
                }
                entry.Extract(targetPath);
            }
        }

        #endregion Saving

        #region Loading
        /// <summary>
        /// Restores the persistence data for the current level/zone/global/cross scene level containers.
        /// </summary>
        public static IEnumerator RestorePersistenceData(string levelNameToLoad, RootObjectContainer rootObjectContainer, bool restoreNonLocalScenePersistentData)
        {
            // Clean up any data from a previous load that may not have made
            // it through the post-load cleanup code correctly.
            CleanupLoadData();

            // Restore the current level/zone/cross scene/global/temporary persistent data here.
            IEnumerator routine = null;

            rootObjectContainer.DestroyedNativeSceneObjects.Clear();
            if (restoreNonLocalScenePersistentData)
            {
                routine = LoadNonLocalScenePersistentData();
                while (routine.MoveNext())
                    yield return routine.Current;
            }

            if(rootObjectContainer.Type == RootObjectContainer.ContainerType.LocalScene)
            {
                routine = LoadLocalScenePersistentData(levelNameToLoad);
            }
            else if(rootObjectContainer.Type == RootObjectContainer.ContainerType.Zone)
            {
                routine = LoadZonePersistentData(levelNameToLoad);
            }
            else if(rootObjectContainer.Type == RootObjectContainer.ContainerType.AdditiveSceneLayer)
            {
                routine = LoadAdditiveScenePersistentData(levelNameToLoad, rootObjectContainer);
            }
            if (routine != null)
            {
                while (routine.MoveNext())
                    yield return routine.Current;
            }

            // Remove any destroyed native scene objects
            routine = RemoveAllDestroyedNativeSceneObjects(rootObjectContainer);
            while(routine.MoveNext())
            {
                yield return routine.Current;
            }
            yield return null;

            // Restore object activation states
            routine = RestoreObjectActivationStates();
            while (routine.MoveNext())
                yield return routine.Current;
            yield return null;
           
            // Restore component enabled states
            routine = RestoreComponentEnabledStates();
            while(routine.MoveNext())
                yield return routine.Current;
            yield return null;

            // Handle any other post load processing
            routine = HandlePostLoadProcessing();
            while (routine.MoveNext())
                yield return routine.Current;
            yield return null;

            CleanupLoadData();
        }

        /// <summary>
        /// This method marks an object in the native scene as destroyed, so that when the restore process restores that
        /// scene, the object will not be restored.
        /// </summary>
        public static void MarkNativeSceneObjectAsDestroyed(GameObject obj)
        {
            if (obj)
            {
                InstanceID instanceID = obj.GetComponent<InstanceID>();

                if (instanceID)
                {
                    RootObjectContainer rootObjectContainer = RootObjectContainer.GetParentRootObjectContainer(obj);
                    if (rootObjectContainer != null)
                    {
                        rootObjectContainer.DestroyedNativeSceneObjects.Add(instanceID.Guid);
                    }
                }
            }
        }
        #endregion

        #region Clear Save File Caching Methods
        public static event EventHandler OnSaveCachingComplete
        {
            add
            {
                lock (s_onCachingCompleteLock)
                {
                    s_onSaveCachingComplete += value;
                }
            }

            remove
            {
                lock (s_onCachingCompleteLock)
                {
                    s_onSaveCachingComplete -= value;
                }
            }
        }

        private static event EventHandler s_onSaveCachingComplete;

        /// <summary>
        /// Returns a read-only list of save game metadata. Do NOT modify this collection in any way.
        /// All modifications should be made from the methods below so the thread synchronization will
        /// work correctly.
        /// </summary>
        public static List<SaveGameMetadata> CachedSaveGameMetadata
        {
            get
            {
                if (s_savingThread != null)
                {
                    s_savingThread.Join();
                }

                // Acquire lock first to avoid tearing in the size check in case the cache thread hasn't terminated.
                lock (s_cachedSaveMetadataLock)
                {
                    // Just update the size of the list instead of calling RecacheSaveGames here, which will parse
                    // the save game files on disk again.
                    for (int index = s_cachedSaveGameMetadata.Count - 1; index >= 0; --index)
                    {
                        if (!DoesSaveFileExist(s_cachedSaveGameMetadata[index].FileName))
                        {
                            s_cachedSaveGameMetadata.RemoveAt(index);
                        }
                    }
                    return s_cachedSaveGameMetadata;
                }
            }
        }

        /// <summary>
        /// This method will return when it is safe for the calling code to save or load. It will block
        /// the calling thread, if necessary, until the save/load is completed.
        /// </summary>
        public static void WaitUntilSafeToSaveLoad()
        {
            // This should almost never be executing, so don't slow down the code for people not making
            // saves/loads (call a function that returns quickly if there's nothing to wait for.
            SaveGameInfo.WaitForThreadsToComplete();
            WaitForThreadsToComplete();
        }

        public static void WaitForThreadsToComplete()
        {
            if (s_cachingThread != null)
            {
                s_cachingThread.Join();
            }

            if (s_savingThread != null)
            {
                s_savingThread.Join();
            }
        }

        public static void CancelRunningThreads()
        {
            if (s_cachingThread != null)
            {
                s_abortThreadSignaled = true;
                while (s_cachingThread.IsAlive)
                {
                    Thread.Sleep(10);
                }
                s_cachingThread = null;
                s_abortThreadSignaled = false;
            }
        }

        /// <summary>
        /// Call this method when something is known to have touched the save game disk directory,
        /// so the in-memory cache of save game values will be up to date.
        /// </summary>
        public static void RecacheSaveGames()
        {
            WaitUntilSafeToSaveLoad();

            foreach (SaveGameMetadata data in s_cachedSaveGameMetadata)
            {
                data.Cleanup();
            }
            s_cachedSaveGameMetadata.Clear();
            s_cachedSaveMetadataLoaded = false;

            // Now ensure that we recache the save games:
            CacheSaveGameMetadata();
        }
        
        /// <summary>
        /// Allows other game systems (e.g. new game, continue, main screen) to wait until the save game cache has been populated before performing their checks.
        /// This is an asynchonous process, as it doesn't load any unnecessory data from disk and only extracts the metadata file and the PNG.
        /// </summary>
        public static void CacheSaveGameMetadata()
        {
            if (s_cachedSaveMetadataLoaded || (s_cachingThread != null && s_cachingThread.IsAlive))
            {
                return;
            }

            if (!string.IsNullOrEmpty(SaveLoadUtils.TemporaryCachePath) && !string.IsNullOrEmpty(SaveLoadUtils.PersistentDataPath))
			{
                // Set up subscription product list for async call
                ProductConfiguration.EnsurePackagesInitialized();
            
				 s_cachingThread = new Thread(CacheSaveGameInfoThreadFunc);
                 s_cachingThread.IsBackground = true;
                 s_cachingThread.Start();
            }
        }

        private static void CacheSaveGameInfoThreadFunc()
        {
            try
            {
                lock (s_cachedSaveMetadataLock)
                {
                    List<SaveGameMetadata> allSaves = LoadAllSaveGameMetadatas(SaveGameMetadata.SizeStyle.Full, ref s_abortThreadSignaled);
                    foreach (SaveGameMetadata savegame in allSaves)
                    {
                        if (s_abortThreadSignaled)
                            break;

                        bool testForSaveVersion = savegame.SaveGameVersion >= 1 && savegame.SaveGameVersion <= 7;
                        bool testForLATestBuild = !savegame.IsSaveValidForPackage(GameData.ProductPackage.BackerBeta);
                        if (!savegame.GameComplete)
                        {
                            if (testForSaveVersion)
                            {
                                if (testForLATestBuild)
                                {
                                    s_cachedSaveGameMetadata.Add(savegame);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
                UnityEngine.Debug.LogError("Error loading save game cache!");
            }

            if (!s_abortThreadSignaled)
            {
                // Notify listener objects that save file data is updated.
                lock (s_onCachingCompleteLock)
                {
                    if (s_onSaveCachingComplete != null)
                    {
                        s_onSaveCachingComplete(null, null);
                    }
                }
            }

            UnityEngine.Debug.Log("Pillars II saves cached.");
            s_cachedSaveMetadataLoaded = true;
        }

        private static object s_onCachingCompleteLock = new object();
        public static bool SaveCachingComplete()
        {
            return s_cachedSaveMetadataLoaded;
        }


        #endregion

        #region Public Helper Methods

        /// <summary>
        /// Resolves a GUID ID to a System.Type of an IPersistentData data type.
        /// </summary>
        public static Type GetObjectTypeForIPersistentGuid(Guid guid)
        {
            Type newTypeCreated = null;
            if (!s_guidToIPersistentDataType.TryGetValue(guid, out newTypeCreated))
            {
                throw new KeyNotFoundException("No mapping from '" + guid + "' to data type.");
            }

            return newTypeCreated;
        }

        /// <summary>
        /// Call this method to register data that has loaded into an IPersistentData object for
        /// processing during the save load/restore process.
        /// </summary>
        public static void RegisterIPersistentDataObjectLoaded(IPersistentData persistentObject, int loadVersion)
        {
            // Add the object to the list of loaded objects
            s_loadedIPersistentDataObjects.Add(new IPersistentDataLoadInfo(persistentObject, loadVersion));
        }

        /// <summary>
        /// Called when something needs to be known whether or not a save file exists already for a level.
        /// </summary>		
        public static bool DoesSaveFileForSceneExist(string sceneName)
        {
            string saveFileName = GetSceneSaveDataFilePath(sceneName);
            return System.IO.File.Exists(saveFileName);
        }
        

        public static void SavePersistentDataForObject(GameObject gameObject)
        {
            InstanceID instanceId = gameObject.GetComponent<InstanceID>();
            if (instanceId)
            {
                string saveFileName = GetObjectSaveDataFilePath(instanceId.Guid.ToString());
                SaveAllPersistentDataForObject(gameObject, saveFileName, null, null);
            }
        }

        public static void SavePersistentDataForObject(GameObject gameObject, string filename, Predicate<IPersistentData> shouldSaveComponent)
        {
            SaveAllPersistentDataForObject(gameObject, filename, null, shouldSaveComponent);
        }

        public static GameObject LoadPersistentDataForObject(Guid guid)
        {
            string saveFileName = GetObjectSaveDataFilePath(guid.ToString());
            return LoadPersistentDataForObject(guid, saveFileName, RootObjectContainer.ContainerType.LocalScene);
        }

        public static GameObject LoadPersistentDataForObject(Guid guid, string filename, RootObjectContainer.ContainerType containerType)
        {
            // Clean up any data from a previous load that may not have made
            // it through the post-load cleanup code correctly.
            CleanupLoadData();

            IEnumerator routine = LoadObjectsFromFile(filename, RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.Temporary), true);
            while (routine.MoveNext()) { }

            routine = HandlePostLoadProcessing();
            while (routine.MoveNext()) { }

            CleanupLoadData();

            GameObject objectToReturn = InstanceID.GetObjectByID(guid);

            if (objectToReturn)
            {
                RootObjectContainer newRootObjectContainer = null;
                newRootObjectContainer = RootObjectContainer.GetRootObjectContainer(containerType);
                if (newRootObjectContainer)
                    newRootObjectContainer.ParentGameObjectToRootContainer(objectToReturn);
            }
            else
            {
                UnityEngine.Debug.Log("Null Object");
            }
            return objectToReturn;
        }

        /// <summary>
        /// @WARN: This method is a blocking method.
        /// </summary>
        private static void ZipAndSaveFileToDiskThread()
        {
            // Use a thread lock to avoid sharing data.
            lock (s_savingLock)
            {
                using (ZipFile zip = new ZipFile(Encoding.UTF8))
                {
                    zip.AddDirectory(SaveLoadUtils.WorkingSaveGamePath);

                    string folder = Path.GetDirectoryName(s_saveGamePath);

                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    zip.Save(s_saveGamePath);
                }

                s_saveGamePath = string.Empty;
            }
        }

        #endregion

        #region Save Game Helper Methods

        /// <summary>
        /// Cleans up any objects that are created during a restore session, which are stored
        /// in the global key/value dictionaries in this class.
        /// </summary>
        private static void CleanupLoadData()
        {
            // Need to clear the dictionary, but just make it forget its contents
            // instead of clearing each key/value pair manually.
            // Also don't want to release the dictionary's memory on clear, in the
            // event a future restore would start up more objects than the current
            // restore process has (conserves memory allocations).
            s_persistentDataLoadVersions.Clear();
            s_loadedObjectActiveStates.Clear();
            s_loadedComponentHeaders.Clear();
            s_loadedIPersistentDataObjects.Clear();
        }

        private static string GetSceneSaveDataFilePath(string levelName)
        {
            // Save scene files in the working save game path
            string filePath = SaveLoadUtils.WorkingSaveGamePath;

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }

            return FileUtility.CombinePath(filePath, levelName.ToLowerInvariant() + ".lvl");
        }

        public static string GetObjectSaveDataFilePath(string objectName)
        {
            // Save object files in the working save game path
            string filePath = SaveLoadUtils.WorkingSaveGamePath;

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }

            return FileUtility.CombinePath(filePath, objectName + ".objsav");
        }

        #endregion

        #region Save Commands

        private static void SaveNonLocalScenePersistentData()
        {
            SaveAllPersistentDataForContainerType(CrossSceneObjectsSaveFileName, RootObjectContainer.ContainerType.CrossScene);
            SaveAllPersistentDataForContainerType(GameGlobalObjectsSaveFileName, RootObjectContainer.ContainerType.GameGlobal);
        }

        private static void SaveLocalScenePersistentData()
        {
            string scene = SceneLoadManager.Instance.GetActiveSceneName();
            SaveAllPersistentDataForContainerType(scene, RootObjectContainer.ContainerType.LocalScene);
            SaveFogData(scene);

            List<RootObjectContainer> layers = RootObjectContainer.GetAdditiveSceneRootsForScene(scene);
            if (layers != null && layers.Count > 0)
            {
                for (Int32 index = 0; index < layers.Count; ++index)
                {
                    SaveAllPersistentDataForContainer(layers[index].SceneName, layers[index]);
                }
            }

            RootObjectContainer zoneRoot = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.Zone);
            if (zoneRoot)
            {
                SaveAllPersistentDataForContainerType(zoneRoot.SceneName, RootObjectContainer.ContainerType.Zone);
            }
        }

        /// <summary>
        /// Writes the object header save version, followed by the save version of each registered
        /// IPersistentData type.
        /// </summary>
        private static void SavePersistentDataLoadVersions(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, ObjectHeaderData.SaveVersion);

            PersistentUtils.WriteInt(writer, s_persistentDataSaveVersions.Count);
            for (int i = 0; i < s_persistentDataSaveVersions.Count; ++i)
            {
                PersistentUtils.WriteGuid(writer, s_persistentDataSaveVersions[i].Key);
                PersistentUtils.WriteInt(writer, s_persistentDataSaveVersions[i].Value);
            }
        }

        private static void SavePersistentDataLoadVersionsJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonInt(writer, "ObjectHeaderDataLoadVersion", ObjectHeaderData.SaveVersion);
            PersistentUtils.WriteJsonNewline(writer);

            PersistentUtils.WriteJsonInt(writer, "SaveVersionCount", s_persistentDataSaveVersions.Count);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonArrayBegin(writer, "ComponentTypeSaveVersions");
            {
                for (int i = 0; i < s_persistentDataSaveVersions.Count; ++i)
                {
                    if (i != 0) PersistentUtils.WriteJsonComma(writer);
                    PersistentUtils.WriteJsonKeyValuePair(writer, s_persistentDataSaveVersions[i].Key, s_persistentDataSaveVersions[i].Value);
                }
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonNewline(writer);
        }

        private static void SaveAllPersistentDataForObject(GameObject objectToSave, string saveFilePath, List<Guid> destroyedObjectsToSave, Predicate<IPersistentData> shouldSaveComponent)
        {
            WaitForThreadsToComplete();

            using (BinaryWriter writer = new BinaryWriter(new FileStream(saveFilePath, FileMode.OpenOrCreate, FileAccess.Write)))
            {
                ObjectHeaderData objectHeaderData = new ObjectHeaderData();

                // Write the serialized type versions:
                SavePersistentDataLoadVersions(writer);

                // Get all the persistent components attached to this object
                s_persistenceComponentsUnderObject.Clear();
                objectToSave.GetComponentsInChildren(true, s_persistenceComponentsUnderObject);
                s_persistenceComponentsUnderObject.RemoveAll(Persistence.IsNullDisabledOrMarkedForDestroyPredicate);

                // Write the number of components we save within this object
                PersistentUtils.WriteInt(writer, s_persistenceComponentsUnderObject.Count);
                List<IPersistentData> allPersistentComponents = new List<IPersistentData>();

                // Iterate over each persistence component we are caching, saving the data.
                for (int i = 0; i < s_persistenceComponentsUnderObject.Count; ++i)
                {
                    allPersistentComponents.Clear();
                    s_persistenceComponentsUnderObject[i].GetComponents(allPersistentComponents);
                    allPersistentComponents.RemoveNot(shouldSaveComponent);
                    // The count in the header is of the components that SavePersistentData writes.
                    allPersistentComponents.RemoveAll(c => !c.ShouldSave());

                    objectHeaderData.SetData(s_persistenceComponentsUnderObject[i], s_persistenceComponentsUnderObject[i].Prefab, allPersistentComponents.Count);

                    objectHeaderData.Save(writer);

                    // Ensure the save order for this object's components
                    allPersistentComponents.Sort(ComparePersistentSaveOrder);

                    // Save all IPersistent components
                    SaveAllComponentPersistentData(allPersistentComponents, writer);
                }

                // Write the stored destroyed object IDs.
                if (destroyedObjectsToSave != null)
                {
                    PersistentUtils.WriteInt(writer, destroyedObjectsToSave.Count);
                    for (int i = 0; i < destroyedObjectsToSave.Count; ++i)
                    {
                        PersistentUtils.WriteGuid(writer, destroyedObjectsToSave[i]);
                    }
                }
                else
                {
                    PersistentUtils.WriteInt(writer, 0);
                }
                s_persistenceComponentsUnderObject.Clear();
            }
        }

        public static void SaveAllPersistentDataForStructure(IPersistentData structureToSave, string saveFilePath)
        {
            using (BinaryWriter writer = new BinaryWriter(new FileStream(saveFilePath, FileMode.OpenOrCreate, FileAccess.Write)))
            {
                // Write the serialized type versions:
                SavePersistentDataLoadVersions(writer);

                // Save the structure
                SavePersistentData(structureToSave, writer);
            }
        }

		private static void SaveAllPersistentDataForContainerType(string sceneSaveDataFileName, RootObjectContainer.ContainerType defaultContainerType)
		{
			RootObjectContainer rootContainerToSave = RootObjectContainer.GetRootObjectContainerForScene(defaultContainerType, sceneSaveDataFileName);
			SaveAllPersistentDataForContainer(sceneSaveDataFileName, rootContainerToSave);
		}
		
        /// <summary>
        /// Collects all objects & components in a given container, and stores their persistent data.
        /// </summary>
        private static void SaveAllPersistentDataForContainer(string sceneSaveDataFileName, RootObjectContainer container)
        {
            if (!container) return;

			string saveFileName = GetSceneSaveDataFilePath(sceneSaveDataFileName);

            SaveAllPersistentDataForObject(container.gameObject, saveFileName, container.DestroyedNativeSceneObjects, null);
        }

        private static void SaveFogData(string sceneName)
        {
            // Fog needs to be saved after the container for the scene has been serialized, so it
            // overwrites the fog data.
            RootObjectContainer rootObjectContainerToSave = RootObjectContainer.GetRootObjectContainerForScene(RootObjectContainer.ContainerType.LocalScene, sceneName);
            if (rootObjectContainerToSave)
            {
                FogOfWar fogOfWar = rootObjectContainerToSave.GetComponentInChildren<FogOfWar>(true);
                if (fogOfWar)
                {
                    fogOfWar.Save(sceneName);
                }

                WorldMapFogOfWar worldMapFogOfWar = rootObjectContainerToSave.GetComponentInChildren<WorldMapFogOfWar>(true);
                if (worldMapFogOfWar)
                {
                    worldMapFogOfWar.SaveFog(sceneName);
                }
            }
        }

        private static void SaveAllComponentPersistentData(IList<IPersistentData> iPersistentDataComponents, BinaryWriter writer)
        {
            for (int i = 0; i < iPersistentDataComponents.Count; ++i)
            {
                SavePersistentData(iPersistentDataComponents[i], writer);
            }
        }

        /// <summary>
        /// Saves the persistent data for an IPersistent object, writing the unique data type
        /// to the byte stream so the restore process can restore the correct data to
        /// the object from the file.
        /// </summary>
        private static void SavePersistentData(IPersistentData iPersistentData, BinaryWriter writer)
        {
			if (iPersistentData.ShouldSave())
			{
	            // Call PreSave() for the object
	            iPersistentData.PreSave();

	            // Write out the saved data type to the bytestream
	            PersistentUtils.WriteGuid(writer, iPersistentData.GetTypeID());
	
	            // Write out the enabled state for behaviours, then the saved data.
	            MonoBehaviour mb = iPersistentData as MonoBehaviour;
	            if (mb)
	            {
	                PersistentUtils.WriteBool(writer, mb.enabled);
	            }
	            iPersistentData.Save(writer);
			}
        }
        
        private static void SavePersistentDataJson(IPersistentData iPersistentData, StringBuilder writer)
        {
            if (iPersistentData.ShouldSave())
            {
                // Call PreSave() for the object
                iPersistentData.PreSave();

                // Write out the saved data type
                PersistentUtils.WriteJsonGuid(writer, "ComponentType", iPersistentData.GetTypeID());
                PersistentUtils.WriteJsonComma(writer);

                // Write out the enabled state for behaviours, then the saved data.
                MonoBehaviour mb = iPersistentData as MonoBehaviour;
                if (mb)
                {
                    PersistentUtils.WriteJsonBool(writer, "ComponentEnabled", mb.enabled);
                    PersistentUtils.WriteJsonComma(writer);
                }

                PersistentUtils.WriteJsonNewline(writer);
                ((iPersistentData as IPersistentDataJson)).SaveJson(writer);
                PersistentUtils.WriteJsonNewline(writer);
            }
        }
        #endregion Save Commands

        #region Load Commands

        private static IEnumerator LoadNonLocalScenePersistentData()
        {
            IEnumerator routine = LoadObjectsFromSceneFile(CrossSceneObjectsSaveFileName, RootObjectContainer.ContainerType.CrossScene);
            while (routine.MoveNext())
                yield return routine.Current;

            routine = LoadObjectsFromSceneFile(GameGlobalObjectsSaveFileName, RootObjectContainer.ContainerType.GameGlobal);
            while (routine.MoveNext())
                yield return routine.Current;
        }

        private static IEnumerator LoadZonePersistentData(string levelName)
        {
            IEnumerator routine = LoadObjectsFromSceneFile(levelName, RootObjectContainer.ContainerType.Zone);
            while (routine.MoveNext())
                yield return routine.Current;
        }

        private static IEnumerator LoadAdditiveScenePersistentData(string levelName, RootObjectContainer container)
        {
            IEnumerator routine = LoadObjectsFromSceneFile(levelName, container);
            while (routine.MoveNext())
                yield return routine.Current;
        }

        private static IEnumerator LoadLocalScenePersistentData(string levelName)
        {
            IEnumerator routine = LoadObjectsFromSceneFile(levelName, RootObjectContainer.ContainerType.LocalScene);
            while (routine.MoveNext())
                yield return routine.Current;

            LoadFogData(levelName);
            yield return null;
        }

        #endregion Load Commands

        #region Load Helper Methods
        class ObjectHeaderData
        {
            public static int LoadVersion = 0;
            public string ObjectName;
            public string PrefabSource;
            public Guid ObjectGuid;
            public Vector3 Position;
            public Quaternion Rotation;
            public bool IsActive;
            public int SavedComponentCount;
            public bool IsNativeSceneObject;

            public static readonly int SaveVersion = 1;

            public void SetData(Persistence persistence, string prefabSource, int numComponents)
            {
                GameObject persistentObject = persistence.gameObject;
                ObjectName = persistentObject.name;
                PrefabSource = prefabSource;
                ObjectGuid = persistentObject.GetComponent<InstanceID>().Guid;
                Position = persistentObject.transform.position;
                Rotation = persistentObject.transform.rotation;
                IsActive = persistentObject.activeSelf;
                SavedComponentCount = numComponents;
                IsNativeSceneObject = persistence.IsNativeSceneObject;
            }

            public void Load(BinaryReader reader)
            {
                ObjectName = PersistentUtils.ReadString(reader);
                PrefabSource = PersistentUtils.ReadString(reader);
                ObjectGuid = PersistentUtils.ReadGuid(reader);
                Position = PersistentUtils.ReadVector3(reader);
                Rotation = PersistentUtils.ReadQuaternion(reader);
                IsActive = PersistentUtils.ReadBool(reader);
                SavedComponentCount = PersistentUtils.ReadInt(reader);
                if (LoadVersion > 0)
                {
                    IsNativeSceneObject = PersistentUtils.ReadBool(reader);
                }
            }

            public void Save(BinaryWriter writer)
            {
                PersistentUtils.WriteString(writer, ObjectName);
                PersistentUtils.WriteString(writer, PrefabSource);
                PersistentUtils.WriteGuid(writer, ObjectGuid);
                PersistentUtils.WriteVector3(writer, Position);
                PersistentUtils.WriteQuaternion(writer, Rotation);
                PersistentUtils.WriteBool(writer, IsActive);
                PersistentUtils.WriteInt(writer, SavedComponentCount);
                PersistentUtils.WriteBool(writer, IsNativeSceneObject);
            }

            /// <summary>
            /// Creates the game object using the info provided in the header.
            /// </summary>
            public GameObject CreateObjectBasedOnHeader()
            {
                GameObject createdObject = null;
                InstanceID instanceID = null;

                // If prefabSource is available, instantiate the prefab
                if (!string.IsNullOrEmpty(PrefabSource))
                {
                    // Look for the prefab to restore the game object from the file
                    createdObject = (GameObject)ResourceManager.LoadAsset(PrefabSource, AssetBundleHint.Unknown, true, RootObjectContainer.ContainerType.Temporary);
                }

                // If the prefabSource is empty or loading the prefab fails, create an empty game object.
                if (createdObject == null)
                {
                    createdObject = ResourceManager.CreateEmptyGameObject();

                    // Attach an InstanceID component
                    instanceID = ResourceManager.AddComponent<InstanceID>(createdObject);
                }
                else
                {
                    // Attach InstanceID component to prefab, if the prefab doesn't already have one.
                    instanceID = createdObject.GetComponent<InstanceID>();
                    if (instanceID == null)
                    {
                        instanceID = ResourceManager.AddComponent<InstanceID>(createdObject);
                    }
                }

                // Assign the saved guid to the instance ID.
                InstanceID.AssignGUID(instanceID, ObjectGuid);

                return createdObject;
            }

            /// <summary>
            /// Restores the object data (like name, position, rotation) to the game object.
            /// </summary>
            /// <param name="gameObject"></param>
            public void RestoreDataToObject(GameObject gameObject)
            {
                if (gameObject)
                {
                    gameObject.name = ObjectName;
                    Persistence persistence = gameObject.GetComponent<Persistence>();

                    if (!persistence || persistence.RestoreSavedTransform)
                    {
                        gameObject.transform.position = Position;
                        gameObject.transform.rotation = Rotation;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the active state of a game object to be applied after
        /// all object components are deserialized. If the components SetActive(false) methods
        /// remove them from the loaded IPersistentData component list (due to the routines they call),
        /// the restore process wouldn't be able to restore the rest of the object data after the
        /// set active call.
        /// </summary>
        private static void StoreObjectActiveState(GameObject gameObject, bool shouldBeActive)
        {
            s_loadedObjectActiveStates.Add(new KeyValuePair<GameObject, bool>(gameObject, shouldBeActive));
            s_highWaterMarkLoadedObjectActiveStates = Mathf.Max(s_loadedObjectActiveStates.Count, s_highWaterMarkLoadedObjectActiveStates);
        }

        /// <summary>
        /// Stores the component data needed to restore components.
        /// </summary>
        private static void StoreComponentHeaderData(MonoBehaviour component, bool shouldBeActive, int loadVersion)
        {
            s_loadedComponentHeaders.Add(new ComponentHeaderData(component, loadVersion, shouldBeActive));
            s_highWaterMarkLoadedComponentActiveStates = Mathf.Max(s_loadedComponentHeaders.Count, s_highWaterMarkLoadedComponentActiveStates);
        }

        /// <summary>
        /// Grab the version numbers of our IPersistentData objects.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static Dictionary<Type, int> LoadPersistentDataLoadVersions(BinaryReader reader)
        {
            Dictionary<Type, int> result = s_persistentDataLoadVersions;
            result.Clear();

            int componentTypeVersionsCount = 0;
            int objectHeaderLoadVersion = PersistentUtils.ReadInt(reader);

            // Previous releases had  the ObjectHeaderData.LoadVersion cached in componentTypeVersionsCount.
            // This is a dirty solution, but its as good as it gets without going back in time
            if (objectHeaderLoadVersion < 20)
            {
                ObjectHeaderData.LoadVersion = objectHeaderLoadVersion;
                componentTypeVersionsCount = PersistentUtils.ReadInt(reader);
            }
            else
            {
                componentTypeVersionsCount = objectHeaderLoadVersion;
                ObjectHeaderData.LoadVersion = 0;
            }
            
            for (int i = 0; i < componentTypeVersionsCount; ++i)
            {
                Guid componentTypeId = PersistentUtils.ReadGuid(reader);
                int componentVersion = PersistentUtils.ReadInt(reader);

                Type componentType = null;
                if (s_guidToIPersistentDataType.TryGetValue(componentTypeId, out componentType))
                {
                    result.Add(componentType, componentVersion);
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether the save load process should restore the persistent object, based on a few conditions:
        /// 1) If the object to load does not currently exist and the objectHeaderData says that it is a native object,
        ///     the object should NOT be restored.
        /// 2) If the object to load does not currently exist and the objectHeaderData says that it isn't a native object,
        ///     the object should be restored.
        /// 3) If the object to load currently exists and the objectHeaderData says that it isn't a native object, yet the
        ///     existing object is not persistent or not a global object, the object should NOT be restored.
        /// 4) If the object to load currently exists and the objectHeaderData says that it is a native object, the
        ///     object should be restored.
        /// 5) An existing player object is always restored.
        /// </summary>
        private static bool ShouldRestorePersistentData(GameObject existingObject, ObjectHeaderData objectHeaderData)
        {
            bool restore = true;

            if (existingObject != null && !objectHeaderData.IsNativeSceneObject)
            {
                Persistence persistence = existingObject.GetComponent<Persistence>();
                if (persistence == null || !persistence.IsGlobalObject)
                {
                    restore = false;
                }
            }

            if (existingObject == null && objectHeaderData.IsNativeSceneObject)
            {
                restore = false;
            }

            if(!restore && existingObject && existingObject.GetComponent<Player>())
            {
                restore = true;
            }

            return restore;
        }

        /// <summary>
        /// Loads the objects stored in a save data file. Does nothing if the file doesn't exist.
        /// </summary>
        /// <param name="filePath">The name of the save data file to load.</param>
        /// <returns></returns>
        private static IEnumerator LoadObjectsFromFile(string filePath, RootObjectContainer rootObjectContainer, bool forceRestore)
        {
            if (File.Exists(filePath))
            {
                // Read in the entire level data file
                using (BinaryReader reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(filePath))))
                {
                    ObjectHeaderData objectHeaderData = new ObjectHeaderData();

                    // Grab the component version numbers
                    var persistentDataLoadVersions = LoadPersistentDataLoadVersions(reader);

                    // Start loading the objects in the file
                    int objectCount = PersistentUtils.ReadInt(reader);

                    // Iterate over each object in the file, loading its data & components from the file.
                    for (int i = 0; i < objectCount; ++i)
                    {
                        // Read in the data from the file itself
                        objectHeaderData.Load(reader);

                        // Look to see if object already exists (the base level objects in levels probably
                        // all exist if this is not the first time the player has been to the level).
                        GameObject objectToLoad = InstanceID.GetObjectByID(objectHeaderData.ObjectGuid);

                        bool shouldRestorePersistentData = forceRestore || ShouldRestorePersistentData(objectToLoad, objectHeaderData);

                        // If we can't load the object from the GUID, it needs to be restored from disk.
                        // Objects that shouldn't be restored are created anyway, so their data can be read past.
                        if (objectToLoad == null || !shouldRestorePersistentData)
                        {
                            objectToLoad = objectHeaderData.CreateObjectBasedOnHeader();

                            // Initialize any OnyxBehavior specific components attached to this object
                            IEnumerator preloadRoutine = SceneLoadManager.Instance.SetInitialOnyxBehaviorValuesForGameObjectRoutine(objectToLoad, rootObjectContainer);
                            while (preloadRoutine.MoveNext())
                                yield return preloadRoutine.Current;

                            // Attach to current level/zone/cross scene/global transform
                            if (shouldRestorePersistentData)
                            {
                                rootObjectContainer.ParentGameObjectToRootContainer(objectToLoad);
                            }
                        }

                        // Store the set active/deactive state of the object so we can set its active state after
                        // all its components have been restored (in the event those components shut down the object).
                        StoreObjectActiveState(objectToLoad, objectHeaderData.IsActive);

						// Restore object properties so its transform is right (because components may need to know their starting position).
                        objectHeaderData.RestoreDataToObject(objectToLoad);

                        // Restore the persistent data for each component attached to the object
                        RestoreAllComponentPersistentData(reader, objectToLoad, objectHeaderData, persistentDataLoadVersions);


                        if (!shouldRestorePersistentData)
                        {
                            RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.Temporary).ParentGameObjectToRootContainer(objectToLoad);
                            ResourceManager.DestroyGameObject(objectToLoad);
                        }

                        yield return null;
                    }

                    int destroyedNativeSceneObjectCount = PersistentUtils.ReadInt(reader);
                    for (int index = 0; index < destroyedNativeSceneObjectCount; ++index)
                    {
                        rootObjectContainer.DestroyedNativeSceneObjects.Add(PersistentUtils.ReadGuid(reader));
                    }
                }
            }
        }

        public static IPersistentData LoadPersistentStructureFromFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    byte[] bytes = File.ReadAllBytes(filePath);
                    return LoadPersistentStructureFromBytes(bytes);
                }
            }
            catch (Exception e)
            {
                UIDebug.LogOnceOnlyWarning("Failed to load Persistent structure from file '" + filePath + "'. Likely out of date, please delete.", UIDebug.Department.None, 10f);
                UnityEngine.Debug.LogException(e);
            }
            return null;
        }
        
        public static IPersistentData LoadPersistentStructureFromBytes(byte[] bytes)
        {
            try
            {
                if (bytes != null)
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
                    {
                        // Clean up any data from a previous load that may not have made
                        // it through the post-load cleanup code correctly.
                        CleanupLoadData();

                        // Grab the component version numbers
                        Dictionary<Type, int> persistentDataLoadVersions = LoadPersistentDataLoadVersions(reader);

                        Guid structureType = PersistentUtils.ReadGuid(reader);
                        Type newTypeCreated = null;
                        if (!s_guidToIPersistentDataType.TryGetValue(structureType, out newTypeCreated))
                        {
                            throw new KeyNotFoundException("No mapping from '" + structureType + "' to data type.");
                        }

                        IPersistentData data = Activator.CreateInstance(newTypeCreated) as IPersistentData;
                        data.Load(reader, persistentDataLoadVersions[newTypeCreated]);

                        IEnumerator routine = HandlePostLoadProcessing();
                        while (routine.MoveNext()) { }

                        CleanupLoadData();
                        return data;
                    }
                }
            }
            catch (Exception e)
            {
                UIDebug.LogOnceOnlyWarning("Failed to load Persistent structure from byte stream. Likely out of date, please delete.", UIDebug.Department.None, 10f);
                UnityEngine.Debug.LogException(e);
            }
            return null;
        }

        private static IEnumerator LoadObjectsFromSceneFile(string sceneSaveDataFileName, RootObjectContainer.ContainerType defaultContainerType)
        {
            RootObjectContainer rootObjectContainer = RootObjectContainer.GetRootObjectContainerForScene(defaultContainerType, sceneSaveDataFileName);

            IEnumerator routine = LoadObjectsFromSceneFile(sceneSaveDataFileName, rootObjectContainer);
            while (routine.MoveNext()) { yield return routine.Current; }
        }

        private static IEnumerator LoadObjectsFromSceneFile(string sceneSaveDataFileName, RootObjectContainer container)
        {
            yield return null;

            string saveFileName = GetSceneSaveDataFilePath(sceneSaveDataFileName);

            IEnumerator routine = LoadObjectsFromFile(saveFileName, container, false);
            while (routine.MoveNext())
                yield return routine.Current;
        }

        private static void LoadFogData(string sceneName)
        {
            // Restore fog should happen after the scene containers have been deserialized, so
            // the fog data overwrites the base state for the scene.
            RootObjectContainer rootObjectContainerToSave = RootObjectContainer.GetRootObjectContainerForScene(RootObjectContainer.ContainerType.LocalScene, sceneName);
            if (rootObjectContainerToSave)
            {
                FogOfWar fogOfWar = rootObjectContainerToSave.GetComponentInChildren<FogOfWar>(true);
                if (fogOfWar)
                {
                    fogOfWar.Load(sceneName);
                }

                WorldMapFogOfWar worldMapFogOfWar = rootObjectContainerToSave.GetComponentInChildren<WorldMapFogOfWar>(true);
                if (worldMapFogOfWar)
                {
                    worldMapFogOfWar.LoadFog(sceneName);
                }
            }
            else
            {
                UnityEngine.Debug.Log("Could not load Fog for scene '" + sceneName + "': no RootObjectContainer.");
            }
        }

        private static void RestoreAllComponentPersistentData(BinaryReader reader, GameObject gameObject, ObjectHeaderData objectHeaderData,
            Dictionary<Type, int> persistentDataLoadVersions)
        {
            for (int i = 0; i < objectHeaderData.SavedComponentCount; ++i)
            {
                Guid structureType = PersistentUtils.ReadGuid(reader);

                Type newTypeCreated = null;
                if (!s_guidToIPersistentDataType.TryGetValue(structureType, out newTypeCreated))
                {
                    throw new KeyNotFoundException("No mapping from '" + structureType + "' to data type (GameObject: '" + gameObject + "').");
                }

                IPersistentData data = gameObject.GetComponent(newTypeCreated) as IPersistentData;
                bool enabled = PersistentUtils.ReadBool(reader);
                // if component not found, add a new one
                if (data == null && typeof(IPersistentData).IsAssignableFrom(newTypeCreated))
                {
                    data = ResourceManager.AddComponent(gameObject, newTypeCreated) as IPersistentData;
                }

                StoreComponentHeaderData(data as MonoBehaviour, enabled, persistentDataLoadVersions[newTypeCreated]);

                data.Load(reader, persistentDataLoadVersions[newTypeCreated]);
            }
        }
        
        private static IEnumerator RemoveAllDestroyedNativeSceneObjects(RootObjectContainer rootObjectContainer)
        {
            for (int index = 0; index < rootObjectContainer.DestroyedNativeSceneObjects.Count; ++index)
            {
                GameObject objToDestroy = InstanceID.GetObjectByID(rootObjectContainer.DestroyedNativeSceneObjects[index]);
                if (objToDestroy)
                {
                    ResourceManager.DestroyGameObject(objToDestroy);
                    yield return null;
                }
            }	
		}
		
		private static IEnumerator RestoreObjectActivationStates()
		{
            for (int i = 0; i < s_loadedObjectActiveStates.Count; ++i)
            {
                KeyValuePair<GameObject, bool> kvp = s_loadedObjectActiveStates[i];
                GameObject gameObject = kvp.Key;
                bool isActive = s_loadedObjectActiveStates[i].Value;
                if (gameObject && gameObject.activeSelf!=isActive)
                {
                    gameObject.SetActive(isActive);
                    yield return null;
                }
            }
		}
		
		private static IEnumerator RestoreComponentEnabledStates()
		{
            for (int i = 0; i < s_loadedComponentHeaders.Count; ++i)
            {
                ComponentHeaderData data = s_loadedComponentHeaders[i];
                MonoBehaviour component = data.ComponentReference;
                bool isEnabled = s_loadedComponentHeaders[i].Enabled;
                if (component && component.enabled != isEnabled)
                {
                    component.enabled = isEnabled;
                    yield return null;
                }
            }
		}

		private static IEnumerator HandlePostLoadProcessing()
		{
            s_loadedIPersistentDataObjects.Sort(ComparePersistentSaveOrder);
            for (int i = 0; i < s_loadedIPersistentDataObjects.Count; ++i)
            {
                IPersistentData persistentData = s_loadedIPersistentDataObjects[i].PersistentDataObject;

                // Skip objects that are null or whose Unity object has been destroyed in the meantime.
                bool isIPersistentDataStillValid = persistentData != null && (!(persistentData is UnityEngine.Object) || (persistentData as UnityEngine.Object) != null);
                if (isIPersistentDataStillValid)
                {
                    persistentData.PostLoad();
                    yield return null;
                }
			}
		}
		
        /// <summary>
        /// Compares two objects based on their save-ordering value.
        /// </summary>
        private static int ComparePersistentSaveOrder(IPersistentData first, IPersistentData second)
        {
            try
            {
                int firstIndex = s_persistentDataSaveOrdering[first.GetTypeID()];
                int secondIndex = s_persistentDataSaveOrdering[second.GetTypeID()];

                if (firstIndex > secondIndex)
                    return 1;
                else if (firstIndex < secondIndex)
                    return -1;
            }
            catch (Exception e)
            {
                UIDebug.LogOnceOnlyWarning("SaveLoadManager - '" + first.GetType() + "' or '" + second.GetType() + "' implements IPersistentData but has not registered type with SaveLoadManager!", UIDebug.Department.Programming, 10f);
                UnityEngine.Debug.LogError(e);
            }

            return 0;
        }

        private static int ComparePersistentSaveOrder(IPersistentDataLoadInfo first, IPersistentDataLoadInfo second)
        {
            try
            {
                int firstIndex = s_persistentDataSaveOrdering[first.PersistentDataObject.GetTypeID()];
                int secondIndex = s_persistentDataSaveOrdering[second.PersistentDataObject.GetTypeID()];

                if (firstIndex > secondIndex)
                    return 1;
                else if (firstIndex < secondIndex)
                    return -1;
            }
            catch (Exception e)
            {
                UIDebug.LogOnceOnlyWarning("SaveLoadManager - '" + first.PersistentDataObject.GetType() + "' or '" + second.PersistentDataObject.GetType() + "' implements IPersistentData but has not registered type with SaveLoadManager!", UIDebug.Department.Programming, 10f);
                UnityEngine.Debug.LogError(e);
            }

            return 0;
        }
        #endregion Load Helper Methods

        #region Save & Load File Search Methods

        private static Thread s_savingThread = null;

        private static string s_saveGamePath = string.Empty;

        private static object s_savingLock = new object();
        private static object s_cachedSaveMetadataLock = new object();

        private static volatile bool s_cachedSaveMetadataLoaded = false;
        private static Thread s_cachingThread = null;
        private static bool s_abortThreadSignaled = false;
        private static List<SaveGameMetadata> s_cachedSaveGameMetadata = new List<SaveGameMetadata>();
        #endregion

        public enum SaveGameType
        {
            Bug = 0,
            Autosave = 1,
            Quicksave = 2,
            UserSave = 3,
            PointOfNoReturnSave = 4,
            GameComplete = 5,
            TrialOfIron = 6,
            PreDlc = 7,
        }
    }
}
