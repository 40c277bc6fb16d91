using System;
using UnityEngine;
using Onyx;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Game.GameData
{
    public class WeaponAudioEventListGameData : AudioEventListGameData
    {
        public const string DataTypeID = "c4eb3ecf-707c-43b9-8760-7acf4ffc9fd9";
        public const string BundleName = "audio";

        private static WeaponAudioEventListGameData s_empty;

        public WeaponAudioEventListGameData()
        {
        }

        public static WeaponAudioEventListGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponAudioEventListGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public WeaponAudioEventListComponent WeaponAudioEventListComponent { get; private set; }
        
        public WeaponAudioEventStructure[] HitAudioEventList { get { return WeaponAudioEventListComponent.HitAudioEventList; } }
        public string CriticalHitAudioEvent { get { return WeaponAudioEventListComponent.CriticalHitAudioEvent; } }
        public string MissAudioEvent { get { return WeaponAudioEventListComponent.MissAudioEvent; } }
        public string ParryAudioEvent { get { return WeaponAudioEventListComponent.ParryAudioEvent; } }
        public string SwitchAudioEvent { get { return WeaponAudioEventListComponent.SwitchAudioEvent; } }
        public string EquipAudioEvent { get { return WeaponAudioEventListComponent.EquipAudioEvent; } }
        public string HolsterAudioEvent { get { return WeaponAudioEventListComponent.HolsterAudioEvent; } }
        public DelayedSoundEvent ActivateAudioEvent { get { return WeaponAudioEventListComponent.ActivateAudioEvent; } }
        public LoopingSoundEvent ProjectileActiveAudioEvent { get { return WeaponAudioEventListComponent.ProjectileActiveAudioEvent; } }
        public bool ApplyToSingleProjectile { get { return WeaponAudioEventListComponent.ApplyToSingleProjectile; } }
        
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
                        
            this.WeaponAudioEventListComponent = GetComponent(typeof(WeaponAudioEventListComponent)) as WeaponAudioEventListComponent;
            if (this.WeaponAudioEventListComponent == null)
            {
                this.WeaponAudioEventListComponent = Game.GameData.WeaponAudioEventListComponent.Empty;
            }
        }
    }

    [System.Serializable]
    public class WeaponAudioEventListGameDataReference : GameDataReference
    {
        new static private Guid[] s_dataTypeIDs = { new Guid(WeaponAudioEventListGameData.DataTypeID) };

        private WeaponAudioEventListGameData m_data;

        public WeaponAudioEventListGameDataReference()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public WeaponAudioEventListGameData Data
        {
            get
            {
                if (m_data == null)
                {
                    AssignReference();
                }

                return m_data;
            }
        }
       
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as WeaponAudioEventListGameData;

            if (m_data == null)
            {
                m_data = WeaponAudioEventListGameData.Empty;

                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public WeaponAudioEventListComponent WeaponAudioEventListComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.WeaponAudioEventListComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.WeaponAudioEventListComponent;
                }
            }
        }

        public AudioEventListComponent AudioEventListComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AudioEventListComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.AudioEventListComponent;
                }
            }
        }

        public WeaponAudioEventStructure[] HitAudioEventList { get { return WeaponAudioEventListComponent.HitAudioEventList; } }
        public string CriticalHitAudioEvent { get { return WeaponAudioEventListComponent.CriticalHitAudioEvent; } }
        public string MissAudioEvent { get { return WeaponAudioEventListComponent.MissAudioEvent; } }
        public string ParryAudioEvent { get { return WeaponAudioEventListComponent.ParryAudioEvent; } }
        public string SwitchAudioEvent { get { return WeaponAudioEventListComponent.SwitchAudioEvent; } }
        public string EquipAudioEvent { get { return WeaponAudioEventListComponent.EquipAudioEvent; } }
        public string HolsterAudioEvent { get { return WeaponAudioEventListComponent.HolsterAudioEvent; } }
        public DelayedSoundEvent ActivateAudioEvent { get { return WeaponAudioEventListComponent.ActivateAudioEvent; } }
        public LoopingSoundEvent ProjectileActiveAudioEvent { get { return WeaponAudioEventListComponent.ProjectileActiveAudioEvent; } }
        public bool ApplyToSingleProjectile { get { return WeaponAudioEventListComponent.ApplyToSingleProjectile; } }
    }
}
