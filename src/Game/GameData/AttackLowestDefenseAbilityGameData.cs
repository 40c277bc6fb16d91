using UnityEngine;
using System;
using System.Text;

using System.Xml.Serialization;

namespace Game.GameData
{
    public class AttackLowestDefenseAbilityGameData : GenericAbilityGameData
    {
        /// <summary>
        /// The GUID of this game data object type
        /// NOTE: See Data_Classes.xlsx for details
        /// NOTE: If this type is updated, then do be sure to update <seealso cref="AttackLowestDefenseAbilityGameDataReference.s_dataTypeIDs"/>
        /// </summary>
        public const String DataTypeID = "cdb8ef71-2b3a-4734-9f09-6356ead2cee6";

        /// <summary>
        /// The name of the bundle the prefab should be found in for this game data type
        /// </summary>
        public const String BundleName = "abilities";

        /// <summary>
        /// The empty instance of this object
        /// </summary>
        private static AttackLowestDefenseAbilityGameData s_empty;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AttackLowestDefenseAbilityGameData()
            : base()
        {
        }

        /// <summary>
        /// The empty instance of this object
        /// </summary>
        public static AttackLowestDefenseAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackLowestDefenseAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// The AttackLowestDefenseAbilityComponent for this game data object.
        /// </summary>
        public AttackLowestDefenseAbilityComponent AttackLowestDefenseAbilityComponent { get; private set; }

        /// <summary>
        /// The current defence type before using this attack
        /// </summary>
        public DefenseType OriginalDefenseType { get { return AttackLowestDefenseAbilityComponent.OriginalDefenseType; } }

        /// <summary>
        /// The new defence type after this attack
        /// </summary>
        public DefenseType ChangeToDefenseType { get { return AttackLowestDefenseAbilityComponent.ChangeToDefenseType; } }

        /// <summary>
        /// Assigns the attack lowest defense ability component.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            AttackLowestDefenseAbilityComponent = GetComponent(typeof(AttackLowestDefenseAbilityComponent)) as AttackLowestDefenseAbilityComponent;
            if (AttackLowestDefenseAbilityComponent == null)
                AttackLowestDefenseAbilityComponent = AttackLowestDefenseAbilityComponent.Empty;
        }

        public override void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
        {
            base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

            string defenseString = GuiStringTable.Format(2454, 
                GuiStringTable.GetDefenseTypeString(OriginalDefenseType), 
                GuiStringTable.GetDefenseTypeString(ChangeToDefenseType));

            StatBlockUtils.AddStringEffect(GetAbilityTarget().GetText(), new StringEffect(defenseString), stringEffects);
        }
    }
}
