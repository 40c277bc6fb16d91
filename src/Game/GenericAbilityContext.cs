/*
 * Values used when asking an ability about itself from outside (AI action sets).
 */
namespace Game
{
    public static class GenericAbilityContext
    {
        /// <summary>What GenericAbility.GetWhyNotReadyDecisionTree answers: a set of NotReadyValue bits.</summary>
        public static class ReadyDecisionTreeCode
        {
            /// <summary>No reason bit set: the ability is ready.</summary>
            public const int Ready = 0;
        }
    }
}
