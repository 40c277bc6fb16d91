/*
 * What the text and tooltips of a status effect read, from its data or from a live instance.
 */
using Game.GameData;

namespace Game
{
    public interface IStatusEffectDisplayCommon
    {
        StatusEffectGameData GameData { get; }
        
        float BaseDuration { get; }
        
        StatusEffectDurationType DurationType { get; }
        
        float ExtraValue { get; }
        
        float EffectiveIntervalRate { get; }
        
        AdjustedValue CalculateValue(IStatusEffectOrigin origin = null, IStatusEffectTarget target = null, bool empowered = false, float shapeAdjust = 1f, StatBreakdown breakdown = null);
        
        float GetDurationLeft(IStatusEffectOrigin origin, IStatusEffectTarget target = null);
        
        bool GetShowInUI(StatusEffectFormatMode mode, bool advancedMode);
        
        string GetDisplayString(StatusEffectFormatProvider formatProvider);
    }
}
