using System;
using System.Collections.Generic;
using System.Linq;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    /// <summary>
    /// This object represents a GodChallenge which makes the game harder in different ways.
    /// </summary>
    public class GodChallengeGameData : GameDataObject, IDisplayName
    {
        public const string DataTypeID = "6e349ad0-f955-4463-8310-fb0fd128d62c";
        public const string BundleName = "global";

        public GodChallengeGameData()
            : base() { }

        private static GodChallengeGameData s_empty = null;
        public static GodChallengeGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new GodChallengeGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public GodChallengeComponent GodChallengeComponent { get; private set; }

        /// <summary>
        /// The GodChallengeType that corresponds to this GodChallenge
        /// </summary>
        public GodChallengeType Type { get { return GodChallengeComponent.Type; } }
        /// <summary>
        /// Challenge name DBID
        /// </summary>
        public int DisplayName { get { return GodChallengeComponent.DisplayName; } }
        /// <summary>
        /// Gets the display name (not possible with DBStringID as a prop)
        /// </summary>
        public string GetDisplayName() { return GodChallengeComponent.GetDisplayName(); }
        /// <summary>
        /// Gets the display name with gender (not possible with DBStringID as a prop)
        /// </summary>
        public string GetDisplayName(Gender gender) { return GodChallengeComponent.GetDisplayName(gender); }
        /// <summary>
        /// An icon file name to be displayed in constellations
        /// </summary>
        public string StarsSprite { get { return GodChallengeComponent.StarsSprite; } }
        /// <summary>
        /// An icon file name to be displayed for the constellation (filled)
        /// </summary>
        public string FilledConstellationSprite { get { return GodChallengeComponent.FilledConstellationSprite; } }
        /// <summary>
        /// An icon file name to be displayed for the constellation (selected)
        /// </summary>
        public string SelectedConstellationSprite { get { return GodChallengeComponent.SelectedConstellationSprite; } }
        /// <summary>
        /// In order to select challenge, all of these things must be completed by the player.
        /// </summary>
        public PrerequisiteData ActivationPrerequisites { get { return GodChallengeComponent.ActivationPrerequisites; } }
        /// <summary>
        /// Cheats are disabled while this challenge is enabled.
        /// </summary>
        public bool DisableCheats { get { return GodChallengeComponent.DisableCheats; } }
        /// <summary>
        /// Mods are disabled while this challenge is enabled.
        /// </summary>
        public bool DisableMods { get { return GodChallengeComponent.DisableMods; } }
        /// <summary>
        /// If this challenge is enabled, new games will not benefit from new game bonuses.
        /// </summary>
        public bool DisablesNewGameBonuses { get { return GodChallengeComponent.DisablesNewGameBonuses; } }
        /// <summary>
        /// If challenge is enabled, an ability will be added to player party.
        /// </summary>
        public GenericAbilityGameData AddAbilityToParty { get { return GodChallengeComponent.AddAbilityToParty; } }
        /// <summary>
        /// Link to GenericAbilityGameData.
        /// </summary>
        public Guid AddAbilityToPartyID { get { return GodChallengeComponent.AddAbilityToPartyID; } }
        /// <summary>
        /// Prevents player from retreating combat
        /// </summary>
        public bool CannotFleeCombat { get { return GodChallengeComponent.CannotFleeCombat; } }
        /// <summary>
        /// Prevents player from pausing in battle
        /// </summary>
        public bool CannotPause { get { return GodChallengeComponent.CannotPause; } }
        /// <summary>
        /// Prevents player from using slow mode
        /// </summary>
        public bool CannotSlow { get { return GodChallengeComponent.CannotSlow; } }
        /// <summary>
        /// Multiplier for experience granted
        /// </summary>
        public float ExperienceMultiplier { get { return GodChallengeComponent.ExperienceMultiplier; } }
        /// <summary>
        /// Multiplier for enemy level
        /// </summary>
        public float EnemyLevelMultiplier { get { return GodChallengeComponent.EnemyLevelMultiplier; } }
        /// <summary>
        /// Expert mode
        /// </summary>
        public bool ExpertMode { get { return GodChallengeComponent.ExpertMode; } }
        /// <summary>
        /// Trial of Iron
        /// </summary>
        public bool TrialOfIron { get { return GodChallengeComponent.TrialOfIron; } }
        /// <summary>
        /// Path of the Damned
        /// </summary>
        public bool PathOfTheDamned { get { return GodChallengeComponent.PathOfTheDamned; } }
        /// <summary>
        /// Enemy level scaling only goes up.
        /// </summary>
        public bool LevelScalingOnlyUp { get { return GodChallengeComponent.LevelScalingOnlyUp; } }
        /// <summary>
        /// Player may not recruit new party members.
        /// </summary>
        public bool ProhibitPartyMembers { get { return GodChallengeComponent.ProhibitPartyMembers; } }
        /// <summary>
        /// Enables equipment wear
        /// </summary>
        public bool EnableEquipmentWear { get { return GodChallengeComponent.EnableEquipmentWear; } }
        /// <summary>
        /// How much the fog reveals around player (if any)
        /// </summary>
        public float FogRevealRadiusBonus { get { return GodChallengeComponent.FogRevealRadiusBonus; } }
        /// <summary>
        /// How much the fog reveals around player when well lit (if any)
        /// </summary>
        public float WellLitFogRevealRadiusBonus { get { return GodChallengeComponent.WellLitFogRevealRadiusBonus; } }
        /// <summary>
        /// Additional effects
        /// </summary>
        public GuiDatabaseString[] AdditionalEffectStrings { get { return GodChallengeComponent.AdditionalEffectStrings;  } }
        /// <summary>
        /// UI ordering of challenges
        /// </summary>
        public int UIOrder { get { return GodChallengeComponent.UIOrder; } }
        /// <summary>
        /// Determines, will the clock be displayed in HUD.
        /// </summary>
        public bool EnableEndOfWorldCountdown { get { return GodChallengeComponent.EnableEndOfWorldCountdown; } }
        /// <summary>
        /// Applies spoilage to food items.
        /// </summary>
        public bool FoodSpoils { get { return GodChallengeComponent.FoodSpoils; } }
        /// <summary>
        /// If true, move modes are determined by this challenge.
        /// </summary>
        public bool OverrideMovers { get { return GodChallengeComponent.OverrideMovers; } }
        /// <summary>
        /// Modifier to ship rank
        /// </summary>
        public int ShipRankModifier { get { return GodChallengeComponent.ShipRankModifier; } }
        /// <summary>
        /// Resources are per rest
        /// </summary>
        public bool PerRestResources { get { return GodChallengeComponent.PerRestResources; } }
        /// <summary>
        /// Health regeneration restricted
        /// </summary>
        public bool RestrictHealthRegeneration { get { return GodChallengeComponent.RestrictHealthRegeneration; } }
        /// <summary>
        /// Only prepared meals count for resting
        /// </summary>
        public bool OnlyPreparedMealsRest { get { return GodChallengeComponent.OnlyPreparedMealsRest; } }
        /// <summary>
        /// Numbers are obfuscated
        /// </summary>
        public bool ObfuscateNumbers { get { return GodChallengeComponent.ObfuscateNumbers; } }
        /// <summary>
        /// Activates all challenges.
        /// </summary>
        public bool ActivatesAllChallenges { get { return GodChallengeComponent.ActivatesAllChallenges; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            GodChallengeComponent = GetComponent(typeof(GodChallengeComponent)) as GodChallengeComponent;
            if (GodChallengeComponent == null)
            {
                GodChallengeComponent = GodChallengeComponent.Empty;
            }
        }

        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        public static bool AnyEnabledChallenge(Predicate<GodChallengeGameData> predicate)
        {
            IList<GodChallengeGameData> enabledChallenges = GameState.Option.EnabledGodChallenges;

            for (int i = 0; i < enabledChallenges.Count; i++)
            {
                if (predicate(enabledChallenges[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public static int GetShipRankModifier()
        {
            int result = 0;
            IList<GodChallengeGameData> enabledChallenges = GameState.Option.EnabledGodChallenges;

            for (int i = 0; i < enabledChallenges.Count; i++)
            {
                result += enabledChallenges[i].ShipRankModifier;
            }

            return result;
        }

        public static readonly Predicate<GodChallengeGameData> DisablesCheatsPredicate = (challenge => challenge.DisableCheats);
        public static readonly Predicate<GodChallengeGameData> DisablesModsPredicate = (challenge => challenge.DisableMods);


        public static readonly Predicate<GodChallengeGameData> CannotFleeCombatPredicate = (challenge => challenge.CannotFleeCombat);
        public static readonly Predicate<GodChallengeGameData> CannotPausePredicate = (challenge => challenge.CannotPause);
        public static readonly Predicate<GodChallengeGameData> CannotSlowPredicate = (challenge => challenge.CannotSlow);

        public static readonly Predicate<GodChallengeGameData> ExpertModePredicate = (challenge => challenge.ExpertMode);
        public static readonly Predicate<GodChallengeGameData> TrialOfIronPredicate = (challenge => challenge.TrialOfIron);
        public static readonly Predicate<GodChallengeGameData> PathOfTheDamnedPredicate = (challenge => challenge.PathOfTheDamned);

        public static readonly Predicate<GodChallengeGameData> LevelScalingOnlyUpPredicate = (challenge => challenge.LevelScalingOnlyUp);
        public static readonly Predicate<GodChallengeGameData> ProhibitPartyMembersPredicate = (challenge => challenge.ProhibitPartyMembers);
        public static readonly Predicate<GodChallengeGameData> EnableEquipmentWearPredicate = (challenge => challenge.EnableEquipmentWear);
        public static readonly Predicate<GodChallengeGameData> EnableDoomsDayTimerPredicate = (challenge => challenge.EnableEndOfWorldCountdown);

        public static readonly Predicate<GodChallengeGameData> FoodSpoilsPredicate = (challenge => challenge.FoodSpoils);
        public static readonly Predicate<GodChallengeGameData> OverrideMoversPredicate = (challenge => challenge.OverrideMovers);

        public static readonly Predicate<GodChallengeGameData> PerRestResourcesPredicate = (challenge => challenge.PerRestResources);
        public static readonly Predicate<GodChallengeGameData> RestrictHealthRegenerationPredicate = (challenge => challenge.RestrictHealthRegeneration);
        public static readonly Predicate<GodChallengeGameData> OnlyPreparedMealsRestPredicate = (challenge => challenge.OnlyPreparedMealsRest);
        public static readonly Predicate<GodChallengeGameData> ObfuscateNumberPredicate = (challenge => challenge.ObfuscateNumbers);
        public static readonly Predicate<GodChallengeGameData> DisablesNewGameBonusesPredicate = predicate => predicate.DisablesNewGameBonuses;

        public static bool DoObfuscateNumbers
        {
            get
            {
                return AnyEnabledChallenge(ObfuscateNumberPredicate);
            }
        }

        public string GetEffectsList()
        {
            string result = string.Empty;

            string attachedChallenges = string.Empty;

            if (ExpertMode)
            {
                attachedChallenges = TextUtils.Join(GuiStringTable.Comma(), attachedChallenges, GuiStringTable.GetText(142)); // Expert mode
            }

            if (TrialOfIron)
            {
                attachedChallenges = TextUtils.Join(GuiStringTable.Comma(), attachedChallenges, GuiStringTable.GetText(151)); // Trial of Iron
            }

            if (PathOfTheDamned)
            {
                attachedChallenges = TextUtils.Join(GuiStringTable.Comma(), attachedChallenges, GuiStringTable.GetText(153)); // Path of the Damned
            }

            if (!String.IsNullOrEmpty(attachedChallenges))
            {
                result = TextUtils.Join("\n", result, " • " + attachedChallenges);
            }

            if (AdditionalEffectStrings != null)
            {
                foreach (GuiDatabaseString str in AdditionalEffectStrings)
                {
                    result = TextUtils.Join("\n", result, " • " + str.GetString());
                }
            }

            if (LevelScalingOnlyUp)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(3498) +
                    GuiStringTable.Format(1731, GuiStringTable.GetText(4101)));
            }

            if (CannotFleeCombat)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(4953));
            }

            if (CannotPause)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(4949));

                if (StringTableManager.StringExists(StringTableType.Gui, 5280))
                {
                    result = TextUtils.Join("\n", result, " • " + GuiStringTable.Format(5280, GuiStringTable.Seconds(TacticalModeManager.TimedTurnsDuration, "#0")));
                }
            }

            if (CannotSlow)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(4950));
            }

            if (ProhibitPartyMembers)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(4951));
            }

            if (EnableEquipmentWear)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(4990));
            }

            if (FogRevealRadiusBonus != 0f)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.Format(4996, TextUtils.FormatDistanceBonus(FogRevealRadiusBonus)));
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(4997));
            }

            if (FoodSpoils)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(5151));
            }

            if (PerRestResources)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(5226));
            }

            if (RestrictHealthRegeneration)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(5227));
            }

            if (OnlyPreparedMealsRest)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(5228));
            }

            if (ObfuscateNumbers)
            {
                result = TextUtils.Join("\n", result, " • " + GuiStringTable.GetText(5242));
            }

            return result;
        }

    }

    /// <summary>
    /// This class is used to reference GodChallengeGameData objects.
    /// </summary>
    [Serializable]
    public class GodChallengeGameDataReference : GameDataReference
    {
        public GodChallengeGameDataReference()
            : base() { }

        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("6e349ad0-f955-4463-8310-fb0fd128d62c") };

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        private GodChallengeGameData m_data;

        public GodChallengeGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();

                return m_data;
            }
        }

        public static implicit operator GodChallengeGameData(GodChallengeGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as GodChallengeGameData;

            if (m_data == null)
            {
                m_data = GodChallengeGameData.Empty;

                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public GodChallengeComponent GodChallengeComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.GodChallengeComponent;
                }

                AssignReference();

                return m_data.GodChallengeComponent;
            }
        }


        /// <summary>
        /// The GodChallengeType that corresponds to this GodChallenge
        /// </summary>
        public GodChallengeType Type { get { return GodChallengeComponent.Type; } }
        /// <summary>
        /// Challenge name DBID
        /// </summary>
        public int DisplayName { get { return GodChallengeComponent.DisplayName; } }
        /// <summary>
        /// Gets the display name (not possible with DBStringID as a prop)
        /// </summary>
        public string GetDisplayName() { return GodChallengeComponent.GetDisplayName(); }
        /// <summary>
        /// Gets the display name with gender (not possible with DBStringID as a prop)
        /// </summary>
        public string GetDisplayName(Gender gender) { return GodChallengeComponent.GetDisplayName(gender); }
        /// <summary>
        /// An icon file name to be displayed in constellations
        /// </summary>
        public string StarsSprite { get { return GodChallengeComponent.StarsSprite; } }
        /// <summary>
        /// An icon file name to be displayed for the constellation (filled)
        /// </summary>
        public string FilledConstellationSprite { get { return GodChallengeComponent.FilledConstellationSprite; } }
        /// <summary>
        /// An icon file name to be displayed for the constellation (selected)
        /// </summary>
        public string SelectedConstellationSprite { get { return GodChallengeComponent.SelectedConstellationSprite; } }
        /// <summary>
        /// In order to select challenge, all of these things must be completed by the player.
        /// </summary>
        public PrerequisiteData ActivationPrerequisites { get { return GodChallengeComponent.ActivationPrerequisites; } }
        /// <summary>
        /// Cheats are disabled while this challenge is enabled.
        /// </summary>
        public bool DisableCheats { get { return GodChallengeComponent.DisableCheats; } }
        /// <summary>
        /// Mods are disabled while this challenge is enabled.
        /// </summary>
        public bool DisableMods { get { return GodChallengeComponent.DisableMods; } }
        /// <summary>
        /// If this challenge is enabled, new games will not benefit from new game bonuses.
        /// </summary>
        public bool DisablesNewGameBonuses { get { return GodChallengeComponent.DisablesNewGameBonuses; } }
        /// <summary>
        /// If challenge is enabled, an ability will be added to player party.
        /// </summary>
        public GenericAbilityGameData AddAbilityToParty { get { return GodChallengeComponent.AddAbilityToParty; } }
        /// <summary>
        /// Link to GenericAbilityGameData.
        /// </summary>
        public Guid AddAbilityToPartyID { get { return GodChallengeComponent.AddAbilityToPartyID; } }
        /// <summary>
        /// Prevents player from retreating combat
        /// </summary>
        public bool CannotFleeCombat { get { return GodChallengeComponent.CannotFleeCombat; } }
        /// <summary>
        /// Prevents player from pausing in battle
        /// </summary>
        public bool CannotPause { get { return GodChallengeComponent.CannotPause; } }
        /// <summary>
        /// Prevents player from using slow mode
        /// </summary>
        public bool CannotSlow { get { return GodChallengeComponent.CannotSlow; } }
        /// <summary>
        /// Multiplier for experience granted
        /// </summary>
        public float ExperienceMultiplier { get { return GodChallengeComponent.ExperienceMultiplier; } }
        /// <summary>
        /// Multiplier for enemy level
        /// </summary>
        public float EnemyLevelMultiplier { get { return GodChallengeComponent.EnemyLevelMultiplier; } }
        /// <summary>
        /// Expert mode
        /// </summary>
        public bool ExpertMode { get { return GodChallengeComponent.ExpertMode; } }
        /// <summary>
        /// Trial of Iron
        /// </summary>
        public bool TrialOfIron { get { return GodChallengeComponent.TrialOfIron; } }
        /// <summary>
        /// Path of the Damned
        /// </summary>
        public bool PathOfTheDamned { get { return GodChallengeComponent.PathOfTheDamned; } }
        /// <summary>
        /// Enemy level scaling only goes up.
        /// </summary>
        public bool LevelScalingOnlyUp { get { return GodChallengeComponent.LevelScalingOnlyUp; } }
        /// <summary>
        /// Player may not recruit new party members.
        /// </summary>
        public bool ProhibitPartyMembers { get { return GodChallengeComponent.ProhibitPartyMembers; } }
        /// <summary>
        /// Enables equipment wear
        /// </summary>
        public bool EnableEquipmentWear { get { return GodChallengeComponent.EnableEquipmentWear; } }
        /// <summary>
        /// How much the fog reveals around player (if any)
        /// </summary>
        public float FogRevealRadiusBonus { get { return GodChallengeComponent.FogRevealRadiusBonus; } }
        /// <summary>
        /// How much the fog reveals around player when well lit (if any)
        /// </summary>
        public float WellLitFogRevealRadiusBonus { get { return GodChallengeComponent.WellLitFogRevealRadiusBonus; } }
        /// <summary>
        /// Additional effects
        /// </summary>
        public GuiDatabaseString[] AdditionalEffectStrings { get { return GodChallengeComponent.AdditionalEffectStrings; } }
        /// <summary>
        /// UI ordering of challenges
        /// </summary>
        public int UIOrder { get { return GodChallengeComponent.UIOrder; } }
        /// <summary>
        /// Determines, will the clock be displayed in HUD.
        /// </summary>
        public bool EnableEndOfWorldCountdown { get { return GodChallengeComponent.EnableEndOfWorldCountdown; } }
        /// <summary>
        /// Applies spoilage to food items.
        /// </summary>
        public bool FoodSpoils { get { return GodChallengeComponent.FoodSpoils; } }
        /// <summary>
        /// If true, move modes are determined by this challenge.
        /// </summary>
        public bool OverrideMovers { get { return GodChallengeComponent.OverrideMovers; } }
        /// <summary>
        /// Modifier to ship rank
        /// </summary>
        public int ShipRankModifier { get { return GodChallengeComponent.ShipRankModifier; } }
        /// <summary>
        /// Resources are per rest
        /// </summary>
        public bool PerRestResources { get { return GodChallengeComponent.PerRestResources; } }
        /// <summary>
        /// Health regeneration restricted
        /// </summary>
        public bool RestrictHealthRegeneration { get { return GodChallengeComponent.RestrictHealthRegeneration; } }
        /// <summary>
        /// Only prepared meals count for resting
        /// </summary>
        public bool OnlyPreparedMealsRest { get { return GodChallengeComponent.OnlyPreparedMealsRest; } }
        /// <summary>
        /// Numbers are obfuscated
        /// </summary>
        public bool ObfuscateNumbers { get { return GodChallengeComponent.ObfuscateNumbers; } }
        /// <summary>
        /// Activates all challenges.
        /// </summary>
        public bool ActivatesAllChallenges { get { return GodChallengeComponent.ActivatesAllChallenges; } }
    }
}
