using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Game.UI;
using Onyx;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Game.GameData
{
    public class WeaponGameData : EquippableGameData
    {
        public const string DataTypeID = "0b8d1b3a-2a8f-4e62-a716-6986e6bbd3a1";
        public const string BundleName = "items";

        private static WeaponGameData s_empty;

        public WeaponGameData()
        {
        }

        public static WeaponGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public WeaponComponent WeaponComponent { get; private set; }
        
        public Stance Stance { get { return WeaponComponent.Stance; } }
        public AnimationStanceGameData AnimationStance { get { return WeaponComponent.AnimationStance; } }
        public Guid AnimationStanceID { get { return WeaponComponent.AnimationStanceID; } }
        public List<StatusEffectGameData> StatusEffectsOnLaunch { get { return WeaponComponent.StatusEffectsOnLaunch; } }
        public bool IsDisplayedWhenAlternate { get { return WeaponComponent.IsDisplayedWhenAlternate; } }
        public bool IsUniversalType { get { return WeaponComponent.IsUniversalType; } }
        public AttackBaseGameData Attack { get { return WeaponComponent.Attack; } }
        public Guid AttackID { get { return WeaponComponent.AttackID; } }
        public NoiseLevelGameData NoiseLevel { get { return WeaponComponent.NoiseLevel; } }
        public Guid NoiseLevelID { get { return WeaponComponent.NoiseLevelID; } }
        public bool ForceBackScabbard { get { return WeaponComponent.ForceBackScabbard; } }
        public AppearancePiece ScabbardAppearancePiece { get { return WeaponComponent.ScabbardAppearancePiece; } }
        public string ScabbardRendererPrefab { get { return WeaponComponent.ScabbardRendererPrefab; } }
        public string ScabbardModel { get { return WeaponComponent.ScabbardModel; } }
        public WeaponAudioEventListGameData AudioEventList { get { return WeaponComponent.AudioEventList; } }
        public Guid AudioEventListID { get { return WeaponComponent.AudioEventListID; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
                        
            this.WeaponComponent = GetComponent(typeof(WeaponComponent)) as WeaponComponent;
            if (this.WeaponComponent == null)
            {
                this.WeaponComponent = Game.GameData.WeaponComponent.Empty;
            }
        }

        public override string GetAttackString(GameObject owner, StatusEffectContext context, StatBlockUtils.StringKeyColors color)
        {
            if (DataObject.IsNullOrEmpty(Attack)) return string.Empty;

            var stringEffects = new StringEffects();
            return Attack.GetString(null, null, true, owner, stringEffects, context, color);
        }

        public override bool IsOfType(ItemType itemType)
        {
            return (itemType == ItemType.Weapon) || base.IsOfType(itemType);
        }

        public override string GetStatBlockHelper(Item instance, GameObject owner, StatusEffectFormatMode formatMode, bool advancedMode, StatBlockUtils.StringKeyColors color)
        {
            string effectsString = string.Empty;
            return TextUtils.Join("\n", effectsString, base.GetStatBlockHelper(instance, owner, formatMode, advancedMode, color));
        }
    }

    [System.Serializable]
    public class WeaponGameDataReference : GameDataReference
    {
        new static private Guid[] s_dataTypeIDs = { new Guid(WeaponGameData.DataTypeID) };

        private WeaponGameData m_data;

        public WeaponGameDataReference()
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

        public WeaponGameData Data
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

        public static implicit operator WeaponGameData(WeaponGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as WeaponGameData;

            if (m_data == null)
            {
                m_data = WeaponGameData.Empty;

                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        public ItemComponent ItemComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.ItemComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.ItemComponent;
                }
            }
        }

        public EquippableComponent EquippableComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.EquippableComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.EquippableComponent;
                }
            }
        }

        public WeaponComponent WeaponComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.WeaponComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.WeaponComponent;
                }
            }
        }
        
        public Stance Stance { get { return WeaponComponent.Stance; } }
        public AnimationStanceGameData AnimationStance { get { return WeaponComponent.AnimationStance; } }
        public Guid AnimationStanceID { get { return WeaponComponent.AnimationStanceID; } }
        public List<StatusEffectGameData> StatusEffectsOnLaunch { get { return WeaponComponent.StatusEffectsOnLaunch; } }
        public bool IsDisplayedWhenAlternate { get { return WeaponComponent.IsDisplayedWhenAlternate; } }
        public bool IsUniversalType { get { return WeaponComponent.IsUniversalType; } }
        public AttackBaseGameData Attack { get { return WeaponComponent.Attack; } }
        public Guid AttackID { get { return WeaponComponent.AttackID; } }
        public NoiseLevelGameData NoiseLevel { get { return WeaponComponent.NoiseLevel; } }
        public Guid NoiseLevelID { get { return WeaponComponent.NoiseLevelID; } }
        public bool ForceBackScabbard { get { return WeaponComponent.ForceBackScabbard; } }
        public AppearancePiece ScabbardAppearancePiece { get { return WeaponComponent.ScabbardAppearancePiece; } }
        public string ScabbardRendererPrefab { get { return WeaponComponent.ScabbardRendererPrefab; } }
        public string ScabbardModel { get { return WeaponComponent.ScabbardModel; } }
        public WeaponAudioEventListGameData AudioEventList { get { return WeaponComponent.AudioEventList; } }
        public Guid AudioEventListID { get { return WeaponComponent.AudioEventListID; } }
    }
}
