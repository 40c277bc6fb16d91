/*
 * Implements an ability that fires after the owner deals damage: on a clean hit with the owner's
 * primary or secondary weapon attack, against an enemy that the owner's animal companion is
 * threatening, it casts itself on that victim. Its saved data is only the base ability's data,
 * stored behind a version number of its own.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Onyx;
using Newtonsoft.Json;

namespace Game
{
    [Serializable]
    public class StunningShots
        : GenericAbility
    {
        #region IPersistentData
        /// <summary>
        /// Load accepts only this version and throws on any other.
        /// </summary>
        public const int SaveVersion = 1;

        public static readonly Guid TypeID = new Guid("b618ce7e-4eec-46ab-8138-7f32ea571b97");
        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return SaveVersion; }

        #region PersistentData

        [Serializable]
        private class PersistentData
        {
        }

        #endregion

        /// <summary>
        /// Writes the base ability's save version first, so LoadVersion1 can pass it on to the base
        /// loader.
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

        [NonSerialized]
        private int m_loadVersion = 0;
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (m_loadVersion)
            {
                case 1:
                {
                    LoadVersion1(reader);
                }
                break;

                default:
                    throw new Exception("Invalid version number " + version + " passed into StunningShots.");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int genericAbilityVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, genericAbilityVersion);
        }
        #endregion

        /// <summary>
        /// Don't apply effects in here, they get applied to all enemies, not just the one
        /// that was attacked
        /// </summary>
        protected override bool OverrideEffectApplication
        {
            // Returning true leaves effects to the automatic cast on the single victim below.
            get { return true; }
        }

        /// <summary>
        /// Each guard returns early without casting: no victim, a miss or graze, no attack, no
        /// Equipment, an attack other than the equipped primary or secondary, no companion or AI,
        /// or a victim not in the companion's threatened list.
        /// </summary>
        protected override void HandleStatsOnPostDamageDealt(GameObject source, CombatEventArgs args)
        {
            if (args.Victim == null) return;

            if (args.Damage.IsMiss || args.Damage.IsGraze) return;

            if (args.Damage.Attack == null) return;

            Equipment equipment = Owner.GetComponent<Equipment>();
            if (equipment == null) return;

            if ((args.Damage.Attack != equipment.PrimaryAttack) &&
                (args.Damage.Attack != equipment.SecondaryAttack))
            {
                return;
            }

            //only proc if the owner's summoned animal companion has the victim as a threatened enemy
            GameObject animalObj = GameUtilities.FindAnimalCompanion(Owner);
            if (animalObj == null) return;

            AIController animalAI = animalObj.GetComponent<AIController>();
            if (animalAI == null) return;

            AIController victimAI = ComponentUtils.GetComponent<AIController>(args.Victim);
            if (victimAI == null) return;

            if (!animalAI.ThreatenedEnemies.Contains(victimAI)) return;

            // Casting with the victim and the attack that hit applies the ability to that one
            // target.
            CastAutomatically(args.Victim, args.Damage.Attack);
        }
    }
}
