/*
 * A weapon specialization ability: the category of weapons it covers and the damage multiplier it
 * gives attacks with them.
 */
using System;
using Onyx;

namespace Game.GameData
{
    public class WeaponSpecializationGameData : GenericAbilityGameData
    {
        /// <summary>
        /// "new" hides the inherited DataTypeID, so reading the constant through this type yields
        /// the specialization's own ID.
        /// </summary>
        public new const string DataTypeID = "74bc4a6b-bed2-4c43-8b09-e084bf4d6ddf";

        private static WeaponSpecializationGameData s_empty;

        /// <summary>
        /// Built on first read and reused afterwards; "new" hides the inherited Empty so callers
        /// get a specialization-typed placeholder.
        /// </summary>
        public static new WeaponSpecializationGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponSpecializationGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public WeaponSpecializationComponent WeaponSpecializationComponent { get; private set; }

        /// <summary>
        /// Both forward to the component, which is null until AssignComponentLinks runs, so reading
        /// them earlier throws.
        /// </summary>
        public WeaponSpecializationCatagory SpecializationCategory { get { return WeaponSpecializationComponent.SpecializationCategory; } }
        public float BonusDamageMult { get { return WeaponSpecializationComponent.BonusDamageMult; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // A data object without this component gets the component's Empty placeholder, which
            // keeps the forwarding properties above from meeting null.
            WeaponSpecializationComponent = GetComponent(typeof(WeaponSpecializationComponent)) as WeaponSpecializationComponent ?? WeaponSpecializationComponent.Empty;
        }
    }
}
