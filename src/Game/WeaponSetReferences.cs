/*
 * Serializable holder for a weapon set: references to primary, secondary and alternate primary and
 * secondary equippable data, plus no-drop flags for the primary and secondary weapons. Each
 * reference starts as a new instance rather than null.
 */
using UnityEngine;

namespace Game
{
  [System.Serializable]
  public class WeaponSetReferences
  {
    public bool PrimaryWeaponNoDrop;

    public bool SecondaryWeaponNoDrop;

    public GameData.EquippableGameDataReference PrimaryWeaponReference = new GameData.EquippableGameDataReference();

    public GameData.EquippableGameDataReference SecondaryWeaponReference = new GameData.EquippableGameDataReference();

    public GameData.EquippableGameDataReference AlternatePrimaryWeaponReference = new GameData.EquippableGameDataReference();

    public GameData.EquippableGameDataReference AlternateSecondaryWeaponReference = new GameData.EquippableGameDataReference();
  }
}
