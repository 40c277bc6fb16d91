/*
 * Defines an ability that can be used only while the owner's current firearm needs reloading, and
 * whose hit frame reloads that firearm after the base hit-frame behaviour runs. The firearm is
 * looked up fresh from the owner's Equipment on each call, preferring the primary attack slot.
 * Saving and loading wrap the base ability data behind its own version int.
 */
using UnityEngine;
using System;
using Onyx;

namespace Game
{
    [Serializable]
    public class ImmediateReloadAbility : GenericAbility
    {
        [System.NonSerialized] private int m_loadVersion = 0;
        public static readonly System.Guid TypeID = new System.Guid("41c42264-ab69-420d-ae97-672a89d23753");
        public const int SaveVersion = 1;

        #region SAVING/LOADING

        [System.Serializable]
        private class PersistentData
        {
        }
        public ImmediateReloadAbility()
        {
        }

        public override System.Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save(System.IO.BinaryWriter writer)
        {
            // Writes GenericAbility's version; LoadVersion1 reads it back and passes it to
            // base.Load.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }
        public override void SaveJson(System.Text.StringBuilder writer)
        {
            base.SaveJson(writer);
        }
        public override void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into ImmediateReloadAbility.");
            }
        }

        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            int abilityVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, abilityVersion);
        }

        #endregion

        public override bool Ready
        {
            get 
            {
                // Having no Equipment or no firearm in either slot makes the ability unusable
                // before base readiness is even consulted.
                var firearm = GetCurrentAttackFirearm();
                if (firearm == null)
                {
                    return false;
                }

                if (!firearm.RequiresReload)
                {
                    return false;
                }

                return base.Ready;
            }
        }

        protected override void HitFrameImpl()
        {
            base.HitFrameImpl();

            var firearm = GetCurrentAttackFirearm();
            // Looked up again after base.HitFrameImpl, so a reload happens only if one is still
            // needed at this point.
            if (firearm != null && firearm.RequiresReload)
            {
                firearm.Reload();
            }
        }

        private AttackFirearm GetCurrentAttackFirearm()
        {
            var equipment = Owner.GetComponent<Equipment>();
            if (equipment == null)
            {
                return null;
            }

            // Primary wins: a firearm in the secondary slot is returned only when the primary
            // attack is not an AttackFirearm.
            var firearm = equipment.PrimaryAttack as AttackFirearm;
            if (firearm == null)
            {
                firearm = equipment.SecondaryAttack as AttackFirearm;
            }

            return firearm;
        }
    }
}
