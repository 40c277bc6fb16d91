/*
 * Where a ship's crew members are assigned: one array of slots per crew job, sized by the ship's data.
 * The layout of a ship configuration keeps each crew member's assigned job in step; a layout cloned
 * for a duel state (simulation) only moves crew between its own slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Keeps one ShipCrewMemberArray per ShipCrewJobType, indexed by the job's int value from None
    /// up to Count; a ShipCrewSlotKey of job and index addresses a slot, and an empty slot holds
    /// null.
    /// </summary>
    [Serializable]
    public class ShipCrewLayout : IPersistentData, IPersistentDataJson, IEquatable<ShipCrewLayout>
    {
        /// <summary>
        /// Load throws for any other version; the binary form is the number of jobs followed by
        /// each job's array.
        /// </summary>
        public const int SaveVersion = 1;
        public static readonly Guid TypeID = new Guid("f072a9f3-f7fb-4bfa-8077-3ef577a3998c");

        /// <summary>Raised after crew members were added, removed or moved.</summary>
        [NonSerialized]
        public OnyxEvent<ShipCrewLayout> OnCrewChanged = new OnyxEvent<ShipCrewLayout>();

        /// <summary>
        /// Always Count long, so element 0 is the None job; both constructors fill every element.
        /// </summary>
        private ShipCrewMemberArray[] m_jobs = new ShipCrewMemberArray[(int)ShipCrewJobType.Count];
        /// <summary>
        /// Set only by Clone; while it is non-null, UpdateAssignedJob leaves AssignedJob alone, so
        /// moves made in a duel copy stay in that copy.
        /// </summary>
        [NonSerialized]
        private ShipState m_ownerState;
        /// <summary>
        /// Neither saved nor set by the parameterless constructor or Load, so
        /// InitializeDefaultCrewMembers needs a layout built from ship data or cloned from one.
        /// </summary>
        [NonSerialized]
        private ShipGameData m_shipData;

        /// <summary>
        /// Every job starts with zero slots; SetSlot's growth, Load, Copy or Clone give it more.
        /// </summary>
        public ShipCrewLayout()
        {
            for (int i = 0; i < m_jobs.Length; i++)
            {
                m_jobs[i] = new ShipCrewMemberArray(0);
            }
        }

        public ShipCrewLayout(ShipGameData shipData)
        {
            m_shipData = shipData;
            // Starts at None, so the None job also gets the slot array the ship data gives it.
            for (ShipCrewJobType job = ShipCrewJobType.None; job < ShipCrewJobType.Count; job++)
            {
                m_jobs[(int)job] = new ShipCrewMemberArray(shipData, job);
            }
        }

        /// <summary>Number of crew members in the layout.</summary>
        public int Count
        {
            // Scans every slot on each read, and IsEmpty pays the same scan.
            get
            {
                int count = 0;
                foreach (ShipCrewMember crew in GetAllCrewMembers())
                {
                    count++;
                }
                return count;
            }
        }

        public bool IsEmpty { get { return Count == 0; } }

        /// <summary>Fills the slots with the default crew the ship's data names for each job.</summary>
        public void InitializeDefaultCrewMembers()
        {
            // Per job, index counts only placed crew, so empty entries leave no gap and entries
            // past the last slot are dropped: with 2 slots and defaults [A, empty, B, C], A goes
            // to slot 0, B to slot 1 and C is dropped.
            foreach (ShipCrewJobCount jobCount in m_shipData.CrewJobs)
            {
                ShipCrewMember[] slots = m_jobs[(int)jobCount.JobType].CrewMembers;
                int index = 0;
                foreach (ShipCrewMemberData data in jobCount.DefaultCrew)
                {
                    if (index >= slots.Length)
                    {
                        break;
                    }
                    if (!DataObject.IsNullOrEmpty(data))
                    {
                        // An allocated item that is not a ShipCrewMember leaves the slot null but
                        // still uses up the index.
                        SetSlot(new ShipCrewSlotKey(jobCount.JobType, index++), ItemManager.Allocate(data, false) as ShipCrewMember);
                    }
                }
            }
            // Raised once for the whole fill, not per slot.
            OnCrewChanged.Trigger(this);
        }

        /// <summary>A copy of this layout for the given duel state (or a free-standing copy when null).</summary>
        public ShipCrewLayout Clone(ShipState ownerState)
        {
            // The arrays are new, so slot changes don't reach this layout, but they hold the same
            // crew member objects; the clone's OnCrewChanged is a fresh event without this
            // layout's listeners.
            ShipCrewLayout clone = new ShipCrewLayout();
            clone.m_ownerState = ownerState;
            clone.m_shipData = m_shipData;
            for (int i = 0; i < m_jobs.Length; i++)
            {
                clone.m_jobs[i] = new ShipCrewMemberArray(m_jobs[i].CrewMembers.Length);
                Array.Copy(m_jobs[i].CrewMembers, clone.m_jobs[i].CrewMembers, m_jobs[i].CrewMembers.Length);
            }
            return clone;
        }

        /// <summary>
        /// With no owner state, the copy's moves do update AssignedJob, as the ship's own layout
        /// does.
        /// </summary>
        public ShipCrewLayout Clone()
        {
            return Clone(null);
        }

        /// <summary>Takes over the assignments of another layout.</summary>
        public void Copy(ShipCrewLayout other)
        {
            // Each job's array becomes a copy of the other layout's, and each member found there
            // gets that job as AssignedJob unless this layout belongs to a duel state; null slots
            // are ignored.
            for (int i = 0; i < m_jobs.Length; i++)
            {
                ShipCrewMember[] source = other.m_jobs[i].CrewMembers;
                m_jobs[i] = new ShipCrewMemberArray(source.Length);
                Array.Copy(source, m_jobs[i].CrewMembers, source.Length);
                foreach (ShipCrewMember crew in source)
                {
                    UpdateAssignedJob(crew, (ShipCrewJobType)i);
                }
            }
            OnCrewChanged.Trigger(this);
        }

        public ShipCrewMember GetCrewInSlot(ShipCrewSlotKey slot)
        {
            // Null covers an invalid key, a negative index, a job outside the array and an index
            // past the job's slots, as well as an empty slot.
            if (!slot.IsValid || slot.Index < 0 || (int)slot.Type >= m_jobs.Length)
            {
                return null;
            }
            ShipCrewMember[] slots = m_jobs[(int)slot.Type].CrewMembers;
            return slot.Index < slots.Length ? slots[slot.Index] : null;
        }

        /// <summary>The slot the crew member sits in, or ShipCrewSlotKey.Invalid.</summary>
        public ShipCrewSlotKey GetSlotForCrew(ShipCrewMember crewMember)
        {
            // Searches jobs in enum order and returns the first slot holding the member; a null
            // member gives Invalid.
            if (crewMember != null)
            {
                for (int job = 0; job < m_jobs.Length; job++)
                {
                    int index = Array.IndexOf(m_jobs[job].CrewMembers, crewMember);
                    if (index >= 0)
                    {
                        return new ShipCrewSlotKey((ShipCrewJobType)job, index);
                    }
                }
            }
            return ShipCrewSlotKey.Invalid;
        }

        /// <summary>
        /// Lazy: non-null members in job order, then slot order, None job included.
        /// </summary>
        public IEnumerable<ShipCrewMember> GetAllCrewMembers()
        {
            foreach (ShipCrewMemberArray job in m_jobs)
            {
                foreach (ShipCrewMember crew in job.CrewMembers)
                {
                    if (crew != null)
                    {
                        yield return crew;
                    }
                }
            }
        }

        /// <summary>The slots of one job; unstaffed slots are null.</summary>
        public ShipCrewMember[] GetCrewInJob(ShipCrewJobType jobType)
        {
            return m_jobs[(int)jobType].CrewMembers;
        }

        public IEnumerable<ShipCrewMember> GetCrewInLocation(ShipLocation location)
        {
            for (ShipCrewJobType job = ShipCrewJobType.None; job < ShipCrewJobType.Count; job++)
            {
                // Jobs without lookup data are skipped, so their crew belong to no location.
                ShipCrewJobGameData jobData = CustomGameDataLookup.GetShipCrewJobDataObject(job);
                if (jobData == null || jobData.Location != location)
                {
                    continue;
                }
                foreach (ShipCrewMember crew in m_jobs[(int)job].CrewMembers)
                {
                    if (crew != null)
                    {
                        yield return crew;
                    }
                }
            }
        }

        /// <summary>Number of crew members with a severe injury.</summary>
        public int GetInjuredCrewCount()
        {
            int count = 0;
            foreach (ShipCrewMember crew in GetAllCrewMembers())
            {
                // Without a SevereInjuryManager instance the count is 0.
                if (SevereInjuryManager.Instance && SevereInjuryManager.Instance.CharacterHasInjury(crew))
                {
                    count++;
                }
            }
            return count;
        }

        public bool AreAllCrewSlotsFilled()
        {
            // Starts after None, so empty None slots don't count; a job with no slots counts as
            // filled.
            for (int job = (int)ShipCrewJobType.None + 1; job < m_jobs.Length; job++)
            {
                if (Array.IndexOf(m_jobs[job].CrewMembers, null) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Puts the crew member into the slot, moving it out of any slot it held. Returns the crew member
        /// that was in the slot before (now unassigned), or null.
        /// </summary>
        public ShipCrewMember EquipCrew(ShipCrewSlotKey slot, ShipCrewMember crewMember)
        {
            // Clearing the old slot first keeps a moved member from sitting in two slots: moving A
            // into a slot held by B empties A's old slot, places A, and returns B unassigned and
            // placed nowhere, for the caller to keep. A null member just empties the slot.
            ShipCrewSlotKey oldSlot = GetSlotForCrew(crewMember);
            if (oldSlot.IsValid)
            {
                m_jobs[(int)oldSlot.Type].CrewMembers[oldSlot.Index] = null;
            }
            ShipCrewMember previous = GetCrewInSlot(slot);
            SetSlot(slot, crewMember);
            if (previous != null && previous != crewMember)
            {
                UpdateAssignedJob(previous, ShipCrewJobType.None);
            }
            OnCrewChanged.Trigger(this);
            // Null when the slot was empty, which includes the member's own slot, since that was
            // cleared first.
            return previous == crewMember ? null : previous;
        }

        /// <summary>Puts the crew member into an empty slot, its best job first. False when every slot is taken.</summary>
        public bool TryEquipCrewInEmpty(ShipCrewMember crewMember)
        {
            // The best job is tried first, then the others from Boatswain upward; TryEquipInJob
            // refuses None and Captain, so this never makes a member captain.
            ShipCrewJobType best = crewMember.GetBestJob();
            if (TryEquipInJob(best, crewMember))
            {
                return true;
            }
            for (ShipCrewJobType job = ShipCrewJobType.Boatswain; job < ShipCrewJobType.Count; job++)
            {
                if (job != best && TryEquipInJob(job, crewMember))
                {
                    return true;
                }
            }
            return false;
        }

        private bool TryEquipInJob(ShipCrewJobType job, ShipCrewMember crewMember)
        {
            if (job == ShipCrewJobType.None || job == ShipCrewJobType.Captain)
            {
                return false;
            }
            // The first null slot, so EquipCrew has no previous occupant to return.
            int index = Array.IndexOf(m_jobs[(int)job].CrewMembers, null);
            if (index < 0)
            {
                return false;
            }
            EquipCrew(new ShipCrewSlotKey(job, index), crewMember);
            return true;
        }

        /// <summary>Takes the crew member out of its slot and returns it (null when it was not in the layout).</summary>
        public ShipCrewMember UnequipCrew(ShipCrewMember crewMember)
        {
            // Null when the member holds no slot; otherwise the slot empties and AssignedJob
            // becomes None, subject to the duel-state rule.
            ShipCrewSlotKey slot = GetSlotForCrew(crewMember);
            if (!slot.IsValid)
            {
                return null;
            }
            m_jobs[(int)slot.Type].CrewMembers[slot.Index] = null;
            UpdateAssignedJob(crewMember, ShipCrewJobType.None);
            OnCrewChanged.Trigger(this);
            return crewMember;
        }

        /// <summary>Exchanges the occupants of two slots (either may be empty).</summary>
        public void SwapCrewInSlots(ShipCrewSlotKey a, ShipCrewSlotKey b)
        {
            // Both occupants are read before either slot is written, and SetSlot gives each its
            // new job. With a invalid, crewA is null, so b is emptied and crewB leaves the layout
            // with AssignedJob None.
            ShipCrewMember crewA = GetCrewInSlot(a);
            ShipCrewMember crewB = GetCrewInSlot(b);
            if (a.IsValid)
            {
                SetSlot(a, crewB);
            }
            else if (crewB != null)
            {
                UpdateAssignedJob(crewB, ShipCrewJobType.None);
            }
            if (b.IsValid)
            {
                SetSlot(b, crewA);
            }
            OnCrewChanged.Trigger(this);
        }

        /// <summary>Any crew member but the captain, or null.</summary>
        public ShipCrewMember GetRandomCrewMember()
        {
            // The captain is recognised by the slot it sits in; each check rescans every slot.
            List<ShipCrewMember> candidates = new List<ShipCrewMember>();
            foreach (ShipCrewMember crew in GetAllCrewMembers())
            {
                if (GetSlotForCrew(crew).Type != ShipCrewJobType.Captain)
                {
                    candidates.Add(crew);
                }
            }
            return candidates.Count == 0 ? null : candidates[OEIRandom.Index(candidates)];
        }

        /// <summary>
        /// The key must be valid: job type and negative index go unchecked. An index past the end
        /// grows the array, so index 4 on 2 slots gives 5, with slots 2 and 3 null. The member is
        /// not cleared from any other slot; EquipCrew does that first.
        /// </summary>
        private void SetSlot(ShipCrewSlotKey slot, ShipCrewMember crewMember)
        {
            ShipCrewMember[] slots = m_jobs[(int)slot.Type].CrewMembers;
            if (slot.Index >= slots.Length)
            {
                Array.Resize(ref slots, slot.Index + 1);
                m_jobs[(int)slot.Type].CrewMembers = slots;
            }
            slots[slot.Index] = crewMember;
            UpdateAssignedJob(crewMember, slot.Type);
        }

        /// <summary>Only the ship's own layout moves a crew member to a new job; duel states just simulate.</summary>
        private void UpdateAssignedJob(ShipCrewMember crewMember, ShipCrewJobType job)
        {
            // Also skips when the job is unchanged.
            if (crewMember != null && m_ownerState == null && crewMember.AssignedJob != job)
            {
                crewMember.SetAssignedJob(job);
            }
        }

        #region Persistence
        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { }
        public bool ShouldSave() { return true; }

        /// <summary>
        /// Each array writes itself after the count, in job order.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_jobs.Length);
            foreach (ShipCrewMemberArray job in m_jobs)
            {
                job.Save(writer);
            }
        }

        public void SaveJson(StringBuilder writer)
        {
            // A comma-separated JSON array under the key Jobs.
            PersistentUtils.WriteJsonArrayBegin(writer, "Jobs");
            for (int i = 0; i < m_jobs.Length; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                m_jobs[i].SaveJson(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
        }

        public void Load(BinaryReader reader, int version)
        {
            // Each array is read with ShipCrewMemberArray.SaveVersion, not a version from the
            // stream; saved jobs beyond Count are read to keep the stream in step and then
            // dropped, and jobs missing from the stream keep their current arrays.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            if (version != SaveVersion)
            {
                throw new Exception("Invalid version number " + version + " passed into ShipCrewLayout.");
            }
            int count = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < count; i++)
            {
                ShipCrewMemberArray job = new ShipCrewMemberArray(0);
                job.Load(reader, ShipCrewMemberArray.SaveVersion);
                if (i < m_jobs.Length)
                {
                    m_jobs[i] = job;
                }
            }
        }

        /// <summary>
        /// Only registers the object; no slot data is read.
        /// </summary>
        public void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }
        #endregion

        /// <summary>
        /// Slots are compared position by position with !=, so the same crew in other slots are
        /// unequal; owner state and ship data are ignored.
        /// </summary>
        public bool Equals(ShipCrewLayout other)
        {
            if (other == null)
            {
                return false;
            }
            for (int i = 0; i < m_jobs.Length; i++)
            {
                ShipCrewMember[] a = m_jobs[i].CrewMembers, b = other.m_jobs[i].CrewMembers;
                if (a.Length != b.Length)
                {
                    return false;
                }
                for (int j = 0; j < a.Length; j++)
                {
                    if (a[j] != b[j])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ShipCrewLayout);
        }

        public override int GetHashCode()
        {
            // Combines every slot in order, starting at 17 and multiplying by 31, with empty slots
            // as 0; the hash changes whenever crew move.
            int hash = 17;
            foreach (ShipCrewMemberArray job in m_jobs)
            {
                foreach (ShipCrewMember crew in job.CrewMembers)
                {
                    hash = hash * 31 + (crew == null ? 0 : crew.GetHashCode());
                }
            }
            return hash;
        }
    }
}
