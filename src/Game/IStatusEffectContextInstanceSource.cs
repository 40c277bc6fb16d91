/*
 * A context source that contributes the status effect instances it holds.
 */
using System.Collections.Generic;

namespace Game
{
    public interface IStatusEffectContextInstanceSource : IStatusEffectContextSource
    {
        void GetContextStatusEffects(List<StatusEffectInstance> buffer);
    }
}
