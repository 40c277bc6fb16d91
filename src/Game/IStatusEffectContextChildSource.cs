/*
 * A context source that holds further sources (an item and its mods).
 */
using System.Collections.Generic;

namespace Game
{
    public interface IStatusEffectContextChildSource : IStatusEffectContextSource
    {
        IList<IStatusEffectContextSource> GetChildStatusEffectSources(IList<IStatusEffectContextSource> buffer);
    }
}
