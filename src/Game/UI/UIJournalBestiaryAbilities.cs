/*
 * Lists a bestiary entry's abilities, immunities, resistances or weaknesses as icon-and-label
 * clones, chosen by Include. It reloads whenever the journal manager's bestiary selection changes
 * and once at start for the current selection. Clones are made only when Include is one of the
 * four allowed kinds and the bestiary manager lets the stat be seen; otherwise the list is
 * emptied. An optional label shows one text when the stat is hidden and another when it is
 * visible.
 */
using UnityEngine;
using Game.GameData;
using System.Collections.Generic;
using TMPro;

namespace Game.UI
{
	/// <summary>
    /// A populator that creates <c>UIJournalBestiaryAbility</c> components.
    /// They correspond to the available abilities.
    /// </summary>
    public class UIJournalBestiaryAbilities : UIPopulator
    {
        /// <summary>
        /// Which stat types to include in the valuation. Must be <c>IndexableStat.Abilities</c>, 
        /// <c>IndexableStat.Immunities</c>, <c>IndexableStat.Resistances</c>, or <c>IndexableStat.Weaknesses</c>.
        /// </summary>
        [Tooltip("Must be Abilities, Immunities, Resistances, or Weaknesses.")]
        public IndexableStat Include;
        /// <summary>
        /// (Optional) A label that shows whether the stat is unrecognizable or has no entries.
        /// </summary>
        [SerializeField, Tooltip("(Optional) An object to enable if there are no active children.")]
        private TextMeshPro m_emptyLabel;

        /// <summary>
        /// Any other IndexableStat value always leaves the list empty, whatever the entry is.
        /// </summary>
        public bool Exclusive => Include == IndexableStat.Abilities || Include == IndexableStat.Immunities ||
                                 Include == IndexableStat.Resistances || Include == IndexableStat.Weaknesses;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // Subscribed in Awake and removed in Destroy, so reloads follow the selection for the
            // object's whole life.
            UISingletonHudWindow<UIJournalManager>.Instance.OnBestiarySelectionChanged += Reload;
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            // The event fires only on change, so this call shows the selection that existed before
            // this object started.
            Reload(UISingletonHudWindow<UIJournalManager>.Instance.CyclopediaCurrentBestiary);
        }

        protected override void OnyxDestroy()
        {
            // Skips unsubscribing when the manager is already gone or null during teardown.
            if (UISingletonHudWindow<UIJournalManager>.Instance)
            {
                UISingletonHudWindow<UIJournalManager>.Instance.OnBestiarySelectionChanged -= Reload;
            }
            base.OnyxDestroy();
        }

        /// <summary>
        /// Evaluates the bestiary information, and populates itself based on that information
        /// </summary>
        public void Reload(BestiaryEntryGameData reference)
        {
            // Visibility is checked even when Include is not allowed, because the label depends
            // only on this value.
            bool seen = BestiaryManager.Instance.CanSeeStat(reference, Include);
            if (Exclusive && seen)
            {
                List<ProgressionUnlockableGameData> abilities = reference.GetEntryAbilities(Exclusive, Include);
                // Populate sets the clone count first, so m_clones has an entry for each ability
                // index.
                Populate(abilities.Count);
                for (int i = 0; i < abilities.Count; i++)
                {
                    InitClone(m_clones[i], abilities[i]);
                }
            }
            else
            {
                Populate(0);
            }
            if (m_emptyLabel != null)
            {
                // The label text is set in every case, including when clones were created; it is
                // not hidden here.
                m_emptyLabel.text = !seen
                    ? GuiStringTable.GetText(301)
                    : GuiStringTable.GetText(GuiStrings.GuiNone);
            }
        }

        /// <summary>
        /// Fills one clone from the data: a generic ability takes precedence over a phrase, and
        /// data of neither type, or a clone without the component, is left unchanged.
        /// </summary>
        private void InitClone(GameObject clone, ProgressionUnlockableGameData data)
        {
            UIJournalBestiaryAbility jAb = clone.GetComponent<UIJournalBestiaryAbility>();
            // Attempt to cast both as appropriate types and assign them
            GenericAbilityGameData gAbility = data as GenericAbilityGameData;
            PhraseGameData phrase = data as PhraseGameData;
            if (jAb)
            {
                if (gAbility != null)
                {
                    jAb.AbilityData = gAbility;
                    SpriteKey key = gAbility.GetSpriteIcon();
                    // Copies the icon's sprite data onto the clone's own sprite rather than
                    // replacing the sprite.
                    key.CopyDataToSprite(jAb.Sprite);
                    jAb.Label.text = gAbility.GetDisplayName();
                }
                else if (phrase != null)
                {
                    jAb.PhraseData = phrase;
                    SpriteKey key = phrase.GetSpriteIcon();
                    key.CopyDataToSprite(jAb.Sprite);
                    jAb.Label.text = phrase.GetDisplayName();
                }
            }
        }
    }
}
