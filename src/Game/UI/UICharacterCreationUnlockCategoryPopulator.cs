/*
 * Lists abilities from a class progression table as clones of a UIPopulator template. Abilities
 * are filtered by category, unlock style, power level and passivity, and by whether the character
 * already has them or can take them. Table and category come from serialized forced values or from
 * Load, which stores them and calls ReloadCharacter. The character comes from a parent instance
 * selector or, failing that, a parent creation selector. The list is rebuilt only when Load just
 * ran or the table differs from the one last shown, and the object hides itself when no ability
 * passes the filters.
 */
using System;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Populates for each available ability in a specified unlock category.
    /// </summary>
    [ClassTooltip("Populates for each available ability in a specified unlock category.")]
    [RequireComponent(typeof(UIPopulator))]
    public class UICharacterCreationUnlockCategoryPopulator : UIParentCharacterSelectorListener
    {
        public enum Style
        {
            /// <summary>
            /// Only lists the abilities which we don't have yet and which are not unavailable.
            /// </summary>
            Available = 0,
            /// <summary>
            /// Only lists the abilities which we've already got.
            /// </summary>
            AlreadyHas,
            /// <summary>
            /// Only lists the abilities which aren't available yet.
            /// </summary>
            Unavailable,
            /// <summary>
            /// Lists all abilities.
            /// </summary>
            All
        }

        /// <summary>
        /// When not None, overrides the category passed to Load.
        /// </summary>
        [SerializeField]
        private ProgressionCategoryFlag m_forcedCategory;

        [SerializeField]
        private TextMeshPro m_titleLabel;

        [SerializeField]
        private bool m_excludePassiveAbilities;

        [SerializeField]
        private Style m_style = Style.AlreadyHas;

        [SerializeField]
        private UIPopulator m_populator;

        [SerializeField]
        private UICharacterCreationAbilitySelectionCounter m_selectionCounter;

        /// <summary>
        /// When set, Load throws and this table is always used.
        /// </summary>
        [SerializeField]
        private ClassProgressionTableGameDataReference m_forcedTable = new ClassProgressionTableGameDataReference();

        #region Model

        private ClassProgressionTableGameData m_loadedTable;
        private ProgressionCategoryFlag m_loadedCategory;
        private ProgressionUnlockStyle m_loadedUnlockStyle = ProgressionUnlockStyle.Unlock;
        private int m_loadedPowerLevel;

        /// <summary>
        /// Set by Load so the next ReloadCharacter repopulates even when the same table is passed
        /// again, for example with a different category.
        /// </summary>
        private bool m_progressionTableChanged;

        /// <summary>
        /// Table last shown; starting empty makes the first ReloadCharacter always repopulate.
        /// </summary>
        private ClassProgressionTableGameData m_previousTable = ClassProgressionTableGameData.Empty;

        private ClassProgressionTableGameData ProgressionTable
        {
            get
            {
                if (!DataReference.IsNullOrEmpty(m_forcedTable))
                {
                    return m_forcedTable.Data;
                }
                return m_loadedTable;
            }
        }

        private ProgressionCategoryFlag Category
        {
            get
            {
                if (m_forcedCategory != ProgressionCategoryFlag.None)
                {
                    return m_forcedCategory;
                }
                return m_loadedCategory;
            }
        }
        #endregion

        /// <summary>
        /// Sets up the populator.
        /// </summary>
        /// <param name="table">The table we're looking for abilities in.</param>
        /// <param name="category">The category of ability we're looking for.</param>
        public void Load(ClassProgressionTableGameData table, ProgressionCategoryFlag category,
            ProgressionUnlockStyle unlockStyle = ProgressionUnlockStyle.Unlock, int powerLevel = 0)
        {
            if (!DataReference.IsNullOrEmpty(m_forcedTable))
            {
                throw new InvalidOperationException("Can't set table when a Forced Table is provided.");
            }

            if (m_titleLabel)
            {
                m_titleLabel.text = table.GetCategoryName(category);

                if (unlockStyle == ProgressionUnlockStyle.IncreaseModifiers)
                {
                    // Modifier-increase unlocks get an extra suffix on the title, built from the
                    // string table.
                    m_titleLabel.text += GuiStringTable.Format(1731, GuiStringTable.GetText(2936));
                }
            }

            m_loadedTable = table;
            m_progressionTableChanged = true;
            m_loadedCategory = category;
            m_loadedUnlockStyle = unlockStyle;
            m_loadedPowerLevel = powerLevel;

            if (m_selectionCounter)
            {
                m_selectionCounter.AbilityCategory = category;
            }

            // Reloads right away so the new settings are shown.
            ReloadCharacter();
        }

        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();

            // Repopulates when Load just ran, when nothing has been shown yet, or when the table
            // resolved now differs from the last one; a character change with the same table keeps
            // the existing clones.
            if (m_progressionTableChanged || DataObject.IsNullOrEmpty(m_previousTable) || !m_previousTable.Equals(ProgressionTable))
            {
                RepopulateAbilities();
                m_previousTable = ProgressionTable;
            }
        }

        private void RepopulateAbilities()
        {
            if (m_populator == null)
            {
                UIDebug.LogOnScreenWarning("No UIPopulator attached to UICharacterCreationUnlockCategoryPopulator '" + name + "'.", this, UIDebug.Department.Programming, 10.0f);
                return;
            }

            m_populator.ClearClones();

            foreach (UnlockableAbility ability in ProgressionTable.GetAbilities())
            {
                if (ability.Category != Category || ability.UnlockStyle != m_loadedUnlockStyle)
                {
                    continue;
                }

                // A power level of 0 turns this cap off; with 3, an ability needing 4 is skipped
                // and one needing 3 is kept.
                if (m_loadedPowerLevel > 0 && ability.Prerequisites.PowerLevelRequirement.MinimumPowerLevel > m_loadedPowerLevel)
                {
                    continue;
                }

                if (m_excludePassiveAbilities)
                {
                    // Only GenericAbilityGameData can be recognised as passive here; other ability
                    // types are always kept.
                    GenericAbilityGameData genericAbility = ability.AddAbility as GenericAbilityGameData;

                    if (genericAbility != null && genericAbility.IsPassive)
                    {
                        continue;
                    }
                }

                bool hasAbility = false;
                // Requirements are checked against the parent selector's character; GetCoreData
                // throws when neither parent supplies one.
                bool isUnavailable = !ability.RequirementsMet(GetCoreData());
                // The instance selector takes precedence when both parents have a character.
                if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
                {
                    hasAbility = BaseProgressionTableGameData.CharacterHasAbility(ability.AddAbility, ParentInstanceSelector.SelectedObject);
                }
                else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
                {
                    // For a character still being created, ownership is a lookup in its known
                    // unlockables.
                    hasAbility = ParentCreationSelector.SelectedObject.CoreData.KnownUnlockables.Contains(ability.AddAbility);
                }

                // Style.All matches none of these branches, so every ability that passed the
                // earlier filters is listed.
                if (m_style == Style.AlreadyHas)
                {
                    if (!hasAbility)
                    {
                        continue;
                    }
                }
                else if (m_style == Style.Unavailable)
                {
                    if (!isUnavailable)
                    {
                        continue;
                    }
                }
                else if (m_style == Style.Available)
                {
                    if (hasAbility || isUnavailable)
                    {
                        continue;
                    }
                }

                ISelectAnObjectMutable<UnlockableAbility> selector = m_populator.ActivateClone<ISelectAnObjectMutable<UnlockableAbility>>();

                // When the clone exposes no such selector, no ability is assigned to it.
                if (selector != null)
                {
                    selector.SelectedObject = ability;
                }
            }

            // Runs after the clones are built, so the object hides only when no ability passed the
            // filters.
            gameObject.SetActive(m_populator.ActiveChildCount > 0);

            // Cleared only after a full repopulation; the early return for a missing populator
            // leaves it set.
            m_progressionTableChanged = false;
        }

        private CharacterStats.CoreData GetCoreData()
        {
            if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
            {
                // An in-game character supplies a copy of its core data, while a creation
                // character's core data is returned directly.
                return ParentInstanceSelector.SelectedObject.GetCopyOfCoreData();
            }
            else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
            {
                return ParentCreationSelector.SelectedObject.CoreData;
            }

            throw new NullReferenceException("No ISelectAnObject<CharacterStats> or ISelectAnObject<UICharacterCreationManager.Character> found above " + nameof(UICharacterCreationUnlockCategoryPopulator) + " " + name);
        }
    }
}
