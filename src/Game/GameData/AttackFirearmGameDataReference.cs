using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class AttackFirearmGameDataReference : GameDataReference
    {
        AttackFirearmGameData m_data = null;

        public AttackFirearmGameDataReference() : base() { }

        public override System.Guid[] GetDataTypes() { return s_dataTypeIDs; }
        protected override GameDataObject GetGameDataObject() { return Data; }

        public AttackFirearmGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();

                return m_data;
            }
        }

        public static implicit operator AttackFirearmGameData(AttackFirearmGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as AttackFirearmGameData;
            if (m_data == null)
            {
                m_data = AttackFirearmGameData.Empty;

                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        public AttackBaseComponent AttackBaseComponent { get { if (m_data != null) return m_data.AttackBaseComponent; else { AssignReference(); return m_data.AttackBaseComponent; } } }
        public AttackRangedComponent AttackRangedComponent { get { if (m_data != null) return m_data.AttackRangedComponent; else { AssignReference(); return m_data.AttackRangedComponent; } } }
        public AttackFirearmComponent AttackFirearmComponent { get { if (m_data != null) return m_data.AttackFirearmComponent; else { AssignReference(); return m_data.AttackFirearmComponent; } } }

        /// <summary>
        /// The amount of ammo each handload will occupy
        /// </summary>
        public int ClipSize { get { return AttackFirearmComponent.ClipSize; } }

        /// <summary>
        /// The time it takes to reload this gun.
        /// </summary>
        public float ReloadTime { get { return AttackFirearmComponent.ReloadTime; } }

        /// <summary>
        /// The length of the reload animation. Should be less than or equal to the reload time
        /// </summary>
        public float ReloadAnimationEndTime { get { return AttackFirearmComponent.ReloadAnimationEndTime; } }

        /// <summary>
        /// The type of firearm this attack uses
        /// </summary>
        public FirearmType FirearmType { get { return AttackFirearmComponent.FirearmType; } }

        /// <summary>
        /// List of <see cref="GameDataReference.DataTypes"/> for all objects of type <see cref="AttackFirearmGameData"/>
        /// </summary>
        static System.Guid[] s_dataTypeIDs = new System.Guid[] {
            new System.Guid("8d62b7eb-ecbe-4289-ae66-a271e6db496d"),
        };
    }
}
