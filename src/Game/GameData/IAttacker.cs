/*
 * Something that makes attack rolls: a character, or a trap firing on its own.
 */
using Game;
using UnityEngine;

namespace Game.GameData
{
    public interface IAttacker
    {
        int CalculateAccuracy(GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GameObject enemy, StatBreakdown breakdown = null);
    }
}
