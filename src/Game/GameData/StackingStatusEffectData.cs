/*
 * While status effects that do not stack are summed into a stat, the one effect that counts so far
 * on one side of the stat's default (the strongest bonus or the strongest penalty) and its value.
 */
namespace Game.GameData
{
    public struct StackingStatusEffectData
    {
        public Game.StatusEffectInstance StatusEffect;
        public float Value;
    }
}
