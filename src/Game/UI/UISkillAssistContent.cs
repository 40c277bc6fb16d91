/*
 * Fills a skill-assist display for one character and skill. Set asks CharacterStats for the
 * assisted total, the assist bonus and the counts of given and queued assist. It then writes these
 * into the basic and advanced labels, icons, pip bar and party list. Every target field is
 * optional and skipped when unassigned, so one component serves both the basic and advanced
 * layouts.
 */
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UISkillAssistContent : Onyx.OnyxBehavior
	{
		[SerializeField]
		private UISprite m_basicIcon;

		[SerializeField]
		private TextMeshPro m_basicLabel;

		[SerializeField]
		private TextMeshPro m_currentAssistBonusLabel;

		[SerializeField]
		private TextMeshPro m_nextAssistBonusLabel;

		[SerializeField]
		private UISprite m_advancedIcon;

		[SerializeField]
		private TextMeshPro m_advancedTotalLabel;

		[SerializeField]
		private TextMeshPro m_advancedBreakdownLabel;

		[SerializeField]
		private UISkillAssistPopulator m_advancedPartyMemberPopulator;

		[SerializeField]
		private UIPipBar m_advancedAssistProgressBar;

		public bool UseShort;

		/// <summary>
		/// Color tag for the assist bonus, built once in InitializeDefaultValues from the global
		/// SkillAssist color.
		/// </summary>
		private string m_assistColorOpen;

		public bool UseAssistColor = true;

		protected override void InitializeDefaultValues()
		{
			base.InitializeDefaultValues();

			m_assistColorOpen = TextTagging.CreateColorTag(UIGlobalColor.Instance.SkillAssist);
		}

		public void Set(AssistBreakdown breakdown, Color borderColor, int skillChange)
		{
			var character = ComponentUtils.GetComponent<CharacterStats>(breakdown.PrimaryCharacter);
			var breakdownData = new StatBreakdown(breakdown.Skill);
			int assistSkill, charSkillGivenNow, queuedAssist;
			// skillChange is added to the character's own skill in the calculation and again in
			// baseText below, so a preview of a pending change matches on both. breakdownData
			// collects the parts of the total.
			breakdownData.Total = character.CalculateSkillWithAssists(breakdown.Skill, out assistSkill, out charSkillGivenNow, out queuedAssist, 
				skillChange, breakdownData);

            if (m_advancedIcon)
            {
                var icon = breakdown.Skill.GetSpriteIcon();
                icon.CopyDataToSprite(m_advancedIcon);
            }

			if (m_basicIcon)
			{
				var icon = breakdown.Skill.GetSpriteIcon();
				icon.CopyDataToSprite(m_basicIcon);
			}

			// The "#0" format rounds the total to whole digits.
			string skillStr = breakdownData.Total.ToString("#0");
			string baseText = (character.CalculateSkill(breakdown.Skill) + skillChange) + " " + GuiStringTable.GetText(1609);
			string assistText = TextUtils.NumberBonus(assistSkill);
			if (UseAssistColor)
			{
				assistText = m_assistColorOpen + assistText + "</color>";
			}
			// UseShort only picks which string-table label follows the bonus; the number itself is
			// unchanged.
			assistText = assistText + " " + GuiStringTable.GetText(UseShort ? 760 : 2570);

			if (m_basicLabel)
			{
				m_basicLabel.text = skillStr + GuiStringTable.Format(1731, baseText + GuiStringTable.Comma() + assistText);
			}

			if (m_advancedTotalLabel)
			{
				m_advancedTotalLabel.text = skillStr;
			}

			if (m_advancedBreakdownLabel)
			{
				m_advancedBreakdownLabel.text = baseText + "\n" + assistText;
			}

			if (m_advancedAssistProgressBar)
			{
				// Pips total given plus queued assist, and only the given ones are lit. Example: 2
				// given and 3 queued gives 5 pips with 2 active.
				m_advancedAssistProgressBar.SetPipQuantity(charSkillGivenNow + queuedAssist);
				m_advancedAssistProgressBar.ActivePips = charSkillGivenNow;
			}

			if (m_currentAssistBonusLabel)
			{
				m_currentAssistBonusLabel.text = TextUtils.NumberBonus(assistSkill, "#0");
			}

			if (m_nextAssistBonusLabel)
			{
				// Shows the bonus as it would be with one more point of assist.
				m_nextAssistBonusLabel.text = TextUtils.NumberBonus(assistSkill + 1, "#0");
			}

			if (m_advancedPartyMemberPopulator)
			{
				m_advancedPartyMemberPopulator.Set(breakdown, borderColor);
			}
		}
	}
}
