/*
 * Defines an ability that gives an accuracy bonus with listed weapon types and writes that bonus
 * into the ability's tooltip. The class extends GenericAbilityGameData and adds a
 * WeaponTypeSpecializationComponent, which AssignComponentLinks links after the base links.
 * Through that component it reads the weapon type list, the DisallowUniversal flag and the bonus
 * status effect. GetAdditionalEffects computes the bonus from the status effect, joins the weapon
 * type names and adds one string effect to the stat block. The reference class resolves the record
 * lazily by ID and forwards both the inherited ability components and the specialization data.
 */
using Onyx;
using System;
using System.Text;
using UnityEngine;

namespace Game.GameData
{
    public class WeaponTypeSpecializationGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "8fc2e87f-d10d-4f8c-a403-9988b9d6d756";
        public const string BundleName = "abilities";

        /// <summary>
        /// Null until AssignComponentLinks runs. After that it is never null, because
        /// WeaponTypeSpecializationComponent.Empty fills in for a missing component.
        /// </summary>
        public WeaponTypeSpecializationComponent WeaponTypeSpecializationComponent { get; private set; }
        
        /// <summary>
        /// When the tooltip is built, each entry's WeaponType value is looked up through
        /// CustomGameDataLookup to get its display name.
        /// </summary>
        public WeaponTypeStructure[] WeaponType
        {
            get
            {
                return WeaponTypeSpecializationComponent.WeaponType;
            }
        }
        public bool DisallowUniversal
        {
            get
            {
                return WeaponTypeSpecializationComponent.DisallowUniversal;
            }
        }
        /// <summary>
        /// Source of the accuracy number shown in the tooltip. BonusAccuracyStatusEffectID below is
        /// its identifier.
        /// </summary>
        public StatusEffectGameData BonusAccuracyStatusEffect
        {
            get
            {
                return WeaponTypeSpecializationComponent.BonusAccuracyStatusEffect;
            }
        }
        public Guid BonusAccuracyStatusEffectID
        {
            get
            {
                return WeaponTypeSpecializationComponent.BonusAccuracyStatusEffectID;
            }
        }
        
        
        /// <summary>
        /// Base links run first, so the inherited ability components are set before this one is
        /// looked up.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            
            this.WeaponTypeSpecializationComponent = GetComponent(typeof(WeaponTypeSpecializationComponent)) as WeaponTypeSpecializationComponent;
            if (this.WeaponTypeSpecializationComponent == null)
            {
                this.WeaponTypeSpecializationComponent = WeaponTypeSpecializationComponent.Empty;
            }
        }

        /// <summary>
        /// The base text is written first, so this effect comes after whatever the parent ability
        /// adds.
        /// </summary>
        public override void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
        {
            base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);
            
            // Empowered is read only when an instance exists. With a null instance, the bonus is
            // calculated as not empowered.
            int accuracyBonus = BonusAccuracyStatusEffect.CalculateTotalAccuracyBonus(instance, instance != null && instance.Empowered);
            // Each WeaponTypeStructure becomes a display name, and the names are joined with the
            // string table's comma text.
            string weaponTypeNames = TextUtils.FuncJoin<WeaponTypeStructure>(
                ws => CustomGameDataLookup.GetWeaponTypeGameDataObject(ws.WeaponType).GetDisplayName(),
                WeaponType,
                GuiStringTable.Comma());
            // String table entry 1404 is formatted with the text from TextUtils.NumberBonus. Entry
            // 1731 is appended only when there are names to show.
            string effectText = GuiStringTable.Format(1404, TextUtils.NumberBonus(accuracyBonus));
            // When the joined names are null or empty, the effect carries only the bonus part.
            if (!string.IsNullOrEmpty(weaponTypeNames))
            {
                effectText += GuiStringTable.Format(1731, weaponTypeNames);
            }
            // The effect is filed under the self-target's text and carries Attack with it.
            StatBlockUtils.AddStringEffect(GetSelfTarget().GetText(), new StringEffect(effectText, Attack), stringEffects);
        }

        static WeaponTypeSpecializationGameData s_empty;
        /// <summary>
        /// Shared placeholder, created once and set up with InitEmptyGameDataObject; 'new' gives
        /// callers this subclass type.
        /// </summary>
        public new static WeaponTypeSpecializationGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponTypeSpecializationGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }



    }

    [System.Serializable]
    public class WeaponTypeSpecializationGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null until the first read; then it holds the found record or Empty.
        /// </summary>
        private WeaponTypeSpecializationGameData m_data = null;
        
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        private static Guid[] s_dataTypeIDs = 
        { 
            new Guid( WeaponTypeSpecializationGameData.DataTypeID ),
        };
        public WeaponTypeSpecializationGameData Data
        {
            get {
                if (m_data != null)
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Reads Data, so converting a reference can trigger the lookup.
        /// </summary>
        public static implicit operator WeaponTypeSpecializationGameData(WeaponTypeSpecializationGameDataReference reference) { return reference.Data; }		
        /// <summary>
        /// A missing record, or one of another type, leaves Empty. The ID is cleared only during
        /// play.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as WeaponTypeSpecializationGameData;
            if (m_data == null)
            {
                m_data = WeaponTypeSpecializationGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        
        public GenericAbilityComponent GenericAbilityComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.GenericAbilityComponent;
                }
                AssignReference();
                return m_data.GenericAbilityComponent;
            }
        }
        /// <summary>
        /// The same lazy pattern as the other component getters. m_data is non-null after
        /// AssignReference, so the second return is never reached with null.
        /// </summary>
        public WeaponTypeSpecializationComponent WeaponTypeSpecializationComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.WeaponTypeSpecializationComponent;
                }
                AssignReference();
                return m_data.WeaponTypeSpecializationComponent;
            }
        }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.ProgressionUnlockableComponent;
                }
                AssignReference();
                return m_data.ProgressionUnlockableComponent;
            }
        }

        
        // GENERATED accessors for component fields
        
        public WeaponTypeStructure[] WeaponType
        {
            // These forwards use the WeaponTypeSpecializationComponent getter, so they resolve the
            // record first and read from Empty when the ID does not resolve.
            get
            {
                return WeaponTypeSpecializationComponent.WeaponType;
            }
        }
        public bool DisallowUniversal
        {
            get
            {
                return WeaponTypeSpecializationComponent.DisallowUniversal;
            }
        }
        public StatusEffectGameData BonusAccuracyStatusEffect
        {
            get
            {
                return WeaponTypeSpecializationComponent.BonusAccuracyStatusEffect;
            }
        }
        public Guid BonusAccuracyStatusEffectID
        {
            get
            {
                return WeaponTypeSpecializationComponent.BonusAccuracyStatusEffectID;
            }
        }

        
    }

}
