/*
 * Adds a sneak attack to hits that qualify. Just before the attack roll it checks range, the kind
 * of attack, hit or miss, and stealth. If all checks pass, it applies the ability's status effects
 * and adds the ability's name to the damage as an attack effect. Saving adds only a version number
 * in front of the base data.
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
    [Serializable]
    public class BackStabAbility : GenericAbility
    {
        #region Type Metadata
        public static readonly Guid TypeID = new Guid("c9713862-9310-4d11-8ad2-1d241f3418a7");
        public override Guid GetTypeID()
        {
            return TypeID;
        }
        #endregion

        #region Save and Load
        [NonSerialized]
        private int m_loadVersion;
        public const int SaveVersion = 1;
        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        [Serializable]
        private class PersistentData
        {
        }

        public override void Load(BinaryReader reader, Int32 version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into BackStabAbility.");
            }
        }
        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            Int32 idToLoadMeFrom = PersistentUtils.ReadInt(reader);
            base.Load(reader, idToLoadMeFrom);
        }
        #endregion
        public BackStabAbilityGameData BackStabAbilityData
        {
            get
            {
                return this.GenericAbilityData as BackStabAbilityGameData;
            }
        }

        protected override void HandleStatsOnPreAttackRollCalculated(CombatEventArgs args)
        {
            // The base handler is not called from this override.
            if (CanSneakAttackEnemy(args.Victim, args.Damage))
            {
                ApplyStatusEffects();
                // The ability name is wrapped with glossary URL tags before it is added.
                args.Damage.AddAttackEffect(Game.Glossary.AddUrlTags(IDisplayNameUtilities.GetName(this), GlossaryInsertParams.ForAllCached));
            }
        }

        protected bool CanSneakAttackEnemy(GameObject creature, DamageInfo damage)
        {
            // Distance is measured in 2D, and a target at exactly ValidRange still qualifies.
            if (GameUtilities.ObjectDistance2D(creature, Owner) > BackStabAbilityData.ValidRange)
            {
                return false;
            }

            //Sneak attack works on ranged attacks as well, and both melee and ranged weapons can do full attacks
            if (damage.Attack.AbilityOrigin != null &&
                damage.Attack.AbilityOrigin.UsePrimaryOrFullAttack == false)
            {
                // Reached when the attack comes from an ability that uses neither the primary
                // attack nor a full attack. Attacks with no ability origin pass this check.
                return false;
            }

            // A miss is the end of the story. Don't play effects or anything else if the window for a Backstab has closed.
            if (damage.IsMiss)
            {
                return false;
            }

            // && binds tighter than ||, so this reads as (stats present and owner invisible) or
            // stealth attack. A stealth attack qualifies even when OwnerStats is null, while a
            // visible owner making a normal attack does not.
            return (OwnerStats != null && OwnerStats.IsInvisible() || damage.Attack.IsStealthAttack);
        }

        protected override bool OverrideEffectApplication
        {
            get { return true; }
        }
    }
}
