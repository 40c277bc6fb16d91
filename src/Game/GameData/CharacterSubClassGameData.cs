/*
 * Wraps one character subclass record and reads its fields through an attached
 * CharacterSubClassComponent, which AssignComponentLinks must link before any forwarding accessor
 * is used. It also decides which subclasses may not be taken together. A pair is blocked if either
 * one lists the other in IncompatibleWith. A priest and paladin pair is also blocked when the
 * paladin order's dispositions clash with the priest deity's, as judged by
 * DispositionsAreCompatible. The remaining methods supply tooltip, inspect-window and stat-check
 * text, mostly from the summary and description strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class CharacterSubClassGameData : GameDataObject, IInspectable, IAbilityTooltipContent, IStatCheckDisplayName, IDisplayName, IIcon
    {
        /// <summary>
        /// Lazily built shared placeholder, created once and set up by InitEmptyGameDataObject,
        /// used where a real subclass record cannot be found.
        /// </summary>
        public static CharacterSubClassGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CharacterSubClassGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }
        public const string DataTypeID = "d69bc336-5696-4b7d-8f09-02df82cf9164";
        public const string BundleName = "characters";

        /// <summary>
        /// Null until AssignComponentLinks runs, so every generated accessor below throws a
        /// NullReferenceException if it is used before linking.
        /// </summary>
        public CharacterSubClassComponent CharacterSubClassComponent { get; private set; }

        //******
        // GENERATED Component Accessor Properties
        // You should not modify any of the following code, as it will get regenerated.
        //
        public int DisplayName { get { return CharacterSubClassComponent.DisplayName; } }
        public string GetDisplayName() { return CharacterSubClassComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return CharacterSubClassComponent.GetDisplayName(gender); }
        public int SummaryText { get { return CharacterSubClassComponent.SummaryText; } }
        public string GetSummaryText() { return CharacterSubClassComponent.GetSummaryText(); }
        public string GetSummaryText(Gender gender) { return CharacterSubClassComponent.GetSummaryText(gender); }
        public int DescriptionText { get { return CharacterSubClassComponent.DescriptionText; } }
        public string GetDescriptionText() { return CharacterSubClassComponent.GetDescriptionText(); }
        public string GetDescriptionText(Gender gender) { return CharacterSubClassComponent.GetDescriptionText(gender); }
        public int DescriptionTextTactical { get { return CharacterSubClassComponent.DescriptionTextTactical; } }
        public string GetDescriptionTextTactical() { return CharacterSubClassComponent.GetDescriptionTextTactical(); }
        public string GetDescriptionTextTactical(Gender gender) { return CharacterSubClassComponent.GetDescriptionTextTactical(gender); }
        public CharacterClassGameData ForClass { get { return CharacterSubClassComponent.ForClass; } }
        public Guid ForClassID { get { return CharacterSubClassComponent.ForClassID; } }
        public bool HideInCharacterCreation { get { return CharacterSubClassComponent.HideInCharacterCreation; } }
        public int BonusFirstLevelProficiencies { get { return CharacterSubClassComponent.BonusFirstLevelProficiencies; } }
        public int MaximumProficiencies { get { return CharacterSubClassComponent.MaximumProficiencies; } }
        public List<CharacterSubClassGameData> IncompatibleWith { get { return CharacterSubClassComponent.IncompatibleWith; } }
        //
        // END: GENERATED Component Accessor Properties
        //******

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // A missing component is replaced by CharacterSubClassComponent.Empty, so once linking
            // is done the accessors never see null.
            CharacterSubClassComponent = GetComponent(typeof(CharacterSubClassComponent)) as CharacterSubClassComponent;
            if (CharacterSubClassComponent == null)
            {
                CharacterSubClassComponent = GameData.CharacterSubClassComponent.Empty;
            }
        }

        private static CharacterSubClassGameData s_empty = null;
        /// <summary>
        /// One list shared by every GetBannedSubclasses call. The method returns this same
        /// instance, so the next call clears and refills a list an earlier caller may still hold.
        /// </summary>
        private static List<CharacterSubClassGameData> s_banList = new List<CharacterSubClassGameData>();

        /// <summary>
        /// Collects every subclass that cannot be taken alongside subclass. It starts with the
        /// explicit IncompatibleWith entries. For priest and paladin subclasses it then adds each
        /// subclass whose disposition test fails. A subclass that is both listed and clashing
        /// appears twice, and a null argument throws at IncompatibleWith.
        /// </summary>
        public static List<CharacterSubClassGameData> GetBannedSubclasses(CharacterSubClassGameData subclass)
        {
            s_banList.Clear();

            // Add the subclasses that are marked in this subclass's banned list.
            s_banList.AddRange(subclass.IncompatibleWith);

            // Add any paladin/priest subclasses with opposite dispositions in their associated Paladin Oath and Deity data.
            PaladinSubClassGameData paladin = subclass as PaladinSubClassGameData;
            PriestSubClassGameData priest = subclass as PriestSubClassGameData;
            // For any other subclass type only the explicit list is returned.
            if (paladin != null || priest != null)  // Only do this for Paladin and Priest subclasses
            {
                ReadOnlyCollection<CharacterSubClassGameData> subclasses = CustomGameDataLookup.GetAllSubclasses();
                for (int i = 0; i < subclasses.Count; i++)
                {
                    // Both start as Empty. They are replaced only for a priest-versus-paladin
                    // pairing, so any other pairing, such as two priests, is tested against these
                    // Empty values.
                    DeityGameData deity = DeityGameData.Empty;
                    PaladinOrderGameData oath = PaladinOrderGameData.Empty;

                    if (priest != null && subclasses[i] is PaladinSubClassGameData)
                    {
                        oath = (subclasses[i] as PaladinSubClassGameData).PaladinOrder;
                        deity = (subclass as PriestSubClassGameData).Deity;
                    }
                    else if (paladin != null && subclasses[i] is PriestSubClassGameData)
                    {
                        oath = (subclass as PaladinSubClassGameData).PaladinOrder;
                        deity = (subclasses[i] as PriestSubClassGameData).Deity;
                    }
					
                    // A clash in either direction bans subclasses[i]. A subclass that pairs with
                    // itself or with its own kind is tested with the Empty values set above.
                    if (!DispositionsAreCompatible(oath, deity))
                    {
                        s_banList.Add(subclasses[i]);
                    }
                }
            }

            return s_banList;
        }

        /// <summary>
        /// Checks a single pair and gives the same answer whichever order the two arguments come
        /// in. Only one side needs to list the other in IncompatibleWith for the pair to be
        /// refused.
        /// </summary>
        public static bool SubclassesAreCompatible(CharacterSubClassGameData subclassA, CharacterSubClassGameData subclassB)
        {
            // Check for explicit banned list items
            if (subclassA.IncompatibleWith.Contains(subclassB) || subclassB.IncompatibleWith.Contains(subclassA))
            {
                return false;
            }

            // Check for conflicting dispositions on the Paladin Oath and Deity data.
            DeityGameData deity = DeityGameData.Empty;
            PaladinOrderGameData paladinOrder = PaladinOrderGameData.Empty;
            PaladinSubClassGameData paladinSubclassA = subclassA as PaladinSubClassGameData;
            PriestSubClassGameData priestSubclassA = subclassA as PriestSubClassGameData;
            PaladinSubClassGameData paladinSubclassB = subclassB as PaladinSubClassGameData;
            PriestSubClassGameData priestSubclassB = subclassB as PriestSubClassGameData;
            // The disposition test runs only when both sides are priest or paladin subclasses. For
            // two priests or two paladins, paladinOrder and deity stay Empty.
            if ((paladinSubclassA != null || priestSubclassA != null) && (paladinSubclassB != null || priestSubclassB != null))
            {
                if (priestSubclassA != null && paladinSubclassB != null)
                {
                    paladinOrder = paladinSubclassB.PaladinOrder;
                    deity = priestSubclassA.Deity;
                }
                else if (paladinSubclassA != null && priestSubclassB != null)
                {
                    paladinOrder = paladinSubclassA.PaladinOrder;
                    deity = priestSubclassB.Deity;
                }
				
                if (!DispositionsAreCompatible(paladinOrder, deity))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fails when the order's NegativeDispositions share an entry with the deity's
        /// PositiveDispositions, or the deity's NegativeDispositions share an entry with the
        /// order's PositiveDispositions. Example: order negatives {X}, deity positives {X, Y} gives
        /// the intersection {X}, so the result is false. Overlap between the two positive lists, or
        /// between the two negative lists, never blocks.
        /// </summary>
        private static bool DispositionsAreCompatible(PaladinOrderGameData paladinOrder, DeityGameData deity)
        {
            bool paladinOrderIsNegativeAndDeityIsPositive = paladinOrder.NegativeDispositions.Intersect(deity.PositiveDispositions).Any();
            bool paladinOrderIsPositiveAndDeityIsNegative = deity.NegativeDispositions.Intersect(paladinOrder.PositiveDispositions).Any();

            return !paladinOrderIsNegativeAndDeityIsPositive && !paladinOrderIsPositiveAndDeityIsNegative;
        }

        /// <summary>
        /// The owner and advancedMode arguments are ignored; the tooltip is always the summary
        /// text.
        /// </summary>
        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            return GetSummaryText();
        }

        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        /// <summary>
        /// A subclass has no icon of its own here and shows its parent class's sprite.
        /// </summary>
        public SpriteKey GetSpriteIcon()
        {
            return ForClass.GetSpriteIcon();
        }

        public string GetStatBlock(GameObject owner)
        {
            // Tactical text is used only when tactical mode is on and DescriptionTextTactical is
            // zero or more. A negative string id falls back to the normal description even in
            // tactical mode.
            return !TacticalModeManager.IsTacticalModeEnabled || DescriptionTextTactical < 0 ? GetDescriptionText() : GetDescriptionTextTactical();
        }

        public string GetTypeBlock()
        {
            return GuiStringTable.GetText(2907);
        }

        public string GetFlavorText()
        {
            return GetSummaryText();
        }

        /// <summary>
        /// Passes the effects through unchanged, so a subclass adds no string effects of its own.
        /// </summary>
        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            return stringEffects;
        }

        public string GetShortDescription()
        {
            return GetSummaryText();
        }

        public InspectWindowType GetInspectWindowType()
        {
            return InspectWindowType.Small;
        }

        public string GetNameForStatCheck(Gender gender)
        {
            // Formats GUI string 2586 with the parent class name as the first argument and this
            // subclass name as the second, both in the given gender.
            return GuiStringTable.Format(2586, ForClass.GetName(gender), GetName(gender));
        }
    }
}
