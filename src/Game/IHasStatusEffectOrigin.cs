/*
 * A status effect origin that stands for another origin of type T (an attack made by an item, say).
 */

namespace Game
{
    public interface IHasStatusEffectOrigin<T>
    {
        T GetOriginOfType();
    }
}
