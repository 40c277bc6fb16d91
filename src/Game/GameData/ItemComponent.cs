/*
 * Describes an inventory item: three string-table ids for its name and descriptions, a filter
 * category, an audio event list reference, a set of flags, a stack size, a value, texture paths
 * and an array of use-button data. Parse fills everything from a JSON object but stores the audio
 * list only as a GUID. UpdateReferences resolves that GUID afterwards, falling back to
 * InventoryItemAudioEventListGameData.Empty. Text is looked up on demand in the Items string
 * table. Empty is a shared instance whose three text ids are -1 and whose audio list is the Empty
 * one.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class ItemComponent : GameDataComponent
    {
        private static ItemComponent s_empty;
        /// <summary>
        /// Built once on first access and then shared, so callers must not expect separate copies.
        /// </summary>
        public static ItemComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ItemComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Each of the three text ids comes with a matching StringTable property and two getters;
        /// all of them name the Items table, so changing the table for one text means changing its
        /// property and both of its getters.
        /// </summary>
        public int DisplayName { get; private set; }
        public StringTableType DisplayNameStringTable{ get { return StringTableType.Items; } }
        public string GetDisplayName()
        {
            return StringTableManager.GetText( StringTableType.Items, DisplayName );
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DisplayName, gender);
        }
        public int DescriptionText { get; private set; }
        public StringTableType DescriptionTextStringTable{ get { return StringTableType.Items; } }
        public string GetDescriptionText()
        {
            return StringTableManager.GetText( StringTableType.Items, DescriptionText );
        }

        public string GetDescriptionText(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionText, gender);
        }
        /// <summary>
        /// A separate id from DescriptionText; nothing here falls back from one to the other, so a
        /// missing tactical id is not replaced by the full description.
        /// </summary>
        public int DescriptionTextTactical { get; private set; }
        public StringTableType DescriptionTextTacticalStringTable{ get { return StringTableType.Items; } }
        public string GetDescriptionTextTactical()
        {
            return StringTableManager.GetText( StringTableType.Items, DescriptionTextTactical );
        }

        public string GetDescriptionTextTactical(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DescriptionTextTactical, gender);
        }
        /// <summary>
        /// Set from the enum text in Parse; when the JSON lacks it the enum's default value
        /// remains.
        /// </summary>
        public ItemFilter FilterType { get; private set; }
        public InventoryItemAudioEventListGameData InventoryAudioEventList { get; private set; }
        public Guid InventoryAudioEventListID { get; private set; }
        public bool IsQuestItem { get; private set; }
        public bool IsIngredient { get; private set; }
        public bool IsCurrency { get; private set; }
        public bool IsAdventuringItem { get; private set; }
        public bool IsJunk { get; private set; }
        public bool CanSellForFullValue { get; private set; }
        /// <summary>
        /// Read as a plain integer with no range check here, so 0 or negative values pass through
        /// as given.
        /// </summary>
        public int MaxStackSize { get; private set; }
        public bool NeverDropAsLoot { get; private set; }
        public bool CanBePickpocketed { get; private set; }
        public bool IsUnique { get; private set; }
        /// <summary>
        /// Defaults to 0 when the JSON lacks it; Parse does not check its sign.
        /// </summary>
        public int Value { get; private set; }
        public string IconTextureSmall { get; private set; }
        public string IconTextureLarge { get; private set; }
        public string PencilSketchTexture { get; private set; }
        /// <summary>
        /// Has a public setter unlike most properties here, so other code can replace the array
        /// after Parse.
        /// </summary>
        public UsableItemData[] InspectOnUseButton { get; set; }
        public bool IsPlaceholder { get; private set; }

        /// <summary>
        /// Run after Parse; the lookup result replaces any earlier list, and a missing or wrongly
        /// typed object gives InventoryItemAudioEventListGameData.Empty.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            InventoryAudioEventList = gameDataManager.GetGameDataObject(InventoryAudioEventListID) as InventoryItemAudioEventListGameData;
            if (InventoryAudioEventList == null)
            {
                InventoryAudioEventList = InventoryItemAudioEventListGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // The -1 ids keep Empty's text ids distinct from 0, the value a parsed item has when
            // its JSON lacks those properties.
            InventoryAudioEventList = InventoryItemAudioEventListGameData.Empty;
            DisplayName = -1;
            DescriptionText = -1;
            DescriptionTextTactical = -1;
        }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            // Loops token by token until this object's EndObject; any branch that throws aborts
            // the whole parse, leaving the properties assigned before it in place.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    if (currentProperty.Equals("DisplayName"))
                    {
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("DescriptionText"))
                    {
                        DescriptionText = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("DescriptionTextTactical"))
                    {
                        DescriptionTextTactical = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("FilterType"))
                    {
                        // Enum.Parse matches the member name case-sensitively, also accepts
                        // numeric text, and throws ArgumentException for an unknown name and
                        // ArgumentNullException for null.
                        FilterType = (ItemFilter)Enum.Parse(typeof(ItemFilter), jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("InventoryAudioEventListID"))
                    {
                        InventoryAudioEventListID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("IsQuestItem"))
                    {
                        IsQuestItem = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("IsIngredient"))
                    {
                        IsIngredient = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("IsCurrency"))
                    {
                        IsCurrency = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("IsAdventuringItem"))
                    {
                        IsAdventuringItem = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("IsJunk"))
                    {
                        IsJunk = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("CanSellForFullValue"))
                    {
                        CanSellForFullValue = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("MaxStackSize"))
                    {
                        // A JSON null makes .Value throw InvalidOperationException, as with every
                        // ReadAsInt32 call here.
                        MaxStackSize = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("NeverDropAsLoot"))
                    {
                        NeverDropAsLoot = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("CanBePickpocketed"))
                    {
                        CanBePickpocketed = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("IsUnique"))
                    {
                        IsUnique = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("Value"))
                    {
                        Value = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("IconTextureSmall"))
                    {
                        IconTextureSmall = jsonReader.ReadAsString();
                    }
                    else if (currentProperty.Equals("IconTextureLarge"))
                    {
                        IconTextureLarge = jsonReader.ReadAsString();
                    }
                    else if (currentProperty.Equals("PencilSketchTexture"))
                    {
                        PencilSketchTexture = jsonReader.ReadAsString();
                    }
                    else if (currentProperty.Equals("InspectOnUseButton"))
                    {
                        // Nested array data goes through ParseArray with the reader still on the
                        // property name.
                        InspectOnUseButton = GameDataObject.ParseArray<UsableItemData>( jsonReader );
                    }
                    else if (currentProperty.Equals("IsPlaceholder"))
                    {
                        IsPlaceholder = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
