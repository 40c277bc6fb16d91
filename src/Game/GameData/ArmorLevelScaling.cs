/*
 * Holds armor level scaling settings read from JSON, a base level, a level step, a maximum level
 * and an armor rating adjustment, and applies them through the shared LevelScaling helper. The
 * object passes itself as the ILevelScalingData, giving AdjustValue the level settings along with
 * the adjustment.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
    public class ArmorLevelScaling : GameDataStructure, ILevelScalingData
    {
        public ArmorLevelScaling()
        {
        }

        public int BaseLevel { get; private set; }
        public int LevelIncrement { get; private set; }
        public int MaxLevel { get; private set; }
        public float ArmorRatingAdjustment { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string key = jsonReader.Value as string;
                    if (key.Equals("BaseLevel"))
                    {
                        // The cast throws if the value is a JSON null, since ReadAsInt32 then
                        // returns an empty int?.
                        BaseLevel = (int)jsonReader.ReadAsInt32();
                    }
                    else if (key.Equals("LevelIncrement"))
                    {
                        LevelIncrement = (int)jsonReader.ReadAsInt32();
                    }
                    else if (key.Equals("MaxLevel"))
                    {
                        MaxLevel = (int)jsonReader.ReadAsInt32();
                    }
                    else if (key.Equals("ArmorRatingAdjustment"))
                    {
                        // The decimal read is narrowed to float, which may round values with many
                        // digits.
                        ArmorRatingAdjustment = (float)jsonReader.ReadAsDecimal();
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public bool IsEmpty
        {
            // A zero adjustment marks the data empty whatever the level values are.
            get { return ArmorRatingAdjustment == 0; }
        }

        public AdjustedValue AdjustArmorRating(AdjustedValue baseValue, int currentLevel, StatBreakdown breakdown = null)
        {
            // The class passed is always the Empty instance, and breakdown stays null unless the
            // caller supplies one.
            return LevelScaling.AdjustValue(this, baseValue, ArmorRatingAdjustment, currentLevel, CharacterClassGameData.Empty, breakdown);
        }
    }
}
