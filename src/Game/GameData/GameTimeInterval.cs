using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class GameTimeInterval : GameDataStructure
    {
        public GameTimeInterval()
            : base()
        {
        }

        public static readonly Guid TypeID = new Guid("c2e87d14-3f6a-4b9e-9d05-7a41b8e6f213");
        public const int SaveVersion = 1;

        public GameTimeInterval(int totalSeconds)
        {
            TotalSeconds = totalSeconds;
        }

        public int TotalSeconds { get; private set; }
        /// <summary>
        /// Integer division truncates toward zero, so a span just under one hour gives 0 and a
        /// negative span rounds toward 0.
        /// </summary>
        public int TotalHours { get { return TotalSeconds / WorldTimeSettings.SecondsPerHour; } }

        /// <summary>
        /// A new zero-length instance on each access.
        /// </summary>
        public static GameTimeInterval Empty { get { return new GameTimeInterval(); } }

        public static GameTimeInterval FromSeconds(int seconds) { return new GameTimeInterval(seconds); }
        /// <summary>
        /// The float product is truncated toward zero, so any fraction of a second is lost; the
        /// same holds for FromHours and FromDays.
        /// </summary>
        public static GameTimeInterval FromMinutes(float minutes) { return new GameTimeInterval((int)(minutes * WorldTimeSettings.SecondsPerMinute)); }
        public static GameTimeInterval FromHours(float hours) { return new GameTimeInterval((int)(hours * WorldTimeSettings.SecondsPerHour)); }
        public static GameTimeInterval FromDays(float days) { return new GameTimeInterval((int)(days * WorldTimeSettings.SecondsPerDay)); }

        public static GameTimeInterval operator +(GameTimeInterval a, GameTimeInterval b) { return new GameTimeInterval(a.TotalSeconds + b.TotalSeconds); }
        public static GameTimeInterval operator -(GameTimeInterval a, GameTimeInterval b) { return new GameTimeInterval(a.TotalSeconds - b.TotalSeconds); }

        /// <summary>
        /// The interval in whole units from the largest given unit down to minutes (seconds when
        /// shorter than a minute), e.g. "1d 3h 20m"; each number may be hidden by the number-hiding challenge.
        /// </summary>
        public string ToStringObfuscate(TimeUnit largestUnit = TimeUnit.Days)
        {
            // The array is indexed by the int value of TimeUnit, so the order seconds, minutes,
            // hours, days, months, years must match that enum, and suffixes must stay parallel to
            // it. A month here is DaysPerMonth days.
            int[] unitSeconds = { 1, WorldTimeSettings.SecondsPerMinute, WorldTimeSettings.SecondsPerHour, WorldTimeSettings.SecondsPerDay,
                WorldTimeSettings.SecondsPerDay * WorldTimeSettings.DaysPerMonth, WorldTimeSettings.SecondsPerYear };
            string[] suffixes = { "s", "m", "h", "d", "mo", "y" };
            StringBuilder text = new StringBuilder();
            int rest = TotalSeconds;
            // Each unit takes as many whole copies as fit and leaves the rest for smaller units;
            // time above largestUnit folds into it, and seconds left after minutes are dropped.
            // With largestUnit Days, one day plus 3 hours, 20 minutes and 15 seconds gives "1d 3h
            // 20m", and 40 days gives "40d".
            for (int unit = (int)largestUnit; unit >= (int)TimeUnit.Minutes; unit--)
            {
                int count = rest / unitSeconds[unit];
                rest -= count * unitSeconds[unit];
                if (count != 0)
                    text.Append(text.Length > 0 ? " " : string.Empty).Append(count.ToStringObfuscate()).Append(suffixes[unit]);
            }
            // Seconds show only when no larger unit had a non-zero count, so 45 seconds gives
            // "45s" and zero gives "0s".
            if (text.Length == 0)
                text.Append(rest.ToStringObfuscate()).Append(suffixes[0]);
            return text.ToString();
        }

        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void Save(BinaryWriter writer) { writer.WriteInt(TotalSeconds); }
        public void SaveJson(StringBuilder writer) { writer.WriteJsonInt(nameof(TotalSeconds), TotalSeconds); }

        public void Load(BinaryReader reader, int version)
        {
            if (version != SaveVersion)
                throw new Exception("Invalid version number " + version + " passed into " + nameof(GameTimeInterval) + ".");
            TotalSeconds = reader.ReadInt();
        }

        /// <summary>
        /// Reads no property values and only moves the reader to the first EndObject, so
        /// TotalSeconds keeps whatever value it had before.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
