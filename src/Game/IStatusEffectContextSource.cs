/*
 * Something status effects take their context from (an item, a mod, an attack, a character's effects).
 */

namespace Game
{
    public interface IStatusEffectContextSource
    {
    }
}
