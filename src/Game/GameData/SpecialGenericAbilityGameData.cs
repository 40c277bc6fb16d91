/*
 * Changes how the inherited GenericAbilityGameData reports its target type, target label,
 * status-effect display and marked-prey text, based on the ability kind read from a linked
 * SpecialGenericAbilityComponent. AssignComponentLinks must run before these members, because they
 * read the component property it fills. The serializable reference class resolves an ID to this
 * data lazily through ResourceManager and caches the result. It falls back to the shared Empty
 * instance when the lookup fails or finds another type.
 */
using System;
using System.Text;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class SpecialGenericAbilityGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "969d8b5b-adb6-47d2-aff1-c244a73f5a74";
        public const string BundleName = "abilities";

        public SpecialGenericAbilityGameData() { }
        
        static SpecialGenericAbilityGameData s_empty = null;
        /// <summary>
        /// Built on first access and then shared, so every failed lookup gets this same object and
        /// any change made to it is seen by all of them.
        /// </summary>
        public static SpecialGenericAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SpecialGenericAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }

        
        public SpecialGenericAbilityComponent SpecialGenericAbilityComponent { get; private set; }

        /// <summary>
        /// Reads through the component, which stays null until AssignComponentLinks has run.
        /// </summary>
        public SpecialGenericAbilityType SpecialGenericAbilityType { get { return SpecialGenericAbilityComponent.SpecialGenericAbilityType; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            SpecialGenericAbilityComponent = GetComponent(typeof(SpecialGenericAbilityComponent)) as SpecialGenericAbilityComponent;
            // Falling back to the component's Empty keeps SpecialGenericAbilityType and every
            // override below from dereferencing null when the object has no such component.
            if (SpecialGenericAbilityComponent == null)
                SpecialGenericAbilityComponent = SpecialGenericAbilityComponent.Empty;
        }

        /// <summary>
        /// Only PartyAbility is redirected, to Ally, and every other kind keeps the base class's
        /// target type.
        /// </summary>
        public override TargetType GetTargetType()
        {
            switch(SpecialGenericAbilityType)
            {
                case SpecialGenericAbilityType.PartyAbility:
                    return TargetType.Ally;
            }
            return base.GetTargetType();
        }

        public override bool OverrideStatusEffectDisplay { get { return SpecialGenericAbilityType == SpecialGenericAbilityType.SwornEnemy; } }

        /// <summary>
        /// PartyAbility maps to the party label, and CripplingGuard and DeepWounds map to the
        /// general one; other kinds fall through to the base label.
        /// </summary>
        public override FormattableTarget GetAbilityTarget()
        {
            switch(SpecialGenericAbilityType)
            {
                case SpecialGenericAbilityType.PartyAbility:
                    return StatBlockUtils.TARGET_PARTY;
                case SpecialGenericAbilityType.CripplingGuard:
                case SpecialGenericAbilityType.DeepWounds:
                    return StatBlockUtils.GENERAL_TARGET;
            }
            return base.GetAbilityTarget();
        }

        /// <summary>
        /// For SwornEnemy, the status effects are listed as a table and, if that text is non-empty,
        /// added under the self target's text before the base entries; other kinds go straight to
        /// the base call.
        /// </summary>
        public override void GetMarkedPreyEffects(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects)
        {
            if (SpecialGenericAbilityType == SpecialGenericAbilityType.SwornEnemy)
            {
                const StatusEffectFormatMode easyFormat = StatusEffectFormatMode.Table;
                // A null instance falls back to this data object as the origin given to the
                // formatter.
                string effectsDescription = StatusEffectTextUtility.ListToString(new StatusEffectListFormatProvider(easyFormat, instance ?? (IStatusEffectOriginLite)this), StatusEffects);
                if (!string.IsNullOrEmpty(effectsDescription))
                    StatBlockUtils.AddStringEffect(GetSelfTarget().GetText(), new StringEffect(GuiStringTable.Format(1902, effectsDescription)), stringEffects);
            }
            base.GetMarkedPreyEffects(stringBuilder, instance, owner, stringEffects);
        }

    }

    [Serializable]
    public class SpecialGenericAbilityGameDataReference : GameDataReference
    {
        SpecialGenericAbilityGameData m_data = null;

        public SpecialGenericAbilityGameDataReference() { }
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }
        protected override GameDataObject GetGameDataObject() { return Data; }

        public SpecialGenericAbilityGameData Data
        {
            get 
            { 
                if (m_data != null) return m_data; 
                AssignReference();
                return m_data;
            }
        }

        public static implicit operator SpecialGenericAbilityGameData(SpecialGenericAbilityGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // The as-cast yields null both when nothing is found and when the ID names data of
            // another type, and either case takes the fallback below.
            m_data = ResourceManager.GetGameDataObject(ID) as SpecialGenericAbilityGameData;
            if (m_data == null)
            {
                m_data = SpecialGenericAbilityGameData.Empty;
                // The ID is overwritten only in play mode, so a miss outside play mode leaves the
                // stored ID untouched.
                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }
        
        
        /// <summary>
        /// Each of these resolves only if m_data is unset, and AssignReference always leaves m_data
        /// non-null, so the second read cannot see null.
        /// </summary>
        public GenericAbilityComponent GenericAbilityComponent { get { if (m_data != null) { return m_data.GenericAbilityComponent; } AssignReference(); return m_data.GenericAbilityComponent; } }
        public SpecialGenericAbilityComponent SpecialGenericAbilityComponent { get { if (m_data != null) { return m_data.SpecialGenericAbilityComponent; } AssignReference(); return m_data.SpecialGenericAbilityComponent; } }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data != null) { return m_data.ProgressionUnlockableComponent; } AssignReference(); return m_data.ProgressionUnlockableComponent; } }

        public SpecialGenericAbilityType SpecialGenericAbilityType { get { return SpecialGenericAbilityComponent.SpecialGenericAbilityType; } }

        #region Static Members

        static Guid[] s_dataTypeIDs = new Guid[]{ new Guid(SpecialGenericAbilityGameData.DataTypeID) };

        #endregion
    }
}
