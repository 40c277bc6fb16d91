/*
 * Renders one enchantment entry into a TextMeshPro label and marks it as existing, about to be
 * added, or about to be removed. The two object overloads resolve a display name and an effects
 * string, from item mod game data or from a live item mod, and pass them to the string overload.
 * That overload picks a prefix and a color by status, wraps the name in italic tags, joins the
 * effects through a string-table format when there are any, and writes the final text to the
 * label.
 */
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIEnchantingItemEnchantment : MonoBehaviour
    {
        public TextMeshPro LblName;
        public Color DefaultColor = Color.black;
        [Tooltip("The color to use for mods that will be removed.")]
        public Color RemoveColor = Color.red;
        /// <summary>
        /// The status picks the prefix and color used by LoadEnchantment.
        /// </summary>
        public enum ItemModStatus
        {
            Existing,
            WillAdd,
            WillRemove,
        }

        public void LoadEnchantment(Game.GameData.ItemModGameData mod, ItemModStatus status)
        {
            LoadEnchantment(IDisplayNameUtilities.GetName(mod), mod.GetStatBlockHelper(null, null), status);
        }

        public void LoadEnchantment(ItemMod mod, ItemModStatus status)
        {
            LoadEnchantment(IDisplayNameUtilities.GetName(mod), mod.GetEffects(), status);
        }

        public void LoadEnchantment(string name, string effects, ItemModStatus status)
        {
            string value;
            switch (status)
            {
                case ItemModStatus.Existing:
                    // Each prefix is followed by a 2.5 em tab tag and a {0} placeholder, which the
                    // formatted name fills at the end.
                    value = '•' + TextTagging.CreateEmTabTag(2.5f) + "{0}";
                    LblName.color = DefaultColor;
                    break;
                case ItemModStatus.WillAdd:
                    value = "+" + TextTagging.CreateEmTabTag(2.5f) + "{0}";
                    LblName.color = DefaultColor;
                    break;
                case ItemModStatus.WillRemove:
                    // Mods that will be removed are also wrapped in strikethrough tags and drawn
                    // in RemoveColor instead of DefaultColor.
                    value = "<s>-" + TextTagging.CreateEmTabTag(2.5f) + "{0}</s>";
                    LblName.color = RemoveColor;
                    break;
                default:
                    // A status outside the three enum values throws before the label is touched.
                    throw new System.ArgumentOutOfRangeException("status");
            }

            string enchantmentName = "<i><xg>" + name + "</xg></i>";
            // With null or empty effects the label shows only the tagged name.
            if (!string.IsNullOrEmpty(effects))
            {
                enchantmentName = GuiStringTable.Format(2586, enchantmentName, effects);
            }
            LblName.text = Onyx.StringUtility.Format(value, enchantmentName);
        }
    }
}
