/*
 * Effect target contract: identity, GameObject, owning StatusEffectManager and a per-effect
 * immunity check.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public interface IStatusEffectTarget : IUniqueID
    {
        GameObject GetStatusEffectTargetGameObject();

        StatusEffectManager StatusEffectManager { get; }

        bool IsImmune(StatusEffectGameData statusEffectData);
    }
}
