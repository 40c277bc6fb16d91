/*
 * Unity component placed next to a Vendor that sells inn rooms. Each room computes its cost from
 * this inn. A purchase checks affordability (unless the inn is player owned) and visibility, then
 * moves money from the player to the vendor. It then rests the party and applies the room's rest
 * bonus to every active party member.
 */
using System.Collections.Generic;
using Onyx;
using Game.GameData;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// This class represents an inn's room options.
    /// </summary>
    [RequireComponent(typeof(Vendor))]
    public class Inn : MonoBehaviour
    {
        [Tooltip("If set, costs are negated and not displayed.")]
        public bool IsPlayerOwned;

        [Tooltip("List of rooms in this inn.")]
        public InnRoomGameDataReference[] Rooms;


        /// <summary>
        /// Reads the inn multiplier from the rates of the Vendor component that RequireComponent
        /// adds alongside.
        /// </summary>
        public float GetCostMultiplier()
        {
            Vendor vendor = GetComponent<Vendor>();
            VendorRatesGameData rates = vendor.GetRates();
            return rates.InnMultiplier;
        }


        public bool CanPurchaseRoom(InnRoomGameData room)
        {
            // Player-owned inns skip the affordability check because nothing is paid.
            if(!IsPlayerOwned && !GameState.PlayerCharacter.CanAfford(room.GetCost(this)))
            {
                return false;
            }
           
            if (!room.CanSee())
            {
                return false;
            }

            return true;
        }
        
        
        public void PurchaseRoom(InnRoomGameData room)
        {
            if(CanPurchaseRoom(room))
            {
                // The cost is computed once so that the player's payment and the vendor's income
                // are the same amount.
                int cost = room.GetCost(this);
                
                if(!IsPlayerOwned)
                {
                    // Pay for the expense of the room.
                    GameState.PlayerCharacter.Inventory.Money -= cost;

                    Vendor vendorAsVendor = GetComponent<Vendor>();
                    if(vendorAsVendor != null)
                    {
                        vendorAsVendor.Money += cost;
                    }
                }

                // rest stuffs
                Resting.Rest(RestMode.Inn, MovieType.None);

                // After the standard rest effect is applied, attempt to apply a special bonus from the inn room.
                if(!DataObject.IsNullOrEmpty(room.RestBonus))
                {
                    // Null members and members without CharacterStats are skipped.
                    foreach(PartyMember partyMember in SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers())
                    {
                        if(partyMember != null)
                        {
                            CharacterStats characterStats = partyMember.GetComponent<CharacterStats>();
                            if(characterStats != null)
                            {
                                // ClearInnBonuses runs before the new effect is added, so the
                                // clearing cannot remove the bonus just granted.
                                characterStats.ClearInnBonuses();
                                characterStats.StatusEffectManager.AddNewEffect(room.RestBonus);
                            }
                        }
                    }
                }
            }
        }
    }
}
