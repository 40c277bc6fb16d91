/*
 * One status effect row: Set names the GameObject after the effect and writes the name in bold
 * tags, followed by a colon and the text.
 */
namespace Game.UI
{
    using TMPro;
    using UnityEngine;

    public class UICharacterSheetStatusEffect : MonoBehaviour
    {
        public TextMeshPro Label;

        public void Set(string name, string text)
        {
            base.name = name;
            this.Label.text = "<b><xg>" + name + "</b></xg>: " + text;
        }
    }
}
