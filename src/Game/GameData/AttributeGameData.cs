/*
 * Holds attribute data whose content lives in a single AttributeComponent. AssignComponentLinks
 * finds that component, or substitutes AttributeComponent.Empty, and nearly every property and
 * method here then forwards to it. GetEffectsString builds a bonus summary for a given attribute
 * score. It picks, per attribute type, which CharacterStatsUtility values to format into the
 * component's bonuses format string. The remaining members satisfy the display, inspection,
 * tooltip and glossary interfaces, several with fixed or empty results, and two conversion
 * operators map between this object and its AttributeType.
 */
using System;
using UnityEngine;
using Onyx;
using Game.UI;
using System.IO;

namespace Game.GameData
{
    public class AttributeGameData : GameDataObject, IDisplayName, IIcon, IInspectable, IAbilityTooltipContent, IHasGlossaryEntry
    {
    	/// <summary>
    	/// Kept as a string because a Guid cannot be const; AttributeGameDataReference builds its
    	/// accepted-type Guid from this constant.
    	/// </summary>
    	public const string DataTypeID = "d7b3cd8a-21bb-4924-97f8-83267a0be130";

        public const string BundleName = "global";

        private static AttributeGameData s_empty = null;

        public AttributeGameData() : base() { }

        public static AttributeGameData Empty
        {
            get
            {
                // The first read creates and initializes the instance; every later read returns
                // that same object without calling InitEmptyGameDataObject again.
                if (s_empty == null)
                {
                    s_empty = new AttributeGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Null until AssignComponentLinks runs, so the forwarding members below throw
        /// NullReferenceException if read before that; afterwards it holds either the found
        /// component or AttributeComponent.Empty.
        /// </summary>
        public AttributeComponent AttributeComponent { get; private set; }

        public AttributeType Type { get { return AttributeComponent.Type; } }
        public int DisplayName { get { return AttributeComponent.DisplayName; } }
        public string GetDisplayName() { return AttributeComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return AttributeComponent.GetDisplayName(gender); }
        public int ShortName { get { return AttributeComponent.ShortName; } }
        public string GetShortName() { return AttributeComponent.GetShortName(); }
        public string GetShortName(Gender gender) { return AttributeComponent.GetShortName(gender); }
        public int Description { get { return AttributeComponent.Description; } }
        public string GetDescription() { return AttributeComponent.GetDescription(); }
        public string GetDescription(Gender gender) { return AttributeComponent.GetDescription(gender); }
        /// <summary>
        /// This int is what GetEffectsString passes to GuiStringTable.FormatWithLinks as the
        /// format.
        /// </summary>
        public int BonusesFormatString { get { return AttributeComponent.BonusesFormatString; } }
        public string GetBonusesFormatString() { return AttributeComponent.GetBonusesFormatString(); }
        public string GetBonusesFormatString(Gender gender) { return AttributeComponent.GetBonusesFormatString(gender); }
        public string Icon { get { return AttributeComponent.Icon; } }
        public GlossaryEntryGameData GlossaryEntry { get { return AttributeComponent.GlossaryEntry; } }
        public Guid GlossaryEntryID { get { return AttributeComponent.GlossaryEntryID; } }

        /// <summary>
        /// base.AssignComponentLinks runs first. The as-cast also yields null if GetComponent
        /// returns some other type, and that case likewise falls back to Empty.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            AttributeComponent = GetComponent(typeof(AttributeComponent)) as AttributeComponent;
            if (AttributeComponent == null)
            {
                AttributeComponent = AttributeComponent.Empty;
            }
        }
        
        /// <summary>
        /// Passes the score to the CharacterStatsUtility functions for this attribute type and
        /// turns each result into text. The texts are filled, in order, into the format string
        /// identified by BonusesFormatString. Every listed type ends with the defense type bonus.
        /// Intellect and Resolve pass three arguments and the others pass two, so a type's format
        /// string has to line up with that count and order.
        /// </summary>
        public string GetEffectsString(int value)
        {
	        switch(this.Type)
	        {
		        case AttributeType.Might:
					return GuiStringTable.FormatWithLinks(this.BonusesFormatString, new object[]
					{
						TextUtils.MultiplierAsPercentBonusNoPercentSign(CharacterStatsUtility.GetStatDamageHealMultiplier(value)),
						TextUtils.NumberBonus(CharacterStatsUtility.GetStatDefenseTypeBonus(value)),
					});
	            case AttributeType.Constitution:
		            return GuiStringTable.FormatWithLinks(this.BonusesFormatString, new object[]
					{
						TextUtils.MultiplierAsPercentBonusNoPercentSign(CharacterStatsUtility.GetStatHealthMultiplier(value)),
						TextUtils.NumberBonus(CharacterStatsUtility.GetStatDefenseTypeBonus(value)),
					});
	            case AttributeType.Dexterity:
		            return GuiStringTable.FormatWithLinks(this.BonusesFormatString, new object[]
					{
						TextUtils.MultiplierAsPercentBonusNoPercentSign(CharacterStatsUtility.GetStatAttackSpeedMultiplier(value)),
						TextUtils.NumberBonus(CharacterStatsUtility.GetStatDefenseTypeBonus(value)),
					});
	            // Perception is the only case whose first value is a plain number bonus (accuracy)
	            // rather than a formatted multiplier.
	            case AttributeType.Perception:
		            return GuiStringTable.FormatWithLinks(this.BonusesFormatString, new object[]
					{
						TextUtils.NumberBonus(CharacterStatsUtility.GetStatBonusAccuracy(value)),
						TextUtils.NumberBonus(CharacterStatsUtility.GetStatDefenseTypeBonus(value)),
					});
	            case AttributeType.Intellect:
		            return GuiStringTable.FormatWithLinks(this.BonusesFormatString, new object[]
					{
						TextUtils.MultiplierAsPercentBonusNoPercentSign(CharacterStatsUtility.GetStatEffectAreaMultiplier(value)),
						TextUtils.MultiplierAsPercentBonusNoPercentSign(CharacterStatsUtility.GetStatEffectDurationMultiplier(value)),
						TextUtils.NumberBonus(CharacterStatsUtility.GetStatDefenseTypeBonus(value)),
					});
	            // Resolve formats its multiplier with MultiplierAsPercentBonus, unlike the
	            // NoPercentSign form used by the other multiplier cases, and puts deflection
	            // before the defense type bonus.
	            case AttributeType.Resolve:
		            return GuiStringTable.FormatWithLinks(this.BonusesFormatString, new object[]
					{
						TextUtils.MultiplierAsPercentBonus(CharacterStatsUtility.GetStatIncomingHostileEffectDurationMultiplier(value)),
						TextUtils.NumberBonus(CharacterStatsUtility.GetStatBonusDeflection(value)),
						TextUtils.NumberBonus(CharacterStatsUtility.GetStatDefenseTypeBonus(value)),
					});
				// Any other type returns a visible marker instead of throwing, for example
				// "*Invalid Attribute 'X'*" with the type's name in place of X.
				default:
					return "*Invalid Attribute '" + this.Type + "'*";
	        }
        }
        
        /// <summary>
        /// Reads Type from the component, so a null attributeData throws NullReferenceException.
        /// </summary>
        public static implicit operator AttributeType(AttributeGameData attributeData)
		{
			return attributeData.Type;
		}
		public static explicit operator AttributeGameData(AttributeType attributeType)
		{
			return CustomGameDataLookup.GetAttributeGameDataObject(attributeType);
		}
        
        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }
        

        public SpriteKey GetSpriteIcon()
        {
            // Only the file name of Icon, without folder or extension, is used as the key in the
            // GameSystemIcons atlas; for example "Icons/might.png" becomes "might".
            return new SpriteKey(UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(this.Icon));
        }

        /// <summary>
        /// Attributes supply no stat block, type block or tooltip text: these members return
        /// string.Empty, and GetStatBlockEffects hands back the given effects unchanged.
        /// </summary>
        public string GetStatBlock(GameObject owner)
        {
            return string.Empty;
        }
        
        public string GetTypeBlock()
        {
            return string.Empty;
        }

        public string GetFlavorText()
        {
            return GetDescription();
        }

        public StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            return stringEffects;
        }

        public InspectWindowType GetInspectWindowType()
        {
            return InspectWindowType.Small;
        }
        
        public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			return string.Empty;
		}

        public GlossaryEntryGameData GetGlossaryEntry()
        {
            return GlossaryEntry;
        }
    }
}
