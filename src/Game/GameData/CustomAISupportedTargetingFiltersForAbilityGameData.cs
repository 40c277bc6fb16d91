/*
 * Holds a record with two mapping arrays, AttackForcedTargetMappings and TargetTypeMappings, both
 * read from its attached component. Instance finds the first such record through ResourceManager,
 * and Empty is a shared placeholder. The arrays can be read only after AssignComponentLinks has
 * set the component.
 */
using Onyx;

namespace Game.GameData
{
    public class CustomAISupportedTargetingFiltersForAbilityGameData : GameDataObject
    {
        public const string DataTypeID = "308a8e2f-9c25-45c1-a1df-d0de4b4796c4";
        public const string BundleName = "gui";
        private static CustomAISupportedTargetingFiltersForAbilityGameData s_empty = null;

        /// <summary>
        /// Built once, on first access. InitEmptyGameDataObject runs before the object is handed
        /// out, and the same instance is returned on every later call.
        /// </summary>
        public static CustomAISupportedTargetingFiltersForAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAISupportedTargetingFiltersForAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        private static CustomAISupportedTargetingFiltersForAbilityGameData s_instance = null;
        /// <summary>
        /// The first object ResourceManager returns is cached. A null result is not cached, so the
        /// search repeats on the next access.
        /// </summary>
        public static CustomAISupportedTargetingFiltersForAbilityGameData Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = ResourceManager.GetFirstGameDataObject<CustomAISupportedTargetingFiltersForAbilityGameData>();

                return s_instance;
            }
        }
        public CustomAISupportedTargetingFiltersForAbilityComponent CustomAISupportedTargetingFiltersForAbilityComponent { get; private set; }
        public SupportedTargetingFiltersForAttackedForcedTarget[] AttackForcedTargetMappings
        {
            get { return CustomAISupportedTargetingFiltersForAbilityComponent.AttackForcedTargetMappings; }
        }
        public SupportedTargetingFiltersForTargetType[] TargetTypeMappings
        {
            get { return CustomAISupportedTargetingFiltersForAbilityComponent.TargetTypeMappings; }
        }
        /// <summary>
        /// Base links come first, then the typed component. A missing component is swapped for the
        /// component's Empty, so the array properties do not dereference null.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CustomAISupportedTargetingFiltersForAbilityComponent = GetComponent(typeof(CustomAISupportedTargetingFiltersForAbilityComponent)) as CustomAISupportedTargetingFiltersForAbilityComponent;
            if (this.CustomAISupportedTargetingFiltersForAbilityComponent == null)
                this.CustomAISupportedTargetingFiltersForAbilityComponent = CustomAISupportedTargetingFiltersForAbilityComponent.Empty;
        }
    }
}
