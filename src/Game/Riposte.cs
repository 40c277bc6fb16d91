/*
 * Defines two abilities that share GenericAbility's persistence pattern. Each one writes its base
 * class's save version ahead of the base data, then reads that version back to pass on to the base
 * loader. Riposte responds to damage events: when a melee attack against its owner misses or
 * grazes on its roll against Deflect, a random roll can make the owner strike the attacker back with each
 * of its melee weapons. RootingPain subscribes to its owner's status effect manager while its
 * events are hooked up. It casts itself at the owner's position every time any status effect is
 * added.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using OEICommon;
using Onyx;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class Riposte : GenericAbility
    {
        public static readonly Guid TypeID = new Guid("f52fdbf4-fa11-4b6c-810f-476c96d63239");
        public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion;

        public Riposte() { }

        public override Guid GetTypeID()
        { return TypeID; }

        public override int GetSaveVersion()
        { return SaveVersion; }

        /// <summary>
        /// The base version written first is what LoadVersion1 reads back, so these two steps must
        /// stay in this order.
        /// </summary>
        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into Riposte.");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
            
        }

        private void LoadVersion1(BinaryReader reader)
        {
            // Reads the base version that Save wrote before the base data, and hands it to the
            // base loader.
            int parentVersion = PersistentUtils.ReadInt(reader);

            base.Load(reader, parentVersion);
        }

        [Serializable]
        private class PersistentData
        {
        }

        public RiposteAbilityGameData RiposteAbilityData
        { get { return GenericAbilityData as RiposteAbilityGameData; } }

        public override void HandleOnDamaged(GameObject myObject, CombatEventArgs args)
        {
            DamageInfo damageInfo = args.Damage;
            if (damageInfo != null)
            {
                // Only melee attacks rolled against Deflect qualify. Each of miss and graze rolls
                // against its own chance. Because of short-circuiting, a roll is made only for the
                // outcome that applies: for example, a miss with RiposteOnMissChance 0.3 and a
                // roll of 0.2 triggers a riposte.
                if (damageInfo.DefendedBy == DefenseType.Deflect && damageInfo.Attack is AttackMelee)
                {
                    if ((damageInfo.IsMiss && OEIRandom.FloatValue() <= RiposteAbilityData.RiposteOnMissChance) ||
                       (damageInfo.IsGraze && OEIRandom.FloatValue() <= RiposteAbilityData.RiposteOnGrazeChance))
                    {
                        /// give me myEquipment, this is the user of the Riposte ability
                        Equipment myEquipment = Owner.GetComponent<Equipment>();
                        if (myEquipment != null)
                        {
                            // Both the primary and the secondary attack are checked, so an owner
                            // with two melee weapons strikes back twice. Non-melee weapons are
                            // skipped.
                            AttackBase attack = myEquipment.PrimaryAttack;
                            if (attack != null && attack is AttackMelee)
                            {
                                attack.CloneAndResolveImmediately(args.Attacker);
                            }

                            attack = myEquipment.SecondaryAttack;
                            if (attack != null && attack is AttackMelee)
                            {
                                attack.CloneAndResolveImmediately(args.Attacker);
                            }
                        }
                    }
                }
            }
                
        }

        private void PlayRiposteEffect(AttackBase sender, CombatEventArgs e)
        {
            // No effect is played on a miss, when either combatant is missing, or when no default
            // riposte effect is configured. Otherwise the effect is launched at the attacker's
            // position, facing the victim.
            if (e.Attacker == null || e.Victim == null || e.Damage.IsMiss || AttackData.Instance.DefaultRiposteFx == null) return;
            var rotation = Quaternion.LookRotation(e.Victim.transform.position - e.Attacker.transform.position);
            GameUtilities.LaunchEffect(AttackData.Instance.DefaultRiposteFx, 1.0f, e.Attacker.transform.position, rotation, this);
        }
    }

    [Serializable]
    public class RootingPain : GenericAbility
    {
        public static readonly Guid TypeID = new Guid("a2e67174-85a2-4cbb-90ef-3b6c61a69ea4");
        public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion;

        public RootingPain() { }

        public override Guid GetTypeID()
        { return TypeID; }

        public override int GetSaveVersion()
        { return SaveVersion; }

        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into RootingPain.");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
            
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int parentVersion = PersistentUtils.ReadInt(reader);

            base.Load(reader, parentVersion);
        }

        [Serializable]
        private class PersistentData
        {
        }


        /// <summary>
        /// Unity's bool test on OwnerStats is false both for null and for a destroyed object.
        /// DetachEvents removes the same handler under the same test, so the two must stay paired.
        /// </summary>
        protected override void HookupEvents()
        {
            base.HookupEvents();

            if (OwnerStats)
            {
                OwnerStats.StatusEffectManager.OnAddStatusEffect += OnAddStatusEffect;
            }
        }

        protected override void DetachEvents()
        {
            base.DetachEvents();

            if (OwnerStats)
            {
                OwnerStats.StatusEffectManager.OnAddStatusEffect -= OnAddStatusEffect;
            }
        }

        /// <summary>
        /// Ignores which effect was added: every addition triggers a cast at the owner's current
        /// position.
        /// </summary>
        private void OnAddStatusEffect(StatusEffectManager sender, StatusEffectInstance effect)
        {
            CastImmediately(Owner.transform.position);
        }

        protected override bool OverrideEffectApplication
        {
            get { return true; }
        }
    }
}
