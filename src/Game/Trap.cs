/*
 * A trap: it waits hidden (with a Detectable, until the party finds it) and fires its attack at the
 * first character hostile to its owner that comes within its trigger radius. The party disarms a
 * found trap by using it, with a Mechanics skill of at least the trap's level (the level is the
 * difficulty that the experience breakdown shows), and earns DisarmTrapExperienceModifier times
 * that level, scaled by TrapLockXPMultiplier; the party's own traps are taken up without a check
 * or experience. A trap placed by a hazard or wall attack may destroy itself after a while. A trap
 * makes its own attack rolls at its level, so it is the attacker of its attack.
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
    public class Trap : Usable, IAttacker
    {
        /// <summary>
        /// Save and Load read and write Disarmed and Level after the base data, so their order in
        /// the stream must match in both methods.
        /// </summary>
        public static readonly Guid TypeID = new Guid("c3b9e7a2-4f15-4d08-9e6b-3a1f8c2d5e70");
        public const int SaveVersion = 2;

        /// <summary>
        /// Each trap joins this list on enable and leaves it on disable, disarming or destruction;
        /// DestroyWallTraps walks it.
        /// </summary>
        public static List<Trap> ActiveTraps = new List<Trap>();

        public AttackBaseGameDataReference TrapAttack = new AttackBaseGameDataReference();

        /// <summary>The trap is named after its attack.</summary>
        public string GetName(Gender gender) { return TrapAttack.Data != null ? TrapAttack.Data.GetName(gender) : string.Empty; }
        public float TriggerRadius = 1f;
        public int Level = 1;
        /// <summary>Accuracy of the trap's attack rolls at level 1; each level adds AccuracyPerLevel.</summary>
        public int BaseAccuracy = 30;
        public int AccuracyPerLevel = 3;
        public bool OneShot = true;
        public OCL OCLOwner;

        public GameObject Owner;
        public bool FromItem;
        public bool IsFromHazardAttack;
        public bool IsWallTrap;
        public bool Empowered;
        public bool SuppressTriggerBark;
        public int TrapID;
        public float EffectValueMultiplier = 1f;

        public bool Disarmed { get; private set; }
        public float SelfDestructTime { get; private set; }

        /// <summary>
        /// A value of zero or less means no self-destruct is running; SetSelfDestruct arms it.
        /// </summary>
        private float m_destroyTimer = -1f;

        public int TrapLevel { get { return Level; } set { Level = value; } }

        /// <summary>
        /// This depends on the party at the moment it is read, so a trap whose owner has left the
        /// active party is treated as any other trap.
        /// </summary>
        public bool IsPlayerOwnedTrap
        {
            get { return Owner != null && SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(Owner); }
        }

        /// <summary>
        /// With TriggerRadius 1 the trap can be used from 2 units, and the arrival distance is 1.5,
        /// both outside the radius in which it fires.
        /// </summary>
        public override float UsableRadius { get { return TriggerRadius + 1f; } }
        public override float ArrivalRadius { get { return TriggerRadius + 0.5f; } }

        public override bool IsUsable
        {
            get
            {
                Detectable detectable = GetComponent<Detectable>();
                // A trap with a Detectable cannot be used until it has been detected; a trap
                // without one is usable once the base allows it.
                return !Disarmed && (detectable == null || detectable.IsDetected) && base.IsUsable;
            }
        }

        protected override void OnyxEnable() { base.OnyxEnable(); if (!ActiveTraps.Contains(this)) ActiveTraps.Add(this); }
        protected override void OnyxDisable() { ActiveTraps.Remove(this); base.OnyxDisable(); }

        public override bool Use(GameObject user)
        {
            if (!IsUsable) return false;
            CharacterStats stats = user != null ? user.GetComponent<CharacterStats>() : null;
            // The party's own traps skip the Mechanics check; otherwise a user without
            // CharacterStats, or with skill below TrapLevel (e.g. 2 against a level 3 trap), fails
            // and nothing changes.
            if (!IsPlayerOwnedTrap && (stats == null || stats.CalculateSkill(SkillManager.MechanicsSkill) < TrapLevel)) return false;
            Disarm(user, false);
            return true;
        }

        public void Disarm(GameObject disarmer, bool silent)
        {
            // Repeated calls do nothing, so experience is granted at most once per trap.
            if (Disarmed) return;
            Disarmed = true;
            ActiveTraps.Remove(this);
            PartyManager party = SingletonBehavior<PartyManager>.Instance;
            if (!IsPlayerOwnedTrap && party != null && party.IsActivePartyMember(disarmer))
            {
                // For example, a modifier of 10, a level 3 trap and a multiplier of 1.5 give 10 ×
                // 3 × 1.5 = 45 experience, rounded to the nearest whole number.
                int xp = Mathf.RoundToInt(ExperienceTable.GameData.DisarmTrapExperienceModifier * TrapLevel * ExperienceTable.GameData.TrapLockXPMultiplier);
                ExperienceBreakdown breakdown = new ExperienceBreakdown();
                breakdown.SetContent_Trap(this);
                breakdown.SetTotalXP(party.GetSumTotalXPAssignedToParty(xp));
                party.AssignXPToParty(xp, true, breakdown);
            }
            // Traps from items or hazard attacks are removed at once when disarmed; placed traps
            // stay in the level as disarmed objects.
            if (FromItem || IsFromHazardAttack) DestroyTrap(0f);
        }

        public void SetSelfDestruct(float seconds)
        {
            SelfDestructTime = seconds;
            m_destroyTimer = seconds;
        }

        public void DestroyTrap(float delay)
        {
            ActiveTraps.Remove(this);
            Destroy(gameObject, delay);
        }

        public static void DestroyWallTraps()
        {
            // The loop runs backwards because DestroyTrap removes the trap from this same list.
            for (int i = ActiveTraps.Count - 1; i >= 0; i--)
                if (ActiveTraps[i] != null && ActiveTraps[i].IsWallTrap) ActiveTraps[i].DestroyTrap(0f);
        }

        public int CalculateAccuracy(GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GameObject enemy, StatBreakdown breakdown = null)
        {
            // Only the trap's level counts here: a level 5 trap rolls with 30 + 3 × 4 = 42 at the
            // default settings.
            return BaseAccuracy + AccuracyPerLevel * (Level - 1);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            // The timer counts down in scaled time and destroys the trap before any trigger check,
            // so an expiring trap does not fire in that frame.
            if (m_destroyTimer > 0f)
            {
                m_destroyTimer -= Time.deltaTime;
                if (m_destroyTimer <= 0f) { DestroyTrap(0f); return; }
            }
            if (Disarmed || DataObject.IsNullOrEmpty(TrapAttack.Data)) return;

            Faction mine = GetComponent<Faction>();
            Faction ownerFaction = Owner != null ? Owner.GetComponent<Faction>() : null;
            float rsq = TriggerRadius * TriggerRadius;
            for (int i = Faction.ActiveFactionComponents.Count - 1; i >= 0; i--)
            {
                Faction other = Faction.ActiveFactionComponents[i];
                if (other == null || other == mine || other.gameObject == Owner || other.Health == null || other.Health.IsDeadOrUnconscious) continue;
                // Hostility is judged by the trap's own Faction, else its owner's; a trap with
                // neither fires only at members of the player's faction.
                Faction judge = mine ?? ownerFaction;
                bool hostile = judge != null ? judge.IsHostile(other) : other.IsInPlayerFaction;
                // Squared distances are compared, so a radius of 1 gives a limit of 1 and no
                // square root is needed.
                if (!hostile || Onyx.Math.Distance2DSquared(transform.position, other.transform.position) > rsq) continue;
                Fire(other.gameObject);
                // The first hostile found fires the trap and ends the frame's check; a trap that
                // is not one-shot stays armed and checks again on the next frame.
                if (OneShot) { Disarmed = true; ActiveTraps.Remove(this); }
                return;
            }
        }

        private void Fire(GameObject target)
        {
            AttackBase attack = AttackManager.AllocateAttack(TrapAttack.Data, gameObject);
            // When no attack can be allocated nothing is fired, yet a one-shot trap is still
            // marked disarmed by the caller.
            if (attack == null) return;
            attack.Empowered = Empowered;
            attack.Enter(target);
            // The attack is entered and its hit frame is run at once, since a trap has no
            // animation to wait for.
            attack.HitFrame();
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return SaveVersion; }

        public override void Save(BinaryWriter writer)
        {
            // The base's save version is written ahead of its data so Load can pass it to
            // base.Load, which reads the base data at that version.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
            PersistentUtils.WriteBool(writer, Disarmed);
            PersistentUtils.WriteInt(writer, Level);
        }

        public override void Load(BinaryReader reader, int version)
        {
            base.Load(reader, PersistentUtils.ReadInt(reader));
            Disarmed = PersistentUtils.ReadBool(reader);
            Level = PersistentUtils.ReadInt(reader);
            // A trap saved as disarmed is taken off the active list, so it neither triggers nor
            // gets destroyed by DestroyWallTraps.
            if (Disarmed) ActiveTraps.Remove(this);
        }
    }
}
