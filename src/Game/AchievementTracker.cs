/*
 * Counts the statistics that achievements are earned by (enemies killed, highest level, ...),
 * counting some only once per distinct object, and saves them with the game; each increment also
 * counts in the global stats that last across playthroughs. Whenever a stat changes, every
 * achievement or challenge checked on value change whose conditions on the stats now hold is
 * unlocked: recorded by GlobalAchievementTracker and handed to the store (Steam or GOG Galaxy) the
 * game runs under; those checked at the end of the game are checked when CompletedGame changes.
 * Cheats or challenges can turn achievements off for the game. ShowDebugInfo puts the stats and
 * the unlocked achievements on the debug screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using Steamworks;
using UnityEngine;

namespace Game
{
	public class AchievementTracker : SingletonBehavior<AchievementTracker>, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("c71e5a03-94d2-4b8f-a6e1-2d0b8f3c5e47");

		public bool DisableAchievements;

		const string DebugTextKey = "AchievementDebug";
		bool m_showDebugInfo;

		public bool ShowDebugInfo
		{
			get { return m_showDebugInfo; }
			set
			{
				UIDebug.EnsureInstance();
				if (!value)
				{
					UIDebug.Instance.RemoveText(DebugTextKey);
				}
				m_showDebugInfo = value;
			}
		}

		readonly Dictionary<TrackedAchievementStat, int> m_stats = new Dictionary<TrackedAchievementStat, int>();
		readonly Dictionary<TrackedAchievementStat, HashSet<string>> m_counted = new Dictionary<TrackedAchievementStat, HashSet<string>>();
		readonly HashSet<Guid> m_disabled = new HashSet<Guid>();

		public int GetAchievementStatValue(TrackedAchievementStat stat)
		{
			int value;
			return m_stats.TryGetValue(stat, out value) ? value : 0;
		}

		public void ForceSetTrackedStat(TrackedAchievementStat stat, int value)
		{
			m_stats[stat] = value;
			CheckAchievements(stat);
		}

		public void ForceSetTrackedStatIfLarger(TrackedAchievementStat stat, int value)
		{
			if (value > GetAchievementStatValue(stat)) ForceSetTrackedStat(stat, value);
		}

		public void IncrementTrackedStat(TrackedAchievementStat stat)
		{
			if (!DisableAchievements) GlobalAchievementTracker.IncrementTrackedStat(stat);
			ForceSetTrackedStat(stat, GetAchievementStatValue(stat) + 1);
		}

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

		/// <summary>Clears an achievement on the store the game runs under.</summary>
		public void ClearAchievement(string apiName)
		{
			if (SteamManager.AppUsesSteam && SteamUserStats.ClearAchievement(apiName)) SteamUserStats.StoreStats();
			if (GOGManager.AppUsesGOG) GOGManager.ClearAchievement(apiName);
		}

		/// <summary>Unlocks each achievement and challenge, not yet unlocked nor turned off, that is checked now and whose conditions hold.</summary>
		private void CheckAchievements(TrackedAchievementStat changed)
		{
			if (DisableAchievements) return;
			List<ChallengeGameData> challenges = new List<ChallengeGameData>();
			ResourceManager.GetGameDataObjects(challenges);
			foreach (ChallengeGameData challenge in challenges)
			{
				if (challenge.WhenToCheckFlag == AchievementCheckFlag.EndGameOnly && changed != TrackedAchievementStat.CompletedGame) continue;
				if (m_disabled.Contains(challenge.ID) || GlobalAchievementTracker.IsChallengeUnlocked(challenge) || !AreConditionsMet(challenge)) continue;
				GlobalAchievementTracker.SignalAchievementUnlocked(challenge);
				AchievementGameData achievement = challenge as AchievementGameData;
				if (achievement == null || string.IsNullOrEmpty(achievement.AchievementAPIName)) continue;
				if (SteamManager.AppUsesSteam && SteamUserStats.SetAchievement(achievement.AchievementAPIName)) SteamUserStats.StoreStats();
				if (GOGManager.AppUsesGOG) GOGManager.SetAchievement(achievement.AchievementAPIName);
			}
		}

		/// <summary>The challenge's conditions on this game's stats, joined by its operator; one with no conditions is not earned by stats.</summary>
		private bool AreConditionsMet(ChallengeGameData challenge)
		{
			AchievementCondition[] conditions = challenge.Conditions;
			if (conditions == null || conditions.Length == 0) return false;
			int met = 0;
			foreach (AchievementCondition condition in conditions)
				if (Conditionals.CompareInt(GetAchievementStatValue(condition.AchievementStat), condition.CompareValue, condition.CompareOperator)) ++met;
			return challenge.ConditionLogicalOperator == LogicalOperator.Or ? met > 0 : met == conditions.Length;
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			if (!ShowDebugInfo) return;
			StringBuilder text = new StringBuilder("Game Achievement Stat Values:\n");
			foreach (KeyValuePair<TrackedAchievementStat, int> pair in m_stats) text.Append(pair.Key).Append(": ").Append(pair.Value).Append('\n');
			text.Append(GlobalAchievementTracker.GetAchievementDebugStatValues()).Append(GlobalAchievementTracker.GetAchievementDebugUnlockedAchievements());
			UIDebug.Instance.SetText(DebugTextKey, text.ToString(), Color.green);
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
