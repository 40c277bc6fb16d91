using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    /// <summary>
    /// The set of conditions that make up the achievement and when it is completed 
    /// </summary>
    public class AchievementCondition : Onyx.GameDataStructure
    {
        public AchievementCondition()
            : base()
        {
        }

        /// <summary>
        /// Gets the achievement stat to track
        /// </summary>
        public TrackedAchievementStat AchievementStat { get; private set; }

        /// <summary>
        /// The operator used when comparing the achievment stat to the compare value
        /// </summary>
        public Operator CompareOperator { get; private set; }

        /// <summary>
        /// The value tested against the value of the achievement stat
        /// </summary>
        public int CompareValue { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("AchievementStat"))
                    {
                        this.AchievementStat = (TrackedAchievementStat)Enum.Parse(typeof(TrackedAchievementStat), jsonReader.ReadAsString());
                    }
                    else if (name.Equals("CompareOperator"))
                    {
                        this.CompareOperator = (Operator)Enum.Parse(typeof(Operator), jsonReader.ReadAsString());
                    }
                    else if (name.Equals("CompareValue"))
                    {
                        this.CompareValue = (int)jsonReader.ReadAsInt32();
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
