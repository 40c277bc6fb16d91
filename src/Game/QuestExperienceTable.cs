/*
 * Looks up quests in a quest experience table by matching each table reference's filename against
 * the quest's filename. Each lookup scans the rows and their entries in order, and the first match
 * wins. From the match it returns the entry's origin region, the row's level, or an XP amount
 * scaled by the row's multiplier and a global quest multiplier. Region display names come from a
 * string set indexed by the region value.
 */
using System;
using Game.GameData;
using OEIFormats.FlowCharts.Quests;
using Onyx;
using UnityEngine;

namespace Game
{
	public class QuestExperienceTable
	{
		/// <summary>
		/// Forwards to the shared game-data instance, which callers check for null or empty before
		/// use.
		/// </summary>
		public static QuestExperienceTableGameData GameData
		{
			get
			{
				return QuestExperienceTableGameData.Instance;
			}
		}

		/// <summary>
		/// Returns the first matching entry's origin region, or Unknown when the quest, the table
		/// or node 0 is missing. Node 0 must be a QuestNode, even though only the filename is
		/// compared.
		/// </summary>
		public static RegionEnum GetQuestRegionType(Quest quest)
		{
			if (quest != null && GameData != null && !GameData.IsNullOrEmpty())
			{
				QuestExperienceTableRow[] questData = QuestExperienceTable.GameData.QuestData;
				QuestNode questNode = quest.GetNode(0) as QuestNode;
				string filename = quest.Filename;
				if (questNode != null)
				{
					for (int i = 0; i < questData.Length; i++)
					{
						QuestExperienceTableStructure[] questsAndExperience = questData[i].QuestsAndExperience;
						QuestReference questReference = null;
						for (int j = 0; j < questsAndExperience.Length; j++)
						{
							questReference = questsAndExperience[j].QuestReference;
							// References that are null, empty or lack a filename are skipped
							// silently here.
							if (questReference != null && !questReference.IsNullOrEmpty() && !questReference.Data.IsNullOrEmpty() && !string.IsNullOrEmpty(questReference.Data.Filename) && questReference.Data.Filename.Equals(filename))
							{
								if (questsAndExperience[j].OriginRegion == RegionEnum.Unknown)
								{
									return RegionEnum.Unknown;
								}
								return questsAndExperience[j].OriginRegion;
							}
						}
					}
				}
			}
			return RegionEnum.Unknown;
		}

		/// <summary>
		/// Indexes Strings by the region's numeric value, so the table needs an entry for every
		/// region it is asked about. The points-of-interest name is preferred when its id is
		/// non-negative; otherwise the GUI name is used.
		/// </summary>
		public static string GetDisplayStringForRegion(RegionEnum region)
		{
			if (region != RegionEnum.Unknown && !QuestExperienceTable.GameData.IsNullOrEmpty())
			{
				QuestExperienceTableRegionStringSetStructure questExperienceTableRegionStringSetStructure = QuestExperienceTable.GameData.Strings[(int)region];
				if (questExperienceTableRegionStringSetStructure.DisplayNamePointsOfInterest >= 0)
				{
					return questExperienceTableRegionStringSetStructure.GetDisplayNamePointsOfInterest();
				}
				return questExperienceTableRegionStringSetStructure.GetDisplayNameGui();
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the scaled experience, or -1 when no matching entry is found.
		/// </summary>
		public static int GetCompleteQuestExperience(Quest quest)
		{
			Tuple<QuestReference, int> questReferenceAndExperience = QuestExperienceTable.GetQuestReferenceAndExperience(quest);
			if (questReferenceAndExperience != null)
			{
				return questReferenceAndExperience.Second;
			}
			return -1;
		}

		/// <summary>
		/// Returns the level of the row holding the first matching entry, or -1. It logs an error
		/// for each entry with a missing reference or filename that it passes before a match.
		/// </summary>
		public static int GetQuestLevel(Quest quest)
		{
			if (quest != null && !QuestExperienceTable.GameData.IsNullOrEmpty())
			{
				QuestExperienceTableRow[] questData = QuestExperienceTable.GameData.QuestData;
				QuestNode questNode = quest.GetNode(0) as QuestNode;
				string filename = quest.Filename;
				if (questNode != null)
				{
					for (int i = 0; i < questData.Length; i++)
					{
						QuestExperienceTableStructure[] questsAndExperience = questData[i].QuestsAndExperience;
						QuestReference questReference = null;
						for (int j = 0; j < questsAndExperience.Length; j++)
						{
							questReference = questsAndExperience[j].QuestReference;
							if (!questReference.IsNullOrEmpty())
							{
								if (!questReference.Data.IsNullOrEmpty() && !string.IsNullOrEmpty(questReference.Data.Filename))
								{
									if (questReference.Data.Filename.Equals(filename))
									{
										return questData[i].Level;
									}
								}
								else if (!questReference.Data.IsNullOrEmpty() && string.IsNullOrEmpty(questReference.Data.Filename))
								{
									Debug.LogError("Quest " + questReference.ID + " has no Filename.", null);
								}
							}
							else
							{
								Debug.LogError("Missing quest reference in Quest Experience Table for entry: " + questsAndExperience[j].Tag, null);
							}
						}
					}
					// Reached when node 0 is a QuestNode but no entry matched.
					return -1;
				}
			}
			else if (quest == null)
			{
				Debug.LogError("Null quest being passed in to ExperienceTable.GetQuestLevel!", null);
			}
			else if (QuestExperienceTable.GameData == null)
			{
				Debug.LogError("Null GameData in ExperienceTable!", null);
			}
			else if (QuestExperienceTable.GameData.IsNullOrEmpty())
			{
				Debug.LogError("Empty GameData in ExperienceTable!", null);
			}
			return -1;
		}

		/// <summary>
		/// Returns the matched reference and its experience, or null when nothing matches. It also
		/// returns null when the global experience table is empty, since every match requires that
		/// table.
		/// </summary>
		private static Tuple<QuestReference, int> GetQuestReferenceAndExperience(Quest quest)
		{
			if (quest != null && !QuestExperienceTable.GameData.IsNullOrEmpty())
			{
				QuestExperienceTableRow[] questData = QuestExperienceTable.GameData.QuestData;
				QuestNode questNode = quest.GetNode(0) as QuestNode;
				string filename = quest.Filename;
				if (questData != null && questNode != null)
				{
					for (int i = 0; i < questData.Length; i++)
					{
						if (questData[i] != null && questData[i].QuestsAndExperience != null)
						{
							QuestExperienceTableStructure[] questsAndExperience = questData[i].QuestsAndExperience;
							if (questsAndExperience != null)
							{
								for (int j = 0; j < questsAndExperience.Length; j++)
								{
									QuestReference questReference = questsAndExperience[j].QuestReference;
									if (questReference != null && questReference.Data != null && questReference.Data.Filename != null && questReference.Data.Filename.Equals(filename) && !ExperienceTable.GameData.IsNullOrEmpty())
									{
										// A global multiplier of zero is treated as 1, so an unset
										// value does not zero out every quest.
										float xpMultiplier = ExperienceTable.GameData.QuestXPMultiplier;
										if (xpMultiplier == 0f)
										{
											xpMultiplier = 1f;
										}
										// Experience is the amount times the row multiplier times
										// the global multiplier, truncated by the int cast. For
										// example, 1000 × 1.5 × 1 gives 1500, and 333 × 0.5 × 1
										// gives 166.
										return new Tuple<QuestReference, int>(questReference, (int)(questsAndExperience[j].ExperienceAmount * questData[i].ExperienceMultiplier * xpMultiplier));
									}
								}
							}
						}
					}
				}
			}
			return null;
		}
	}
}
