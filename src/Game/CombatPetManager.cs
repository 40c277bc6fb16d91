/*
 * Keeps a summoned companion tied to its owner. Each frame, while the summoning ability is active
 * and no pet exists, it resolves the ability's attack to summon one again, then copies the owner's
 * combat and stealth state onto the pet. CacheComponents must run before Init, because Init reads
 * the owner's stats to set the pet's level. PreSave copies the ability's ID and the pet's stealth
 * flag into a nested data object that is written to disk, and PostLoad turns the stored ID back
 * into an ability.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game;

[Serializable]
public class CombatPetManager : OnyxBehavior, IPersistentData, IPersistentDataJson
{
    /// <summary>
    /// Its fields are NonSerialized, so Unity's serializer skips them; Save, SaveJson and
    /// LoadVersion1 write and read them explicitly.
    /// </summary>
    [Serializable]
    private class PersistentData
    {
        [NonSerialized]
        public Guid m_summonAbility = new Guid("00000000-0000-0000-0000-000000000000");

        [NonSerialized]
        public bool m_isStealthed;

        /// <summary>
        /// Called before a binary load, so no value from earlier state survives into the loaded
        /// one.
        /// </summary>
        public void Clear()
        {
            m_summonAbility = new Guid("00000000-0000-0000-0000-000000000000");
            m_isStealthed = false;
        }
    }

    public static readonly Guid TypeID = new Guid("2c371a8d-4b44-4bb4-8179-ef4e5ec194a7");

    public const int SaveVersion = 1;

    [NonSerialized]
    private int m_loadVersion;

    public GameObject Pet;

    public GenericAbility SummonAbility;

    [HideInInspector]
    private PersistentData m_persistentCombatPetManager = new PersistentData();

    private CharacterStats m_ownerStats;

    private AIController m_aiController;

    private AIController m_petAI;

    private bool petInCombat;

    public virtual Guid GetTypeID()
    {
        return TypeID;
    }

    public virtual int GetSaveVersion()
    {
        // Matches SaveVersion; Load accepts only version 1 and throws for anything else.
        return 1;
    }

    private Guid m_summonAbility
    {
        get
        {
            return m_persistentCombatPetManager.m_summonAbility;
        }
        set
        {
            m_persistentCombatPetManager.m_summonAbility = value;
        }
    }

    private bool m_isStealthed
    {
        get
        {
            return m_persistentCombatPetManager.m_isStealthed;
        }
        set
        {
            m_persistentCombatPetManager.m_isStealthed = value;
        }
    }

    public virtual bool ShouldSave()
    {
        return true;
    }

    public virtual void Save(BinaryWriter writer)
    {
        // Save writes the GUID and then the bool, and LoadVersion1 reads them in that same order.
        PersistentUtils.WriteGuid(writer, m_persistentCombatPetManager.m_summonAbility);
        PersistentUtils.WriteBool(writer, m_persistentCombatPetManager.m_isStealthed);
    }

    public virtual void SaveJson(StringBuilder writer)
    {
        PersistentUtils.WriteJsonGuid(writer, "m_summonAbility", m_persistentCombatPetManager.m_summonAbility);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "m_isStealthed", m_persistentCombatPetManager.m_isStealthed);
    }

    public virtual void Load(BinaryReader reader, int version)
    {
        m_loadVersion = version;
        // Registration happens before the version check, so an unknown version is still registered
        // before the exception is thrown.
        SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
        switch (m_loadVersion)
        {
            case 1:
                LoadVersion1(reader);
                break;
            default:
                throw new Exception("Invalid version number " + version + " passed into CombatPetManager.");
        }
    }

    public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
    {
        // Registers as version 1 but reads nothing from the reader, so both persistent fields keep
        // their current values.
        SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
    }

    private void LoadVersion1(BinaryReader reader)
    {
        m_persistentCombatPetManager.Clear();
        m_persistentCombatPetManager.m_summonAbility = PersistentUtils.ReadGuid(reader);
        m_persistentCombatPetManager.m_isStealthed = PersistentUtils.ReadBool(reader);
    }

    public override void CacheComponents()
    {
        base.CacheComponents();
        m_ownerStats = GetComponent<CharacterStats>();
        m_aiController = GetComponent<AIController>();
    }

    public void Init(GameObject pet, GenericAbility ability)
    {
        Pet = pet;
        SummonAbility = ability;
        CharacterStats petStats = pet.GetComponent<CharacterStats>();
        // Matches the pet's level to the owner's: an owner at level 5 levels the pet up to 5. If
        // CacheComponents has not run, m_ownerStats is null here.
        petStats.LevelUpToLevel(m_ownerStats.Level);
        m_petAI = pet.GetComponent<AIController>();
    }

    protected override void OnyxDestroy()
    {
        base.OnyxDestroy();
    }

    public void RemoveAnimalCompanion(GameObject pet)
    {
        // Acts only when the given object is the current pet; any other object is ignored.
        if (!(pet != Pet))
        {
            Pet = null;
            m_petAI = null;
            m_aiController.RemoveChildSummon(pet);
        }
    }

    protected override void OnyxUpdate()
    {
        if (SummonAbility != null && SummonAbility.IsActive && Pet == null)
        {
            RespawnPet();
        }
        if (!(Pet != null))
        {
            return;
        }
        bool isInCombat = m_aiController.IsInCombat;
        // On entering combat, petInCombat changes only when a hostile is within sight range of the
        // pet. If no hostile is near, the flags stay different and the check repeats every frame
        // until one appears.
        if (petInCombat != isInCombat)
        {
            if (isInCombat)
            {
                CreaturesInRangeParams searchParams = CreaturesInRangeParams.HostilesInRange(Pet, GameData.GlobalGameSettingsGameData.Instance.EnemySightRange);
                if (GameUtilities.HasCreatureInRange(searchParams))
                {
                    petInCombat = isInCombat;
                    AIBehavior behavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithHelpRequest(base.gameObject, false);
                    m_petAI.BehaviorStack.PushBehavior(behavior, true);
                }
            }
            else
            {
                petInCombat = isInCombat;
                // Leaving combat clears every behavior on the pet's stack, not only the one pushed
                // on entry.
                m_petAI.SafePopAllBehaviors(true);
            }
        }
        // Stealth is copied every frame, but only set on the pet when its state differs from the
        // owner's.
        bool ownerInStealth = Stealth.IsInStealthMode(base.gameObject, false);
        if (ownerInStealth != Stealth.IsInStealthMode(Pet, false))
        {
            Stealth.SetInStealthMode(Pet, ownerInStealth, false);
        }
    }

    private void RespawnPet()
    {
        SummonAbility.Attack.ResolveImmediately(base.gameObject);
        // If resolving the attack did not set Pet, the saved stealth flag is not applied.
        if (Pet != null)
        {
            Stealth.SetInStealthMode(Pet, m_isStealthed, false);
        }
    }

    public void PreSave()
    {
        // With no pet, the stored ID and stealth flag keep their previous values.
        if (Pet != null)
        {
            m_summonAbility = SummonAbility.GetUniqueID();
            m_isStealthed = Stealth.IsInStealthMode(Pet, false);
        }
    }

    public void PostLoad()
    {
        // If the stored ID does not resolve to a GenericAbility, the cast gives null and
        // OnyxUpdate never respawns the pet.
        SummonAbility = OnyxObject.FindObjectByID(m_summonAbility) as GenericAbility;
    }
}
