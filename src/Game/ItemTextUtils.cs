/*
 * Produces item text for display: string lookups in the Items table, names and descriptions, and
 * the item-acquired message. That message is built by wrapping a link to the item in successive
 * GUI format strings, each step taking the previous result.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game
{
	public class ItemTextUtils : MonoBehaviour
	{
		/// <summary>
		/// Gets the text associated with a specified string ID from the Items StringTable.
		/// </summary>
		/// <param name="stringId">The ID of the string within the Items StringTable.</param>
		/// <returns>The text associated with the specified string ID.</returns>
		public static string GetText(int stringId)
		{
			return StringTableManager.GetText(StringTableType.Items, stringId);
		}
		
		/// <summary>
		/// Gets the name of the specified item type data.
		/// </summary>
		/// <param name="data">The item data.</param>
		/// <returns>The title presented to the player for this item.</returns>
		public static string GetName(ItemGameData data)
		{
			// Names come from the shared display-name helper rather than from GetText.
			return IDisplayNameUtilities.GetName(data);
		}
		
		/// <summary>
		///  Gets the description of the specified item type data.
		/// </summary>
		///  /// <param name="data">The item type data.</param>
		/// <returns>The description of the item presented to the player.</returns>
		public static string GetDescription(ItemGameData data)
		{
			return data.GetDescriptionText();
		}

        public static string GetItemAcquiredMessage(ItemGameData itemType, OnyxInt quantity, string destination, bool stashed) 
        {
            const int k_itemMessageStartIndex = 297;
            const int k_itemMessageStartWithQuantityIndex = 1625;
            
            // id already have a link going on for this, so we'll just piggyback off of that for this.
            string itemName = TextTagging.CreateLinkText(TextTagging.LinkProtocol.GameData, itemType.ID.ToString(), GetName(itemType));
                                                                            
            // The name was first wrapped as an ID link so it stays linkable through every later
            // FormatWithLinks step; a quantity other than one then wraps it in the quantity
            // format, so the count sits inside whichever outer format follows.
            if (quantity != 1)
            {
                itemName = GuiStringTable.FormatWithLinks(k_itemMessageStartWithQuantityIndex, quantity.ToStringObfuscate(), itemName);
            }

            // Crew members take a gender-based format from their prefab's stats, and in that case
            // any destination is ignored.
            var crewMember = itemType as ShipCrewMemberData;
            if (crewMember != null)
            {
                var prefab = crewMember.GetPrefab();
                var crewMemberGender = CharacterStatsUtility.GetGender(prefab);
                itemName = GuiStringTable.FormatWithLinks(3822, crewMemberGender, itemName);
            }
            else if (!string.IsNullOrEmpty(destination))
            {
            	// A non-empty destination selects the format that takes both the name and the
            	// destination.
            	itemName = GuiStringTable.FormatWithLinks(299, itemName, destination);
            }
            else
            {
            	itemName = GuiStringTable.FormatWithLinks(k_itemMessageStartIndex, itemName);
            }
                        
            // The stashed note is appended after a space, outside all the formats.
            if (stashed)
            {
                itemName = itemName + " " + GuiStringTable.GetText(1327);
            }
                      
            return itemName;
        }
	}
}
