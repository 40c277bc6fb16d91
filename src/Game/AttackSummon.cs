/*
 * Spawns and tracks the creatures called up by a summoning attack. On impact, `ImpactImpl` clears
 * the owner's previous summons and then loads each summon file. Files that are already loaded are
 * spawned at once through `SummonCreature`. Other files are queued as async requests, and
 * `UpdateImpl` polls those each frame. The attack completes only when the impact has fired and the
 * queue is empty. `m_activeSummons` and `m_summonAsyncLoadRequests` are the shared state;
 * `Initialize` must run before summoning so the combat-end handler is subscribed, and `CleanUp`
 * cancels pending loads and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
using AssetBundleRequest = Onyx.AssetBundleRequest;

namespace Game
{
    /// <summary>
    /// Implements the <see cref="AttackSummon"/> ability type.  
    /// </summary>
    [System.Serializable]
    public class AttackSummon : AttackBase
    {
        /// <summary>
        /// Identifies this ability type in saved data; the subclass hides it with its own value.
        /// </summary>
        public static readonly Guid TypeID = new Guid("8becc7fa-19bd-4a84-921d-1f811fcea356");

        /// <summary>
        /// Version written for this class; `Load` accepts this value and 1, and any other value
        /// throws.
        /// </summary>
        public const int SaveVersion = 2;

        private ReadOnlyCollection<GameObject> m_activeSummonsReadOnly;
        /// <summary>
        /// Set on impact and read by `UpdateAsyncSpawn` to decide when the attack can complete;
        /// reset in both `Initialize` and `CleanUp`.
        /// </summary>
        protected bool m_impactTriggered = false;

        [NonSerialized] private int m_loadVersion;

        /// <summary>
        /// When non-empty, this replaces the spawned creature's name, unless the summon is a copy
        /// of the owner, whose name is set afterwards and wins.
        /// </summary>
        public string CreatureName = string.Empty;

        /// <summary>
        /// Returns null when the attack data is some other type; every member below dereferences it
        /// without a check.
        /// </summary>
        public AttackSummonGameData AttackSummonData { get { return AttackData as AttackSummonGameData; } }
        public override String GetAnalyticName() { return "attack_summon"; }

        /// <summary>
        /// Override the summon type and use this type instead from game data.
        /// </summary>
        public AISummonType OverrideSummonType = AISummonType.Summoned;

        /// <summary>
        /// Indicates that the summon will appear as a ghost when they appear.
        /// </summary>
        public bool SummonAsGhost = false;

        public IList<GameObject> ActiveSummons
        {
            get
            {
                // The wrapper is built once and wraps the live list rather than a copy, so callers
                // see later adds and removals but cannot modify the list.
                if (m_activeSummonsReadOnly == null)
                {
                    m_activeSummonsReadOnly = new ReadOnlyCollection<GameObject>(m_activeSummons);
                }
                return m_activeSummonsReadOnly;
            }
        }

        /// <summary>
        /// Each spawned or adopted summon is appended here; `KillAllOwnerSummons` clears it and
        /// `DeactivateSummons` removes entries.
        /// </summary>
        private List<GameObject> m_activeSummons = new List<GameObject>();

        /// <summary>
        /// Visual effect played when the object is summoned
        /// </summary>
        public GameObject OnSummonVisualEffect;

        /// <summary>
        /// Visual effect played when the object is desummoned
        /// </summary>
        public GameObject OnDesummonVisualEffect;

        /// <summary>
        /// AssetBundleRequest and BundleFile are stored in this container. 
        /// </summary>
        public class SummonAsyncLoadRequest
        {
            /// <summary>
            /// Holds one pending async character load, together with the file it came from and the
            /// position to spawn at once the load finishes.
            /// </summary>
            public AssetBundleRequest BundleRequest;
            public string BundleFile;
            public Vector3 SpawnLocation;
            public GameObject OwnerObject;

            public SummonAsyncLoadRequest(AssetBundleRequest request, string file, Vector3 location)
            {
                BundleRequest = request;
                BundleFile = file;
                SpawnLocation = location;
            }
        }

        /// <summary>
        /// Filled by the summoning helpers when an asset is not yet loaded, drained by
        /// `UpdateAsyncSpawn`, and emptied by `DestroyAsyncRequests`.
        /// </summary>
        protected List<SummonAsyncLoadRequest> m_summonAsyncLoadRequests = new List<SummonAsyncLoadRequest>();

        /// <inheritdoc />
        public override void Initialize()
        {
            base.Initialize();

            m_impactTriggered = false;

            // Summons are killed when combat ends; `CleanUp` removes this subscription, so the two
            // calls must stay paired.
            GameState.OnCombatEnd.Subscribe(HandleSummonOnCombatEnd);
            
            // Effect prefabs are resolved once here; an empty name leaves the field unset, so the
            // summon or desummon effect launch gets no prefab.
            if (!string.IsNullOrEmpty(AttackSummonData.OnSummonVisualEffect))
            {
                OnSummonVisualEffect = ResourceManager.GetEffectsPrefab(AttackSummonData.OnSummonVisualEffect, AttackSummonData);
            }

            if (!string.IsNullOrEmpty(AttackSummonData.OnDesummonVisualEffect))
            {
                OnDesummonVisualEffect = ResourceManager.GetEffectsPrefab(AttackSummonData.OnDesummonVisualEffect, AttackSummonData);
            }
        }

        /// <inheritdoc />
        protected override void CleanUp()
        {
            // Pending loads are cancelled first so that no queued creature can spawn after
            // cleanup.
            DestroyAsyncRequests();

            GameState.OnCombatEnd.Unsubscribe(HandleSummonOnCombatEnd);
            m_impactTriggered = false;
            base.CleanUp();
        }

        /// <summary>
        /// Retrieve the first summon from the list of summons for this ability.
        /// </summary>
        public GameObject GetFirstSummonPrefab()
        {
            // Loads each entry synchronously by its file name without extension and returns the
            // first one that carries `CharacterStats`; returns null for an empty list or when no
            // entry has stats.
            foreach (SummonPath p in AttackSummonData.SummonFileList)
            {
                GameObject summon = ResourceManager.LoadAsset(Path.GetFileNameWithoutExtension(p.Filename), AssetBundleHint.Characters,
                    false, RootObjectContainer.ContainerType.LocalScene) as GameObject;
                CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(summon);

                if (stats != null)
                {
                    return stats.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieve the number of summons.
        /// </summary>
        public int GetSummonCount()
        {
            // Counts list entries, including entries with empty file names.
            return AttackSummonData.SummonFileList.Length;
        }

        /// <summary>
        /// kill all the remaining summons when the combat ends.
        /// </summary>
        private void HandleSummonOnCombatEnd()
        {
            KillAllOwnerSummons();
        }

        /// <summary>
        /// Call the summoning visual, and kill off the existing summons.
        /// </summary>
        public void InitiateSummoning(Vector3 location)
        {
            // Old summons are cleared before new ones are created, so repeated casts replace the
            // previous summons instead of adding to them.
            KillAllOwnerSummons();
            PerformSummoning(location);
        }

        /// <inheritdoc />
        protected override void UpdateImpl()
        {
            base.UpdateImpl();
            // The base update runs first, then pending async spawns are polled on every update.
            UpdateAsyncSpawn();
        }

        /// <inheritdoc />
        protected override void ImpactImpl()
        {
            // The flag is set before summoning so that `UpdateAsyncSpawn` can complete the attack
            // once any queued loads finish.
            m_impactTriggered = true;
            InitiateSummoning(TargetLocation);
        }

        /// <summary>
        /// Kill all summons that are already on the battlefield.
        /// </summary>
        private void KillAllOwnerSummons()
        {
            AISummonType sumType = GetAISummonType();
            // Only temporary companions count here: an animal companion with a duration of 0 is
            // left alive, as are pets and combat pets.
            bool animalCompanion = (sumType == AISummonType.AnimalCompanion &&
                                    AttackSummonData.Duration > 0f);
            
            if (sumType == AISummonType.Summoned || animalCompanion)
            {
                AIController controller = ComponentUtils.GetComponent<AIController>(Owner);

                if (controller != null)
                {
                    // Removes the owner's summoned creatures through its AI controller; an owner
                    // without a controller skips this.
                    controller.KillSummonedCreatures(false); 
                }
            }
            // The tracking list is cleared for every summon type, even when no creature was killed
            // above.
            m_activeSummons.Clear();
        }

        /// <summary>
        /// Retrieves the type of Summon, with the unity editor overriding priority.
        /// </summary>
        /// <retun>
        /// AISummonType: indicates how the AI should classify the summons.
        /// </return>
        private AISummonType GetAISummonType()
        {
            // Because `Summoned` is both the default and the "no override" marker, the override
            // cannot force the type to `Summoned`; for example, `Pet` here returns `Pet`, while
            // `Summoned` falls through to the game data type.
            if (OverrideSummonType != AISummonType.Summoned)
            {
                return OverrideSummonType;
            }

            return AttackSummonData.SummonType;
        }

        /// <summary>
        /// Initiates the creation of the summons at the target location.
        /// </summary>
        protected virtual void PerformSummoning(Vector3 location)
        {
            // If the owner already has an animal companion, that companion is re-registered with
            // the manager and no new creature is spawned.
            if (LocateExistingAnimalCompanion())
            {
                RegisterSummonWithAnimalCompanionManager(m_activeSummons[m_activeSummons.Count - 1], AbilityOrigin);
                return;
            }

            foreach (SummonPath p in AttackSummonData.SummonFileList)
            {
                // The file name is passed unchanged, while the random subclass strips the
                // extension before calling the helper.
                string name = p.Filename;

                PerformSummoningHelper(name, location);
            }
        }

        /// <summary>
        /// Wrapper for the summoning, so that combat void effects can easily alter behavior.
        /// </summary>
        /// /// <return>
        /// True if A creature was summoned.
        /// </return>
        protected bool PerformSummoningHelper(string filePath, Vector3 location)
        {
            // Loaded assets spawn immediately; anything else is queued and spawned later by
            // `UpdateAsyncSpawn`.
            if (ResourceManager.IsAssetLoaded(filePath))
            {
                GameObject obj = ResourceManager.LoadAsset(filePath, AssetBundleHint.Characters, false,
                    RootObjectContainer.ContainerType.LocalScene) as GameObject;

                if (obj != null)
                {
                    CharacterStats stats = obj.GetComponent<CharacterStats>();
                    if (stats != null)
                    {
                        // Returns true even if `SummonCreature` returns early without spawning,
                        // for example outside combat.
                        SummonCreature(stats, location);
                        return true;
                    }
                }
            }
            else
            {
                AssetBundleRequest request = ResourceManager.LoadAssetAsync(filePath, AssetBundleHint.Characters);

                if (request != null)
                {
                    SummonAsyncLoadRequest loadRequest = new SummonAsyncLoadRequest(request, filePath, location);

                    m_summonAsyncLoadRequests.Add(loadRequest);
                    // A queued request counts as a success even though the creature does not exist
                    // yet.
                    return true;
                }
            }
            return false;
        }

        private void RegisterSummonWithAnimalCompanionManager(GameObject summon, GenericAbility origin)
        {
            AnimalCompanionManager animalCompManager = null;

            // The manager is created on the owner on first use and reused afterwards; `Init` binds
            // it to this summon and ability.
            animalCompManager = ResourceManager.GetOrAddComponent<AnimalCompanionManager>(Owner);

            animalCompManager.Init(summon, origin);
        }

        private void RegisterSummonWithCombatPetManager(GameObject summon, GenericAbility origin)
        {
            CombatPetManager combatPetManager = null;

            // Same pattern as the animal companion manager, but for combat pets.
            combatPetManager = ResourceManager.GetOrAddComponent<CombatPetManager>(Owner);

            combatPetManager.Init(summon, origin);
        }

        /// <summary>
        /// Create a new character from the list of summons and possibly kill
        /// existing summons before instantiating new ones.
        /// </summary>
        protected virtual void SummonCreature(CharacterStats characterToSummon, Vector3 location)
        {
            // `Summoned` creatures only appear in combat that was not triggered by a trap; other
            // summon types can appear at any time.
            if (GetAISummonType() == AISummonType.Summoned)
            {
                // if not in combat, summon nothing!
                if (!GameState.InCombat || GameState.IsInTrapTriggeredCombat)
                {
                    return;
                }
            }

            // Checked again here because async loads reach this method directly without going
            // through `PerformSummoning`.
            if (LocateExistingAnimalCompanion())
            {
                RegisterSummonWithAnimalCompanionManager(m_activeSummons[m_activeSummons.Count - 1], AbilityOrigin);
                return;
            }

            Faction ownerFaction = Owner.GetComponent<Faction>();
            // A dominated owner summons nothing.
            if (ownerFaction != null && ownerFaction.IsDominated)
            {
                return;
            }

            CharacterStats newCharacter = null;        
            bool isNewlyCreated = true;
            GameObject instanceSearch;

            // Persistent summon types reuse an existing instance of the template when one exists;
            // a reused creature keeps its position, because `isNewlyCreated` stays false.
            if (GetAISummonType() != AISummonType.Summoned)
            {
                instanceSearch = InstanceID.GetObjectByID(characterToSummon.gameObject);

                if( instanceSearch )
                {
                    newCharacter = instanceSearch.GetComponent<CharacterStats>();
                    isNewlyCreated = false;
                }
            }

            // if the character was actually created from a tpl, add it to the world
            if (newCharacter == null)
            {
                newCharacter = ResourceManager.InstantiateObject<CharacterStats>(characterToSummon, RootObjectContainer.ContainerType.LocalScene);
            }

            if (newCharacter == null)
            {
                // Throws when the template cannot be instantiated; the remaining setup assumes
                // `newCharacter` is non-null.
                throw new InvalidOperationException("Failed to summon character from '" + DebugName + "'.");
            }

            // Marks the creature as a summon and records its effective type, which
            // `LocateExistingAnimalCompanion` later reads to find existing companions.
            SummonedCharacter summonedStats = ResourceManager.GetOrAddComponent<SummonedCharacter>(newCharacter.gameObject);

            summonedStats.SummonType = GetAISummonType();

            if (AttackSummonData.SummonCopyOfSelf)
            {
                MirrorCharacterUtils.MirrorAppearance(newCharacter.gameObject, Owner, AttackSummonData.CopyWeapons);
            }

            if (AttackSummonData.CopyOwnerAbilities)
            {
                // Copies the owner's abilities to the summon, except chants and abilities whose
                // source is an item.
                foreach (GenericAbility ab in Owner.GetComponent<AbilityList>().Abilities)
                {
                    if (ab is Chant)
                    {
                        continue;
                    }

                    if (AttackUtils.IsSourceItem(ab))
                    {
                        continue;
                    }

                    newCharacter.AddAbility(ab.GenericAbilityData, ab.Source);
                }
            }

            // make the creature a ghost, if the summoner is set to summon ghosts
            if (SummonAsGhost)
            {
                newCharacter.gameObject.AddComponent<Ghost>();
            }

            // match levels with what we're created from as a summon so that the creature is fairly represented.
            if (GetAISummonType() != AISummonType.Summoned)
            {
                // Persistent summon types are raised to the owner's level; `Summoned` creatures
                // keep their template level.
                newCharacter.LevelUpToLevel(m_ownerStats.Level);
            }

            InstanceID instanceID = newCharacter.GetComponent<InstanceID>();
            if( instanceID )
            {
                // Gives the creature a fresh GUID so that it does not share an instance ID with
                // the template or with other copies.
                InstanceID.AssignGUID(instanceID, Guid.NewGuid());
            }

            bool needToDetachFromParent = false;
            // Looks for an encounter on the owner's parent transform; that encounter may supply a
            // dedicated spawn point for the animal companion.
            Encounter enc = ComponentUtils.GetComponent<Encounter>(Owner.gameObject.transform.parent);
            EncounterData encData = enc == null ? null : enc.GetDataForCharacter(Owner.gameObject);
            if (GetAISummonType() == AISummonType.AnimalCompanion)
            {
                // Registering here creates the `AnimalCompanionManager` on the owner, which the
                // party-joining step later fetches with a plain `GetComponent`.
                RegisterSummonWithAnimalCompanionManager(newCharacter.gameObject, AbilityOrigin);
                // Only detach animal companions from their parent encounter if there is a designated
                // animal companion spawn point.
                if (encData != null && encData.AnimalCompanionSpawnPoint != null)
                {
                    needToDetachFromParent = true;
                }
            }
            else if (GetAISummonType() == AISummonType.CombatPet)
            {
                RegisterSummonWithCombatPetManager(newCharacter.gameObject, AbilityOrigin);
            }

            // set name if not empty
            CharacterStatsMutable newCharacterMutable = newCharacter as CharacterStatsMutable;
            if (newCharacterMutable != null)
            {
                if (!string.IsNullOrEmpty(CreatureName))
                {
                    newCharacterMutable.SetName(CreatureName);
                }

                if (AttackSummonData.SummonCopyOfSelf)
                {
                    // Runs after the `CreatureName` check, so a copy of the owner is named from a
                    // formatted string table entry built from the owner's name, whatever
                    // `CreatureName` holds.
                    newCharacterMutable.SetName(GuiStringTable.Format(1373, IDisplayNameUtilities.GetName(m_ownerStats)));
                }
            }
            else if (!string.IsNullOrEmpty(CreatureName))
            {
                // Characters without the mutable stats type can only be renamed through the
                // display name override.
                newCharacter.OverrideDisplayNameString = CreatureName;
            }

            Vector3 spawnLocation = location;

            if (isNewlyCreated)
            {
                Mover mover = newCharacter.GetComponent<Mover>();

                Vector3 newPoint = Owner.transform.position;

                // Moves the requested point to the owner's height before the nav mesh search;
                // `location` is a value copy, so the caller's vector is unchanged.
                location.y = newPoint.y;

                if (needToDetachFromParent)
                {
                    // The encounter's spawn point replaces the requested location and the nav
                    // search entirely.
                    newCharacter.transform.position = encData.AnimalCompanionSpawnPoint.position;
                    newCharacter.transform.rotation = encData.AnimalCompanionSpawnPoint.rotation;
                }
                else
                {
                    // Snaps to a free spot near the target; the height is then forced back to the
                    // owner's, so a point found on a slope still spawns level with the owner.
                    newCharacter.transform.position = NavMeshUtility.NearestUnoccupiedLocation(location, 10f, mover);

                    // keep the original height of the spawn...
                    newCharacter.transform.position = new Vector3(newCharacter.transform.position.x,
                                                                  Owner.transform.position.y,
                                                                  newCharacter.transform.position.z);
                
                    if (GetAISummonType() == AISummonType.AnimalCompanion)
                    {
                        newCharacter.transform.rotation = Owner.transform.rotation;
                    }
                }

                // the spawn location has been adjusted, grab it again to feed into the visual effect.
                spawnLocation = newCharacter.transform.position;
            }

            // Uses the adjusted position for new creatures, and the untouched requested location
            // for reused ones.
            GameUtilities.LaunchEffect(OnSummonVisualEffect, 1f, spawnLocation, AbilityOrigin);

            Loot loot = ComponentUtils.GetComponent<Loot>(newCharacter);
            if (loot != null)
            {
                // if we should not summon loot, remove the loot component
                if (!AttackSummonData.HasLoot)
                {
                    // Disabled before it is destroyed, so the component stops acting even if
                    // destruction is deferred.
                    loot.enabled = false;
                    ResourceManager.DestroyComponent(loot);
                    loot = null;
                }
            }

            AIController ownerController = Owner.GetComponent<AIController>();
            AIController summonController = newCharacter.GetComponent<AIController>();
            bool isPartyMember = PartyManager.Instance.IsActivePartyMember(Owner);

            // if the parent is dominated, summon on the hostile team with the owner
            bool dominatedParent = ownerFaction != null && ownerFaction.IsHostileToPlayer();

            if (AttackSummonData.ForceIntoOwnerGroup)
            {
                // store the owner in case this summon itself uses a 'forceIntoOwnerGroup summon'
                summonedStats.Summoner = Owner;
                // save this tracking in the owner
                if (ownerController != null)
                {
                    ownerController.AddChildSummon(newCharacter.gameObject);
                }
            }

            if (summonController != null)
            {
                if (ownerController != null)
                {
                    // The summon inherits whether it must die for combat to end, so it does not
                    // change the owner's combat-ending rule.
                    summonController.MustDieForCombatToEnd =
                        ownerController.MustDieForCombatToEnd;
                }

                if (needToDetachFromParent)
                {
                    // Set only for animal companions placed at an encounter spawn point.
                    summonController.OverrideSummonBehvaior = true;
                }

                summonController.enabled = true;
                summonController.ReInitializeDefaultBehavior();
                // The spawn position is recorded after placement, so the summon retreats to where
                // it actually appeared.
                summonController.RecordRetreatPosition(summonController.transform.position);
            }

            if (AttackSummonData.ForceIntoOwnerGroup)
            {
                Faction newFaction = newCharacter.GetComponent<Faction>();
                if (newFaction != null)
                {
                    // The summon's faction is made to match the owner's, so a hostile owner's
                    // summons join the hostile side.
                    newFaction.ModifyToMatch(ownerFaction);
                }

                // Add the party member to PartyManager's list of companions and give them player control.
                if (isPartyMember && AttackSummonData.TeamType == SummonTeam.JoinParty)
                {
                    // Pets and combat pets join the party's cross-scene container but are not
                    // added as party members.
                    if (GetAISummonType() != AISummonType.Pet && GetAISummonType() != AISummonType.CombatPet)
                    {
                        PartyMemberType type = GetAISummonType() == AISummonType.AnimalCompanion ? PartyMemberType.AnimalCompanion : PartyMemberType.Summon;
                        PartyManager.Instance.AddToParty(newCharacter.gameObject, type, PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);

                        if (GetAISummonType() == AISummonType.AnimalCompanion)
                        {
                            AnimalCompanionManager animalCompManager = Owner.GetComponent<AnimalCompanionManager>();
                            animalCompManager.InitAISettings();
                        }
                        else
                        {
                            // we're a summon after all, update autoattack preferences based on the owner's preferences
                            ownerController.UpdateAutoAttackOfSummonedCreatures();
                        }
                    }

                    RootObjectContainer rootCrossScene = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene);

                    // Moving the creature to the cross-scene root keeps party summons alive when
                    // the local scene changes.
                    rootCrossScene.ParentGameObjectToRootContainer(newCharacter.gameObject);
                }
                else
                {
                    // we do NOT want to mark summons as party members, so turn that off
                    PartyMember partyMember = newCharacter.GetComponent<PartyMember>();
                    if (partyMember != null)
                    {
                        // Summons that stay outside the party have any `PartyMember` component
                        // stripped, so they are not treated as party members.
                        ResourceManager.DestroyComponent(partyMember);
                    }

                    if (summonController != null)
                    {
                        // make sure that summons understand their ownership status
                        if ((ownerController != null && ownerController.IsInCombat) ||
                           (this.m_ownerHealth != null && this.m_ownerHealth.IsDeadOrUnconscious))
                        {
                            AIBehavior aiSummonBuff = AIBehaviorManager.AllocatePreparingToActBehaviorWithHelpRequest(Owner, dominatedParent);
                            summonController.BehaviorStack.PushBehavior(aiSummonBuff, true);
                        }
                    }
                }
            }
            else if (AttackSummonData.TeamType == SummonTeam.OverrideTeam &&
                     !DataObject.IsNullOrEmpty(AttackSummonData.OverrideTeam))
            {
                Faction newFaction = newCharacter.GetComponent<Faction>();
                if (newFaction != null)
                {
                    newFaction.CurrentTeam = AttackSummonData.OverrideTeam;
                }
            }

            Health health = ComponentUtils.GetComponent<Health>(newCharacter);
            if (health != null)
            {
                // Lifetime comes from the data's adjusted duration for this attack and owner; the
                // desummon effect plays when the creature dies.
                health.SetLifetime(AttackSummonData.GetAdjustedDuration(this, Owner));
                health.AddDeathVisualEffect(OnDesummonVisualEffect);
                if (GetAISummonType() != AISummonType.AnimalCompanion)
                {
                    // Animal companions do not decay; every other type does.
                    health.ShouldDecay = true;
                }
                health.ResetCachedStats();
                // Cached stats are reset before healing, so full health reflects the summon's
                // stats after leveling and ability copying.
                health.SetCurrentHealth(health.MaxHealth);
            }

            // if it needs save+restore, persistent should be off by default and the summon should be an ephemeral object.
            Persistence persistent = newCharacter.GetComponent<Persistence>();
            if (persistent)
            {
                // Removes persistence from the root and its children so that the summon is not
                // saved or restored as a world object.
                persistent.enabled = false;
                ResourceManager.DestroyComponent(persistent);
                persistent = null;
            }

            Persistence[] listChildPersist = newCharacter.GetComponentsInChildren<Persistence>();
            if (listChildPersist != null)
            {
                for (int i = 0, iEnd = listChildPersist.Length; i < iEnd; ++i)
                {
                    listChildPersist[i].enabled = false;
                    ResourceManager.DestroyComponent(listChildPersist[i]);
                }
            }

            // Added last, so an early return anywhere above leaves the creature untracked.
            m_activeSummons.Add(newCharacter.gameObject);
        }

        public void DeactivateSummons()
        {
            // Pending loads are cancelled first so that nothing spawns after the summons are
            // removed.
            DestroyAsyncRequests();
            // Iterates backwards so that `RemoveAt` does not shift entries that have not been
            // visited yet.
            for (int i = m_activeSummons.Count - 1; i >= 0; i--)
            {
                if (m_activeSummons[i] != null)
                {
                    GameObject summon = m_activeSummons[i];

                    // We don't want to delete AnimalCompanions that are active party members.
                    if (PartyManager.Instance.IsActivePartyMember(summon) &&
                        GetAISummonType() == AISummonType.AnimalCompanion)
                    {
                        continue;
                    }

                    AIController ownerController = ComponentUtils.GetComponent<AIController>(Owner);
                    if (ownerController != null)
                    {
                        ownerController.RemoveChildSummon(summon);
                    }

                        // The effect is launched at the summon's position before the object is
                        // destroyed, while its transform can still be read.
                        GameUtilities.LaunchEffect(OnDesummonVisualEffect, 1f, summon.transform.position, AbilityOrigin);
                    ResourceManager.DestroyGameObject(summon);
                }

                // Null entries, such as creatures already destroyed elsewhere, are dropped here
                // too.
                m_activeSummons.RemoveAt(i);
            }
        }

        /// <summary>
        /// Updates the async spawning of a character and adds it to the game.
        /// </summary>
        private void UpdateAsyncSpawn()
        {
            // Iterates backwards because finished requests are removed during the loop.
            for (int i = m_summonAsyncLoadRequests.Count - 1; i >= 0; i--)
            {
                SummonAsyncLoadRequest checkRequest = m_summonAsyncLoadRequests[i];
                if (checkRequest != null)
                {
                    if (checkRequest.BundleRequest != null)
                    {
                        if (checkRequest.BundleRequest.isDone)
                        {
                            CharacterStats character = null;

                            // A result that is not a `GameObject`, or has no `CharacterStats`, is
                            // discarded without spawning anything.
                            UnityEngine.Object obj = ResourceManager.LoadAssetFromAsyncRequest(checkRequest.BundleFile, checkRequest.BundleRequest, false);

                            if (obj != null && obj is GameObject)
                            {
                                character = (obj as GameObject).GetComponent<CharacterStats>();
                            }

                            Vector3 spawnLocation = checkRequest.SpawnLocation;
                            // The request is removed before spawning, so it is consumed even when
                            // `SummonCreature` returns early or throws.
                            m_summonAsyncLoadRequests.RemoveAt(i);

                            if (character != null)
                            {
                                SummonCreature(character, spawnLocation);
                            }
                        }
                    }
                }
            }

            // Completion waits for every queued load; if no request was queued at impact, the
            // attack completes on the next update.
            if (m_impactTriggered && m_summonAsyncLoadRequests.Count == 0)
            {
                CompleteAttack();
            }
        }

        private bool LocateExistingAnimalCompanion()
        {// we don't want duplicate animal companions
            // Returns true for the first creature in the owner's summoned list that is marked as
            // an animal companion. It also makes sure that creature is in `m_activeSummons`, so
            // the callers' last-element index is never out of range.
            if (GetAISummonType() == AISummonType.AnimalCompanion)
            {
                AIController controller = Owner.GetComponent<AIController>();
                if (controller)
                {
                    foreach (GameObject child in controller.SummonedCreatureList)
                    {
                        SummonedCharacter summoned = child.GetComponent<SummonedCharacter>();

                        if (summoned && summoned.SummonType == AISummonType.AnimalCompanion)
                        {
                            if (!m_activeSummons.Contains(child))
                            {
                                m_activeSummons.Add(child);
                            }
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private void DestroyAsyncRequests()
        {
            for (int i = m_summonAsyncLoadRequests.Count - 1; i >= 0; i--)
            {
                SummonAsyncLoadRequest checkRequest = m_summonAsyncLoadRequests[i];
                if (checkRequest != null)
                {
                    if (checkRequest.BundleRequest != null)
                    {
                        // Each load is cancelled by its bundle file name; the list is then cleared
                        // regardless.
                        ResourceManager.StopAssetAsyncRequest(checkRequest.BundleFile);
                    }
                }
            }

            m_summonAsyncLoadRequests.Clear();
        }

        /// <inheritdoc />
        public override Guid GetTypeID()
        {
            return TypeID;
        }

        /// <inheritdoc />
        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <inheritdoc />
        public override void Save( BinaryWriter writer )
        {
            // Writes the base attack's own version ahead of its data; on load, `LoadVersion2`
            // reads this value back and passes it to the base loader.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        /// <inheritdoc />
        public override void SaveJson( StringBuilder writer )
        {
            base.SaveJson( writer );
        }

        /// <inheritdoc />
        public override void Load( BinaryReader reader, int version )
        {
            m_loadVersion = version;
            // The version number is chosen by the caller; this class only interprets it. Both
            // known versions begin with the base ability's version followed by the base data.
            switch (m_loadVersion)
            {
                default:
                throw new Exception("Invalid version number " + version + " passed into AttackSummon.");
                case SaveVersion:
                LoadVersion2(reader);
                break;
                case 1:
                LoadVersion1(reader);
                break;
            }
        }

        /// <inheritdoc />
        public override void LoadJson( JsonTextReader jsonReader )
        {

        }

        void LoadVersion2(BinaryReader reader)
        {
            int abilityVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, abilityVersion);
        }


        void LoadVersion1(BinaryReader reader)
        {
            // Version 1 saves hold a list of saved game objects after the base data; each one is
            // read with its own version number and discarded, which keeps the reader positioned at
            // the end of this record.
            int abilityVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, abilityVersion);
        
            int count = PersistentUtils.ReadInt(reader);

            for (int i = 0; i < count; i++)
            {
                int version = PersistentUtils.ReadInt(reader);
                SavedGameObject readSavedGameObject = new SavedGameObject();
                readSavedGameObject.Load(reader, version);
            }
        }
        [Serializable]
        private class PersistentData
        {
        }
    }
}
