/*
 * Holds the equip-specific data of an item: its weapon type, permitted slot, appearance, item
 * mods, class and player restrictions, equip conditions, proficiency ability, attack summon and
 * visual assets. Parse fills scalar values and Guid lists. UpdateReferences resolves
 * ProficientAbility, AttackSummon, ItemMods and RestrictedToClass, with Empty fallbacks.
 * UpdateRequiredComponents finds the ItemComponent on the same owning object and stores it. The
 * members in the ItemComponent region forward to that component, so they need this call to have
 * found one.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class EquippableComponent : Onyx.GameDataComponent
    {
        private static EquippableComponent s_empty;
        /// <summary>
        /// Set only by UpdateRequiredComponents. It stays null on the Empty instance and whenever
        /// the owner has no ItemComponent; in that case the forwarding members below throw
        /// NullReferenceException.
        /// </summary>
        private ItemComponent m_itemComponent;

        public EquippableComponent()
            : base()
        {
        }

        #region properties

        /// <summary>
        /// Gets the empty.
        /// </summary>
        public static EquippableComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new EquippableComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public Game.GameData.WeaponType EquipmentType { get; private set; }
        public PermittedEquipmentSlot EquipmentSlot { get; private set; }
        /// <summary>
        /// Public setter; Parse replaces it with a new instance each time the JSON contains an
        /// AppearancePiece property.
        /// </summary>
        public AppearancePiece AppearancePiece { get; set; }
        public List<ItemModGameData> ItemMods { get; private set; }
        public List<Guid> ItemModsIDs { get; private set; }
        /// <summary>
        /// Public setter; Parse replaces it with the array read from OnEquipVisualEffects.
        /// </summary>
        public ItemVisualEffect[] OnEquipVisualEffects { get; set; }
        public List<CharacterClassGameData> RestrictedToClass { get; private set; }
        public List<Guid> RestrictedToClassIDs { get; private set; }
        public bool RestrictedToPlayer { get; private set; }
        /// <summary>
        /// Null when the JSON has no EquipConditionals property.
        /// </summary>
        public ConditionalExpression EquipConditionals { get; private set; }
        public GenericAbilityGameData ProficientAbility { get; private set; }
        /// <summary>
        /// Stays Guid.Empty when absent; UpdateReferences still looks it up and falls back to
        /// GenericAbilityGameData.Empty.
        /// </summary>
        public Guid ProficientAbilityID { get; private set; }
        public bool CannotUnequip { get; private set; }
        public string ItemRendererPrefab { get; private set; }
        public string ItemModel { get; private set; }
        public string AnimationController { get; private set; }
        public string PaperdollOverrideRenderer { get; private set; }
        public AttackSummonGameData AttackSummon { get; private set; }
        public Guid AttackSummonID { get; private set; }
        public bool CannotSheathe { get; private set; }
        public VisualStateVisualEffect[] PropVisualEffects { get; set; }


        #endregion // properties


        /// <summary>
        /// Single references fall back to their Empty instances when the ID is missing or names
        /// another type. Both lists are rebuilt from scratch with one entry per ID, in order, with
        /// Empty standing in for Guid.Empty or unresolved IDs.
        /// </summary>
        public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
        {
            ProficientAbility = gameDataManager.GetGameDataObject(ProficientAbilityID) as GenericAbilityGameData;
            if (ProficientAbility == null)
            {
                ProficientAbility = GenericAbilityGameData.Empty;
            }
            AttackSummon = gameDataManager.GetGameDataObject(AttackSummonID) as AttackSummonGameData;
            if (AttackSummon == null)
            {
                AttackSummon = AttackSummonGameData.Empty;
            }
            // Example: ItemModsIDs [M, Guid.Empty], where M resolves, give ItemMods [M's data,
            // Empty]; a null ItemModsIDs gives an empty list.
            ItemMods = new List<ItemModGameData>();
            if (ItemModsIDs != null)
            {
                for (int i = 0; i < ItemModsIDs.Count; ++i)
                {
                    if (ItemModsIDs[i] != Guid.Empty)
                    {
                        ItemModGameData data = gameDataManager.GetGameDataObject(ItemModsIDs[i]) as ItemModGameData;
                        if (data != null)
                        {
                            ItemMods.Add(data);
                        }
                        else
                        {
                            ItemMods.Add(ItemModGameData.Empty);
                        }
                    }
                    else
                    {
                        ItemMods.Add(ItemModGameData.Empty);
                    }
                }
            }
            // Uses the same scheme as ItemMods, so RestrictedToClass[i] matches
            // RestrictedToClassIDs[i].
            RestrictedToClass = new List<CharacterClassGameData>();
            if (RestrictedToClassIDs != null)
            {
                for (int i = 0; i < RestrictedToClassIDs.Count; ++i)
                {
                    if (RestrictedToClassIDs[i] != Guid.Empty)
                    {
                        CharacterClassGameData data = gameDataManager.GetGameDataObject(RestrictedToClassIDs[i]) as CharacterClassGameData;
                        if (data != null)
                        {
                            RestrictedToClass.Add(data);
                        }
                        else
                        {
                            RestrictedToClass.Add(CharacterClassGameData.Empty);
                        }
                    }
                    else
                    {
                        RestrictedToClass.Add(CharacterClassGameData.Empty);
                    }
                }
            }
        }

        #region Init Empty Component
        /// <summary>
        /// Gives the shared Empty instance non-null references and empty lists; m_itemComponent is
        /// not set here.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            ProficientAbility = GenericAbilityGameData.Empty;
            AttackSummon = AttackSummonGameData.Empty;
            ItemMods = new List<ItemModGameData>();
            RestrictedToClass = new List<CharacterClassGameData>();
        }
        #endregion // Init Empty Component

        #region Serialization and Parsing
        public override void Parse(JsonTextReader jsonReader)
        {
            // Reads property/value pairs until this object's EndObject; names not matched below
            // are passed over.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string val = jsonReader.Value as string;
                    if (val.Equals("EquipmentType"))
                    {
                        // Enum.Parse is case-sensitive here and throws ArgumentException for a
                        // name not in WeaponType; the same holds for PermittedEquipmentSlot below.
                        EquipmentType = (WeaponType)Enum.Parse(typeof(WeaponType), jsonReader.ReadAsString());
                    }
                    else if (val.Equals("EquipmentSlot"))
                    {
                        EquipmentSlot = (PermittedEquipmentSlot)Enum.Parse(typeof(PermittedEquipmentSlot), jsonReader.ReadAsString());
                    }
                    else if (val.Equals("AppearancePiece"))
                    {
                        // The new AppearancePiece is filled in place by GameDataStructure.Parse
                        // from the reader.
                        AppearancePiece = new AppearancePiece();
                        Onyx.GameDataStructure.Parse(jsonReader, AppearancePiece);
                    }
                    else if (val.Equals("ItemModsIDs"))
                    {
                        // Only IDs are stored; ItemMods is built from them in UpdateReferences.
                        ItemModsIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (val.Equals("OnEquipVisualEffects"))
                    {
                        OnEquipVisualEffects = Onyx.GameDataObject.ParseArray<ItemVisualEffect>(jsonReader);
                    }
                    else if (val.Equals("RestrictedToClassIDs"))
                    {
                        RestrictedToClassIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (val.Equals("RestrictedToPlayer"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws
                        // FormatException for other text. The same applies to CannotUnequip and
                        // CannotSheathe.
                        RestrictedToPlayer = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("EquipConditionals"))
                    {
                        EquipConditionals = Onyx.GameDataObject.ParseConditional(jsonReader);
                    }
                    else if (val.Equals("ProficientAbilityID"))
                    {
                        // new Guid throws for a null or malformed string.
                        ProficientAbilityID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("CannotUnequip"))
                    {
                        CannotUnequip = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("ItemRendererPrefab"))
                    {
                        // The asset names are kept as plain strings, and a JSON null leaves them
                        // null.
                        ItemRendererPrefab = jsonReader.ReadAsString();
                    }
                    else if (val.Equals("ItemModel"))
                    {
                        ItemModel = jsonReader.ReadAsString();
                    }
                    else if (val.Equals("AnimationController"))
                    {
                        AnimationController = jsonReader.ReadAsString();
                    }
                    else if (val.Equals("PaperdollOverrideRenderer"))
                    {
                        PaperdollOverrideRenderer = jsonReader.ReadAsString();
                    }
                    else if (val.Equals("AttackSummonID"))
                    {
                        AttackSummonID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("CannotSheathe"))
                    {
                        CannotSheathe = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (val.Equals("PropVisualEffects"))
                    {
                        // Like OnEquipVisualEffects, this array stays null when its property is
                        // absent.
                        PropVisualEffects = Onyx.GameDataObject.ParseArray<VisualStateVisualEffect>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
                else
                {
                    continue;
                }
            }
        }
        #endregion // Serialization and Parsing

        #region ItemComponent

        /// <summary>
        /// Forwards to the ItemComponent stored by UpdateRequiredComponents. This member and the
        /// forwarding members after it read that component's value each time they are accessed.
        /// </summary>
        public int DisplayName
        {
            get { return m_itemComponent.DisplayName; }
        }

        // ItemComponent's DisplayName is a constant and doesn't change
        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Items; }
        }

        /// <summary>
        /// Looks up DisplayName in the Items string table, matching DisplayNameStringTable.
        /// </summary>
        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Items, DisplayName);
        }

        /// <summary>
        /// Performs the same lookup, with a gender passed to the string table for gendered text.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DisplayName, gender);
        }

        public int DescriptionText
        {
            get { return m_itemComponent.DescriptionText; }
        }

        // ItemComponent's DescriptionText is a constant and doesn't change
        public StringTableType DescriptionTextStringTable
        {
            get { return StringTableType.Items; }
        }

        /// <summary>
        /// Looks up DescriptionText in the Items string table, matching DescriptionTextStringTable.
        /// </summary>
        public string GetDescriptionText()
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionText);
        }

        /// <summary>
        /// Performs the same lookup, with a gender passed to the string table for gendered text.
        /// </summary>
        public string GetDescriptionText(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionText, gender);
        }

        public ItemFilter FilterType
        {
            get { return m_itemComponent.FilterType;}
        }

        public InventoryItemAudioEventListGameData InventoryAudioEventList
        {
            get {return m_itemComponent.InventoryAudioEventList;}
        }

        public bool IsQuestItem
        {
            get {return m_itemComponent.IsQuestItem;}
        }

        public bool IsIngredient
        {
            get {return m_itemComponent.IsIngredient;}
        }

        public bool IsCurrency
        {
            get { return m_itemComponent.IsCurrency; }
        }

        public bool IsAdventuringItem
        {
            get { return m_itemComponent.IsAdventuringItem; }
        }

        public bool CanSellForFullValue
        {
            get { return m_itemComponent.CanSellForFullValue; }
        }

        public int MaxStackSize
        {
            get {return m_itemComponent.MaxStackSize;}
        }

        public bool NeverDropAsLoot
        {
            get {return m_itemComponent.NeverDropAsLoot;}
        }

        public bool CanBePickpocketed
        {
            get { return m_itemComponent.CanBePickpocketed; }
        }

        public bool IsUnique
        {
            get { return m_itemComponent.IsUnique; }
        }

        /// <summary>
        /// Returns the ItemComponent's value unchanged; no equip-specific adjustment is applied
        /// here.
        /// </summary>
        public int Value
        {
            get {return m_itemComponent.Value;}
        }

        public string IconTextureSmall
        {
            get {return m_itemComponent.IconTextureSmall;}
        }

        public string IconTextureLarge
        {
            get {return m_itemComponent.IconTextureLarge;}
        }

        public string PencilSketchTexture
        {
            get { return m_itemComponent.PencilSketchTexture; }
        }

        public UsableItemData[] InspectOnUseButton
        {
            get {return m_itemComponent.InspectOnUseButton;}
        }

        public bool IsPlaceholder
        {
            get { return m_itemComponent.IsPlaceholder; }
        }

        /// <summary>
        /// The as cast leaves m_itemComponent null when the owner has no ItemComponent, and calling
        /// this again re-reads it from the given object.
        /// </summary>
        public override void UpdateRequiredComponents(Onyx.GameDataObject gameDataObject)
        {
            m_itemComponent = gameDataObject.GetComponent(typeof(ItemComponent)) as ItemComponent;
        }

        #endregion //ItemComponent
    }
}
