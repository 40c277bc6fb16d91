/*
 * A projectile flying from its launcher to the target of its attack: each frame it moves towards
 * the target object (or the target location) at its speed, and on arrival it makes its attack
 * impact there. Pulsing projectiles (auras, pulsed areas) then stay where they hit for a duration
 * before going away. In turn-based combat the projectile moves by the time the turn gives it.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class Projectile : OnyxBehavior
    {
        public static List<Projectile> ActiveProjectiles = new List<Projectile>();

        /// <summary>Metres per second.</summary>
        public float Speed = 20f;

        public AttackBase Attack { get; private set; }
        public GameObject Owner { get; private set; }
        public GenericAbility AbilityOrigin { get; private set; }
        public int Index { get; private set; }
        public ProjectileState State { get; private set; }
        public bool IsPulsing { get; private set; }

        private float m_pulseTimeLeft;
        private bool m_flying;

        public void Initialize(AttackBase attack, int index)
        {
            Attack = attack;
            Index = index;
            Owner = attack != null ? attack.Owner : null;
            AbilityOrigin = attack != null ? attack.AbilityOrigin : null;
            State = ProjectileState.Active;
        }

        protected override void OnyxEnable() { base.OnyxEnable(); if (!ActiveProjectiles.Contains(this)) ActiveProjectiles.Add(this); }
        protected override void OnyxDisable() { ActiveProjectiles.Remove(this); base.OnyxDisable(); }

        public void Fire(Vector3 launchPosition, Vector3 direction)
        {
            transform.position = launchPosition;
            if (direction.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(direction);
            m_flying = true;
        }

        /// <summary>Flies on from here to the attack's new target (after a bounce).</summary>
        public void Refire(Vector3 from)
        {
            transform.position = from;
            IsPulsing = false;
            m_flying = true;
        }

        public void SetPulse(float duration, Vector3 position)
        {
            transform.position = position;
            m_flying = false;
            IsPulsing = true;
            m_pulseTimeLeft = duration;
        }

        private Vector3 TargetPosition
        {
            get
            {
                if (Attack == null) return transform.position;
                GameObject target = Attack.CurrentTargetStyle == TargetStyle.Object ? Attack.TargetObject : null;
                return target != null ? target.transform.position + Vector3.up : Attack.TargetLocation;
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (TacticalModeManager.IsTacticalModeEnabled && GameState.InCombat) return;
            Advance(Time.deltaTime);
        }

        public void OnTimeElapsed(TimeType type, float deltaTime) { Advance(deltaTime); }

        public void OnTurnStart(object turn) { }

        private void Advance(float deltaTime)
        {
            if (State == ProjectileState.Destroyed) return;
            if (IsPulsing)
            {
                m_pulseTimeLeft -= deltaTime;
                if (m_pulseTimeLeft <= 0f) DestroyProjectile();
                return;
            }
            if (!m_flying) return;
            Vector3 target = TargetPosition;
            Vector3 next = Vector3.MoveTowards(transform.position, target, Speed * deltaTime);
            if (next != transform.position) transform.rotation = Quaternion.LookRotation(next - transform.position);
            transform.position = next;
            if ((next - target).sqrMagnitude > 0.0001f) return;
            m_flying = false;
            if (Attack != null) Attack.Impact();
            if (!IsPulsing && !m_flying) DestroyProjectile();
        }

        private void DestroyProjectile()
        {
            State = ProjectileState.Destroyed;
            ActiveProjectiles.Remove(this);
            Destroy(gameObject);
        }

        /// <summary>Removes the projectile now; with impact, its attack lands first.</summary>
        public void Destroy(bool impact)
        {
            if (impact && Attack != null) Attack.Impact();
            DestroyProjectile();
        }

        public static void DestroyAllProjectiles()
        {
            for (int i = ActiveProjectiles.Count - 1; i >= 0; i--) if (ActiveProjectiles[i] != null) ActiveProjectiles[i].DestroyProjectile();
            ActiveProjectiles.Clear();
        }

        public static void DestroyPulsingProjectiles()
        {
            for (int i = ActiveProjectiles.Count - 1; i >= 0; i--)
                if (ActiveProjectiles[i] != null && ActiveProjectiles[i].IsPulsing) ActiveProjectiles[i].DestroyProjectile();
        }
    }
}
