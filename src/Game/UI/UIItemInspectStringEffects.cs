/*
 * Shows one row per distinct effect description for an inspected item, with every effect name that
 * produces that description merged into the same row. Load first resets the clone count to zero.
 * It then builds each effect list's text through UIItemInspectStringEffect.GetEffectsString, using
 * the consumable's attack when there is one. A dictionary keyed by that text decides whether to
 * add a name to an existing row or to activate a new clone.
 */
using System.Collections.Generic;
using Game.GameData;

namespace Game.UI
{
	/// <summary>
    /// A populator that creates one <i>uiItemInspectStringEffectClone</i> with a
    /// bunch of effect names concatenated together, and runs each list of effects through a function to build their
    /// descriptions concatenated together.
    /// </summary>
    public class UIItemInspectStringEffects : UIPopulator
    {
        public bool Load(IInspectable inspectionObject, CharacterStats characterStats, StringEffects stringEffects)
        {
            // Starts from zero clones so rows from an earlier inspection are not kept alongside
            // the new ones.
            Populate(0);

            Consumable consumable = inspectionObject as Consumable;
            AttackBase attack = null;
            // The attack is passed only when the item is a consumable whose ability has an attack;
            // every other case passes null.
            if (consumable != null && consumable.Ability != null && consumable.Ability.Attack != null)
            {
                attack = consumable.Ability.Attack;
            }

            Dictionary<string, UIItemInspectStringEffect> cumulativeEffects = new Dictionary<string, UIItemInspectStringEffect>();
            foreach (KeyValuePair<string, List<StringEffect>> stringEffect in stringEffects.Effects)
            {
                string cumulativeEffectsString = UIItemInspectStringEffect.GetEffectsString(characterStats, attack, stringEffect.Value, null);
                UIItemInspectStringEffect comp;
                // Example: if the "Fire" and "Frost" lists both build the same text, one row shows
                // both names over that single description.
                if (cumulativeEffects.TryGetValue(cumulativeEffectsString, out comp))
                {
                    comp.AddName(stringEffect.Key);
                }
                else
                {
                    comp = ActivateClone<UIItemInspectStringEffect>();
                    comp.SetName(stringEffect.Key);
                    comp.SetText(cumulativeEffectsString);
                    cumulativeEffects[cumulativeEffectsString] = comp;
                }
            }

            // True only when at least one row was created, so an item without string effects
            // reports false.
            return ActiveChildCount > 0;
        }

        public void Clear()
        {
            Populate(0);
        }
    }
}
