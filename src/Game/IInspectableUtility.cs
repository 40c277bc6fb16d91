/*
 * Builds short description text for inspectable items and characters: one line per non-zero
 * attribute with an icon, one line per non-zero skill, and flavor text with player tokens filled
 * in and numbers obscured.
 */
using System;
using System.Text;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public static class IInspectableUtility
    {
        /// <summary>
        /// Output order is fixed: might, constitution, dexterity, perception, intellect, resolve.
        /// Each attribute uses its own string-table entry and a black sprite icon.
        /// </summary>
        public static string GenerateStatBlock(int might, int constitution, int dexterity, int perception,
            int intellect, int resolve)
        {
            StringBuilder statBlock = new StringBuilder();
            TextTagging.CreateSpriteTag("attribute_dexterity");

            if (might != 0)
            {
                statBlock.AppendLine(GuiStringTable.Format(1156, TextUtils.NumberBonus(might)) + " " +
                                     TextTagging.CreateSpriteTag("attribute_might", Color.black));
            }

            if (constitution != 0)
            {
                statBlock.AppendLine(GuiStringTable.Format(1198, TextUtils.NumberBonus(constitution)) + " " +
                                     TextTagging.CreateSpriteTag("attribute_constitution", Color.black));
            }

            if (dexterity != 0)
            {
                statBlock.AppendLine(GuiStringTable.Format(1157, TextUtils.NumberBonus(dexterity)) + " " +
                                     TextTagging.CreateSpriteTag("attribute_dexterity", Color.black));
            }

            if (perception != 0)
            {
                statBlock.AppendLine(GuiStringTable.Format(1199, TextUtils.NumberBonus(perception)) + " " +
                                     TextTagging.CreateSpriteTag("attribute_perception", Color.black));
            }

            if (intellect != 0)
            {
                statBlock.AppendLine(GuiStringTable.Format(1158, TextUtils.NumberBonus(intellect)) + " " +
                                     TextTagging.CreateSpriteTag("attribute_intellect", Color.black));
            }

            if (resolve != 0)
            {
                statBlock.AppendLine(GuiStringTable.Format(1155, TextUtils.NumberBonus(resolve)) + " " +
                                     TextTagging.CreateSpriteTag("attribute_resolve", Color.black));
            }

            // TrimEnd drops the newline left by the last AppendLine. If every attribute is zero,
            // the result is an empty string.
            return statBlock.ToString().TrimEnd();
        }

        /// <summary>
        /// skillList must not be null. Skills with a zero value are left out, so an array of zero
        /// values gives an empty string.
        /// </summary>
        public static string GenerateSkillBlock(SkillValue[] skillList, bool isMulticlassed = false)
        {
            StringBuilder skillBlock = new StringBuilder();

            for (int i = 0; i < skillList.Length; i++)
            {
                if (skillList[i].Value 
                    != 0)
                {
                    // Halving uses integer division, which truncates toward zero: 3 gives 1 and -3
                    // gives -1.
                    skillBlock.AppendGuiFormatLine(3742, TextUtils.NumberBonus(isMulticlassed 
                        ? skillList[i].Value / 2 
                        : skillList[i].Value), skillList[i].Skill.GetDisplayName());
                }
            }

            return skillBlock.ToString().TrimEnd();
        }

        public static string GetFlavorTextObfuscated(this IInspectable inspectable)
        {
            return TextUtils.ObfuscateNumbers(Conversation.ReplacePlayerTokens(inspectable.GetFlavorText()));
        }
    }
}
