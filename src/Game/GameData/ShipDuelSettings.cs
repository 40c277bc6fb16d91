namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using OEIFormats.FlowCharts;
    using System.Collections.Generic;
    using System;
    public class ShipDuelSettings : GameDataComponent
    {
        private static ShipDuelSettings s_empty;
        public ShipDuelSettings() {}
        public static ShipDuelSettings Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ShipDuelSettings();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        /// <summary>
        /// Gets the raking fire defense bonus.
        /// </summary>
        /// <value>
        /// The raking fire defense bonus.
        /// </value>
        public float RakingFireDefenseBonus { get; private set; }
        /// <summary>
        /// Gets the turn defense bonus.
        /// </summary>
        /// <value>
        /// The turn defense bonus.
        /// </value>
        public float TurnDefenseBonus { get; private set; }
        /// <summary>
        /// Gets the movement defense bonus multiplier.
        /// </summary>
        /// <value>
        /// The movement defense bonus multiplier.
        /// </value>
        public float MovementDefenseBonusMultiplier { get; private set; }
        /// <summary>
        /// Gets the cannoneer hit chance per level.
        /// </summary>
        /// <value>
        /// The cannoneer hit chance per level.
        /// </value>
        public float CannoneerHitChancePerLevel { get; private set; }
        /// <summary>
        /// Gets the incompetent helmsman accuracy malus.
        /// </summary>
        /// <value>
        /// The incompetent helmsman accuracy bonus.
        /// </value>
        public int IncompententHelmsmanAccuracyBonus { get; private set; }
        /// <summary>
        /// Gets the incompetent jib accuracy bonus.
        /// </summary>
        /// <value>
        /// The incompetent jib accuracy bonus.
        /// </value>
        public int JibAccuracyBonus { get; private set; }
        /// <summary>
        /// Gets the cannon too close penalty.
        /// </summary>
        /// <value>
        /// The cannon too close penalty.
        /// </value>
        public float CannonTooClosePenalty { get; private set; }
        /// <summary>
        /// Gets the cannon too far penalty.
        /// </summary>
        /// <value>
        /// The cannon too far penalty.
        /// </value>
        public float CannonTooFarPenalty { get; private set; }
        /// <summary>
        /// Gets the cannon max range bonus.
        /// </summary>
        /// <value>
        /// The cannon max range bonus.
        /// </value>
        public float CannonMaxRangeBonus { get; private set; }
        /// <summary>
        /// Gets the cannon hit threshold.
        /// </summary>
        /// <value>
        /// The cannon hit threshold.
        /// </value>
        public int CannonHitThreshold { get; private set; }
        /// <summary>
        /// Gets the advantage movement bonus.
        /// </summary>
        /// <value>
        /// The advantage movement bonus.
        /// </value>
        public int AdvantageMovementBonus { get; private set; }
        /// <summary>
        /// Gets the incompetent deckhands movement multiplier.
        /// </summary>
        /// <value>
        /// The incompetent deckhands movement multiplier.
        /// </value>
        public float IncompententDeckhandsMovementMultiplier { get; private set; }
        /// <summary>
        /// Gets or sets the global AI weights.
        /// </summary>
        /// <value>
        /// The global AI weights.
        /// </value>
        public ShipDuelAIWeights GlobalAIWeights { get; set; }
        /// <summary>
        /// Gets the retreat distance.
        /// </summary>
        /// <value>
        /// The retreat distance.
        /// </value>
        public int RetreatDistance { get; private set; }
        /// <summary>
        /// Gets the hold accuracy malus.
        /// </summary>
        /// <value>
        /// The hold accuracy bonus.
        /// </value>
        public float HoldAccuracyBonus { get; private set; }
        /// <summary>
        /// Gets or sets the rammee damage.
        /// </summary>
        /// <value>
        /// The rammee damage.
        /// </value>
        public ShipDamageData RammeeDamage { get; set; }
        /// <summary>
        /// Gets or sets the damage caused to the rammer.
        /// </summary>
        /// <value>
        /// The rammer damage.
        /// </value>
        public ShipDamageData RammerDamage { get; set; }
        /// <summary>
        /// Gets or sets the close to board damage.
        /// </summary>
        /// <value>
        /// The close to board damage.
        /// </value>
        public ShipDamageData[] CloseToBoardDamage { get; set; }
        /// <summary>
        /// Gets the max events.
        /// </summary>
        /// <value>
        /// The max events.
        /// </value>
        public int MaxEvents { get; private set; }
        /// <summary>
        /// Gets the injuries.
        /// </summary>
        /// <value>
        /// The injuries.
        /// </value>
        public List<AfflictionGameData> Injuries { get; private set; }
        /// <summary>
        /// Gets the injuries ids.
        /// </summary>
        /// <value>
        /// The injuries ids.
        /// </value>
        public List<Guid> InjuriesIDs { get; private set; }
        /// <summary>
        /// Gets the hit powder store chance.
        /// </summary>
        /// <value>
        /// The hit powder store chance.
        /// </value>
        public float HitPowderStoreChance { get; private set; }
        /// <summary>
        /// Gets the brace for impact injury prevention chance.
        /// </summary>
        /// <value>
        /// The brace for impact injury prevention chance.
        /// </value>
        public float BraceForImpactInjuryPreventionChance { get; private set; }
        /// <summary>
        /// Gets the raking fire sail damage multiplier.
        /// </summary>
        /// <value>
        /// The raking fire sail damage multiplier.
        /// </value>
        public float RakingFireSailDamageMultiplier { get; private set; }
        /// <summary>
        /// Gets the raking fire hull damage multiplier.
        /// </summary>
        /// <value>
        /// The raking fire hull damage multiplier.
        /// </value>
        public float RakingFireHullDamageMultiplier { get; private set; }
        /// <summary>
        /// Gets the raking fire crew damage multiplier.
        /// </summary>
        /// <value>
        /// The raking fire crew damage multiplier.
        /// </value>
        public float RakingFireCrewDamageMultiplier { get; private set; }
        /// <summary>
        /// Gets the advantage cannon max range multiplier.
        /// </summary>
        /// <value>
        /// The advantage cannon max range multiplier.
        /// </value>
        public float AdvantageCannonMaxRangeMultiplier { get; private set; }
        /// <summary>
        /// Gets the cannon result delay.
        /// </summary>
        /// <value>
        /// The cannon result delay.
        /// </value>
        public float CannonResultDelay { get; private set; }
        /// <summary>
        /// Gets the cannon instance delay.
        /// </summary>
        /// <value>
        /// The cannon instance delay.
        /// </value>
        public float CannonInstanceDelay { get; private set; }
        /// <summary>
        /// Gets the on fire cannons.
        /// </summary>
        /// <value>
        /// The on fire cannons.
        /// </value>
		public List<ScriptCall> OnFireCannons { get; private set; }
        /// <summary>
        /// Gets or sets the difficulty settings.
        /// </summary>
        /// <value>
        /// The difficulty settings.
        /// </value>
        public ShipDuelDifficultyLevel[] DifficultySettings { get; set; }
        /// <summary>
        /// Gets the repair hull event.
        /// </summary>
        /// <value>
        /// The repair hull event.
        /// </value>
        public ShipDuelEventGameData RepairHullEvent { get; private set; }
        /// <summary>
        /// Gets the repair hull event identifier.
        /// </summary>
        /// <value>
        /// The repair hull event identifier.
        /// </value>
        public Guid RepairHullEventID { get; private set; }
        /// <summary>
        /// Gets the repair sails event.
        /// </summary>
        /// <value>
        /// The repair sails event.
        /// </value>
        public ShipDuelEventGameData RepairSailsEvent { get; private set; }
        /// <summary>
        /// Gets the repair sails event identifier.
        /// </summary>
        /// <value>
        /// The repair sails event identifier.
        /// </value>
        public Guid RepairSailsEventID { get; private set; }
        /// <summary>
        /// Gets the ship sunk experience multiplier.
        /// </summary>
        /// <value>
        /// The ship sunk experience multiplier.
        /// </value>
        public float ShipSunkExperienceMultiplier { get; private set; }
        /// <summary>
        /// Gets the ship sunk tales multiplier.
        /// </summary>
        /// <value>
        /// The ship sunk tales multiplier.
        /// </value>
        public float ShipSunkTalesMultiplier { get; private set; }
        /// <summary>
        /// Gets the player surrender supply ratio.
        /// </summary>
        /// <value>
        /// The player surrender supply ratio.
        /// </value>
        public float PlayerSurrenderSupplyRatio { get; private set; }
        /// <summary>
        /// Gets the minimum player surrender supplies acquired.
        /// </summary>
        /// <value>
        /// The minimum player surrender supplies acquired.
        /// </value>
        public int PlayerSurrenderMinimumFoodDrink { get; private set; }
        /// <summary>
        /// Gets the player surrender money ratio.
        /// </summary>
        /// <value>
        /// The player surrender money ratio.
        /// </value>
        public float PlayerSurrenderMoneyRatio { get; private set; }
        /// <summary>
        /// Gets the minimum player surrender money acquired.
        /// </summary>
        /// <value>
        /// The minimum player surrender money acquired.
        /// </value>
        public int PlayerSurrenderMinimumMoney { get; private set; }
        /// <summary>
        /// Gets the player surrender sailor tales.
        /// </summary>
        /// <value>
        /// The player surrender sailor tales.
        /// </value>
        public int PlayerSurrenderSailorTales { get; private set; }
        /// <summary>
        /// Gets the close to board damage multiplier per defender rank.
        /// </summary>
        /// <value>
        /// The close to board damage multiplier per defender rank.
        /// </value>
        public float CloseToBoardDamageMultPerDefenderRank { get; private set; }
        /// <summary>
        /// Gets the close to board damage multiplier per attacker rank.
        /// </summary>
        /// <value>
        /// The close to board damage multiplier per attacker rank.
        /// </value>
        public float CloseToBoardDamageMultPerAttackerRank { get; private set; }
        /// <summary>
        /// Gets the player flee base percentage.
        /// </summary>
        /// <value>
        /// The player flee base percentage.
        /// </value>
        public float PlayerFleeBasePercentage { get; private set; }
        /// <summary>
        /// Gets the player flee rank difference multiplier.
        /// </summary>
        /// <value>
        /// The player flee rank difference multiplier.
        /// </value>
        public float PlayerFleeRankDifferenceMultiplier { get; private set; }
        /// <summary>
        /// Gets the player flee speed difference multiplier.
        /// </summary>
        /// <value>
        /// The player flee speed difference multiplier.
        /// </value>
        public float PlayerFleeSpeedDifferenceMultiplier { get; private set; }
        /// <summary>
        /// Gets the player flee minimum chance.
        /// </summary>
        /// <value>
        /// The player flee minimum chance.
        /// </value>
        public float PlayerFleeMinimumChance { get; private set; }
        /// <summary>
        /// Gets the player flee maximum chance.
        /// </summary>
        /// <value>
        /// The player flee maximum chance.
        /// </value>
        public float PlayerFleeMaximumChance { get; private set; }
        /// <summary>
        /// Gets the intimidate chance base value.
        /// </summary>
        /// <value>
        /// The intimidate chance base value.
        /// </value>
        public float IntimidateChanceBaseValue { get; private set; }
        /// <summary>
        /// Gets the intimidate level difference multiplier.
        /// </summary>
        /// <value>
        /// The intimidate level difference multiplier.
        /// </value>
        public float IntimidateLevelDifferenceMultiplier { get; private set; }
        /// <summary>
        /// Gets the intimidate defender difference multiplier.
        /// </summary>
        /// <value>
        /// The intimidate defender difference multiplier.
        /// </value>
        public float IntimidateDefenderDifferenceMultiplier { get; private set; }
        /// <summary>
        /// Gets the intimidate money multiplier.
        /// </summary>
        /// <value>
        /// The intimidate money multiplier.
        /// </value>
        public int IntimidateMoneyMultiplier { get; private set; }
        /// <summary>
        /// Gets the intimidate supply multiplier.
        /// </summary>
        /// <value>
        /// The intimidate supply multiplier.
        /// </value>
        public int IntimidateSupplyMultiplier { get; private set; }
        /// <summary>
        /// Gets the intimidate adjustment.
        /// </summary>
        /// <value>
        /// The intimidate adjustment.
        /// </value>
        public ChangeStrengthGameData IntimidateAdjustment { get; private set; }
        /// <summary>
        /// Gets the intimidate adjustment identifier.
        /// </summary>
        /// <value>
        /// The intimidate adjustment identifier.
        /// </value>
        public Guid IntimidateAdjustmentID { get; private set; }
        /// <summary>
        /// Gets the intimidate food loot list.
        /// </summary>
        /// <value>
        /// The intimidate food loot list.
        /// </value>
        public LootListGameData IntimidateFoodLootList { get; private set; }
        /// <summary>
        /// Gets the intimidate food loot list identifier.
        /// </summary>
        /// <value>
        /// The intimidate food loot list identifier.
        /// </value>
        public Guid IntimidateFoodLootListID { get; private set; }
        /// <summary>
        /// Gets the intimidate drink loot list.
        /// </summary>
        /// <value>
        /// The intimidate drink loot list.
        /// </value>
        public LootListGameData IntimidateDrinkLootList { get; private set; }
        /// <summary>
        /// Gets the intimidate drink loot list identifier.
        /// </summary>
        /// <value>
        /// The intimidate drink loot list identifier.
        /// </value>
        public Guid IntimidateDrinkLootListID { get; private set; }
        /// <summary>
        /// Updates the references.
        /// </summary>
        /// <param name="gameDataManager">The game data manager.</param>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            RepairHullEvent = gameDataManager.GetGameDataObject(RepairHullEventID) as ShipDuelEventGameData;
            if (RepairHullEvent == null)
            {
                RepairHullEvent = ShipDuelEventGameData.Empty;
            }
            RepairSailsEvent = gameDataManager.GetGameDataObject(RepairSailsEventID) as ShipDuelEventGameData;
            if (RepairSailsEvent == null)
            {
                RepairSailsEvent = ShipDuelEventGameData.Empty;
            }
            IntimidateAdjustment = gameDataManager.GetGameDataObject(IntimidateAdjustmentID) as ChangeStrengthGameData;
            if (IntimidateAdjustment == null)
            {
                IntimidateAdjustment = ChangeStrengthGameData.Empty;
            }
            IntimidateFoodLootList = gameDataManager.GetGameDataObject(IntimidateFoodLootListID) as LootListGameData;
            if (IntimidateFoodLootList == null)
            {
                IntimidateFoodLootList = LootListGameData.Empty;
            }
            IntimidateDrinkLootList = gameDataManager.GetGameDataObject(IntimidateDrinkLootListID) as LootListGameData;
            if (IntimidateDrinkLootList == null)
            {
                IntimidateDrinkLootList = LootListGameData.Empty;
            }
            Injuries = new List<AfflictionGameData>();
            if (InjuriesIDs != null)
            {
                for (int i = 0; i < InjuriesIDs.Count; i++)
                {
                    if (InjuriesIDs[i] != Guid.Empty)
                    {
                        AfflictionGameData affliction = gameDataManager.GetGameDataObject(InjuriesIDs[i]) as AfflictionGameData;
                        if (affliction != null)
                        {
                            Injuries.Add(affliction);
                        }
                        else
                        {
                            Injuries.Add(AfflictionGameData.Empty);
                        }
                    }
                    else
                    {
                        Injuries.Add(AfflictionGameData.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Inits the empty component.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            RepairHullEvent = ShipDuelEventGameData.Empty;
            RepairSailsEvent = ShipDuelEventGameData.Empty;
            IntimidateAdjustment = ChangeStrengthGameData.Empty;
            IntimidateFoodLootList = LootListGameData.Empty;
            IntimidateDrinkLootList = LootListGameData.Empty;
            Injuries = new List<AfflictionGameData>();
        }
        /// <summary>
        /// Parses the specified json reader.
        /// </summary>
        /// <param name="jsonReader">The json reader.</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("RakingFireDefenseBonus"))
                    {
                        RakingFireDefenseBonus = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("TurnDefenseBonus"))
                    {
                        TurnDefenseBonus = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("MovementDefenseBonusMultiplier"))
                    {
                        MovementDefenseBonusMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("CannoneerHitChancePerLevel"))
                    {
                        CannoneerHitChancePerLevel = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("IncompententHelmsmanAccuracyBonus"))
                    {
                        IncompententHelmsmanAccuracyBonus = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("JibAccuracyBonus"))
                    {
                        JibAccuracyBonus = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("CannonTooClosePenalty"))
                    {
                        CannonTooClosePenalty = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("CannonTooFarPenalty"))
                    {
                        CannonTooFarPenalty = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("CannonMaxRangeBonus"))
                    {
                        CannonMaxRangeBonus = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("CannonHitThreshold"))
                    {
                        CannonHitThreshold = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("AdvantageMovementBonus"))
                    {
                        AdvantageMovementBonus = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("IncompententDeckhandsMovementMultiplier"))
                    {
                        IncompententDeckhandsMovementMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("GlobalAIWeights"))
                    {
                        GlobalAIWeights = new ShipDuelAIWeights();
                        GameDataStructure.Parse(jsonReader, GlobalAIWeights);
                    }
                    else if (propertyName.Equals("RetreatDistance"))
                    {
                        RetreatDistance = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("HoldAccuracyBonus"))
                    {
                        HoldAccuracyBonus = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("RammeeDamage"))
                    {
                        RammeeDamage = new ShipDamageData();
                        GameDataStructure.Parse(jsonReader, RammeeDamage);
                    }
                    else if (propertyName.Equals("RammerDamage"))
                    {
                        RammerDamage = new ShipDamageData();
                        GameDataStructure.Parse(jsonReader, RammerDamage);
                    }
                    else if (propertyName.Equals("CloseToBoardDamage"))
                    {
                        CloseToBoardDamage = GameDataObject.ParseArray<ShipDamageData>(jsonReader);
                    }
                    else if (propertyName.Equals("MaxEvents"))
                    {
                        MaxEvents = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("InjuriesIDs"))
                    {
                        InjuriesIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (propertyName.Equals("HitPowderStoreChance"))
                    {
                        HitPowderStoreChance = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("BraceForImpactInjuryPreventionChance"))
                    {
                        BraceForImpactInjuryPreventionChance = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("RakingFireSailDamageMultiplier"))
                    {
                        RakingFireSailDamageMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("RakingFireHullDamageMultiplier"))
                    {
                        RakingFireHullDamageMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("RakingFireCrewDamageMultiplier"))
                    {
                        RakingFireCrewDamageMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("AdvantageCannonMaxRangeMultiplier"))
                    {
                        AdvantageCannonMaxRangeMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("CannonResultDelay"))
                    {
                        CannonResultDelay = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("CannonInstanceDelay"))
                    {
                        CannonInstanceDelay = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("OnFireCannons"))
                    {
                        OnFireCannons = GameDataObject.ParseScript(jsonReader);
                    }
                    else if (propertyName.Equals("DifficultySettings"))
                    {
                        DifficultySettings = GameDataObject.ParseArray<ShipDuelDifficultyLevel>(jsonReader);
                    }
                    else if (propertyName.Equals("RepairHullEventID"))
                    {
                        RepairHullEventID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("RepairSailsEventID"))
                    {
                        RepairSailsEventID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ShipSunkExperienceMultiplier"))
                    {
                        ShipSunkExperienceMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("ShipSunkTalesMultiplier"))
                    {
                        ShipSunkTalesMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("PlayerSurrenderSupplyRatio"))
                    {
                        PlayerSurrenderSupplyRatio = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("PlayerSurrenderMinimumFoodDrink"))
                    {
                        PlayerSurrenderMinimumFoodDrink = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("PlayerSurrenderMoneyRatio"))
                    {
                        PlayerSurrenderMoneyRatio = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("PlayerSurrenderMinimumMoney"))
                    {
                        PlayerSurrenderMinimumMoney = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("PlayerSurrenderSailorTales"))
                    {
                        PlayerSurrenderSailorTales = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("CloseToBoardDamageMultPerDefenderRank"))
                    {
                        CloseToBoardDamageMultPerDefenderRank = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("CloseToBoardDamageMultPerAttackerRank"))
                    {
                        CloseToBoardDamageMultPerAttackerRank = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("PlayerFleeBasePercentage"))
                    {
                        PlayerFleeBasePercentage = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("PlayerFleeRankDifferenceMultiplier"))
                    {
                        PlayerFleeRankDifferenceMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("PlayerFleeSpeedDifferenceMultiplier"))
                    {
                        PlayerFleeSpeedDifferenceMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("PlayerFleeMinimumChance"))
                    {
                        PlayerFleeMinimumChance = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("PlayerFleeMaximumChance"))
                    {
                        PlayerFleeMaximumChance = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("IntimidateChanceBaseValue"))
                    {
                        IntimidateChanceBaseValue = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("IntimidateLevelDifferenceMultiplier"))
                    {
                        IntimidateLevelDifferenceMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("IntimidateDefenderDifferenceMultiplier"))
                    {
                        IntimidateDefenderDifferenceMultiplier = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("IntimidateMoneyMultiplier"))
                    {
                        IntimidateMoneyMultiplier = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("IntimidateSupplyMultiplier"))
                    {
                        IntimidateSupplyMultiplier = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("IntimidateAdjustmentID"))
                    {
                        IntimidateAdjustmentID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("IntimidateFoodLootListID"))
                    {
                        IntimidateFoodLootListID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("IntimidateDrinkLootListID"))
                    {
                        IntimidateDrinkLootListID = new Guid(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
