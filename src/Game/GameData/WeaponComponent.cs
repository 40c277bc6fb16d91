using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    /// <summary>
    /// Stores the weapon attack data and values for the <see cref="ItemGameData"/> it is attached to.
    /// </summary>
    public class WeaponComponent : GameDataComponent
    {
        private static WeaponComponent s_empty;
        private EquippableComponent m_equippableComponent;
        private ItemComponent m_itemComponent;

        #region Properties

        /// <summary>
        /// Returns an empty instance of this class.
        /// </summary>
        public static WeaponComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Gets the default stance for this weapon.
        /// </summary>
        public Stance Stance { get; private set; }

        /// <summary>
        /// Gets the animation stance when using this weapon in a equiped character. This determines the stance animation
        /// for the <see cref="AnimationComponent"/>.
        /// </summary>
        public AnimationStanceGameData AnimationStance { get; private set; }
        
        /// <summary>
        /// This is used as a temporary variable on the serverside until references are updated
        /// </summary>
        public Guid AnimationStanceID { get; private set; }

        /// <summary>
        /// Gets the status effects when using this weapon
        /// </summary>
        public List<StatusEffectGameData> StatusEffectsOnLaunch { get; private set; }
        
        /// <summary>
        /// This is used as a temporary variable on the serverside until references are updated
        /// </summary>
        public List<Guid> StatusEffectsOnLaunchIDs { get; private set; }

        /// <summary>
        /// Gets a value indicating if this weapon can be displayed in alternate state or not.
        /// </summary>
        public bool IsDisplayedWhenAlternate { get; private set; }

        /// <summary>
        /// Gets if this weapon can be used by any class type.
        /// </summary>
        public bool IsUniversalType { get; private set; }

        /// <summary>
        /// Gets the attack to use when attacking with this weapon.
        /// </summary>
        public AttackBaseGameData Attack { get; private set; }
        
        /// <summary>
        /// This is used as a temporary variable on the serverside until references are updated
        /// </summary>
        public Guid AttackID { get; private set; }

        /// <summary>
        /// Gets the noise level of this weapon
        /// </summary>
        public NoiseLevelGameData NoiseLevel { get; private set; }
        
        /// <summary>
        /// This is used as a temporary variable on the serverside until references are updated
        /// </summary>
        public Guid NoiseLevelID { get; private set; }

        /// <summary>
        /// Gets a value indicating if this weapon has a custom scabbard appearance to use on paperdolls.
        /// </summary>
        public bool ForceBackScabbard { get; private set; }

        /// <summary>
        /// Gets and sets the optional appearance for the scabbard appearance.
        /// </summary>
        public AppearancePiece ScabbardAppearancePiece { get; set; }

        /// <summary>
        /// Gets the renderer prefab to use to display the item in a scabbard.
        /// </summary>
        public string ScabbardRendererPrefab { get; private set; }

        /// <summary>
        /// Filename of the model to load for the scabbard appearance of this item.
        /// </summary>
        public string ScabbardModel { get; private set; }

        /// <summary>
        /// Returns the optional game data object holding the specific GameDataIDs to be resolved for additional item data.
        /// If the optional ID is empty, a synthesized game data object will be returned
        /// </summary>
        public WeaponAudioEventListGameData AudioEventList { get; private set; }
        
        /// <summary>
        /// This is used as a temporary variable on the serverside until references are updated
        /// </summary>
        public Guid AudioEventListID { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Updates all gamedata object references
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            AnimationStance = gameDataManager.GetGameDataObject(AnimationStanceID) as AnimationStanceGameData;
            if (AnimationStance == null)
            {
                AnimationStance = AnimationStanceGameData.Empty;
            }

            Attack = gameDataManager.GetGameDataObject(AttackID) as AttackBaseGameData;
            if (Attack == null)
            {
                Attack = AttackBaseGameData.Empty;
            }

            NoiseLevel = gameDataManager.GetGameDataObject(NoiseLevelID) as NoiseLevelGameData;
            if (NoiseLevel == null)
            {
                NoiseLevel = NoiseLevelGameData.Empty;
            }
            
            AudioEventList = gameDataManager.GetGameDataObject(AudioEventListID) as WeaponAudioEventListGameData;
            if (AudioEventList == null)
            {
                AudioEventList = WeaponAudioEventListGameData.Empty;
            }
            
            StatusEffectsOnLaunch = new List<StatusEffectGameData>();
            if (StatusEffectsOnLaunchIDs != null)
            {
                for (int i = 0; i < StatusEffectsOnLaunchIDs.Count; i++)
                {
                    if (StatusEffectsOnLaunchIDs[i] != Guid.Empty)
                    {
                        var statusEffect = gameDataManager.GetGameDataObject(StatusEffectsOnLaunchIDs[i]) as StatusEffectGameData;
                        if (statusEffect != null)
                        {
                            StatusEffectsOnLaunch.Add(statusEffect);
                        }
                        else
                        {
                            StatusEffectsOnLaunch.Add(StatusEffectGameData.Empty);
                        }
                    }
                    else
                    {
                        StatusEffectsOnLaunch.Add(StatusEffectGameData.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the properties of the component to Empty
        /// </summary>
        protected override void InitEmptyComponent()
        {
            AnimationStance = AnimationStanceGameData.Empty;
            Attack = AttackBaseGameData.Empty;
            NoiseLevel = NoiseLevelGameData.Empty;
            AudioEventList = WeaponAudioEventListGameData.Empty;
            StatusEffectsOnLaunch = new List<StatusEffectGameData>();
        }

        /// <summary>
        /// Parses the component data using a json reader
        /// </summary>
        /// <param name="jsonReader">Reader for a formatted Json file</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("Stance"))
                    {
                        Stance = (Stance)Enum.Parse(typeof(Stance), jsonReader.ReadAsString());                                          
                    }
                    else if (propertyName.Equals("AnimationStanceID"))
                    {
                        this.AnimationStanceID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("StatusEffectsOnLaunchIDs"))
                    {
                        this.StatusEffectsOnLaunchIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (propertyName.Equals("IsDisplayedWhenAlternate"))
                    {
                        IsDisplayedWhenAlternate = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("IsUniversalType"))
                    {
                        IsUniversalType = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AttackID"))
                    {
                        this.AttackID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("NoiseLevelID"))
                    {
                        this.NoiseLevelID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ForceBackScabbard"))
                    {
                        ForceBackScabbard = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ScabbardAppearancePiece"))
                    {
                        ScabbardAppearancePiece = new AppearancePiece();
                        Onyx.GameDataStructure.Parse(jsonReader, ScabbardAppearancePiece);
                    }
                    else if (propertyName.Equals("ScabbardRendererPrefab"))
                    {
                        ScabbardRendererPrefab = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("ScabbardModel"))
                    {
                        ScabbardModel = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("AudioEventListID"))
                    {
                        this.AudioEventListID = new System.Guid(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Reached the end of the component, so we are finished parsing it
                    return;
                }
            }
        }

        #region IEquippableComponent Implementation

        /// <summary>
        /// Type of equipment the item is.
        /// </summary>
        public WeaponType EquipmentType
        {
            get { return m_equippableComponent.EquipmentType; }
        }

        /// <summary>
        /// Slot that the item may be equipped in.
        /// </summary>
        public PermittedEquipmentSlot EquipmentSlot
        {
            get { return m_equippableComponent.EquipmentSlot; }
        }

        /// <summary>
        /// Gets the appearance piece for the item when it is equipped to a character. 
        /// </summary>
        public AppearancePiece AppearancePiece
        {
            get { return m_equippableComponent.AppearancePiece; }
        }

	    /// <summary>
	    /// The item mods that are applied when this item is equipped.
	    /// </summary>
	    public List<ItemModGameData> ItemMods { get; private set; }
        
        /// <summary>
        /// This is used as a temporary variable on the serverside until references are updated
        /// </summary>
        public List<Guid> ItemModsIDs { get; private set; }
	    
	    /// <summary>
        /// If set, the <see cref="EquippableComponent"/> will use the <see cref="EquipmentAppearanceManager"/> to display a visual effect 
        /// on the paperdoll and game object if the item is equipped.
        /// </summary>
        public ItemVisualEffect[] OnEquipVisualEffects
        {
            get { return m_equippableComponent.OnEquipVisualEffects; }
        }

        /// <summary>
        /// The equippable item can only be equipped by someone classed as any of these options. If empty, it can be equipped by anyone.
        /// </summary>
        public List<CharacterClassGameData> RestrictedToClass { get; private set; }
        
        /// <summary>
        /// This is used as a temporary variable on the serverside until references are updated
        /// </summary>
        public List<Guid> RestrictedToClassIDs { get; private set; }

        /// <summary>
        /// Will be true if the item can only be equipped by a player
        /// </summary>
        public bool RestrictedToPlayer
        {
            get { return m_equippableComponent.RestrictedToPlayer; }            
        }
        
        /// <summary>
        /// If the equippable item has been equipped by a <see cref="CombatantData"/> the combatant will proficiently known the returned ability.
        /// </summary>
        public GenericAbilityGameData ProficientAbility
        {
            get { return m_equippableComponent.ProficientAbility; }
        }

        /// <summary>
        /// Is true if the item cannot be unequipped from an equipment entity once equipped.
        /// </summary>
        public bool CannotUnequip
        {
            get { return m_equippableComponent.CannotUnequip; }
        }

        /// <summary>
        /// The prefab file name in Resources to try and load for renderering an item in a equipment entity.
        /// </summary>
        public string ItemRendererPrefab
        {
            get { return m_equippableComponent.ItemRendererPrefab; }
        }

        /// <summary>
        /// When displaying an item in a equipment entity, this filename string is used to load a Model for the held item.
        /// </summary>
        public string ItemModel
        {
            get { return m_equippableComponent.ItemModel; }
        }

        /// <summary>
        /// When displaying an item in a equipment entity, this filename string is used to load the Animation Controller for the held item.
        /// </summary>
        public string AnimationController
        {
            get { return m_equippableComponent.AnimationController; }
        }

        /// <summary>
        /// A value to override the artist behaviour GO name if we want to use a different model than the production asset prefab.
        /// </summary>
        public string PaperdollOverrideRenderer
        {
            get { return m_equippableComponent.PaperdollOverrideRenderer; }
        }

        /// <summary>
        /// The attack which this item will be summoned.
        /// </summary>
        public AttackSummonGameData AttackSummon
        {
            get { return m_equippableComponent.AttackSummon; }
        }

        /// <summary>
        /// Gets if the item cannot be sheathed
        /// </summary>
        public bool CannotSheathe
        {
            get { return m_equippableComponent.CannotSheathe; }
        }
        
        /// <summary>
        /// Array of Visual States to set when the item is equipped.
        /// </summary>
        public VisualStateVisualEffect[] PropVisualEffects
        {
            get { return m_equippableComponent.PropVisualEffects; }
        }

        #endregion

        #region IItemComponent

        /// <summary>
        /// Name string token for the UI string table
        /// </summary>
        public int DisplayName
        {
            get { return m_itemComponent.DisplayName; }
        }
               
        /// <summary>
        /// Returns the StringTableType used for DisplayName
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Items; }
        }
        
        /// <summary>
        /// Returns the corresponding DisplayName string for the default language.
        /// </summary>
        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Items, DisplayName);
        }
        
        /// <summary>
        /// Returns the corresponding DisplayName string for the specified gender.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DisplayName, gender);
        }

        /// <summary>
        /// Description string token for the UI string table
        /// </summary>
        public int DescriptionText
        {
            get { return m_itemComponent.DescriptionText; }
        }
               
        /// <summary>
        /// Returns the StringTableType used for DescriptionText
        /// </summary>
        public StringTableType DescriptionTextStringTable
        {
            get { return StringTableType.Items; }
        }
        
        /// <summary>
        /// Returns the corresponding DescriptionText string for the default language.
        /// </summary>
        public string GetDescriptionText()
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionText);
        }
        
        /// <summary>
        /// Returns the corresponding DescriptionText string for the specified gender.
        /// </summary>
        public string GetDescriptionText(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionText, gender);
        }

        /// <summary>
        /// The filter type for the item.
        /// </summary>
        public ItemFilter FilterType
        {
            get { return m_itemComponent.FilterType; }
        }

        /// <summary>
        /// Gets the optional game data ID for the object that stores the inventory audio event names. If not a default audio will be played.
        /// </summary>
        public InventoryItemAudioEventListGameData InventoryAudioEventList
        {
            get { return m_itemComponent.InventoryAudioEventList; }
        }

        /// <summary>
        /// True if the item is a quest item.
        /// </summary>
        public bool IsQuestItem
        {
            get { return m_itemComponent.IsQuestItem; }
        }

        /// <summary>
        /// Gets a value indicating if the item is an ingredient.
        /// </summary>
        public bool IsIngredient
        {
            get { return m_itemComponent.IsIngredient; }
        }

        /// <summary>
        /// Gets a value indicating if the item is currency.
        /// </summary>
        public bool IsCurrency
        {
            get { return m_itemComponent.IsCurrency; }
        }

        /// <summary>
        /// Gets a value indicating if the item is an adventuring item.
        /// </summary>
        public bool IsAdventuringItem
        {
            get { return m_itemComponent.IsAdventuringItem; }
        }

        /// <summary>
        /// If true, this item will return its full value when the player sells it to a vendor. (not just 10% of the value.)
        /// </summary>
        public bool CanSellForFullValue
        {
            get { return m_itemComponent.CanSellForFullValue; }
        }

        /// <summary>
        /// The maximum size the item can stack to when added to a player's inventory.
        /// </summary>
        public int MaxStackSize
        {
            get { return m_itemComponent.MaxStackSize; }
        }

        /// <summary>
        /// If false, this item will randomly be put will the loot. If true, this item must be manually added.
        /// </summary>
        public bool NeverDropAsLoot
        {
            get { return m_itemComponent.NeverDropAsLoot; }
        }

        /// <summary>
        /// Gets if the item can be pickpocketed or not.
        /// </summary>
        public bool CanBePickpocketed
        {
            get { return m_itemComponent.CanBePickpocketed; }
        }

        /// <summary>
        /// If this item is a unique item (ie. the player can only have one in their inventory at a time.)
        /// </summary>
        public bool IsUnique
        {
            get { return m_itemComponent.IsUnique; }
        }       
        
        /// <summary>
        /// The value in gold this item is worth.
        /// </summary>
        public int Value
        {
            get { return m_itemComponent.Value; }
        }
        
        /// <summary>
        /// The path to the item's icon resource.
        /// </summary>
        public string IconTextureSmall
        {
            get { return m_itemComponent.IconTextureSmall; }
        }

        /// <summary>
        /// The path to the item's icon resource.
        /// </summary>
        public string IconTextureLarge
        {
            get { return m_itemComponent.IconTextureLarge; }
        }

        /// <summary>
        /// The path to the item's pencil sketch icon resource.
        /// </summary>
        public string PencilSketchTexture
        {
            get { return m_itemComponent.PencilSketchTexture; }
        }

        /// <summary>
        /// When the item is selected in the inventory, these will be displayed on the inspect bar.
        /// </summary>
        public UsableItemData[] InspectOnUseButton
        {
            get { return m_itemComponent.InspectOnUseButton; }
        }

        /// <summary>
        /// If true, this is used as a place holder for crafting.
        /// </summary>
        public bool IsPlaceholder
        {
            get { return m_itemComponent.IsPlaceholder; }
        }

        #endregion

        #endregion

        /// <summary>
        /// Callback when the component is added to a GameDataObject. This method
        /// is where the required components of this component are defined.
        /// </summary>
        public override void UpdateRequiredComponents(GameDataObject gameDataObject)
        {
            m_equippableComponent = gameDataObject.GetComponent(typeof(EquippableComponent)) as EquippableComponent;
            m_itemComponent = gameDataObject.GetComponent(typeof(ItemComponent)) as ItemComponent;
        }
    }
}
