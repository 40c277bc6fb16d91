/*
 * Holds two tables of AI targeting-filter mappings for an ability, one keyed by forced attack
 * target and one by target type. Parse fills both arrays from JSON. UpdateReferences then replaces
 * a missing array with an empty one and asks each entry to resolve its own references. The Empty
 * instance, built on first use, has both arrays empty.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using UnityEngine;

    public class CustomAISupportedTargetingFiltersForAbilityComponent : GameDataComponent
    {
        static CustomAISupportedTargetingFiltersForAbilityComponent s_empty;

        /// <summary>
        /// Shared placeholder, created on first access and reused afterwards.
        /// </summary>
        public static CustomAISupportedTargetingFiltersForAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAISupportedTargetingFiltersForAbilityComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public SupportedTargetingFiltersForAttackedForcedTarget[] AttackForcedTargetMappings
        {
            get;
            set;
        }

        public SupportedTargetingFiltersForTargetType[] TargetTypeMappings
        {
            get;
            set;
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A table absent from the JSON is null here; turning it into an empty array lets the
            // loop and later callers iterate without a null check.
            if (AttackForcedTargetMappings == null)
            {
                AttackForcedTargetMappings = new SupportedTargetingFiltersForAttackedForcedTarget[0];
            }

            for (int index=0; index < AttackForcedTargetMappings.Length; ++index)
            {
                AttackForcedTargetMappings[index].UpdateReferences(gameDataManager);
            }

            // The second table is handled on its own, so either one may be empty while the other
            // has entries.
            if (TargetTypeMappings == null)
            {
                TargetTypeMappings = new SupportedTargetingFiltersForTargetType[0];
            }

            for (int index = 0; index < TargetTypeMappings.Length; ++index)
            {
                TargetTypeMappings[index].UpdateReferences(gameDataManager);
            }
        }

        protected override void InitEmptyComponent()
        {
            AttackForcedTargetMappings = new SupportedTargetingFiltersForAttackedForcedTarget[0];
            TargetTypeMappings = new SupportedTargetingFiltersForTargetType[0];
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Stops at the first EndObject; names are compared ordinally and case-sensitively,
            // unknown names are ignored and a repeated name replaces the earlier array.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("AttackForcedTargetMappings"))
                    {
                        AttackForcedTargetMappings = ParseArray<SupportedTargetingFiltersForAttackedForcedTarget>(jsonReader);
                    }
                    else if (property.Equals("TargetTypeMappings"))
                    {
                        TargetTypeMappings = ParseArray<SupportedTargetingFiltersForTargetType>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
