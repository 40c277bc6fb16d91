/*
 * An ability that puts effects on those around its owner.
 */
using UnityEngine;

namespace Game
{
    public interface IAuraAbility
    {
        void RemoveAuraEffects(GameObject target);
        
        void ClearAllEffects();
    }
}
