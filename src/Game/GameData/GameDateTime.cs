/*
 * Holds a point in world time as six calendar fields and converts between those fields and one
 * running count of seconds. GetTotalSeconds folds the fields into the count and SetTotalSeconds
 * unfolds a count back into fields. The ordering operators, the + and - operators, CompareTo,
 * InternalMonth and GetTimeOfNextHour all work on that count, while ==, Equals and GetHashCode
 * compare the six fields directly. Month lengths come from WorldTimeSettings.MonthLayout. The
 * fields are persisted through Parse (JSON fields), Save/Load (six binary ints) and SaveJson (the
 * derived count only).
 */
using System;
using System.IO;
using System.Text;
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

        public static readonly Guid TypeID = new Guid("5b0f3a52-8e2d-4c61-a7f4-1d9e6c3b2a70");
        /// <summary>
        /// Load accepts only this version and throws for any other.
        /// </summary>
        public const int SaveVersion = 1;

        /// <summary>
        /// Builds a new instance on every access with all six fields zero, so no two callers ever
        /// share one Empty object.
        /// </summary>
        public static GameDateTime Empty { get { return new GameDateTime(); } }

        /// <summary>
        /// Copies the six fields one by one; a null other throws NullReferenceException.
        /// </summary>
        public GameDateTime(GameDateTime other)
        {
            Year = other.Year; Month = other.Month; Day = other.Day;
            Hour = other.Hour; Minute = other.Minute; Second = other.Second;
        }

        /// <summary>
        /// Unfolds a running second count into calendar fields through SetTotalSeconds, the reverse
        /// of GetTotalSeconds.
        /// </summary>
        public GameDateTime(int totalSeconds)
        {
            SetTotalSeconds(totalSeconds);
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

        /// <summary>
        /// Folds the fields into one count. It sums the day counts of the layout entries before
        /// Month, adds Day - 1 and multiplies by 27. It then adds Hour and multiplies by 60, adds
        /// Minute and multiplies by 60, and adds Second. Last it adds SecondsPerYear times (Year -
        /// 2800). For Year 2800, Month 1, Day 3 at 02:05:07 this gives ((2 * 27 + 2) * 60 + 5) * 60
        /// + 7 = 201907.
        /// </summary>
        public int GetTotalSeconds()
        {
            int totalSeconds = 0;
            int currentMonth = Month - 1;
            // An out-of-range month only logs an error. The sum still goes on, and the loop below
            // then adds every layout entry.
            if (currentMonth >= WorldTimeSettings.MonthLayout.Length)
                UnityEngine.Debug.LogError("Tried to construct a GameDateTime with an invalid month.");

            for (int i = 0; i < WorldTimeSettings.MonthLayout.Length; i++)
            {
                // Only entries equal to 20 count currentMonth down; any other entry passed on the
                // way adds its days without counting as a month. With layout [20, 5, 20], Month 1
                // adds nothing, Month 2 adds 20 and Month 3 adds 45.
                if (currentMonth <= 0)
                    break;
                
                totalSeconds += WorldTimeSettings.MonthLayout[ i ];
                if (WorldTimeSettings.MonthLayout[ i ] == 20)
                    currentMonth--;
            }

            // Day is one-based, so Day 1 adds nothing here.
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

        /// <summary>
        /// Recomputed on every read by walking the month layout, so each comparison or arithmetic
        /// operation repeats that work.
        /// </summary>
        public int TotalSeconds { get { return GetTotalSeconds(); } }
        /// <summary>
        /// Seconds elapsed in the current day, from Hour, Minute and Second alone; with 60-minute
        /// hours and 60-second minutes, 01:02:03 gives 3723.
        /// </summary>
        public int TotalDaySeconds { get { return (Hour * WorldTimeSettings.MinutesPerHour + Minute) * WorldTimeSettings.SecondsPerMinute + Second; } }
        /// <summary>
        /// Hour is stored zero-based; this shifts it for display, so hour 0 reads as 1.
        /// </summary>
        public int HourOneIndexed { get { return Hour + 1; } }

        /// <summary>Zero-based index into WorldTimeSettings.MonthLayout, transition days included.</summary>
        public int InternalMonth
        {
            // Subtracts each entry's length from the day of the year until the day fits inside an
            // entry. With layout [20, 5, 20], day 22 passes entry 0 (22 becomes 2) and stops at
            // entry 1. A day past the whole layout falls back to the last index, and a negative
            // day stops at the first entry.
            get
            {
                int day = DayOfYear(TotalSeconds);
                for (int i = 0; i < WorldTimeSettings.MonthLayout.Length; i++)
                {
                    if (day < WorldTimeSettings.MonthLayout[i])
                        return i;
                    day -= WorldTimeSettings.MonthLayout[i];
                }
                return WorldTimeSettings.MonthLayout.Length - 1;
            }
        }

        private static int DayOfYear(int totalSeconds)
        {
            // This is the remainder within one year. Both divisions truncate toward zero, so a
            // negative total gives a negative remainder and so a zero or negative day.
            int secondsOfYear = totalSeconds - WorldTimeSettings.SecondsPerYear * (totalSeconds / WorldTimeSettings.SecondsPerYear);
            return secondsOfYear / WorldTimeSettings.SecondsPerDay;
        }

        // First day of the year (zero based) that the given month and day 1 map to, as GetTotalSeconds counts it.
        private static int MonthStartDay(int month)
        {
            // A temporary instance is needed because GetTotalSeconds reads instance fields. Each
            // call walks the layout again, and SetTotalSeconds may call this once per month.
            GameDateTime start = new GameDateTime();
            start.Year = WorldTimeSettings.ZeroYear; start.Month = month; start.Day = 1;
            return start.GetTotalSeconds() / WorldTimeSettings.SecondsPerDay;
        }

        /// <summary>
        /// Peels units off from the smallest. Second, Minute and Hour are the remainders of
        /// successive divisions, and what is left is the day within the year. Month becomes the
        /// last month whose start day is at most that day, and Day is the offset from that start
        /// plus one. Because % keeps the sign of the dividend, a negative total gives negative
        /// fields.
        /// </summary>
        private void SetTotalSeconds(int totalSeconds)
        {
            Year = WorldTimeSettings.ZeroYear + totalSeconds / WorldTimeSettings.SecondsPerYear;
            int rest = totalSeconds % WorldTimeSettings.SecondsPerYear;
            Second = rest % WorldTimeSettings.SecondsPerMinute;
            rest /= WorldTimeSettings.SecondsPerMinute;
            Minute = rest % WorldTimeSettings.MinutesPerHour;
            rest /= WorldTimeSettings.MinutesPerHour;
            Hour = rest % WorldTimeSettings.HoursPerDay;
            int day = rest / WorldTimeSettings.HoursPerDay;
            Month = 1;
            // The search stops at MonthsPerYear, so a day beyond the last month's start stays in
            // the last month and Day grows past that month's length.
            while (Month < WorldTimeSettings.MonthsPerYear && MonthStartDay(Month + 1) <= day)
                Month++;
            Day = day - MonthStartDay(Month) + 1;
        }

        public float GetTimeAsHours()
        {
            // Hours into the day as a float; with 60-minute hours and 60-second minutes, 06:30:00
            // gives 6.5.
            return TotalDaySeconds / (float)WorldTimeSettings.SecondsPerHour;
        }

        /// <summary>The next moment, after this one, at which the clock shows the given hour of the day.</summary>
        public GameDateTime GetTimeOfNextHour(float hour)
        {
            // Starts from midnight of the current day (TotalSeconds minus TotalDaySeconds), adds
            // the requested hour and truncates any fractional second. If that moment is now or
            // earlier, one day is added. At 10:00, asking for 8 or for 10 gives tomorrow, while
            // asking for 14 gives 14:00 today.
            int target = TotalSeconds - TotalDaySeconds + (int)(hour * WorldTimeSettings.SecondsPerHour);
            if (target <= TotalSeconds)
                target += WorldTimeSettings.SecondsPerDay;
            return new GameDateTime(target);
        }

        public string GetMonthOrTransitionName()
        {
            WorldTimeSettingsComponent settings = WorldTimeSettings.TimeComponent;
            int internalMonth = InternalMonth;
            FictionalLanguageText[] names = settings.NormalMonthNames;
            int index = 0;
            // An entry counts as a normal month when its length equals DaysPerMonth, otherwise as
            // a transition. The index counts the earlier entries of the same kind, so each kind
            // walks its own name list. With layout [normal, transition, normal], entry 2 picks
            // NormalMonthNames[1] and entry 1 picks MonthTransitionNames[0].
            bool isNormal = WorldTimeSettings.MonthLayout[internalMonth] == WorldTimeSettings.DaysPerMonth;
            for (int i = 0; i < internalMonth; i++)
                if ((WorldTimeSettings.MonthLayout[i] == WorldTimeSettings.DaysPerMonth) == isNormal)
                    index++;
            if (!isNormal)
                names = settings.MonthTransitionNames;
            // A name list shorter than the computed index gives an empty string instead of
            // throwing.
            return index < names.Length ? names[index].GetText() : string.Empty;
        }

        public string GetTimeOfDayName()
        {
            TimeOfDayStructure[] times = WorldTimeSettings.TimeComponent.TimesOfDay;
            TimeOfDayStructure found = null;
            // Picks the entry with the smallest EndHour still above the current hour; if no entry
            // is later, the second loop wraps to the smallest EndHour overall. With end hours 6,
            // 12 and 20, hour 13 picks 20 and hour 22 picks 6. On ties the first entry found is
            // kept, and an empty list gives an empty string.
            foreach (TimeOfDayStructure time in times)
                if (time.EndHour > Hour && (found == null || time.EndHour < found.EndHour))
                    found = time;
            if (found == null)
                foreach (TimeOfDayStructure time in times)
                    if (found == null || time.EndHour < found.EndHour)
                        found = time;
            return found != null ? found.GetDisplayName() : string.Empty;
        }

        public string GetDate()
        {
            // The month part comes from InternalMonth through GetMonthOrTransitionName, not from
            // the Month field.
            return Day + " " + GetMonthOrTransitionName() + ", " + Year + " " + WorldTimeSettings.TimeComponent.GetYearSuffix();
        }

        public string GetTime()
        {
            // Each part is zero-padded to two digits, e.g. 07:05:09.
            return Format("{0:00}:{1:00}:{2:00}");
        }

        public string GetTimeHHMM()
        {
            return Format("{0:00}:{1:00}");
        }

        /// <summary>Formats with {0} hour, {1} minute, {2} second, {3} day, {4} month, {5} year.</summary>
        public string Format(string format)
        {
            return string.Format(format, Hour, Minute, Second, Day, Month, Year);
        }

        /// <summary>
        /// After the padded time come the numeric Day, Month and Year, unpadded and separated by
        /// slashes.
        /// </summary>
        public override string ToString() { return GetTime() + " " + Day + "/" + Month + "/" + Year; }

        // An unset time (null) is the Empty time, as for ==.
        public static GameDateTime operator +(GameDateTime time, GameTimeInterval interval) { return new GameDateTime((time ?? Empty).TotalSeconds + interval.TotalSeconds); }
        /// <summary>
        /// Unlike + and ==, these operators read both operands directly, so a null operand throws.
        /// </summary>
        public static GameTimeInterval operator -(GameDateTime a, GameDateTime b) { return new GameTimeInterval(a.TotalSeconds - b.TotalSeconds); }
        public static bool operator <(GameDateTime a, GameDateTime b) { return a.TotalSeconds < b.TotalSeconds; }
        public static bool operator >(GameDateTime a, GameDateTime b) { return a.TotalSeconds > b.TotalSeconds; }
        public static bool operator <=(GameDateTime a, GameDateTime b) { return a.TotalSeconds <= b.TotalSeconds; }
        public static bool operator >=(GameDateTime a, GameDateTime b) { return a.TotalSeconds >= b.TotalSeconds; }
        // An unset time (null) is the Empty time, as WorldTime compares its unset CurrentTime with Empty.
        public static bool operator ==(GameDateTime a, GameDateTime b) { return ReferenceEquals(a, b) || (a ?? Empty).Equals(b ?? Empty); }
        public static bool operator !=(GameDateTime a, GameDateTime b) { return !(a == b); }

        /// <summary>
        /// Compares the six fields rather than TotalSeconds, matching GetHashCode, which combines
        /// the same fields; a null or non-GameDateTime argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            GameDateTime other = obj as GameDateTime;
            return !ReferenceEquals(other, null) && Year == other.Year && Month == other.Month && Day == other.Day
                && Hour == other.Hour && Minute == other.Minute && Second == other.Second;
        }

        /// <summary>
        /// Orders by running count like the &lt; and &gt; operators; a null other throws.
        /// </summary>
        public int CompareTo(GameDateTime other) { return TotalSeconds.CompareTo(other.TotalSeconds); }

        public override int GetHashCode() { return HashCode.Combine(Year, Month, Day, Hour, Minute, Second); }

        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }

        /// <summary>
        /// Writes the six fields as ints in the same order Load reads them back; changing the order
        /// on only one side breaks existing saves.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.WriteInt(Year); writer.WriteInt(Month); writer.WriteInt(Day);
            writer.WriteInt(Hour); writer.WriteInt(Minute); writer.WriteInt(Second);
        }

        /// <summary>
        /// Writes only the derived TotalSeconds, not the six fields that Parse reads.
        /// </summary>
        public void SaveJson(StringBuilder writer)
        {
            writer.WriteJsonInt(nameof(TotalSeconds), TotalSeconds);
        }

        public void Load(BinaryReader reader, int version)
        {
            if (version != SaveVersion)
                throw new Exception("Invalid version number " + version + " passed into " + nameof(GameDateTime) + ".");
            Year = reader.ReadInt(); Month = reader.ReadInt(); Day = reader.ReadInt();
            Hour = reader.ReadInt(); Minute = reader.ReadInt(); Second = reader.ReadInt();
        }
    }
}
