/*
 * Lists a character's status effects on the character sheet, followed by proc effects from
 * equipped items, using pooled clone rows. On each selection change it clears the pool, then
 * activates clones through one running index, so rows from both sources are packed without gaps.
 * If neither source produced a row, a single row with a fixed GUI text is shown instead. A null
 * character, or one without a status effect manager, leaves the list empty.
 */
namespace Game.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using Game.GameData;

    public class UICharacterSheetStatusEffects : UIParentSelectorListenerPopulator<CharacterStats>
    {
        protected override void NotifySelectionChanged(CharacterStats stats)
        {
            // The pool is reset before any rows are activated by index.
            base.Populate(0);
            if ((stats != null) && (stats.StatusEffectManager != null))
            {
                IList<StatusEffectBundle> statusEffectBundles = stats.StatusEffectManager.StatusEffectBundles;
                int cloneIndex = 0;
                int index = 0;
                int count = statusEffectBundles.Count;
                while (index < count)
                {
                    string text = StatusEffectTextUtility.ListToString(new StatusEffectListFormatProvider(StatusEffectFormatMode.CharacterSheet, statusEffectBundles[index].Origin), statusEffectBundles[index].StatusEffects);
                    // A bundle whose formatted text is empty gets no row and does not advance
                    // cloneIndex.
                    if (!string.IsNullOrEmpty(text))
                    {
                        UICharacterSheetStatusEffect component = base.ActivateClone(cloneIndex++).GetComponent<UICharacterSheetStatusEffect>();
                        component.Set(statusEffectBundles[index].GetName(Gender.Neuter, false), text);
                    }
                    index++;
                }
                Equipment equipment = stats.GetComponent<Equipment>();
                if (equipment != null)
                {
                    foreach (Equippable equippable in equipment)
                    {
                        string effectString = string.Empty;
                        // Starting from an empty string, each mod's proc text is joined on with a
                        // comma separator, giving at most one row per item.
                        foreach (ItemMod mod in equippable)
                        {
                            string procEffectString = mod.GetProcEffectString();
                            effectString = TextUtils.Join(GuiStringTable.Comma(), effectString, procEffectString);
                        }
                        if (!string.IsNullOrEmpty(effectString))
                        {
                            UICharacterSheetStatusEffect effect2 = base.ActivateClone(cloneIndex++).GetComponent<UICharacterSheetStatusEffect>();
                            effect2.Set(equippable.GetName(), effectString);
                        }
                    }
                }
                // When nothing produced a row, clone 0 is reused as a placeholder: it is
                // explicitly activated, named None and given a fixed GUI text.
                if (cloneIndex == 0)
                {
                    UICharacterSheetStatusEffect effect3 = base.ActivateClone(cloneIndex).GetComponent<UICharacterSheetStatusEffect>();
                    effect3.gameObject.SetActive(true);
                    effect3.name = "None";
                    effect3.Label.text = GuiStringTable.GetText(0x157);
                    cloneIndex++;
                }
            }
        }
    }
}
