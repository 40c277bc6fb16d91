using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class GameDateTime : GameDataStructure
    {
        public GameDateTime()
            : base()
        {
        }

        public int Year { get; private set; }
        public int Month { get; private set; }
        public int Day { get; private set; }
        public int Hour { get; private set; }
        public int Minute { get; private set; }
        public int Second { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("Year"))
                        Year = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("Month"))
                        Month = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("Day"))
                        Day = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("Hour"))
                        Hour = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("Minute"))
                        Minute = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("Second"))
                        Second = jsonReader.ReadAsInt32().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public int GetTotalSeconds()
        {
            int totalSeconds = 0;
            int currentMonth = Month - 1;
            if (currentMonth >= WorldTimeSettings.MonthLayout.Length)
                UnityEngine.Debug.LogError("Tried to construct a GameDateTime with an invalid month.");

            for (int i = 0; i < WorldTimeSettings.MonthLayout.Length; i++)
            {
                if (currentMonth <= 0)
                    break;
                
                totalSeconds += WorldTimeSettings.MonthLayout[ i ];
                if (WorldTimeSettings.MonthLayout[ i ] == 20)
                    currentMonth--;
            }

            totalSeconds += (Day - 1);
            totalSeconds *= 27;

            totalSeconds += Hour;
            totalSeconds *= 60;

            totalSeconds += Minute;
            totalSeconds *= 60;

            totalSeconds += Second;

            totalSeconds += WorldTimeSettings.SecondsPerYear * (Year - 2800);

            return totalSeconds;
        }
    }
}
