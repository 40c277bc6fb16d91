/*
 * On start, collects every Equippable in the player's stash whose data has an attack summon. It
 * then walks the child transforms in order and gives each one a different, randomly chosen pet.
 * Every summon file of that pet is loaded at the child's position and rotation, and its
 * Persistence component is removed. Children left over after the pets run out stay empty, and
 * surplus pets are not spawned.
 */
using System.Collections.Generic;
using System.Linq;
using Onyx;
using UnityEngine;

namespace Game
{
    [ClassTooltip("Spawns random pets from the player's stash at each child transform.")]
    public class PlayerPetMenagerie : OnyxBehavior
    {
        protected override void OnyxStart()
        {
            base.OnyxStart();

            List<Equippable> itemsWithSummon = new List<Equippable>();

            foreach (Item item in GameState.PlayerCharacter.Inventory.StashInventory.ItemList)
            {
                Equippable equip = item as Equippable;

                // if this item is an Equippable and has a attack summon, add it to the list
                if (equip != null && !DataObject.IsNullOrEmpty(equip.EquippableGameData.AttackSummon))
                {
                    itemsWithSummon.Add(equip);
                }
            }

            // iterate the transforms as children of this object
            foreach (Transform t in transform)
            {
                // if there are no more pets left, bail
                if (itemsWithSummon.Count == 0)
                {
                    break;
                }

                // get the next random pet, then remove it from the list so we can't pick it again
                Equippable pet = OEIRandom.Element(itemsWithSummon);
                // Removing the chosen pet guarantees no pet appears at two children, and it drives
                // the Count check that ends the loop.
                itemsWithSummon.Remove(pet);

                //iterate all the summons and load them, moving them to the transform
                foreach (var sum in pet.EquippableGameData.AttackSummon.SummonFileList)
                {
                    if (string.IsNullOrEmpty(sum.Filename))
                    {
                        Debug.LogError("Pet item '" + GameDataUtility.GetDebugName(pet) + "' has a missing summon filename.");
                        continue;
                    }
                    var go = ResourceManager.LoadAsset(sum.Filename, AssetBundleHint.Characters, true, RootObjectContainer.ContainerType.LocalScene) as GameObject;
                    // A failed load is skipped without logging, and the remaining summons of the
                    // pet still load.
                    if (go)
                    {
                        go.transform.position = t.transform.position;
                        go.transform.rotation = t.transform.rotation;

                        // make sure it doesn't save
                        Persistence p = go.GetComponent<Persistence>();
                        if (p)
                        {
                            // Disabled as well as destroyed, so the spawned pet is not saved with
                            // the scene.
                            p.enabled = false;
                            ResourceManager.DestroyComponent(p);
                        }
                    }
                }
            }
        }
    }
}
