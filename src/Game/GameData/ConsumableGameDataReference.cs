/*
 * Serializable GUID handle that resolves lazily to a ConsumableGameData and forwards its
 * consumable fields. It converts implicitly to the data object and exposes both the ItemComponent
 * inherited by that object and its ConsumableComponent.
 */
using System;
using UnityEngine;

namespace Game.GameData
{
    [System.Serializable]
    public class ConsumableGameDataReference : Onyx.GameDataReference
    {
        /// <summary>
        /// Same GUID as ConsumableGameData.DataTypeID, returned as the only accepted data type.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("ed66207e-6981-4861-8cd0-9e621b6e8316") };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        private ConsumableGameData m_data;
        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        /// <summary>
        /// Returns the cached object when set; otherwise AssignReference resolves it, so only the
        /// first read performs the lookup.
        /// </summary>
        public ConsumableGameData Data
        {
            get
            {
                if (m_data != null) { return m_data; }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Reads Data, so converting resolves the handle; converting a null reference throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator ConsumableGameData(ConsumableGameDataReference reference)
        {
            return reference.Data;
        }

        /// <summary>
        /// An ID that does not resolve to a consumable leaves the shared Empty object in m_data,
        /// and only during play is the ID cleared to Guid.Empty.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as ConsumableGameData;

            if (m_data == null)
            {
                m_data = ConsumableGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// ItemComponent belongs to ItemGameData, which ConsumableGameData extends; like
        /// ConsumableComponent it resolves the handle on first use.
        /// </summary>
        public ItemComponent ItemComponent { get { if (m_data != null) { return m_data.ItemComponent; } AssignReference(); return m_data.ItemComponent; } }
        public ConsumableComponent ConsumableComponent { get { if (m_data != null) { return m_data.ConsumableComponent; } AssignReference(); return m_data.ConsumableComponent; } }

        /// <summary>
        /// Each forwarder reads ConsumableComponent, so any of them may trigger resolution on its
        /// first use.
        /// </summary>
        public ConsumableType Type { get { return ConsumableComponent.Type; } }
        public FoodRestType RestType { get { return ConsumableComponent.RestType; } }
        public int UsageCount { get { return ConsumableComponent.UsageCount; } }
        public ConsumableUsageType UsageType { get { return ConsumableComponent.UsageType; } }
        public int AnimationVariation { get { return ConsumableComponent.AnimationVariation; } }
        public GenericAbilityGameData Ability { get { return ConsumableComponent.Ability; } }
        public Guid AbilityID { get { return ConsumableComponent.AbilityID; } }
        public GenericAbilityGameData PickpocketAbility { get { return ConsumableComponent.PickpocketAbility; } }
        public Guid PickpocketAbilityID { get { return ConsumableComponent.PickpocketAbilityID; } }
        public float Timer { get { return ConsumableComponent.Timer; } }
        public SkillValue SkillRequirement { get { return ConsumableComponent.SkillRequirement; } }
        public int ShipMoraleBonus { get { return ConsumableComponent.ShipMoraleBonus; } }
        public int SpoilHours { get { return ConsumableComponent.SpoilHours; } }
    }
}
