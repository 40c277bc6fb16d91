/*
 * Counts the statistics that achievements are earned by (enemies killed, highest level, ...),
 * counting some only once per distinct object, and saves them with the game. Cheats or
 * challenges can turn achievements off for the game. An achievement is unlocked through the
 * store client, which is not signed in here, so none is unlocked remotely.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
	public class AchievementTracker : SingletonBehavior<AchievementTracker>, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("c71e5a03-94d2-4b8f-a6e1-2d0b8f3c5e47");

		public bool DisableAchievements;
		public bool ShowDebugInfo;

		readonly Dictionary<TrackedAchievementStat, int> m_stats = new Dictionary<TrackedAchievementStat, int>();
		readonly Dictionary<TrackedAchievementStat, HashSet<string>> m_counted = new Dictionary<TrackedAchievementStat, HashSet<string>>();
		readonly HashSet<Guid> m_disabled = new HashSet<Guid>();

		public int GetAchievementStatValue(TrackedAchievementStat stat)
		{
			int value;
			return m_stats.TryGetValue(stat, out value) ? value : 0;
		}

		public void ForceSetTrackedStat(TrackedAchievementStat stat, int value) { m_stats[stat] = value; }

		public void ForceSetTrackedStatIfLarger(TrackedAchievementStat stat, int value)
		{
			if (value > GetAchievementStatValue(stat)) m_stats[stat] = value;
		}

		public void IncrementTrackedStat(TrackedAchievementStat stat) { m_stats[stat] = GetAchievementStatValue(stat) + 1; }

		/// <summary>Counts the object once for the stat; later calls with the same object do nothing.</summary>
		public void TrackAndIncrementIfUnique(TrackedAchievementStat stat, string key)
		{
			HashSet<string> counted;
			if (!m_counted.TryGetValue(stat, out counted)) m_counted[stat] = counted = new HashSet<string>();
			if (counted.Add(key)) IncrementTrackedStat(stat);
		}

		/// <summary>Turns one achievement or challenge off for this game.</summary>
		public void DisableAchievement(DataObject achievement)
		{
			if (!DataObject.IsNullOrEmpty(achievement)) m_disabled.Add(achievement.ID);
		}

		/// <summary>Clears an achievement on the store; with no store signed in there is nothing to clear.</summary>
		public void ClearAchievement(string apiName)
		{
			if (GOGManager.AppUsesGOG) GOGManager.ClearAchievement(apiName);
		}

		public void ResetGameState()
		{
			m_stats.Clear();
			m_counted.Clear();
			m_disabled.Clear();
			DisableAchievements = false;
		}

		public Guid GetTypeID() { return TypeID; }
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return true; }
		public void PostLoad() { }

		public void Save(BinaryWriter writer)
		{
			writer.WriteBool(DisableAchievements);
			writer.WriteInt(m_stats.Count);
			foreach (KeyValuePair<TrackedAchievementStat, int> pair in m_stats)
			{
				writer.WriteInt((int)pair.Key);
				writer.WriteInt(pair.Value);
			}
		}

		public void Load(BinaryReader reader, int version)
		{
			m_stats.Clear();
			DisableAchievements = reader.ReadBool();
			int count = reader.ReadInt();
			for (int i = 0; i < count; ++i) m_stats[(TrackedAchievementStat)reader.ReadInt()] = reader.ReadInt();
		}

		public void SaveJson(StringBuilder writer)
		{
			writer.WriteJsonBool("DisableAchievements", DisableAchievements);
			foreach (KeyValuePair<TrackedAchievementStat, int> pair in m_stats)
			{
				writer.WriteJsonComma();
				writer.WriteJsonInt(pair.Key.ToString(), pair.Value);
			}
		}

		public void LoadJson(JsonTextReader reader)
		{
			m_stats.Clear();
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
			{
				if (reader.TokenType != JsonToken.PropertyName) continue;
				string name = (string)reader.Value;
				TrackedAchievementStat stat;
				if (name == "DisableAchievements") DisableAchievements = reader.ReadAsBoolean() ?? false;
				else if (Enum.TryParse(name, out stat)) m_stats[stat] = reader.ReadAsInt32() ?? 0;
			}
		}
	}
}
