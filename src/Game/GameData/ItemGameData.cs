/*
 * Exposes one item definition from game data as a read-only view over its attached ItemComponent,
 * plus a serializable reference that resolves to it by Guid. After AssignComponentLinks has run,
 * nearly every property forwards to ItemComponent, which falls back to a shared empty component so
 * the forwarding does not hit null once linking is done. The UI-facing methods build tooltip text,
 * stat blocks, flavor text, sell values and icons from those values and from other components
 * found on the same object, such as ship or supply components. ItemGameDataReference looks its
 * target up through ResourceManager on first use, caches it, and substitutes ItemGameData.Empty
 * when the lookup fails.
 */
using System;
using System.IO;
using Onyx;
using UnityEngine;
using Game.UI;


namespace Game.GameData
{
    /// <summary>
    /// Implements several UI interfaces, all answered from ItemComponent or other attached
    /// components, so none of them gives meaningful results before AssignComponentLinks has
    /// assigned ItemComponent.
    /// </summary>
    public class ItemGameData : GameDataObject, IAbilityTooltipContent, IInspectable, IStatusEffectOriginLite, IDisplayName, IIcon
    {
        /// <summary>
        /// Backing field for Empty; it stays null until the first read of Empty creates the shared
        /// instance.
        /// </summary>
        static private ItemGameData s_empty = null;
        /// <summary>
        /// Guid string identifying this data type; ItemGameDataReference parses it as the first
        /// entry of its accepted type list.
        /// </summary>
        public const string DataTypeID = "b051b1a5-b45c-45ef-8db3-1eb49e8361d0";
        public const string BundleName = "items";
        
        /// <summary>
        /// A single IconManager is shared by all items; GetLargeIcon passes IconTextureLarge to it
        /// on every call.
        /// </summary>
        public static readonly IconManager	IconManager = new IconManager();
        
        public ItemGameData()
        {
        }
        
        // Only to be used if data reference is null.
        public static ItemGameData Empty
        {
            get
            {
                // Created lazily on first access and then reused, so every caller that falls back
                // to Empty gets the same instance, and InitEmptyGameDataObject runs on it before
                // it is first handed out.
                if(s_empty == null)
                {
                    s_empty = new ItemGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return	s_empty;
            }
        }
        
        /// <summary>
        /// Assigned only in AssignComponentLinks; until then it holds the default null and every
        /// forwarding property below would throw NullReferenceException.
        /// </summary>
        public ItemComponent ItemComponent { get; private set; }
                                /// <summary>
                                /// From here down to IsPlaceholder each member reads the same-named
                                /// member of ItemComponent; the int-typed text members are numbers
                                /// that GetFlavorText treats as absent when negative.
                                /// </summary>
                                public int DisplayName
        {
            get
            {
                return ItemComponent.DisplayName;
            }
        }
        
        public string GetDisplayName()
        {
            return ItemComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return ItemComponent.GetDisplayName(gender);
        }
        
        
                        public int DescriptionText
        {
            get
            {
                return ItemComponent.DescriptionText;
            }
        }
        
        public string GetDescriptionText()
        {
            return ItemComponent.GetDescriptionText();
        }
        public string GetDescriptionText(Gender gender)
        {
            return ItemComponent.GetDescriptionText(gender);
        }
        
        
                        public int DescriptionTextTactical
        {
            get
            {
                return ItemComponent.DescriptionTextTactical;
            }
        }
        
        public string GetDescriptionTextTactical()
        {
            return ItemComponent.GetDescriptionTextTactical();
        }
        public string GetDescriptionTextTactical(Gender gender)
        {
            return ItemComponent.GetDescriptionTextTactical(gender);
        }
        
        
                        public Game.GameData.ItemFilter FilterType
        {
            get
            {
                return ItemComponent.FilterType;
            }
        }
        
                        public Game.GameData.InventoryItemAudioEventListGameData InventoryAudioEventList
        {
            get
            {
                return ItemComponent.InventoryAudioEventList;
            }
        }
        
        public System.Guid InventoryAudioEventListID
        {
            get
            {
                return ItemComponent.InventoryAudioEventListID;
            }
        }
        
                        public bool IsQuestItem
        {
            get
            {
                return ItemComponent.IsQuestItem;
            }
        }
        
                        public bool IsIngredient
        {
            get
            {
                return ItemComponent.IsIngredient;
            }
        }
        
                        public bool IsCurrency
        {
            get
            {
                return ItemComponent.IsCurrency;
            }
        }
        
                        public bool IsAdventuringItem
        {
            get
            {
                return ItemComponent.IsAdventuringItem;
            }
        }
        
                        public bool IsJunk
        {
            get
            {
                return ItemComponent.IsJunk;
            }
        }
        
                        public bool CanSellForFullValue
        {
            get
            {
                return ItemComponent.CanSellForFullValue;
            }
        }
        
                        public int MaxStackSize
        {
            get
            {
                return ItemComponent.MaxStackSize;
            }
        }
        
                        public bool NeverDropAsLoot
        {
            get
            {
                return ItemComponent.NeverDropAsLoot;
            }
        }
        
                        public bool CanBePickpocketed
        {
            get
            {
                return ItemComponent.CanBePickpocketed;
            }
        }
        
                        public bool IsUnique
        {
            get
            {
                return ItemComponent.IsUnique;
            }
        }
        
                        /// <summary>
                        /// Raw value from the component; GetValue returns it and
                        /// GetDefaultSellValue may scale it down.
                        /// </summary>
                        public int Value
        {
            get
            {
                return ItemComponent.Value;
            }
        }
        
                        /// <summary>
                        /// Path string; GetSpriteIcon uses only its file name without directory or
                        /// extension.
                        /// </summary>
                        public string IconTextureSmall
        {
            get
            {
                return ItemComponent.IconTextureSmall;
            }
        }
        
                        public string IconTextureLarge
        {
            get
            {
                return ItemComponent.IconTextureLarge;
            }
        }
        
                        public string PencilSketchTexture
        {
            get
            {
                return ItemComponent.PencilSketchTexture;
            }
        }
        
                        public Game.GameData.UsableItemData[] InspectOnUseButton
        {
            get
            {
                return ItemComponent.InspectOnUseButton;
            }
        }
        
                        public bool IsPlaceholder
        {
            get
            {
                return ItemComponent.IsPlaceholder;
            }
        }
        
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks ();
                        // Runs after the base call; the as-cast yields null if no ItemComponent is
                        // attached, which the next check handles.
                        ItemComponent = GetComponent(typeof(ItemComponent)) as ItemComponent;

            // Substituting ItemComponent.Empty keeps every forwarding property usable on data that
            // lacks the component instead of throwing on null.
            if (ItemComponent == null) 
            {
                ItemComponent = Game.GameData.ItemComponent.Empty;
            }
        }
        
        /// <summary>
        /// Any matches every item; the four ship kinds match by the presence of one specific
        /// component; quest items are split by whether an EquippableComponent is attached, so a
        /// quest item matches exactly one of QuestEquippable or QuestMisc; every other ItemType
        /// value returns false here, though overrides may answer differently.
        /// </summary>
        public virtual bool IsOfType(Game.ItemType itemType)
        {
            if (itemType == ItemType.Any)
            {
                return true;
            }
            else if (itemType == ItemType.ShipCrew)
            {
                return this.GetComponent<ShipCrewMemberDataComponent>() != null;
            }
            else if (itemType == ItemType.ShipUpgrade)
            {
                return this.GetComponent<ShipUpgradeComponent>() != null;
            }
            else if (itemType == ItemType.ShipSupply)
            {
                return this.GetComponent<ShipSupplyItemComponent>() != null;
            }
            else if (itemType == ItemType.Ship)
            {
                return this.GetComponent<ShipItemComponent>() != null;
            }
            else if (itemType == ItemType.QuestEquippable)
            {
                return this.IsQuestItem && this.GetComponent<EquippableComponent>() != null;
            }
            else if (itemType == ItemType.QuestMisc)
            {
                return this.IsQuestItem && this.GetComponent<EquippableComponent>() == null;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Delegates to GameDataUtility.IsInstanceOf with the runtime item and this definition.
        /// </summary>
        public bool ItemIsInstanceOf(Item item)
        {
            return GameDataUtility.IsInstanceOf(item, this);
        }
        
        /// <summary>
        /// Resolves the large icon path through the shared IconManager each time it is called.
        /// </summary>
        public virtual Texture GetLargeIcon()
        {
            return IconManager.GetIcon(IconTextureLarge);
        }
        
        /// <summary>
        /// Virtual hook over Value; GetDefaultSellValue calls it, so an override changes the
        /// default sell price as well.
        /// </summary>
        public virtual int GetValue()
        {
            return Value;
        }
        
        public int GetDefaultSellValue()
        {
            // Items flagged CanSellForFullValue skip the multiplier. Otherwise the value is scaled
            // by the global BuyMultiplier and floored: with GetValue 25 and a multiplier of 0.3,
            // 25 * 0.3 = 7.5 and the result is 7.
            if (CanSellForFullValue)
                return GetValue();
            return Mathf.FloorToInt(GetValue()* GlobalGameSettingsGameData.Instance.DefaultRates.BuyMultiplier);
        }

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            // Builds the tooltip stat block with no item instance and in Tooltip format mode,
            // passing advancedMode through.
            string result = GetStatBlockHelper(null, owner, StatusEffectFormatMode.Tooltip, advancedMode, StatBlockUtils.StringKeyColors.Default);

            // A non-empty stat block is followed by a blank line and the right-click hint; an
            // empty one leaves just the hint, so the tooltip always has some text.
            if (!string.IsNullOrEmpty(result))
            {
                result += "\n\n" + GuiStringTable.RightClickForDetails();
            }
            else
            {
                result = GuiStringTable.RightClickForDetails();
            }

            return result;
        }

        public virtual string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        public SpriteKey GetSpriteIcon()
        {
            // Only the bare file name becomes the atlas key: a path of Icons/sword_small.png gives
            // sword_small, with directory and extension dropped.
            string spriteName = Path.GetFileNameWithoutExtension(IconTextureSmall);
            return UIAtlasManager.Instance.GetKeyForDynamicSprite(DynamicAtlasType.ItemIcons, spriteName);
        }

        public string GetStatBlock(GameObject owner)
        {
            // Plain stat block with no instance, default format mode and advanced mode off.
            return GetStatBlockHelper(null, owner, StatusEffectFormatMode.Default, false, StatBlockUtils.StringKeyColors.Default);
        }

        /// <param name="instance">
        /// The Instance to use to display data. (Not yet implemented)
        /// </param>
        /// <param name="owner">
        /// GameObject of who owns this object. May be null. Used to evaluate equations and gain various properties.
        /// </param>
        /// <param name="formatMode">
        /// Used to control how status effects should alter their description.
        /// </param>
        /// <returns>
        /// A string containing the sum of all the stat blocks. Useful for mouse over stuff.
        /// </returns>
        public virtual string GetStatBlockHelper(Item instance, GameObject owner, StatusEffectFormatMode formatMode = StatusEffectFormatMode.Default, bool advancedMode = false, StatBlockUtils.StringKeyColors color = StatBlockUtils.StringKeyColors.Default)
        {
            // Sections are added in a fixed order, currency then ship supply then ship, each
            // joined to the text so far with a newline through TextUtils.Join; an item matching
            // none of them yields an empty string.
            string statBlock = string.Empty;

            // Currency
            if (IsCurrency) statBlock = TextUtils.Join("\n", statBlock, StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(2576), StatBlockUtils.StringKeyColors.Default, GuiStringTable.Format(466, IntUtils.ToStringObfuscate(Value))));

            // IsOfType is virtual, so an override can change whether this section appears; with
            // the base check, the supply component is known to exist before GetComponent reads it.
            if (IsOfType(Game.ItemType.ShipSupply))
            {
                ShipSupplyItemComponent shipSupplyComponent = this.GetComponent<ShipSupplyItemComponent>();
                // The label is the display name of the supply-type data looked up from SupplyType,
                // and the value shown is the component's SupplyValue.
                statBlock = TextUtils.Join("\n", statBlock, StatBlockUtils.FormatPropertyWC(CustomGameDataLookup.GetShipSupplyDataObject(shipSupplyComponent.SupplyType).GetDisplayName(), StatBlockUtils.StringKeyColors.Default, IntUtils.ToStringObfuscate(shipSupplyComponent.SupplyValue)));
            }

            if (IsOfType(ItemType.Ship))
            {
                ShipItemComponent shipComponent = this.GetComponent<ShipItemComponent>();
                // A ship item's stat block embeds the full stat block of its Ship, evaluated for
                // the same owner.
                statBlock = TextUtils.Join("\n", statBlock, shipComponent.Ship.GetStatBlock(owner));
            }

            return statBlock;
        }
        
        public virtual string GetTypeBlock()
        {
            return string.Empty;
        }

        /// <summary>
        /// Negative DescriptionText means no description and returns empty. Otherwise the tactical
        /// text replaces it only when tactical mode is on and DescriptionTextTactical is also
        /// non-negative; for example DescriptionText 12 with DescriptionTextTactical -1 returns the
        /// normal description even in tactical mode.
        /// </summary>
        public virtual string GetFlavorText()
        {
            if (DescriptionText >= 0)
            {
                if (Game.TacticalModeManager.IsTacticalModeEnabled && DescriptionTextTactical >= 0)
                {
                    return GetDescriptionTextTactical();
                }
                else
                {
                    return GetDescriptionText();
                }
            }
            else
            {
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Returns the passed effects unchanged; overrides may alter them.
        /// </summary>
        public virtual StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
        {
            return stringEffects;
        }
        
        /// <summary>
        /// Chooses by the length of the normal description, not the tactical one: 601 characters or
        /// more gives Large, exactly 600 gives Small.
        /// </summary>
        public virtual InspectWindowType GetInspectWindowType()
        {
            if (GetDescriptionText().Length > 600)
                return InspectWindowType.Large;
            else
                return InspectWindowType.Small;
        }
        
        public FormattableTarget GetSelfTarget()
        {
            return StatBlockUtils.TARGET_SELF;
        }
    }
    
    /// <summary>
    /// Serializable handle that stores a Guid and resolves it to an ItemGameData on demand, caching
    /// the resolved object in m_data.
    /// </summary>
    [Serializable]
    public class ItemGameDataReference : GameDataReference
    {
        public ItemGameDataReference() 
        {
        }
        
        /// <summary>
        /// Six data type Guids are accepted, ItemGameData's own ID and five further ones;
        /// GetDataTypes returns this shared array itself.
        /// </summary>
        private static Guid[] s_dataTypeIDs = { new Guid(Game.GameData.ItemGameData.DataTypeID), new Guid("ed66207e-6981-4861-8cd0-9e621b6e8316"), new Guid("36a7ac2e-c34e-4944-af25-3dd0b6947365"), new Guid("0b8d1b3a-2a8f-4e62-a716-6986e6bbd3a1"), new Guid("f79da832-1b78-4847-8fea-f83c43c2f206"), new Guid("0a63dcac-2062-4f67-b342-7bc3a4039bc0") };
        /// <summary>
        /// This is overridden from GameDataReference.
        /// </summary>
        public override Guid[] GetDataTypes() 
        {
            return s_dataTypeIDs;
        }
        
        // If we don't point to anything, we point to the empty object.
        ItemGameData m_data;

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        
        /// <summary>
        /// Resolves lazily: the first read calls AssignReference and later reads return the cached
        /// object. AssignReference always leaves m_data set, to the found object or to Empty, so
        /// this never returns null.
        /// </summary>
        public ItemGameData Data 
        {
            get 
            { 
                if (m_data != null)
                {
                    return m_data; 
                }
                else
                {
                    AssignReference();
                    return m_data;
                }
            }
        }

        /// <summary>
        /// Lets a reference be used wherever an ItemGameData is expected, with the same lazy
        /// resolution as Data; converting a null reference throws NullReferenceException.
        /// </summary>
        public static implicit operator ItemGameData (ItemGameDataReference reference) 
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            // The base call runs first, then the current ID is looked up; the as-cast turns an
            // object of another type into null, which takes the fallback path.
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as ItemGameData;
            if(m_data == null)
            {
                m_data = ItemGameData.Empty;
                // During play the ID is also cleared to Guid.Empty after falling back, so the
                // reference no longer names the unresolved object; outside play mode the ID is
                // kept.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }
        
        /// <summary>
        /// Same lazy resolution as Data, then returns the resolved object's component, which may be
        /// ItemComponent.Empty if the data had none.
        /// </summary>
        public ItemComponent ItemComponent 
        {
            get 
            { 
                if (m_data != null)
                {
                    return m_data.ItemComponent; 
                }
                else
                {
                    AssignReference();
                    return m_data.ItemComponent;
                }
            }
        }
        
                        /// <summary>
                        /// The members from here to the end of the class mirror those of
                        /// ItemGameData, each resolving the reference through ItemComponent before
                        /// reading the value.
                        /// </summary>
                        public int DisplayName
        {
            get
            {
                return this.ItemComponent.DisplayName;
            }
        }
        
        public string GetDisplayName()
        {
            return this.ItemComponent.GetDisplayName();
        }
        public string GetDisplayName(Gender gender)
        {
            return this.ItemComponent.GetDisplayName(gender);
        }
        
                        public int DescriptionText
        {
            get
            {
                return this.ItemComponent.DescriptionText;
            }
        }
        
        public string GetDescriptionText()
        {
            return this.ItemComponent.GetDescriptionText();
        }
        public string GetDescriptionText(Gender gender)
        {
            return this.ItemComponent.GetDescriptionText(gender);
        }
        
                        public int DescriptionTextTactical
        {
            get
            {
                return this.ItemComponent.DescriptionTextTactical;
            }
        }
        
        public string GetDescriptionTextTactical()
        {
            return this.ItemComponent.GetDescriptionTextTactical();
        }
        public string GetDescriptionTextTactical(Gender gender)
        {
            return this.ItemComponent.GetDescriptionTextTactical(gender);
        }
        
                        public Game.GameData.ItemFilter FilterType
        {
            get
            {
                return this.ItemComponent.FilterType;
            }
        }
        
                        public Game.GameData.InventoryItemAudioEventListGameData InventoryAudioEventList
        {
            get
            {
                return this.ItemComponent.InventoryAudioEventList;
            }
        }
        
                        public System.Guid InventoryAudioEventListID
        {
            get
            {
                return this.ItemComponent.InventoryAudioEventListID;
            }
        }
        
                        public bool IsQuestItem
        {
            get
            {
                return this.ItemComponent.IsQuestItem;
            }
        }
        
                        public bool IsIngredient
        {
            get
            {
                return this.ItemComponent.IsIngredient;
            }
        }
        
                        public bool IsCurrency
        {
            get
            {
                return this.ItemComponent.IsCurrency;
            }
        }
        
                        public bool IsAdventuringItem
        {
            get
            {
                return this.ItemComponent.IsAdventuringItem;
            }
        }
        
                        public bool IsJunk
        {
            get
            {
                return this.ItemComponent.IsJunk;
            }
        }
        
                        public bool CanSellForFullValue
        {
            get
            {
                return this.ItemComponent.CanSellForFullValue;
            }
        }
        
                        public int MaxStackSize
        {
            get
            {
                return this.ItemComponent.MaxStackSize;
            }
        }
        
                        public bool NeverDropAsLoot
        {
            get
            {
                return this.ItemComponent.NeverDropAsLoot;
            }
        }
        
                        public bool CanBePickpocketed
        {
            get
            {
                return this.ItemComponent.CanBePickpocketed;
            }
        }
        
                        public bool IsUnique
        {
            get
            {
                return this.ItemComponent.IsUnique;
            }
        }
        
                        public int Value
        {
            get
            {
                return this.ItemComponent.Value;
            }
        }
        
                        public string IconTextureSmall
        {
            get
            {
                return this.ItemComponent.IconTextureSmall;
            }
        }
        
                        public string IconTextureLarge
        {
            get
            {
                return this.ItemComponent.IconTextureLarge;
            }
        }
        
                        public string PencilSketchTexture
        {
            get
            {
                return this.ItemComponent.PencilSketchTexture;
            }
        }
        
                        public Game.GameData.UsableItemData[] InspectOnUseButton
        {
            get
            {
                return this.ItemComponent.InspectOnUseButton;
            }
        }
        
                        public bool IsPlaceholder
        {
            get
            {
                return this.ItemComponent.IsPlaceholder;
            }
        }
    }
}
