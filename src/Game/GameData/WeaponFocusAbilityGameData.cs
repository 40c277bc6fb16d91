using System;
using System.Text;
using UnityEngine;
using Onyx;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Game.GameData
{
    public class WeaponFocusAbilityGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "3e58c456-c488-4708-8039-f7f61888df3e";
        public const string BundleName = "abilities";

        private static WeaponFocusAbilityGameData s_empty;

        public WeaponFocusAbilityGameData()
        {
        }

        public static WeaponFocusAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponFocusAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public WeaponFocusAbilityComponent WeaponFocusAbilityComponent { get; private set; }

        public WeaponSpecializationCatagory SpecializationCategory { get { return WeaponFocusAbilityComponent.SpecializationCategory; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
                        
            this.WeaponFocusAbilityComponent = GetComponent(typeof(WeaponFocusAbilityComponent)) as WeaponFocusAbilityComponent;
            if (this.WeaponFocusAbilityComponent == null)
            {
                this.WeaponFocusAbilityComponent = Game.GameData.WeaponFocusAbilityComponent.Empty;
            }
        }

        public override void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
        {
            base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);
        }
    }

    [System.Serializable]
    public class WeaponFocusAbilityGameDataReference : GameDataReference
    {
        new static private Guid[] s_dataTypeIDs = { new Guid(WeaponFocusAbilityGameData.DataTypeID) };

        private WeaponFocusAbilityGameData m_data;

        public WeaponFocusAbilityGameDataReference()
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

        public WeaponFocusAbilityGameData Data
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

        public static implicit operator WeaponFocusAbilityGameData(WeaponFocusAbilityGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as WeaponFocusAbilityGameData;

            if (m_data == null)
            {
                m_data = WeaponFocusAbilityGameData.Empty;

                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public GenericAbilityComponent GenericAbilityComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.GenericAbilityComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.GenericAbilityComponent;
                }
            }
        }

        public WeaponFocusAbilityComponent WeaponFocusAbilityComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.WeaponFocusAbilityComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.WeaponFocusAbilityComponent;
                }
            }
        }

        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.ProgressionUnlockableComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.ProgressionUnlockableComponent;
                }
            }
        }


        public WeaponSpecializationCatagory SpecializationCategory { get { return WeaponFocusAbilityComponent.SpecializationCategory; } }
    }
}
