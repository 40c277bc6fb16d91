/*
 * How a value grows with the level: from BaseLevel, one step each LevelIncrement levels, up to MaxLevel.
 */

namespace Game.GameData
{
    public interface ILevelScalingData
    {
        bool IsEmpty { get; }
        
        int BaseLevel { get; }
        
        int LevelIncrement { get; }
        
        int MaxLevel { get; }
    }
}
