using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class AttackGrappleGameDataReference : GameDataReference
    {
        AttackGrappleGameData m_data = null;

        public AttackGrappleGameDataReference() : base() { }

        public override System.Guid[] GetDataTypes() { return s_dataTypeIDs; }
        protected override GameDataObject GetGameDataObject() { return Data; }

        public AttackGrappleGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();

                return m_data;
            }
        }

        public static implicit operator AttackGrappleGameData(AttackGrappleGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as AttackGrappleGameData;
            if (m_data == null)
            {
                m_data = AttackGrappleGameData.Empty;

                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        public AttackBaseComponent AttackBaseComponent { get { if (m_data != null) return m_data.AttackBaseComponent; else { AssignReference(); return m_data.AttackBaseComponent; } } }
        public AttackMeleeComponent AttackMeleeComponent { get { if (m_data != null) return m_data.AttackMeleeComponent; else { AssignReference(); return m_data.AttackMeleeComponent; } } }
        public AttackGrappleComponent AttackGrappleComponent { get { if (m_data != null) return m_data.AttackGrappleComponent; else { AssignReference(); return m_data.AttackGrappleComponent; } } }

        /// <summary>
        /// When an object is hit and grappled, how long it will be knocked down
        /// </summary>
        public float KnockdownTime { get { return AttackGrappleComponent.KnockdownTime; } }

        /// <summary>
        /// When an object is hit and grappled, the Damage that will be applied every second or other parameter
        /// </summary>
        public AttackBaseGameData DamageAttack { get { return AttackGrappleComponent.DamageAttack; } }

        /// <summary>
        /// When an object is hit and grappled, the Damage that will be applied every second or other parameter
        /// </summary>
        public System.Guid DamageAttackID { get { return AttackGrappleComponent.DamageAttackID; } }

        /// <summary>
        /// List of <see cref="GameDataReference.DataTypes"/> for all objects of type <see cref="AttackGrappleGameData"/>
        /// </summary>
        static System.Guid[] s_dataTypeIDs = new System.Guid[] {
            new System.Guid("74b69548-1ef2-46c1-a551-2d988c006eb3"),
        };
    }
}
