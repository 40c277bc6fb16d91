/*
 * Caches lists of game data objects by type and finds single entries in them. Each GetAll method
 * fills its cache on the first call from ResourceManager.GetGameDataObjects and returns the same
 * read-only collection after that. Most single-entry lookups call the matching GetAll method and
 * then scan linearly for a matching type, returning that type's Empty value on a miss. A reload of
 * game data or mods drops every cache through ClearCaches, so the next call rebuilds it. A few
 * lookups skip the caches and search the resources on each call, using a static predicate and a
 * static field that carries the argument.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
    public static class CustomGameDataLookup
    {
        /// <summary>
        /// Null means the list is built on the next request. The cache fields are null at start and
        /// set back to null by ClearCaches.
        /// </summary>
        private static ReadOnlyCollection<RaceGameData> s_racesReadOnly;
        private static ReadOnlyCollection<SubraceGameData> s_subracesReadOnly;
        private static ReadOnlyCollection<CharacterClassGameData> s_characterClassesReadOnly;
        private static ReadOnlyCollection<CharacterSubClassGameData> s_subclassesReadOnly;
        private static ReadOnlyCollection<BackgroundGameData> s_backgroundsReadOnly;

        static CustomGameDataLookup()
        {
            // The static constructor runs once, on first use of the class. Caches only exist from
            // that point on, so subscribing here covers every reload that could leave them stale.
            ResourceManager.OnGameDataReloaded.Subscribe(OnGameDataReloaded);
            ModManager.OnReloadMods.Subscribe(OnModsReloaded);
        }

        private static void OnGameDataReloaded(string filename)
        {
            ClearCaches();
        }


        /// <summary>
        /// Because this is an iterator, its body runs only when the enumerator is advanced.
        /// ClearCaches therefore happens on the first MoveNext, not when the method is called.
        /// </summary>
        private static System.Collections.IEnumerator OnModsReloaded()
        {
            ClearCaches();
            yield break;
        }

        /// <summary>
        /// Nulls every cache field in the class, including those declared further down. A new cache
        /// added to this class must be nulled here too, or it keeps old entries after a reload.
        /// </summary>
        private static void ClearCaches()
        {
            s_racesReadOnly = null;
            s_subracesReadOnly = null;
            s_characterClassesReadOnly = null;
            s_subclassesReadOnly = null;
            s_backgroundsReadOnly = null;
            s_skillsReadOnly = null;
            s_attributesReadOnly = null;
            s_shipAttributesReadOnly = null;
            s_companions = null;
            s_modalGroups = null;
            s_recipesReadOnly = null;
            s_gendersReadOnly = null;
            s_shipJobsReadOnly = null;
            s_shipJobsStandardReadOnly = null;
            s_talkingItems = null;
            s_godChallengesReadOnly = null;

            // The equippables are fetched fresh rather than from the talking-item cache. Every
            // loaded equippable is notified, not only the talking ones.
            var equippableObjectDatas = new List<EquippableGameData>();
            ResourceManager.GetGameDataObjects(equippableObjectDatas);

            foreach (var eod in equippableObjectDatas)
            {
                eod.NotifyGameDataReloaded();
            }
        }

        public static ReadOnlyCollection<RaceGameData> GetAllRaces()
        {
            if (s_racesReadOnly == null)
            {
                // The resource manager fills the list with all loaded objects of the list's
                // element type.
                List<RaceGameData> temp = new List<RaceGameData>();
                ResourceManager.GetGameDataObjects(temp);
                // The wrapper stops callers from adding to or removing from the list, and the same
                // instance is returned until the cache is cleared.
                s_racesReadOnly = new ReadOnlyCollection<RaceGameData>(temp);
            }
            return s_racesReadOnly;
        }

        public static RaceGameData GetRace(Race race)
        {
            // Called only to make sure the cache is filled. The loop then reads the field
            // directly.
            GetAllRaces();

            // The first entry whose Type matches wins, so later duplicates of a type are never
            // returned.
            for (int i = 0; i < s_racesReadOnly.Count; ++i)
            {
                if (s_racesReadOnly[i].Type == race)
                {
                    return s_racesReadOnly[i];
                }
            }

            // A miss gives the Empty object, not null, so callers can read its members without a
            // null check. The other lookups that return Empty follow the same rule.
            return RaceGameData.Empty;
        }

        public static ReadOnlyCollection<SubraceGameData> GetAllSubraces()
        {
            if (s_subracesReadOnly == null)
            {
                List<SubraceGameData> temp = new List<SubraceGameData>();
                ResourceManager.GetGameDataObjects(temp);
                s_subracesReadOnly = new ReadOnlyCollection<SubraceGameData>(temp);
            }
            return s_subracesReadOnly;
        }

        public static SubraceGameData GetSubrace(Subrace subrace)
        {
            // Same fill-then-scan pattern as GetRace.
            GetAllSubraces();

            for (int i = 0; i < s_subracesReadOnly.Count; ++i)
            {
                if (s_subracesReadOnly[i].Type == subrace)
                {
                    return s_subracesReadOnly[i];
                }
            }

            return SubraceGameData.Empty;
        }

        public static ReadOnlyCollection<CharacterClassGameData> GetAllClasses()
        {
            if (s_characterClassesReadOnly == null)
            {
                List<CharacterClassGameData> temp = new List<CharacterClassGameData>();
                ResourceManager.GetGameDataObjects(temp);
                // Classes have no single-entry lookup here; callers search the returned collection
                // themselves.
                s_characterClassesReadOnly = new ReadOnlyCollection<CharacterClassGameData>(temp);
            }
            return s_characterClassesReadOnly;
        }

        public static ReadOnlyCollection<CharacterSubClassGameData> GetAllSubclasses()
        {
            if (s_subclassesReadOnly == null)
            {
                List<CharacterSubClassGameData> temp = new List<CharacterSubClassGameData>();
                ResourceManager.GetGameDataObjects(temp);
                s_subclassesReadOnly = new ReadOnlyCollection<CharacterSubClassGameData>(temp);
            }
            return s_subclassesReadOnly;
        }

        public static ReadOnlyCollection<BackgroundGameData> GetAllBackgrounds()
        {
            if (s_backgroundsReadOnly == null)
            {
                List<BackgroundGameData> temp = new List<BackgroundGameData>();
                ResourceManager.GetGameDataObjects(temp);
                s_backgroundsReadOnly = new ReadOnlyCollection<BackgroundGameData>(temp);
            }
            return s_backgroundsReadOnly;
        }

        /// <summary>
        /// The predicate reads the static parameter field when it is called, not when it is
        /// created. The field must therefore be assigned before each GetFirstGameDataObject call
        /// that uses it.
        /// </summary>
        static Predicate<GameDataObject> WeaponTypeDataPredicate = (gameDataObject) => { return gameDataObject is WeaponTypeGameData && (gameDataObject as WeaponTypeGameData).Type == WeaponTypeDataPredicateWeaponTypeParameter; };
        static WeaponType WeaponTypeDataPredicateWeaponTypeParameter;
        public static WeaponTypeGameData GetWeaponTypeGameDataObject(this WeaponType weaponType)
        {
            WeaponTypeDataPredicateWeaponTypeParameter = weaponType;
            // Returns the first WeaponTypeGameData whose Type equals the argument.
            WeaponTypeGameData wtgd = ResourceManager.GetFirstGameDataObject<WeaponTypeGameData>(WeaponTypeDataPredicate);

            if (wtgd == null)
            {
                // Unlike most lookups here, a missing entry throws instead of returning null or
                // Empty.
                throw new System.NotImplementedException("No WeaponTypeGameData for WeaponType '" + weaponType + "'.");
            }

            return wtgd;
        }

        /// <summary>
        /// Matches on DebugName with string ==, which is an exact, case-sensitive comparison.
        /// </summary>
        static Predicate<GameDataObject> MaterialReplacementDataPredicate = (gameDataObject) => { return gameDataObject is MaterialReplacementGameData && (gameDataObject as MaterialReplacementGameData).DebugName == MaterialReplacementDataPredicateNameParameter; };
        static string MaterialReplacementDataPredicateNameParameter;
        public static MaterialReplacementGameData GetMaterialReplacementGameDataObject(string materialReplacementName)
        {
            MaterialReplacementDataPredicateNameParameter = materialReplacementName;
            MaterialReplacementGameData mrgd = ResourceManager.GetFirstGameDataObject<MaterialReplacementGameData>(MaterialReplacementDataPredicate);
            // No null check follows, so the caller gets whatever GetFirstGameDataObject returns.
            return mrgd;
        }

        private static ReadOnlyCollection<SkillGameData> s_skillsReadOnly;
        public static ReadOnlyCollection<SkillGameData> GetAllSkills()
        {
            if (s_skillsReadOnly == null)
            {
                List<SkillGameData> temp = new List<SkillGameData>();
                ResourceManager.GetGameDataObjects(temp);
                s_skillsReadOnly = new ReadOnlyCollection<SkillGameData>(temp);
            }
            return s_skillsReadOnly;
        }

        private static ReadOnlyCollection<AttributeGameData> s_attributesReadOnly;
        public static ReadOnlyCollection<AttributeGameData> GetAllAttributes()
        {
            if (s_attributesReadOnly == null)
            {
                List<AttributeGameData> temp = new List<AttributeGameData>();
                ResourceManager.GetGameDataObjects(temp);
                s_attributesReadOnly = new ReadOnlyCollection<AttributeGameData>(temp);
            }
            return s_attributesReadOnly;
        }

        public static AttributeGameData GetAttributeGameDataObject(AttributeType attribute)
        {
            // Fills the attribute cache so that the scan below can read s_attributesReadOnly.
            GetAllAttributes();

            for (int i = 0; i < s_attributesReadOnly.Count; ++i)
            {
                if (s_attributesReadOnly[i].Type == attribute)
                {
                    return s_attributesReadOnly[i];
                }
            }

            return AttributeGameData.Empty;
        }


        private static ReadOnlyCollection<GenderGameData> s_gendersReadOnly;


        /// <summary>
        /// Builds the gender cache inline instead of through a GetAll method. The cache is still
        /// nulled by ClearCaches like the others.
        /// </summary>
        public static GenderGameData GetGenderDataObject(Gender genderType)
        {
            if (s_gendersReadOnly == null)
            {
                List<GenderGameData> temp = new List<GenderGameData>();
                ResourceManager.GetGameDataObjects(temp);
                s_gendersReadOnly = new ReadOnlyCollection<GenderGameData>(temp);
            }

            for (int i = 0; i < s_gendersReadOnly.Count; ++i)
            {
                if (s_gendersReadOnly[i].Type == genderType)
                {
                    return s_gendersReadOnly[i];
                }
            }

            return GenderGameData.Empty;
        }


        private static ReadOnlyCollection<ShipAttributeGameData> s_shipAttributesReadOnly;
        public static ReadOnlyCollection<ShipAttributeGameData> GetAllShipAttributes()
        {
            if (s_shipAttributesReadOnly == null)
            {
                List<ShipAttributeGameData> temp = new List<ShipAttributeGameData>();
                ResourceManager.GetGameDataObjects(temp);
                s_shipAttributesReadOnly = new ReadOnlyCollection<ShipAttributeGameData>(temp);
            }
            return s_shipAttributesReadOnly;
        }

        public static ShipAttributeGameData GetShipAttributeGameDataObject(ShipAttributeType attribute)
        {
            // Same fill-then-scan pattern, with ShipAttributeGameData.Empty on a miss.
            GetAllShipAttributes();

            for (int i = 0; i < s_shipAttributesReadOnly.Count; ++i)
            {
                if (s_shipAttributesReadOnly[i].Type == attribute)
                {
                    return s_shipAttributesReadOnly[i];
                }
            }

            return ShipAttributeGameData.Empty;
        }

        private static ReadOnlyCollection<ShipCrewJobGameData> s_shipJobsReadOnly;
        /// <summary>
        /// Derived from s_shipJobsReadOnly by filtering, so both fields are cleared together in
        /// ClearCaches.
        /// </summary>
        private static ReadOnlyCollection<ShipCrewJobGameData> s_shipJobsStandardReadOnly;

        public static ShipCrewJobGameData GetShipCrewJobDataObject(ShipCrewJobType jobType)
        {
            // Fills s_shipJobsReadOnly before the scan reads it.
            GetAllShipJobs();

            for (int i = 0; i < s_shipJobsReadOnly.Count; ++i)
            {
                if (s_shipJobsReadOnly[i].Type == jobType)
                {
                    return s_shipJobsReadOnly[i];
                }
            }

            return ShipCrewJobGameData.Empty;
        }

        public static ReadOnlyCollection<ShipCrewJobGameData> GetAllShipJobs()
        {
            if (s_shipJobsReadOnly == null)
            {
                List<ShipCrewJobGameData> temp = new List<ShipCrewJobGameData>();
                ResourceManager.GetGameDataObjects(temp);
                s_shipJobsReadOnly = new ReadOnlyCollection<ShipCrewJobGameData>(temp);
            }
            return s_shipJobsReadOnly;
        }

        /// <summary>
        /// Built from GetAllShipJobs, so calling this also fills the full job cache.
        /// </summary>
        public static ReadOnlyCollection<ShipCrewJobGameData> GetAllStandardShipJobs()
        {
            if (s_shipJobsStandardReadOnly == null)
            {
                List<ShipCrewJobGameData> result = new List<ShipCrewJobGameData>();

                foreach (ShipCrewJobGameData crewJob in GetAllShipJobs())
                {
                    // Leaves out Reserve, Captain, None and Count; every other job type counts as
                    // standard.
                    if (crewJob.Type != ShipCrewJobType.Reserve && crewJob.Type != ShipCrewJobType.Captain && 
                        crewJob.Type != ShipCrewJobType.None && crewJob.Type != ShipCrewJobType.Count)
                    {
                        result.Add(crewJob);
                    }
                }

                s_shipJobsStandardReadOnly = new ReadOnlyCollection<ShipCrewJobGameData>(result);
            }

            return s_shipJobsStandardReadOnly;
        }

        static Predicate<GameDataObject> ShipSupplyDataPredicate = (gameDataObject) => { return gameDataObject is ShipSupplyGameData && (gameDataObject as ShipSupplyGameData).Type == ShipSupplyDataPredicateTypeParameter; };
        static ShipSupplyType ShipSupplyDataPredicateTypeParameter;
        /// <summary>
        /// Same static-parameter pattern as the weapon lookup, but a missing supply type is
        /// returned as GetFirstGameDataObject gives it, without a check.
        /// </summary>
        public static ShipSupplyGameData GetShipSupplyDataObject(ShipSupplyType supplyType)
        {
            ShipSupplyDataPredicateTypeParameter = supplyType;
            ShipSupplyGameData ssgd = ResourceManager.GetFirstGameDataObject<ShipSupplyGameData>(ShipSupplyDataPredicate);
            return ssgd;
        }

        private static ReadOnlyCollection<CompanionGameData> s_companions;
        public static ReadOnlyCollection<CompanionGameData> GetAllCompanions()
        {
            if (s_companions == null)
            {
                List<CompanionGameData> cgd = new List<CompanionGameData>();
                ResourceManager.GetGameDataObjects(cgd);
                s_companions = new ReadOnlyCollection<CompanionGameData>(cgd);
            }
            return s_companions;
        }

        public static CompanionGameData GetCompanionGameData(Guid companionGuid)
        {
            GetAllCompanions();

            for (int i = 0; i < s_companions.Count; ++i)
            {
                // Companions are matched by CompanionGuid rather than by a type enum.
                if (s_companions[i].CompanionGuid == companionGuid)
                {
                    return s_companions[i];
                }
            }

            return CompanionGameData.Empty;
        }

        private static ReadOnlyCollection<ModalGroupGameData> s_modalGroups;
        public static ReadOnlyCollection<ModalGroupGameData> GetAllModalGroups()
        {
            if (s_modalGroups == null)
            {
                List<ModalGroupGameData> temp = new List<ModalGroupGameData>();
                ResourceManager.GetGameDataObjects(temp);
                s_modalGroups = new ReadOnlyCollection<ModalGroupGameData>(temp);
            }
            return s_modalGroups;
        }

        private static ReadOnlyCollection<EquippableGameData> s_talkingItems;
        public static ReadOnlyCollection<EquippableGameData> GetAllTalkingItems()
        {
            if (s_talkingItems == null)
            {
                List<EquippableGameData> temp = new List<EquippableGameData>();
                // The predicate is passed in, so only equippables carrying a TalkingItemComponent
                // enter the cache.
                ResourceManager.GetGameDataObjects(temp, TalkingItemPredicate);
                s_talkingItems = new ReadOnlyCollection<EquippableGameData>(temp);
            }
            return s_talkingItems;
        }

        /// <summary>
        /// Static field initialisers run before the static constructor and before any method call.
        /// This predicate is therefore set before GetAllTalkingItems can use it, even though it is
        /// declared after that method.
        /// </summary>
        static Predicate<GameDataObject> TalkingItemPredicate = (gameDataObject) => { return gameDataObject is EquippableGameData && (gameDataObject as EquippableGameData).GetComponent<TalkingItemComponent>() != null; };

        private static ReadOnlyCollection<RecipeData> s_recipesReadOnly;
        public static ReadOnlyCollection<RecipeData> GetAllRecipes()
        {
            if (s_recipesReadOnly == null)
            {
                List<RecipeData> temp = new List<RecipeData>();
                ResourceManager.GetGameDataObjects(temp);
                s_recipesReadOnly = new ReadOnlyCollection<RecipeData>(temp);
            }
            return s_recipesReadOnly;
        }

        private static ReadOnlyCollection<GodChallengeGameData> s_godChallengesReadOnly;
        public static ReadOnlyCollection<GodChallengeGameData> GetAllGodChallenges()
        {
            if (s_godChallengesReadOnly == null)
            {
                List<GodChallengeGameData> temp = new List<GodChallengeGameData>();
                ResourceManager.GetGameDataObjects(temp);
                // Sorted by ascending UIOrder. List.Sort is not stable, so entries with equal
                // UIOrder have no fixed relative order.
                temp.Sort((GodChallengeGameData a, GodChallengeGameData b) =>{ return a.UIOrder.CompareTo(b.UIOrder); });
                s_godChallengesReadOnly = new ReadOnlyCollection<GodChallengeGameData>(temp);
            }
            return s_godChallengesReadOnly;
        }
    } // CustomGameDataLookup
} // Game
