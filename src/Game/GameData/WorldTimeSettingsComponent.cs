/*
 * The settings of world time: how fast game time runs against real time, when a new game starts, when
 * day and night begin, and the names of the year suffix, months, days and times of day.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class WorldTimeSettingsComponent : GameDataComponent
	{
		private static WorldTimeSettingsComponent s_empty;
		/// <summary>
		/// Built on first read and shared by all callers. InitEmptyComponent sets YearSuffix to -1,
		/// and the arrays remain zero-length rather than null.
		/// </summary>
		public static WorldTimeSettingsComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WorldTimeSettingsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public float GameToRealTimeRatio { get; private set; }
		/// <summary>
		/// Created up front so Parse(jsonReader, StartTime) receives a non-null target. The
		/// property itself is never replaced.
		/// </summary>
		public GameDateTime StartTime { get; private set; } = new GameDateTime();
		public int DaytimeStartHour { get; private set; }
		public int NighttimeStartHour { get; private set; }
		public int YearSuffix { get; private set; }
		/// <summary>
		/// YearSuffix is an id in the Gui table, not in Maps as the world map location names are.
		/// </summary>
		public string GetYearSuffix() { return StringTableManager.GetText(StringTableType.Gui, YearSuffix); }
		public string GetYearSuffix(Gender gender) { return StringTableManager.GetText(StringTableType.Gui, YearSuffix, gender); }
		/// <summary>
		/// Each array starts zero-length, so loops over it run zero times when the settings omit
		/// it. When the property is present, ParseArray replaces the whole array.
		/// </summary>
		public FictionalLanguageText[] MonthTransitionNames { get; private set; } = new FictionalLanguageText[0];
		public FictionalLanguageText[] NormalMonthNames { get; private set; } = new FictionalLanguageText[0];
		public FictionalLanguageText[] DayNames { get; private set; } = new FictionalLanguageText[0];
		public TimeOfDayStructure[] TimesOfDay { get; private set; } = new TimeOfDayStructure[0];

		protected override void InitEmptyComponent()
		{
			// -1 is the id used when no year suffix string has been set.
			YearSuffix = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			// Stops at the first EndObject at this level. ReadAsInt32().Value throws if a
			// whole-number setting is null in the JSON.
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					switch (jsonReader.Value as string)
					{
						case "GameToRealTimeRatio": GameToRealTimeRatio = (float)jsonReader.ReadAsDecimal().Value; break;
						case "StartTime": Parse(jsonReader, StartTime); break;
						case "DaytimeStartHour": DaytimeStartHour = jsonReader.ReadAsInt32().Value; break;
						case "NighttimeStartHour": NighttimeStartHour = jsonReader.ReadAsInt32().Value; break;
						case "YearSuffix": YearSuffix = jsonReader.ReadAsInt32().Value; break;
						case "MonthTransitionNames": MonthTransitionNames = ParseArray<FictionalLanguageText>(jsonReader); break;
						case "NormalMonthNames": NormalMonthNames = ParseArray<FictionalLanguageText>(jsonReader); break;
						case "DayNames": DayNames = ParseArray<FictionalLanguageText>(jsonReader); break;
						case "TimesOfDay": TimesOfDay = ParseArray<TimeOfDayStructure>(jsonReader); break;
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
