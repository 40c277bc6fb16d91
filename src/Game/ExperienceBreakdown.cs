/*
 * Collects one experience award for tooltip display: its source, total XP, progress and a
 * per-member breakdown. A SetContent_ call fixes the source and fills only that source's fields,
 * while SetTotalXP and SetPartyBreakdown add the totals. GetName builds a one-line label and
 * GetTooltipContent builds a multi-line body from that state.
 */
using System.Collections.Generic;
using System.Text;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
	public class ExperienceBreakdown : IAbilityTooltipContent, IDisplayName, IIcon
	{
		public BestiaryEntryGameData GetContent_CombatEntry()
		{
			return this.m_bestiaryEntry;
		}

		/// <summary>
		/// Reports whichever SetContent_ call ran last, or None if none ran.
		/// </summary>
		public ExperienceBreakdown.ExperienceOrigin GetContentType()
		{
			return this.m_experienceOrigin;
		}

		public void SetContent_Quest(Quest quest, float progress)
		{
			// Earlier fields from another source are kept, not cleared; only the origin switch
			// decides which ones are read.
			this.m_experienceOrigin = ExperienceBreakdown.ExperienceOrigin.Quest;
			this.m_quest = quest;
			this.m_progress = progress;
		}

		public void SetContent_Combat(BestiaryEntryGameData entry, float progress)
		{
			this.m_experienceOrigin = ExperienceBreakdown.ExperienceOrigin.Combat;
			this.m_bestiaryEntry = entry;
			this.m_progress = progress;
		}

		public void SetContent_ExploreMap(string displayString)
		{
			// Progress is not set for discovery sources; their tooltip lines do not show it.
			this.m_experienceOrigin = ExperienceBreakdown.ExperienceOrigin.MapDiscovered;
			this.m_locName = displayString;
		}

		public void SetContent_ExplorePOI(string displayString)
		{
			this.m_experienceOrigin = ExperienceBreakdown.ExperienceOrigin.POIDiscovered;
			this.m_locName = displayString;
		}

		public void SetContent_Trap(Trap trap)
		{
			this.m_experienceOrigin = ExperienceBreakdown.ExperienceOrigin.Trap;
			this.m_trapDifficulty = trap.TrapLevel;
			// Progress comes from the experience table for this trap level rather than from the
			// caller.
			this.m_progress = ExperienceTable.Instance.GetTrapLockProgress(trap.TrapLevel);
		}

		public void SetContent_Lock(OCL ocl)
		{
			this.m_experienceOrigin = ExperienceBreakdown.ExperienceOrigin.Lock;
			this.m_lockDifficulty = ocl.LockDifficulty;
			this.m_progress = ExperienceTable.Instance.GetTrapLockProgress(ocl.LockDifficulty);
		}

		public void SetContent_Bonus()
		{
			// Bonus sets no details, so the tooltip gets no heading line, only party lines.
			this.m_experienceOrigin = ExperienceBreakdown.ExperienceOrigin.Bonus;
		}

		public void SetTotalXP(int totalXP)
		{
			this.m_totalXP = totalXP;
		}

		/// <summary>
		/// Copies into a new list, so later changes to the caller's list do not reach the tooltip.
		/// </summary>
		public void SetPartyBreakdown(List<ExperienceBreakdown.PartyExperienceBreakdown> partyMemberExperience)
		{
			this.m_partyMemberExperience = new List<ExperienceBreakdown.PartyExperienceBreakdown>();
			for (int i = 0; i < partyMemberExperience.Count; i++)
			{
				this.m_partyMemberExperience.Add(partyMemberExperience[i]);
			}
		}

		/// <summary>
		/// Converts the 0–1 progress to a floored percentage; for example 0.456 gives 45. A quest
		/// with exactly zero progress shows "??" instead of 0.
		/// </summary>
		private string GetPercentComplete()
		{
			if (this.m_progress == 0f && this.m_experienceOrigin == ExperienceBreakdown.ExperienceOrigin.Quest)
			{
				return "??";
			}
			return Mathf.FloorToInt(this.m_progress * 100f).ToStringObfuscate();
		}

		/// <summary>
		/// Builds a source label, then appends the formatted total XP. The None origin returns an
		/// empty string without the XP part.
		/// </summary>
		public string GetName(Gender gender)
		{
			string text = string.Empty;
			switch (this.m_experienceOrigin)
			{
			case ExperienceBreakdown.ExperienceOrigin.Quest:
				text += StringTableManager.GetText(StringTableType.Gui, 118);
				break;
			case ExperienceBreakdown.ExperienceOrigin.Combat:
				text += StringTableManager.GetText(StringTableType.Gui, 302);
				break;
			case ExperienceBreakdown.ExperienceOrigin.MapDiscovered:
				text += GuiStringTable.Format(3913, new object[]
				{
					this.m_locName
				});
				break;
			case ExperienceBreakdown.ExperienceOrigin.POIDiscovered:
				text += GuiStringTable.Format(4238, new object[]
				{
					this.m_locName
				});
				break;
			case ExperienceBreakdown.ExperienceOrigin.Trap:
			// Traps and locks share one label.
			case ExperienceBreakdown.ExperienceOrigin.Lock:
				text += StringTableManager.GetText(StringTableType.Gui, 3915);
				break;
			case ExperienceBreakdown.ExperienceOrigin.Bonus:
				text += StringTableManager.GetText(StringTableType.Gui, 3922);
				break;
			default:
				return string.Empty;
			}
			return text + GuiStringTable.Format(3914, new object[]
			{
				this.m_totalXP.ToStringObfuscate()
			});
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			// The single builder is reused, so each call starts from a cleared buffer.
			this.m_stringBuilder.Clear();
			switch (this.m_experienceOrigin)
			{
			case ExperienceBreakdown.ExperienceOrigin.Quest:
				this.m_stringBuilder.AppendLine(GuiStringTable.Format(3918, new object[]
				{
					this.m_quest.GetQuestTitle(),
					this.GetPercentComplete()
				}));
				break;
			case ExperienceBreakdown.ExperienceOrigin.Combat:
				this.m_stringBuilder.AppendLine(GuiStringTable.Format(3918, new object[]
				{
					this.m_bestiaryEntry.GetStatByIndex(IndexableStat.Name),
					this.GetPercentComplete()
				}));
				break;
			case ExperienceBreakdown.ExperienceOrigin.MapDiscovered:
				this.m_stringBuilder.AppendLine(GuiStringTable.Format(3917, new object[]
				{
					this.m_locName
				}));
				break;
			case ExperienceBreakdown.ExperienceOrigin.POIDiscovered:
				this.m_stringBuilder.AppendLine(GuiStringTable.Format(3917, new object[]
				{
					this.m_locName
				}));
				break;
			case ExperienceBreakdown.ExperienceOrigin.Trap:
				this.m_stringBuilder.AppendLine(GuiStringTable.Format(3920, new object[]
				{
					this.m_trapDifficulty.ToStringObfuscate(),
					this.GetPercentComplete()
				}));
				break;
			case ExperienceBreakdown.ExperienceOrigin.Lock:
				this.m_stringBuilder.AppendLine(GuiStringTable.Format(3920, new object[]
				{
					this.m_lockDifficulty.ToStringObfuscate(),
					this.GetPercentComplete()
				}));
				break;
			}
			// SetPartyBreakdown must have been called first, because the list is read here without
			// a null check.
			for (int i = 0; i < this.m_partyMemberExperience.Count; i++)
			{
				this.m_stringBuilder.AppendLine(GuiStringTable.Format(3916, new object[]
				{
					this.m_partyMemberExperience[i].MemberLevel,
					this.m_partyMemberExperience[i].MemberName,
					this.m_partyMemberExperience[i].ExperienceGained.ToStringObfuscate()
				}));
			}
			return this.m_stringBuilder.ToString();
		}

		public SpriteKey GetSpriteIcon()
		{
			return SpriteKey.Empty;
		}

		/// <summary>
		/// Starts as None until a SetContent_ call chooses a source.
		/// </summary>
		private ExperienceBreakdown.ExperienceOrigin m_experienceOrigin = ExperienceBreakdown.ExperienceOrigin.None;

		private List<ExperienceBreakdown.PartyExperienceBreakdown> m_partyMemberExperience;

		private int m_totalXP;

		private float m_progress;

		private Quest m_quest;

		private BestiaryEntryGameData m_bestiaryEntry;

		private string m_locName;

		private int m_lockDifficulty;

		private int m_trapDifficulty;

		/// <summary>
		/// Reused across tooltip builds to avoid allocating a new builder each time.
		/// </summary>
		private StringBuilder m_stringBuilder = new StringBuilder();

		public enum ExperienceOrigin
		{
			Quest,
			Combat,
			MapDiscovered,
			POIDiscovered,
			Trap,
			Lock,
			Bonus,
			/// <summary>
			/// Default origin that yields empty names and no tooltip heading.
			/// </summary>
			None
		}

		public class PartyExperienceBreakdown
		{
			/// <summary>
			/// Copies the name and level at construction time, so the line shows the member as they
			/// were when the award was made.
			/// </summary>
			public PartyExperienceBreakdown(CharacterStats stats, int experienceGained)
			{
				this.MemberName = stats.GetName();
				this.MemberLevel = stats.Level;
				this.ExperienceGained = experienceGained;
			}

			public string MemberName;

			public int MemberLevel;

			public int ExperienceGained;
		}
	}
}
