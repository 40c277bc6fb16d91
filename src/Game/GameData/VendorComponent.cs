using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class VendorComponent : GameDataComponent
    {
        // Constructor
        public VendorComponent() : base()
        {
        }

        /// <summary>
        /// Gets an empty component of this type
        /// </summary>
        public static VendorComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new VendorComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        private static VendorComponent s_empty;


        /// <summary>
        /// Name of the vendor (Bob, Vince the Vampire, Ishani...)
        /// </summary>
        public Int32 VendorName { get; private set; }

        public StringTableType VendorNameStringTable
        {
            get { return StringTableType.Interactables; }
        }

        public string GetVendorName()
        {
            return StringTableManager.GetText(StringTableType.Interactables, VendorName);
        }

        public string GetVendorName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Interactables, VendorName, gender);
        }
        
        /// <summary>
        /// The icon that lets the player know this vendor is a store
        /// </summary>
        public string StoreIconPath { get; private set; }

        /// <summary>
        /// The portrait that is displayed when this vendor is displayed in a shop UI
        /// </summary>
        public string PortraitPath { get; private set; }

        public FactionGameData StartingFaction { get; private set; }

        /// <summary>
        /// Determines the starting faction of this vendor, which can be modified by conditional expressions
        /// </summary>
        public Guid StartingFactionID { get; private set; }

        /// <summary>
        /// If the conditions are met, then these rates will replace the defaults. will evaluate by the order that they are listed
        /// </summary>
        public ConditionalizedVendorRates[] ConditionalRates { get; set; }

        /// <summary>
        /// Displayed when player attempts to purchase an item that is locked.
        /// </summary>
        public Int32 LockedDescriptionString { get; private set; }

        public StringTableType LockedDescriptionStringStringTable
        {
            get { return StringTableType.Items; }
        }

        public string GetLockedDescriptionString()
        {
            return StringTableManager.GetText(StringTableType.Items, LockedDescriptionString);
        }

        public string GetLockedDescriptionString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, LockedDescriptionString, gender);
        }

        /// <see cref="GameDataComponent.UpdateReferences"/> for details
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            StartingFaction = gameDataManager.GetGameDataObject(StartingFactionID) as FactionGameData;
            
            // If we're missing data, default to an empty reference rather than a NULL reference.
            if (StartingFaction == null)
            {
                StartingFaction = FactionGameData.Empty;
            }

            //Update references for ConditionalRates objects 
            if (ConditionalRates == null)
            {
                ConditionalRates = new ConditionalizedVendorRates[0];
            }
            for (int i = 0; i < ConditionalRates.Length; ++i)
            {
                ConditionalRates[i].UpdateReferences(gameDataManager);
            }
        }

        protected override void InitEmptyComponent()
        {
            StartingFaction = FactionGameData.Empty;
            ConditionalRates = new ConditionalizedVendorRates[0];
            VendorName = -1;
            LockedDescriptionString = -1;
        }

        /// <see cref="GameDataComponent.Parse"/> for details
        public override void Parse(JsonTextReader jsonReader)
        {
            // Loop through the json tokens
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;
                    if (s.Equals("VendorName"))
                    {
                        this.VendorName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (s.Equals("StoreIconPath"))
                    {
                        this.StoreIconPath = jsonReader.ReadAsString();
                    }
                    else if (s.Equals("PortraitPath"))
                    {
                        this.PortraitPath = jsonReader.ReadAsString();
                    }
                    else if (s.Equals("StartingFactionID"))
                    {
                        this.StartingFactionID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("ConditionalRates"))
                    {
                        ConditionalRates = GameDataObject.ParseArray<ConditionalizedVendorRates>(jsonReader);
                    }else if (s.Equals("LockedDescriptionString"))
                    {
                        this.LockedDescriptionString = jsonReader.ReadAsInt32().Value;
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
