/*
 * Stores a reference to an equippable game data entry, restricted to EquippableGameData.
 */
using Game.GameData;
using UnityEngine;

namespace Game
{
    public class PaperdollVariant : MonoBehaviour
    {
        [Onyx.RequireType(typeof(EquippableGameData))]
        public EquippableGameDataReference VariantPrefab;
    }
}
