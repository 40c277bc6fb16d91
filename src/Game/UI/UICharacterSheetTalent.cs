/*
 * One talent row. SetTalent stores the talent and its owner and shows the talent's name; SetNone
 * clears both and shows a fixed GUI text. A click opens the item inspector for the stored talent
 * and owner, and Height reports the label's measured height.
 */
namespace Game.UI
{
    using Game.GameData;
    using TMPro;
    using UnityEngine;

    public class UICharacterSheetTalent : MonoBehaviour
    {
        public TextMeshPro Label;
        private GenericTalentGameData m_Talent;
        private GameObject m_Owner;

        private void OnClick()
        {
            UIItemInspectManager.Examine(m_Talent, this.m_Owner, false);
        }

        public void SetTalent(GenericTalentGameData talent, GameObject owner)
        {
            this.m_Talent = talent;
            this.m_Owner = owner;
            this.Label.text = IDisplayNameUtilities.GetName(this.m_Talent);
        }

        public void SetNone()
        {
            this.m_Talent = null;
            this.m_Owner = null;
            this.Label.text = GuiStringTable.GetText(0x157);
        }

        public float Height
        {
            get
            {
                return this.Label.GetSize().y;
            }
        }
    }
}
