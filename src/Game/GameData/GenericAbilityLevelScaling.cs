/*
 * Holds the level-scaling settings of one generic ability, read from JSON, and applies them
 * through LevelScaling. Each Adjust method passes this object, one adjustment field, the current
 * level and the ability's class to LevelScaling, which does the arithmetic. Damage and duration go
 * through AdjustPercentValue, and bounce count, projectile count, accuracy and penetration go
 * through AdjustValue.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class GenericAbilityLevelScaling : GameDataStructure, ILevelScalingData
    {
        public GenericAbilityLevelScaling()
            : base()
        {
        }

        public Game.GameData.ScalingType ScalingType { get; private set; }
        public int BaseLevel { get; private set; }
        public int LevelIncrement { get; private set; }
        public int MaxLevel { get; private set; }
        public float DamageAdjustment { get; private set; }
        public float DurationAdjustment { get; private set; }
        public float BounceCountAdjustment { get; private set; }
        public float ProjectileCountAdjustment { get; private set; }
        public int AccuracyAdjustment { get; private set; }
        public float PenetrationAdjustment { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Float fields are read as decimals and narrowed to float. A JSON null in any
                    // numeric field makes .Value throw InvalidOperationException, and an unknown
                    // ScalingType name makes Enum.Parse throw.
                    if (propertyName.Equals("ScalingType"))
                        ScalingType = (Game.GameData.ScalingType)Enum.Parse(typeof(Game.GameData.ScalingType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("BaseLevel"))
                        BaseLevel = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("LevelIncrement"))
                        LevelIncrement = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("MaxLevel"))
                        MaxLevel = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("DamageAdjustment"))
                        DamageAdjustment = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("DurationAdjustment"))
                        DurationAdjustment = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("BounceCountAdjustment"))
                        BounceCountAdjustment = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("ProjectileCountAdjustment"))
                        ProjectileCountAdjustment = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("AccuracyAdjustment"))
                        AccuracyAdjustment = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("PenetrationAdjustment"))
                        PenetrationAdjustment = (float)jsonReader.ReadAsDecimal().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        #region ILevelScalingData Members

        public bool IsEmpty
        {
            // True only when the two values passed to AdjustPercentValue equal 1 and the four
            // passed to AdjustValue equal 0, compared as exact floats. ScalingType, BaseLevel,
            // LevelIncrement and MaxLevel are not looked at, so settings with only those set still
            // count as empty.
            get { return DamageAdjustment == 1.0f && DurationAdjustment == 1.0f && BounceCountAdjustment == 0.0f && ProjectileCountAdjustment == 0.0f && AccuracyAdjustment == 0 && PenetrationAdjustment == 0.0f; }
        }

        public AdjustedValue AdjustDamage( AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown = null )
        {
            // Passes this instance together with DamageAdjustment. abilityData is used only for
            // its AbilityClass, so a null abilityData throws here, and breakdown is passed on as
            // given, null by default.
            return LevelScaling.AdjustPercentValue( this, baseValue, DamageAdjustment, currentLevel, abilityData.AbilityClass, breakdown );
        }

        public AdjustedValue AdjustDuration( AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown = null )
        {
            // Same path as AdjustDamage but with DurationAdjustment, also through the percent
            // variant.
            return LevelScaling.AdjustPercentValue( this, baseValue, DurationAdjustment, currentLevel, abilityData.AbilityClass, breakdown );
        }

        public AdjustedValue AdjustBounceCount( AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown = null )
        {
            // These four use AdjustValue instead of the percent variant, which fits IsEmpty
            // expecting 0 rather than 1 for them.
            return LevelScaling.AdjustValue( this, baseValue, BounceCountAdjustment, currentLevel, abilityData.AbilityClass, breakdown );
        }

        public AdjustedValue AdjustProjectileCount( AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown = null )
        {
            return LevelScaling.AdjustValue( this, baseValue, ProjectileCountAdjustment, currentLevel, abilityData.AbilityClass, breakdown );
        }

        public AdjustedValue AdjustAccuracy( AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown = null )
        {
            // AccuracyAdjustment is the only integer adjustment and goes to AdjustValue as it is.
            return LevelScaling.AdjustValue( this, baseValue, AccuracyAdjustment, currentLevel, abilityData.AbilityClass, breakdown );
        }

        public AdjustedValue AdjustPenetration( AdjustedValue baseValue, int currentLevel, GenericAbilityGameData abilityData, StatBreakdown breakdown = null )
        {
            return LevelScaling.AdjustValue( this, baseValue, PenetrationAdjustment, currentLevel, abilityData.AbilityClass, breakdown );
        }

        #endregion
    }
}
