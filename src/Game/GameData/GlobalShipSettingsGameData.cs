/*
 * Holds the global ship and crew tuning values, including survival tables, repair rates, morale
 * numbers, trait thresholds and slot placeholders, and exposes them through a lazily found
 * instance. Every value property reads through a single GlobalShipSettingsComponent that
 * AssignComponentLinks links in, falling back to the component's Empty. The helper methods
 * interpret the CrewTraitUnlockRequirements table, where an entry's index is a trait level and its
 * SailorTales is that level's threshold, and they search SlotPlaceholderItems by slot type.
 */
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.GameData
{
    public class GlobalShipSettingsGameData : GameDataObject
    {
        public const string DataTypeID = "10e973fb-0f0f-461c-9c21-dd4b8f675350";
        public const string BundleName = "global";

        public GlobalShipSettingsGameData()
        {
        }

        /// <summary>
        /// Shared placeholder object, created lazily on first access and reused afterwards.
        /// </summary>
        static GlobalShipSettingsGameData s_empty;
        public static GlobalShipSettingsGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new GlobalShipSettingsGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        static GlobalShipSettingsGameData s_instance;
        /// <summary>
        /// Cached once the lookup returns non-null; a null result is retried on the next access.
        /// </summary>
        public static GlobalShipSettingsGameData Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = ResourceManager.GetFirstGameDataObject<GlobalShipSettingsGameData>();
                return s_instance;
            }
        }

        public GlobalShipSettingsComponent GlobalShipSettingsComponent { get; private set; }

        public ShipCrewSurvivalState[] HungerSurvivalTable              { get { return GlobalShipSettingsComponent.HungerSurvivalTable; } }
        public ShipCrewSurvivalState[] ThirstSurvivalTable              { get { return GlobalShipSettingsComponent.ThirstSurvivalTable; } }
        public int BaseRepairUnitHeal                                   { get { return GlobalShipSettingsComponent.BaseRepairUnitHeal; } }
        public float BaseRepairUnitUseRate                              { get { return GlobalShipSettingsComponent.BaseRepairUnitUseRate; } }
        public ShipCrewLevelUpThreshold[] CrewTraitUnlockRequirements   { get { return GlobalShipSettingsComponent.CrewTraitUnlockRequirements; } }
        public ShipSlotUpgradePair[]    SlotPlaceholderItems            { get { return GlobalShipSettingsComponent.SlotPlaceholderItems; } }
        public int MedicalSuppliesPerInjuryDay                          { get { return GlobalShipSettingsComponent.MedicalSuppliesPerInjuryDay; } }
        public GlossaryEntryGameData    MoraleGlossaryEntry             { get { return GlobalShipSettingsComponent.MoraleGlossaryEntry; } }
        public System.Guid              MoraleGlossaryEntryID           { get { return GlobalShipSettingsComponent.MoraleGlossaryEntryID; } }
        public GlossaryEntryGameData    FoodGlossaryEntry               { get { return GlobalShipSettingsComponent.FoodGlossaryEntry; } }
        public System.Guid              FoodGlossaryEntryID             { get { return GlobalShipSettingsComponent.FoodGlossaryEntryID; } }
        public GlossaryEntryGameData    DrinkGlossaryEntry              { get { return GlobalShipSettingsComponent.DrinkGlossaryEntry; } }
        public System.Guid              DrinkGlossaryEntryID            { get { return GlobalShipSettingsComponent.DrinkGlossaryEntryID; } }
        public int                      ShipDuelMoraleFleeInferior      { get { return GlobalShipSettingsComponent.ShipDuelMoraleFleeInferior; } }
        public int                      ShipDuelMoraleFleeSuperior      { get { return GlobalShipSettingsComponent.ShipDuelMoraleFleeSuperior; } }
        public int                      ShipDuelMoraleWinInferior       { get { return GlobalShipSettingsComponent.ShipDuelMoraleWinInferior; } }
        public int                      ShipDuelMoraleWinSuperior       { get { return GlobalShipSettingsComponent.ShipDuelMoraleWinSuperior; } }
        public ShipMoraleState[]        MoraleStates => GlobalShipSettingsComponent.MoraleStates;
        public int                      ShipLootCoinToMoraleRate        { get { return GlobalShipSettingsComponent.ShipLootCoinToMoraleRate; } }
        public float                    NotEnoughCrewTravelSpeedMult    { get { return GlobalShipSettingsComponent.NotEnoughCrewTravelSpeedMult; } }
        public ShipCaptainGameData      PlayerCaptain                   { get { return GlobalShipSettingsComponent.PlayerCaptain; } }
        public System.Guid              PlayerCaptainID                 { get { return GlobalShipSettingsComponent.PlayerCaptainID; } }


        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // Unlike the references class, a missing component is replaced by
            // GlobalShipSettingsComponent.Empty, so the properties never dereference null.
            GlobalShipSettingsComponent = GetComponent(typeof(GlobalShipSettingsComponent)) as GlobalShipSettingsComponent;

            if (GlobalShipSettingsComponent == null)
                GlobalShipSettingsComponent = GlobalShipSettingsComponent.Empty;
        }

        /// <summary>
        /// Scans from the last entry downward and returns the highest index whose threshold
        /// sailorTales meets. With thresholds [0, 5, 12], 7 gives 1 and 20 gives 2. A value below
        /// every threshold, or an empty table, gives 0.
        /// </summary>
        public int GetCrewTraitLevel(int sailorTales)
        {
            for( int i = this.CrewTraitUnlockRequirements.Length - 1; i >= 0; i-- )
            {
                if( sailorTales >= this.CrewTraitUnlockRequirements[i].SailorTales )
                {
                    return i;
                }
            }

            return 0;
        }

        public int GetSailorTalesForTraitLevel(int traits)
        {
            // The trait level is passed through ClampInBounds on the table before it is used as an
            // index.
            return this.CrewTraitUnlockRequirements[this.CrewTraitUnlockRequirements.ClampInBounds(traits)].SailorTales;
        }

        /// <summary>
        /// Count, None and Reserve get 0. Captain can reach the last index of the unlock table, and
        /// every other job stops one below it; with five entries that is 4 for Captain and 3 for
        /// the others.
        /// </summary>
        public int GetMaxTraitLevel(ShipCrewJobType jobType)
        {
            if (jobType == ShipCrewJobType.Count || jobType == ShipCrewJobType.None || jobType == ShipCrewJobType.Reserve)
                return 0;

            if (jobType == ShipCrewJobType.Captain)
                return this.CrewTraitUnlockRequirements.Length - 1;
            else
                return this.CrewTraitUnlockRequirements.Length - 2;
        }

        /// <summary>
        /// Returns the first entry whose slot matches; later duplicates are ignored, and null means
        /// no entry has that slot.
        /// </summary>
        public ShipUpgradeGameData GetPlaceholderItem(ShipUpgradeSlotType type)
        {
            foreach( var slot in this.SlotPlaceholderItems )
            {
                if( slot.Slot == type )
                {
                    return slot.Upgrade;
                }
            }

            return null;
        }
    }
}
