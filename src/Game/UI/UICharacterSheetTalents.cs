/*
 * Lists talents on the character sheet for the selected character and, if it has one, its animal
 * companion, using pooled clone rows. The counter c is passed by reference, so the companion's
 * rows continue after the character's rows. If c is still zero at the end, one row shows the none
 * text.
 */
namespace Game.UI
{
    using UnityEngine;

    public class UICharacterSheetTalents : UIParentSelectorListenerPopulator<CharacterStats>
    {
        private void LoadTalentsFrom(CharacterStats stats, ref int c)
        {
            if (stats != null)
            {
                // Each talent takes the next clone and is tied to its own stats' GameObject as
                // owner, so a companion's talents are owned by the companion.
                for (int i = 0; i < stats.Talents.Count; i++)
                {
                    UICharacterSheetTalent component = this.ActivateClone(c++).GetComponent<UICharacterSheetTalent>();
                    component.SetTalent(stats.Talents[i], stats.gameObject);
                }
            }
        }

        protected override void NotifySelectionChanged(CharacterStats stats)
        {
            base.Populate(0);
            int c = 0;
            this.LoadTalentsFrom(stats, ref c);
            GameObject animalCompanion = (stats == null) ? null : GameUtilities.FindAnimalCompanion(stats.gameObject);
            // This uses Unity's object-to-bool conversion, so a destroyed or missing companion is
            // skipped.
            if (animalCompanion)
            {
                this.LoadTalentsFrom(animalCompanion.GetComponent<CharacterStats>(), ref c);
            }
            if (c == 0)
            {
                UICharacterSheetTalent component = this.ActivateClone(c++).GetComponent<UICharacterSheetTalent>();
                component.SetNone();
            }
        }
    }
}
