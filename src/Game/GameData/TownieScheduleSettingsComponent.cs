/*
 * Holds numeric tuning values for townie schedules: waypoint-count bounds, a reset time, spawn
 * timing ranges, a meeting-point bias, and a set of distance thresholds each paired with a bias.
 * Parse reads each value from the JSON key of the same name, integers through ReadAsInt32 and the
 * rest as decimals cast to float. Nothing here uses the values or resolves references. Any key
 * missing from the JSON leaves its property at 0.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Game.GameData
{
	/// <summary>
	/// Component containing data about control of townie schedules
	/// </summary>
	public class TownieScheduleSettingsComponent : Onyx.GameDataComponent
	{
		private static TownieScheduleSettingsComponent s_empty = null;

		public TownieScheduleSettingsComponent() { }

		/// <summary>
		/// Shared fallback built once; no InitEmptyComponent override exists here, and the setters
		/// are private, so every property of Empty is 0.
		/// </summary>
		public static TownieScheduleSettingsComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new TownieScheduleSettingsComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Min and max come from separate keys, and nothing here checks that the minimum does not
		/// exceed the maximum.
		/// </summary>
		public int MinWaypointsToVisit { get; private set; }
		public int MaxWaypointsToVisit { get; private set; }

		public float MinHoursPassedRequiredToReset { get; private set; }

		public float MinTimeBetweenDespawnAndSpawn { get; private set; }
		public float MaxTimeBetweenDespawnAndSpawn { get; private set; }
		public float MinTimeBetweenSpawns { get; private set; }
		public float MaxTimeBetweenSpawns { get; private set; }

		public float OccupiedMeetingPointBias { get; private set; }

		/// <summary>
		/// Thresholds and biases are stored independently; Parse does not check that the medium,
		/// long and very long thresholds rise in order.
		/// </summary>
		public float ShortDistanceBias { get; private set; }
		public float MediumDistanceThreshold { get; private set; }
		public float MediumDistanceBias { get; private set; }
		public float LongDistanceThreshold { get; private set; }
		public float LongDistanceBias { get; private set; }
		public float VeryLongDistanceThreshold { get; private set; }
		public float VeryLongDistanceBias { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					// Names are compared case-sensitively with string.Equals, so a key spelled
					// with other casing is ignored.
					if (propName.Equals("MinWaypointsToVisit"))
					{
						MinWaypointsToVisit = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("MaxWaypointsToVisit"))
					{
						MaxWaypointsToVisit = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("MinHoursPassedRequiredToReset"))
					{
						// The decimal-to-float conversion keeps about seven significant digits, so
						// 2.5 stays exactly 2.5 while 0.1 is stored as the nearest float.
						MinHoursPassedRequiredToReset = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("MinTimeBetweenDespawnAndSpawn"))
					{
						MinTimeBetweenDespawnAndSpawn = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("MaxTimeBetweenDespawnAndSpawn"))
					{
						MaxTimeBetweenDespawnAndSpawn = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("MinTimeBetweenSpawns"))
					{
						MinTimeBetweenSpawns = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("MaxTimeBetweenSpawns"))
					{
						MaxTimeBetweenSpawns = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("OccupiedMeetingPointBias"))
					{
						OccupiedMeetingPointBias = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("ShortDistanceBias"))
					{
						ShortDistanceBias = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("MediumDistanceThreshold"))
					{
						MediumDistanceThreshold = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("MediumDistanceBias"))
					{
						MediumDistanceBias = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("LongDistanceThreshold"))
					{
						LongDistanceThreshold = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("LongDistanceBias"))
					{
						LongDistanceBias = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("VeryLongDistanceThreshold"))
					{
						VeryLongDistanceThreshold = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propName.Equals("VeryLongDistanceBias"))
					{
						VeryLongDistanceBias = (float)jsonReader.ReadAsDecimal().Value;
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Stopping here leaves the reader on this object's closing token for the
					// caller.
					break;
				}
			}
		}
	}
}
