/*
 * Something that opens, closes and locks: the base of doors and containers. Using it opens it when
 * closed and closes it when open; a locked one opens for a party that holds its key (or when the
 * lock is ignored, as after picking it). Using a locked one without its key, where a key is not a
 * must, opens the lockpicking window, whose confirm picks the lock: with the user's Mechanics (and
 * the party's assist) at the lock's difficulty, or lockpicks for each point short, which it takes;
 * the party earns PickLockExperienceModifier times the difficulty, scaled by TrapLockXPMultiplier.
 * A sealed one cannot be opened by the party at all. Its state is saved.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    public class OCL : Usable
    {
        public static readonly Guid TypeID = new Guid("2f6c9a1e-8d4b-47e3-a5c0-91b7e3d6f24a");
        public const int SaveVersion = 1;

        public OCLState StartingState = OCLState.Closed;
        public int LockDifficulty;
        public bool MustHaveKey;
        public ItemGameDataReference Key = new ItemGameDataReference();
        public ItemGameDataReference LockPickItem = new ItemGameDataReference();
        public bool Sealed;
        public bool IsOwned;
        public bool ForbiddenToFriendly;
        public float UseRadius = 1.5f;
        public float ArrivalDistance = 0.5f;

        private OCLState m_state;
        private bool m_stateSet;

        public OCLState CurrentState
        {
            get { return m_stateSet ? m_state : StartingState; }
            protected set { m_state = value; m_stateSet = true; }
        }

        public override float UsableRadius { get { return UseRadius; } }
        public override float ArrivalRadius { get { return ArrivalDistance; } }

        public override bool Use(GameObject user)
        {
            if (!IsUsable) return false;
            if (CurrentState == OCLState.Locked && !MustHaveKey && !PartyHasKey() && UILockpickingManager.Instance != null)
            {
                CharacterStats stats = user != null ? user.GetComponent<CharacterStats>() : null;
                Action<UIMessageBox.Result, UILockpickingManager> onComplete = null;
                onComplete = (result, window) =>
                {
                    window.OnComplete.Unsubscribe(onComplete);
                    if (result == UIMessageBox.Result.Affirmative && PrerequisiteAction(user)) Open(user, true);
                };
                UILockpickingManager.Instance.OpenWindow(stats, this).OnComplete.Subscribe(onComplete);
                return false;
            }
            return CurrentState == OCLState.Open ? Close(user) : Open(user, false);
        }

        /// <summary>Picks the lock for the user: refused where the lockpicks that its Mechanics falls short by are more than the party holds.</summary>
        public override bool PrerequisiteAction(GameObject user)
        {
            CharacterStats stats = user != null ? user.GetComponent<CharacterStats>() : null;
            if (CurrentState != OCLState.Locked || stats == null) return false;
            ItemGameData lockpick = DataObject.IsNullOrEmpty(LockPickItem.Data) ? GlobalReferencesGameData.Instance.LockpickReference : LockPickItem.Data;
            int lockpicks = RequiredLockpicks(stats.CalculateSkillWithAssists(SkillManager.MechanicsSkill));
            PartyManager party = SingletonBehavior<PartyManager>.Instance;
            if (lockpicks > 0 && (DataObject.IsNullOrEmpty(lockpick) || !party.PartyItemCountAtLeast(lockpick, lockpicks))) return false;
            if (lockpicks > 0) party.PartyDestroyItems(lockpick, lockpicks, false);
            Unlock();
            int xp = Mathf.RoundToInt(ExperienceTable.GameData.PickLockExperienceModifier * LockDifficulty * ExperienceTable.GameData.TrapLockXPMultiplier);
            ExperienceBreakdown breakdown = new ExperienceBreakdown();
            breakdown.SetContent_Lock(this);
            breakdown.SetTotalXP(party.GetSumTotalXPAssignedToParty(xp));
            party.AssignXPToParty(xp, true, breakdown);
            return true;
        }

        public virtual bool Open(GameObject user, bool ignoreLock)
        {
            if (Sealed) return false;
            if (CurrentState == OCLState.Locked)
            {
                if (!ignoreLock && !PartyHasKey()) return false;
                Unlock();
            }
            CurrentState = OCLState.Open;
            return true;
        }

        public virtual bool Close(GameObject user)
        {
            if (CurrentState != OCLState.Open) return false;
            CurrentState = OCLState.Closed;
            return true;
        }

        public void Lock() { if (CurrentState == OCLState.Closed) CurrentState = OCLState.Locked; }

        public void Unlock() { if (CurrentState == OCLState.Locked) CurrentState = OCLState.Closed; }

        public bool PartyHasKey()
        {
            ItemGameData key = Key.Data;
            return !DataObject.IsNullOrEmpty(key) && SingletonBehavior<PartyManager>.Instance.GetPartyItemCount(key) > 0;
        }

        /// <summary>Lockpicks used to open the lock with the given mechanics score: one for each point short of the lock's difficulty.</summary>
        public int RequiredLockpicks(int mechanics) { return Mathf.Max(0, LockDifficulty - mechanics); }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return SaveVersion; }

        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
            PersistentUtils.WriteInt(writer, (int)CurrentState);
            PersistentUtils.WriteBool(writer, Sealed);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "CurrentState", (int)CurrentState);
        }

        public override void Load(BinaryReader reader, int version)
        {
            base.Load(reader, PersistentUtils.ReadInt(reader));
            CurrentState = (OCLState)PersistentUtils.ReadInt(reader);
            Sealed = PersistentUtils.ReadBool(reader);
        }
    }
}
