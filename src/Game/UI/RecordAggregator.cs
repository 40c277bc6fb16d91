/*
 * Builds the lines of the records windows from the companions that RecordKeeper found: a
 * companion's own figures and its share of the party's, and the party's totals, who holds each
 * record, and the time spent adventuring, fighting and travelling. Each line is "name: value".
 */
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.UI
{
	/// <summary>
	/// Every figure is read from RecordKeeper.Instance.Companions, so FindCompanions must have run
	/// beforehand or the lines show stale figures or zeros.
	/// </summary>
	public static class RecordAggregator
	{
		/// <summary>
		/// The order here drives GetPartyStatLine, which picks its branch by value ranges. Each
		/// value is also added to PartyRecordNames to get its label, so entries can't be reordered
		/// or inserted freely.
		/// </summary>
		public enum PartyStat
		{
			/// <summary>
			/// EnemiesDefeated (1) through TimesKnockedOut (4) index s_figures directly.
			/// </summary>
			CompanionsRecruited,
			EnemiesDefeated,
			Hits,
			TimesHit,
			TimesKnockedOut,
			MostEnemiesDefeated,
			MostHits,
			MostTimesHit,
			MostTimesKnockedOut,
			LongestInParty,
			TimeAdventuring,
			TimeInCombat,
			TimeTravelling,
		}

		/// <summary>
		/// The five Share entries sit exactly five places after their figures, because
		/// GetPersonalStatLine takes the value modulo five to find the figure.
		/// </summary>
		public enum PersonalStat
		{
			TimeInParty,
			EnemiesDefeated,
			Hits,
			TimesHit,
			TimesKnockedOut,
			ShareOfPartyTime,
			ShareOfEnemiesDefeated,
			ShareOfHits,
			ShareOfTimesHit,
			ShareOfTimesKnockedOut,
		}

		/// <summary>
		/// The order is fixed by both enums: index 0 is seconds in party, and indexes 1 to 4 line
		/// up with EnemiesDefeated to TimesKnockedOut.
		/// </summary>
		static readonly Func<PartyMemberStats, int>[] s_figures =
		{
			s => s.SecondsInParty, s => s.Kills, s => s.Hits, s => s.TimesDamaged, s => s.TimesUnconscious,
		};

		static string Line(int nameId, string value)
		{
			return GuiStringTable.Format(GuiStrings.RecordLine, GuiStringTable.GetText(nameId), value);
		}

		static string Time(int seconds) { return new GameData.GameTimeInterval(seconds).ToStringObfuscate(); }

		static int Total(Func<PartyMemberStats, int> figure)
		{
			int total = 0;
			foreach (PartyMemberStats stats in RecordKeeper.Instance.Companions) total += figure(stats);
			return total;
		}

		public static string GetPersonalStatLine(PersonalStat stat, PartyMemberStats stats)
		{
			// For example, ShareOfHits is 7, and 7 % 5 = 2, which selects Hits.
			int index = (int)stat % s_figures.Length;
			int value = stats != null ? s_figures[index](stats) : 0;
			string text;
			if (stat >= PersonalStat.ShareOfPartyTime)
			{
				int total = Total(s_figures[index]);
				// For example, a value of 30 out of a party total of 120 gives 25%. A total of 0
				// gives 0% rather than dividing by zero.
				text = GuiStringTable.Obfuscate(total > 0 ? value * 100f / total : 0f, "0") + "%";
			}
			else
				text = stat == PersonalStat.TimeInParty ? Time(value) : value.ToStringObfuscate();
			return Line(GuiStrings.PersonalRecordNames + (int)stat, text);
		}

		public static string GetPartyStatLine(PartyStat stat)
		{
			List<PartyMemberStats> companions = RecordKeeper.Instance.Companions;
			string text;
			if (stat == PartyStat.CompanionsRecruited)
				text = companions.Count.ToStringObfuscate();
			else if (stat <= PartyStat.TimesKnockedOut)
				text = Total(s_figures[(int)stat]).ToStringObfuscate();
			else if (stat <= PartyStat.LongestInParty)
			{
				// MostEnemiesDefeated (5) gives (5-5+1)%5 = 1, which is Kills. MostTimesKnockedOut
				// (8) gives 4. LongestInParty (9) gives 5%5 = 0, which is SecondsInParty.
				Func<PartyMemberStats, int> figure = s_figures[(stat - PartyStat.MostEnemiesDefeated + 1) % s_figures.Length];
				PartyMemberStats best = null;
				foreach (PartyMemberStats stats in companions)
					if (best == null || figure(stats) > figure(best)) best = stats;
				if (best == null) text = GuiStringTable.GetText(GuiStrings.GuiNone);
				else
				{
					int value = figure(best);
					text = GuiStringTable.Format(GuiStrings.RecordHeldBy, stat == PartyStat.LongestInParty ? Time(value) : value.ToStringObfuscate(), CharacterStatsUtility.Name(best.gameObject));
				}
			}
			else
			{
				WorldTime time = SingletonBehavior<WorldTime>.Instance;
				// A missing WorldTime or a missing interval both show as zero seconds.
				GameData.GameTimeInterval interval = time == null ? null
					: stat == PartyStat.TimeAdventuring ? (time.CurrentTime != null && time.AdventureStart != null ? time.CurrentTime - time.AdventureStart : null)
					: stat == PartyStat.TimeInCombat ? time.TimeInCombat : time.TimeSpentTraveling;
				text = Time(interval != null ? interval.TotalSeconds : 0);
			}
			return Line(GuiStrings.PartyRecordNames + (int)stat, text);
		}
	}
}
