/*
 * Extends the generic ability record with a list of triggering status effects, taken from an
 * attached DeathblowsComponent. AssignComponentLinks lets the base class link its own components
 * first. It then sets this component, using DeathblowsComponent.Empty when none is attached.
 */
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    public class DeathblowsGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "2275c676-2aea-4368-be54-18d5a31f7716";
        public const string BundleName = "abilities";
        private static DeathblowsGameData s_empty = null;

        /// <summary>
        /// Shared placeholder of this derived type. It is created once and initialized before it is
        /// returned.
        /// </summary>
        public static DeathblowsGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DeathblowsGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public DeathblowsComponent DeathblowsComponent { get; private set; }
        public List<AfflictionTypeGameData> TriggeringStatusEffects
        {
            get { return DeathblowsComponent.TriggeringStatusEffects; }
        }
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.DeathblowsComponent = GetComponent(typeof(DeathblowsComponent)) as DeathblowsComponent;
            if (this.DeathblowsComponent == null)
                this.DeathblowsComponent = DeathblowsComponent.Empty;
        }
    }
}
