/*
 * Holds one character's list of severe-injury recovery records, the rule for when that character
 * recovers, and the character's Guid, and saves them in binary or JSON. AddInjury records an
 * injury only when its data calls for bed rest, rolling a recovery length in days. Recovery later
 * drains days from the injury closest to healing, either on rest when the state is RecoverAtInn or
 * at dawn for other states except NeverRecover. When an injury's remaining days reach zero or
 * below, the SevereInjuryManager singleton is told to remove it and matching status effects are
 * cleared from the character's GameObject, found through InstanceID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

using Game.GameData;

namespace Game
{
    [Serializable]
    public class InjuredCharacter : IPersistentData, IPersistentDataJson
    {
        public static readonly System.Guid TypeID = new System.Guid("49ce04e2-de64-4924-b2e8-a7e618b3e4cf"); // This *must* be the unique ID for this specific class (reflection does not work).
        public const int SaveVersion = 1; // If you modify the save format, the version number must be incremented. If an old save file does not contain the correct version number, the Load() below will fail and alert the user accordingly.
        #region SAVING/LOADING

        [System.NonSerialized]
        private int m_loadVersion = 0;

        /// <summary>
        /// Backing store for the three properties below; every getter and setter reads or writes
        /// these fields directly.
        /// </summary>
        [System.Serializable]
        private class PersistentData
        {
            [System.NonSerialized]
            public List<SevereInjuryRecovery> Injuries = new List<SevereInjuryRecovery>();
            [System.NonSerialized]
            public SevereInjuryRecoveryState RecoveryState = SevereInjuryRecoveryState.NeverRecover;
            [System.NonSerialized]
            public System.Guid Character = new System.Guid("00000000-0000-0000-0000-000000000000");
        }
        [HideInInspector]
        private PersistentData m_persistentInjuredCharacter = new PersistentData();

        public InjuredCharacter()
        {
        }
        public virtual System.Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        #region Properties

        public List<SevereInjuryRecovery> Injuries
        {
            set { m_persistentInjuredCharacter.Injuries = value; }
            get { return m_persistentInjuredCharacter.Injuries; }
        }

        public SevereInjuryRecoveryState RecoveryState
        {
            set { m_persistentInjuredCharacter.RecoveryState = value; }
            get { return m_persistentInjuredCharacter.RecoveryState; }
        }

        public System.Guid Character
        {
            set { m_persistentInjuredCharacter.Character = value; }
            get { return m_persistentInjuredCharacter.Character; }
        }

        #endregion

        /// <summary>
        /// Gets called in the save step right before writing out all the data.
        /// </summary>
        public virtual void PreSave()
        {
        }

        /// <summary>
        /// Gets called in the load step right after reading the data into this object.
        /// </summary>
        public virtual void PostLoad()
        {
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        public virtual void Save(System.IO.BinaryWriter writer)
        {
            // Binary layout, in order: injury count; then per injury its save version, its type
            // Guid and its own data; then the recovery state enum and the character Guid.
            // LoadVersion1 reads exactly this order, so any change must be mirrored there.
            PersistentUtils.WriteInt(writer, m_persistentInjuredCharacter.Injuries.Count);
            for (int i = 0; i < m_persistentInjuredCharacter.Injuries.Count; i++)
            {
                PersistentUtils.WriteInt(writer, m_persistentInjuredCharacter.Injuries[i].GetSaveVersion());
                // The type Guid lets the loader pick the concrete SevereInjuryRecovery type to
                // instantiate, since the list can hold subclasses.
                PersistentUtils.WriteGuid(writer, m_persistentInjuredCharacter.Injuries[i].GetTypeID());
                // PreSave is invoked on each injury right before its data is written, in both the
                // binary and JSON paths.
                m_persistentInjuredCharacter.Injuries[i].PreSave();
                m_persistentInjuredCharacter.Injuries[i].Save(writer);
            }

            PersistentUtils.WriteEnum(writer, m_persistentInjuredCharacter.RecoveryState);
            PersistentUtils.WriteGuid(writer, m_persistentInjuredCharacter.Character);
        }

        public virtual void SaveJson(System.Text.StringBuilder writer)
        {
            PersistentUtils.WriteJsonArrayBegin(writer, "Injuries");
            for (int i = 0; i < m_persistentInjuredCharacter.Injuries.Count; i++)
            {
                // Commas go between objects only, so an empty list writes an empty array and a
                // list of two writes one comma.
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentInjuredCharacter.Injuries[i].PreSave();
                m_persistentInjuredCharacter.Injuries[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            // The array and the two fields after it are always written, so the separating commas
            // are unconditional.
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonEnum(writer, "RecoveryState", m_persistentInjuredCharacter.RecoveryState);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonGuid(writer, "Character", m_persistentInjuredCharacter.Character);
        }

        public virtual void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Registration with SaveLoadManager happens before the version check, so it occurs
            // even when an unknown version then throws.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into InjuredCharacter.");
            }
        }

        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            // Existing entries are dropped first, so loading replaces the current list rather than
            // appending to it.
            Injuries.Clear();
            int numInjuries = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < numInjuries; i++)
            {
                int injuryVersion = PersistentUtils.ReadInt(reader);
                // SaveLoadManager maps the saved type Guid back to a Type; Activator needs a
                // public parameterless constructor on that type.
                var injuryRecoveryType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                var injuryRecovery = Activator.CreateInstance(injuryRecoveryType) as SevereInjuryRecovery;
                injuryRecovery.Load(reader, injuryVersion);
                m_persistentInjuredCharacter.Injuries.Add(injuryRecovery);
            }

            m_persistentInjuredCharacter.RecoveryState = (SevereInjuryRecoveryState)PersistentUtils.ReadEnum(reader, typeof(SevereInjuryRecoveryState));
            m_persistentInjuredCharacter.Character = PersistentUtils.ReadGuid(reader);
        }

        #endregion

        public void AddInjury(AfflictionGameData injury)
        {
            // Only injuries with a positive minimum or maximum bed-rest value are tracked; when
            // both are zero or below, nothing is recorded.
            if (injury.BedRestDaysMinimum <= 0 && injury.BedRestDaysMaximum <= 0)
            {
                // this isn't a severe injury
                return;
            }

            // Record the injury
            SevereInjuryRecovery newInjury = new SevereInjuryRecovery();
            newInjury.Injury = injury;
            // Inclusive on both ends: minimum 2 and maximum 4 give 2, 3 or 4 days, and the same
            // value sets both the maximum and the remaining count.
            int restDays = OEIRandom.RangeInclusive(injury.BedRestDaysMinimum, injury.BedRestDaysMaximum);
            newInjury.RecoveryDaysMaximum = restDays;
            newInjury.RecoveryDaysRemaining = restDays;

            Injuries.Add(newInjury);
            // The crew manager is optional; when it exists and lists this character as crew, it is
            // notified after the injury is added.
            if (SingletonBehavior<ShipCrewManager>.Instance && SingletonBehavior<ShipCrewManager>.Instance.IsCrewMember(Character))
            {
                SingletonBehavior<ShipCrewManager>.Instance.NotifyCrewMemberInjured();
            }
        }

        public void RemoveInjury(AfflictionGameData injury)
        {
            // Only the first matching record is removed, so a duplicated injury leaves its other
            // copies in place.
            for (int i = 0; i < Injuries.Count; ++i)
            {
                if (Injuries[i].Injury == injury)
                {
                    Injuries.RemoveAt(i);
                    break;
                }
            }
        }

        public void RemoveAllInjuries()
        {
            Injuries.Clear();
        }

        public bool HasInjury()
        {
            return Injuries.Count > 0;
        }

        public bool HasInjury(AfflictionGameData injury)
        {
            for (int i = 0; i < Injuries.Count; ++i)
            {
                if (Injuries[i].Injury == injury)
                {
                    return true;
                }
            }
            return false;
        }

        public void ResetInjuryRecoveryTime(AfflictionGameData injury)
        {
            // Unlike RemoveInjury, this resets every record of the given injury, not just the
            // first.
            for (int i = 0; i < Injuries.Count; ++i)
            {
                if (Injuries[i].Injury == injury)
                {
                    Injuries[i].RecoveryDaysRemaining = Injuries[i].RecoveryDaysMaximum;
                }
            }
        }
        public void ResetRecoveryTime()
        {
            for (int i = 0; i < Injuries.Count; ++i)
            {
                Injuries[i].RecoveryDaysRemaining = Injuries[i].RecoveryDaysMaximum;
            }
        }

        public void AdjustInjuryDuration(AfflictionGameData injury, int adjustment)
        {
            for (int i = 0; i < Injuries.Count; ++i)
            {
                if (Injuries[i].Injury == injury)
                {
                    var injuryRecovery = Injuries[i];
                    // Positive adjustments lengthen the recovery and negative ones shorten it;
                    // every matching record is adjusted.
                    injuryRecovery.RecoveryDaysRemaining += adjustment;
                    // Example: 3 of 5 days remaining plus 4 gives 7, so the maximum becomes 7 and
                    // remaining never exceeds the whole.
                    if (injuryRecovery.RecoveryDaysRemaining > injuryRecovery.RecoveryDaysMaximum)
                    {
                        // have to up the max recovery days to avoid crazy percentages in the ui and do other calculations
                        injuryRecovery.RecoveryDaysMaximum = injuryRecovery.RecoveryDaysRemaining;
                    }

                    // At zero or below the record counts as healed: SevereInjuryManager is told to
                    // remove it for this character, and if the character's GameObject is loaded,
                    // its StatusEffectManager clears effects coming from this injury's data.
                    if (injuryRecovery.RecoveryDaysRemaining <= 0)
                    {

                        SingletonBehavior<SevereInjuryManager>.Instance.RemoveInjury(Character, injuryRecovery.Injury);

                        GameObject obj = InstanceID.GetObjectByID(Character);
                        if (obj)
                        {
                            StatusEffectManager statusEffectManager = obj.GetComponent<StatusEffectManager>();
                            if (statusEffectManager)
                            {
                                statusEffectManager.ClearStatusEffectsByGameData(injuryRecovery.Injury);
                            }
                        }
                    }
                }
            }
        }

        public bool TryRecoverFromRest()
        {
            // Inn rest only helps characters whose state is RecoverAtInn, and then takes one day
            // off the soonest injury.
            if (RecoveryState != SevereInjuryRecoveryState.RecoverAtInn)
            {
                return false;
            }

            return AdjustSoonestInjuryTime(-1);
        }

        public bool TryRecoverAtDawn(float recoveryAmount)
        {
            // Dawn recovery serves every other state except NeverRecover; the amount is
            // subtracted, so passing 1 removes one day.
            if (RecoveryState == SevereInjuryRecoveryState.NeverRecover || RecoveryState == SevereInjuryRecoveryState.RecoverAtInn)
            {
                return false;
            }

            return AdjustSoonestInjuryTime(-recoveryAmount);
        }

        /// <summary>
        /// Returns true whenever at least one injury exists, whether or not it healed; false only
        /// for an empty list.
        /// </summary>
        private bool AdjustSoonestInjuryTime(float adjustment)
        {
            int soonestRestingInjuryIndex = -1;
            // Finds the record with the fewest days remaining; ties keep the earliest index
            // because the comparison is strict, so remaining days of 3, 1, 1 pick index 1.
            for (int i = 0; i < Injuries.Count; ++i)
            {
                if (soonestRestingInjuryIndex == -1)
                {
                    soonestRestingInjuryIndex = i;
                }
                else if (Injuries[i].RecoveryDaysRemaining < Injuries[soonestRestingInjuryIndex].RecoveryDaysRemaining)
                {
                    soonestRestingInjuryIndex = i;
                }
            }

            if (soonestRestingInjuryIndex != -1)
            {
                var soonestInjury = Injuries[soonestRestingInjuryIndex];
                soonestInjury.RecoveryDaysRemaining += adjustment;
                // Same healing path as AdjustInjuryDuration: notify SevereInjuryManager, then
                // clear the injury's status effects if the character's GameObject is found.
                if (soonestInjury.RecoveryDaysRemaining <= 0)
                {
                    SingletonBehavior<SevereInjuryManager>.Instance.RemoveInjury(Character, soonestInjury.Injury);

                    GameObject obj = InstanceID.GetObjectByID(Character);
                    if (obj)
                    {
                        StatusEffectManager statusEffectManager = obj.GetComponent<StatusEffectManager>();
                        if (statusEffectManager)
                        {
                            statusEffectManager.ClearStatusEffectsByGameData(soonestInjury.Injury);
                        }
                    }
                }

                return true;
            }
            return false;
        }
    }
}
