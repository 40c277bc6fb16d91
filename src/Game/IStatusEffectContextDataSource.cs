/*
 * A context source that contributes the status effect data it holds.
 */
using System.Collections.Generic;
using Game.GameData;

namespace Game
{
    public interface IStatusEffectContextDataSource : IStatusEffectContextSource
    {
        void GetContextStatusEffectData(List<StatusEffectGameData> buffer);
    }
}
