/*
 * Fills the labels of a party class button from a character progression table. A single class
 * shows its localized name, followed by a "required" list of subclasses when the table has any. A
 * second class switches to a combined title that is built from a hybrid adjective and both class
 * names. The gender selects the localized form of each name.
 */
using StaticString = Game.GuiStrings;
using Onyx;

using UnityEngine;
using TMPro;
using Game.GameData;

namespace Game.UI
{
    public class UIPartyClassSelectionButton : OnyxBehavior
    {
        public TextMeshPro ClassLabel;
        public TextMeshPro SubclassLabel;
        public UIMultiSpriteImageButton Button;

        public void SetClassLables(CharacterProgressionTableGameData characterTable, Gender gender)
        {
            CharacterClassGameData defaultClass = characterTable.DefaultClass;
            CharacterClassGameData secondClass = characterTable.MultiClass;

            // Cleared first so that the two-class branch and a table without subclasses both leave
            // this label blank.
            SubclassLabel.text = string.Empty;

            if (DataObject.IsNullOrEmpty(secondClass))
            {
                ClassLabel.text = StringTableManager.GetText(StringTableType.Gui, defaultClass.DisplayName, gender);

                if (characterTable.Subclasses.Count > 0)
                {
                    string subTemp = string.Empty;

                    foreach (CharacterSubClassGameData subClass in characterTable.Subclasses)
                    {
                        // The first name goes in bare, and each later one is formatted with the
                        // list separator, so two subclasses give the first name followed by the
                        // separator-formatted second.
                        if (string.IsNullOrEmpty(subTemp))
                        {
                            subTemp += subClass.GetDisplayName(gender);
                        }
                        else
                        {
                            subTemp += GuiStringTable.Format(StaticString.ListSeperator, subClass.GetDisplayName(gender));
                        }
                    }

                    SubclassLabel.text = GuiStringTable.Format(StaticString.Character_Limited, GuiStringTable.GetText(StaticString.Kw_Required), subTemp);
                }
            }
            else
            {
                string hybridClassAdjective = StringTableManager.GetText(StringTableType.Gui, CharacterProgressionGameData.Instance.GetHybridClassTitleID(defaultClass, secondClass), gender);
                // Unlike the adjective, both class names here are fetched without the gender
                // argument.
                string hybridClassNoun = GuiStringTable.Format(StaticString.CombinedClassTitle, GuiStringTable.Format(StaticString.UseTwoNouns, defaultClass.GetDisplayName(), secondClass.GetDisplayName()));

                ClassLabel.text = hybridClassAdjective + " " + hybridClassNoun;
            }
        }
    }
}
