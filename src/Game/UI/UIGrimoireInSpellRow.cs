/*
 * Shows one spell level of the selected item's grimoire as a fixed set of spell slots. Awake
 * creates the slots once, and the SpellLevel setter stores the level, refills the slots from the
 * parent selection and sets the label. Each refill places the level's non-null spells in order,
 * then empties the rest.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIGrimoireInSpellRow : UIParentSelectorListenerPopulator<Item>
    {
        [SerializeField] private TMP_Text m_levelLabel = null;

        public int SpellLevel
        {
            get { return m_spellLevel; }
            set
            {
                m_spellLevel = value;
                // The refill runs here, so changing the level updates the slots at once, even if
                // the selection stays the same.
                NotifySelectionChanged(ParentSelector.SelectedObject);
                m_levelLabel.text = RomanNumeral.Convert(m_spellLevel);
            }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // The slot count is fixed here, and ActiveChildCount later caps how many spells show.
            Populate(GameData.GlobalGameSettingsGameData.Instance.GrimoireMaxSpellsPerLevel);
        }

        protected override void NotifySelectionChanged(Item selection)
        {
            base.NotifySelectionChanged(selection);
            int childIndex = 0;
            Grimoire grimoire = (selection as Equippable)?.Grimoire;
            // Level 0, the default until the setter runs, or an item without a grimoire fills no
            // slots, and the loop below empties them all.
            if (grimoire != null && SpellLevel > 0)
            {
                foreach (GameData.GenericAbilityGameData spell in grimoire.GetSpellsInLevel(SpellLevel))
                {
                    if (spell == null)
                    {
                        continue;
                    }
                    // With 3 slots and 4 spells, the fourth logs a warning and is dropped.
                    if (childIndex >= ActiveChildCount)
                    {
                        Debug.LogWarning("Grimoire has too many spells for UI (" + grimoire.AttachedItem.GetDebugName() + " level " + SpellLevel + ")");
                        break;
                    }
                    ActivateClone<UIGrimoireSpell>(childIndex).SelectedObject = spell;
                    childIndex++;
                }
            }
            // With 2 spells and 4 slots, slots 2 and 3 are set to null.
            while (childIndex < ActiveChildCount)
            {
                ActivateClone<UIGrimoireSpell>(childIndex).SelectedObject = null;
                childIndex++;
            }
        }

        private int m_spellLevel = 0;
    }
}
