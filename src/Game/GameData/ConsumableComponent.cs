/*
 * Describes a consumable item. Parse fills in the consumable's own settings from a JSON object.
 * UpdateRequiredComponents binds the ItemComponent of the same game data object, and
 * UpdateReferences turns the two parsed ability GUIDs and the skill requirement into resolved
 * objects. The item-facing properties read straight through to that ItemComponent, so they work
 * only after UpdateRequiredComponents has run. Parse has to come before UpdateReferences, because
 * the lookups use the IDs that Parse stores.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    public class ConsumableComponent : GameDataComponent
    {
        #region Empty

        /// <summary>
        /// Created on first read of Empty and then shared by all callers.
        /// </summary>
        private static ConsumableComponent s_empty;

        /// <summary>
        /// Comes from the owning game data object; null until UpdateRequiredComponents assigns it,
        /// and every getter in the Item Fields region dereferences it.
        /// </summary>
        private ItemComponent m_itemComponent;

        public ConsumableComponent()
            : base()
        {

        }

        /// <summary>
        /// InitEmptyComponent gives this instance Empty abilities and a new SkillValue, but it
        /// binds no ItemComponent.
        /// </summary>
        public static ConsumableComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ConsumableComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion Empty

        #region Fields
        // CONSUMABLE

        public ConsumableType Type { get; private set; }

        /// <summary>
        /// Like the other enum fields, this is set by Enum.Parse on the JSON string, and it keeps
        /// the enum's default when the key is absent.
        /// </summary>
        public FoodRestType RestType { get; private set; }
        public int UsageCount { get; private set; }
        public ConsumableUsageType UsageType { get; private set; }
        public int AnimationVariation { get; private set; }
        /// <summary>
        /// Filled from AbilityID by UpdateReferences. It is not null after that call, because a
        /// failed lookup falls back to GenericAbilityGameData.Empty.
        /// </summary>
        public GenericAbilityGameData Ability { get; private set; }
        public Guid AbilityID { get; private set; }
        public GenericAbilityGameData PickpocketAbility { get; private set; }
        public Guid PickpocketAbilityID { get; private set; }
        public float Timer { get; private set; }
        /// <summary>
        /// Replaced by a new SkillValue each time the SkillRequirement key is parsed.
        /// UpdateReferences calls into it, so it must be non-null by then.
        /// </summary>
        public SkillValue SkillRequirement { get; set; }
        public int ShipMoraleBonus { get; private set; }
        public int SpoilHours { get; private set; }

        #endregion Fields

        #region Item Fields

        /// <summary>
        /// This is a string-table ID, not text; GetDisplayName resolves it in the Items table.
        /// </summary>
        public int DisplayName { get { return m_itemComponent.DisplayName; } }

        /// <summary>
        /// Reports the same Items table that the matching Get method reads from. The other
        /// StringTable properties in this region do the same.
        /// </summary>
        public StringTableType DisplayNameStringTable { get { return StringTableType.Items; } }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Items, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            // Same lookup as above, with the gender passed on to StringTableManager.GetText.
            return StringTableManager.GetText(StringTableType.Items, DisplayName, gender);
        }

        public int DescriptionText { get { return m_itemComponent.DescriptionText; } }

        public StringTableType DescriptionTextStringTable { get { return StringTableType.Items; } }

        public string GetDescriptionText()
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionText);
        }

        public string GetDescriptionText(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionText, gender);
        }

        /// <summary>
        /// The three text IDs come from the ItemComponent, but all three are resolved against the
        /// Items table here.
        /// </summary>
        public int DescriptionTextTactical { get { return m_itemComponent.DescriptionTextTactical; } }

        public StringTableType DescriptionTextTacticalStringTable { get { return StringTableType.Items; } }

        public string GetDescriptionTextTactical()
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionTextTactical);
        }

        public string GetDescriptionTextTactical(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionTextTactical, gender);
        }

        /// <summary>
        /// Nothing here is stored; each getter returns the bound ItemComponent's current value on
        /// every call.
        /// </summary>
        public ItemFilter FilterType { get { return m_itemComponent.FilterType; } }
        public InventoryItemAudioEventListGameData InventoryAudioEventList { get { return m_itemComponent.InventoryAudioEventList; } }
        public bool IsQuestItem { get { return m_itemComponent.IsQuestItem; } }
        public bool IsIngredient { get { return m_itemComponent.IsIngredient; } }
        public bool IsCurrency { get { return m_itemComponent.IsCurrency; } }
        public bool IsAdventuringItem { get { return m_itemComponent.IsAdventuringItem; } }
        public bool IsJunk { get { return m_itemComponent.IsJunk; } }
        public bool CanSellForFullValue { get { return m_itemComponent.CanSellForFullValue; } }
        public int MaxStackSize { get { return m_itemComponent.MaxStackSize; } }
        public bool NeverDropAsLoot { get { return m_itemComponent.NeverDropAsLoot; } }
        public bool CanBePickpocketed { get { return m_itemComponent.CanBePickpocketed; } }
        public bool IsUnique { get { return m_itemComponent.IsUnique; } }
        public int Value { get { return m_itemComponent.Value; } }
        public string IconTextureSmall { get { return m_itemComponent.IconTextureSmall; } }
        public string IconTextureLarge { get { return m_itemComponent.IconTextureLarge; } }
        public string PencilSketchTexture { get { return m_itemComponent.PencilSketchTexture; } }
        public UsableItemData[] InspectOnUseButton { get { return m_itemComponent.InspectOnUseButton; } }
        public bool IsPlaceholder { get { return m_itemComponent.IsPlaceholder; } }

        #endregion Item Fields

        #region Functions

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast yields null both when no object has this ID and when the object is of
            // another type. Either way the property falls back to Empty.
            Ability = gameDataManager.GetGameDataObject(AbilityID) as GenericAbilityGameData;
            if (Ability == null)
            {
                Ability = GenericAbilityGameData.Empty;
            }
            
            // Resolved independently of Ability, so one missing ability does not affect the other.
            PickpocketAbility = gameDataManager.GetGameDataObject(PickpocketAbilityID) as GenericAbilityGameData;
            if (PickpocketAbility == null)
            {
                PickpocketAbility = GenericAbilityGameData.Empty;
            }
            
            // SkillRequirement is dereferenced here, so Parse or InitEmptyComponent must already
            // have created it.
            SkillRequirement.UpdateReferences(gameDataManager);
        }

        public override void UpdateRequiredComponents(GameDataObject gameDataObject)
        {
            // The as cast leaves the field null if the object has no ItemComponent.
            m_itemComponent = gameDataObject.GetComponent(typeof(ItemComponent)) as ItemComponent;
        }

        protected override void InitEmptyComponent()
        {
            Ability = GenericAbilityGameData.Empty;
            PickpocketAbility = GenericAbilityGameData.Empty;
            // A new SkillValue rather than null, so UpdateReferences can be called on the Empty
            // instance.
            SkillRequirement = new SkillValue();
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Move through the JSON data until we reach the end of the current object
            while (jsonReader.Read())
            {
                // Only process the property names - we skip over any other token
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // Get the name of the JSON property
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("Type"))
                    {
                        // Enum.Parse matches member names case-sensitively and throws
                        // ArgumentException for an unknown name. It also accepts a numeric string.
                        Type = (ConsumableType)Enum.Parse(typeof(ConsumableType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("RestType"))
                    {
                        RestType = (FoodRestType)Enum.Parse(typeof(FoodRestType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("UsageCount"))
                    {
                        // A JSON null makes the nullable-int cast throw.
                        UsageCount = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("UsageType"))
                    {
                        UsageType = (ConsumableUsageType)Enum.Parse(typeof(ConsumableUsageType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AnimationVariation"))
                    {
                        AnimationVariation = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("AbilityID"))
                    {
                        // new Guid throws FormatException on a malformed string and
                        // ArgumentNullException when the value is null.
                        AbilityID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("PickpocketAbilityID"))
                    {
                        PickpocketAbilityID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Timer"))
                    {
                        // Decimal narrowed to float, e.g. 2.25 becomes 2.25m and then 2.25f.
                        Timer = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("SkillRequirement"))
                    {
                        // A fresh object is created for each SkillRequirement key, so a later key
                        // replaces the earlier one rather than adding to it.
                        SkillRequirement = new SkillValue();
                        GameDataStructure.Parse(jsonReader, SkillRequirement);
                    }
                    else if (propertyName.Equals("ShipMoraleBonus"))
                    {
                        ShipMoraleBonus = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("SpoilHours"))
                    {
                        SpoilHours = (int)jsonReader.ReadAsInt32();
                    }
                }
                // Stop when we have reached the end of the entry
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // The first EndObject token reached ends this entry.
                    return;
                }
            }
        }
        #endregion Functions
    }
}
