/*
 * Builds tooltip content for two ship supplies: a daily resource's consumption and the crew's
 * morale. Both types take their name and icon from the glossary entry returned by
 * UIShipSupplyTooltipTrigger.GetGlossaryEntry. Each looks that entry up again on every access and
 * places the entry's own text after its figures, separated by a blank line. The consumption text
 * lists each contribution the ship reports, then a bold total line. The morale text shows the
 * current morale state's name and its experience multiplier as a percent bonus.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public struct ShipConsumptionRateBreakdown : IAbilityTooltipContent, IDisplayName, IIcon
	{
		private DailyResourceType m_supplyType;

		public ShipConsumptionRateBreakdown(DailyResourceType supplyType)
		{
			m_supplyType = supplyType;
		}

		private IAbilityTooltipContent BaseContent
		{
			get { return UIShipSupplyTooltipTrigger.GetGlossaryEntry(m_supplyType.GetShipSupplyType(), ShipSupplyType.Count); }
		}

		public string GetName(GameData.Gender gender)
		{
			return BaseContent.GetName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			return BaseContent.GetSpriteIcon();
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			var breakdown = new StatBreakdown(BaseContent);
			// The shown total is the negation of GetDailyUsage's result, so a return of -3 shows
			// as 3. The same call fills the breakdown, so it has to run before GetString.
			int dailyUsage = -SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetDailyUsage(m_supplyType, breakdown);

			string totalMaintenance = breakdown.GetString("\n", false);
			totalMaintenance = TextUtils.Join("\n", totalMaintenance, "<b><i>" + GuiStringTable.Format(3277, dailyUsage.ToStringObfuscate()) + "</b></i>");
			// The base glossary text comes last, after a blank line.
			totalMaintenance = TextUtils.Join("\n\n", totalMaintenance, BaseContent.GetTooltipContent(owner, advancedMode));
			return totalMaintenance;
		}
	}

	public class ShipMoraleTooltip : IAbilityTooltipContent, IDisplayName, IIcon
	{
		private IAbilityTooltipContent BaseContent
		{
			get { return UIShipSupplyTooltipTrigger.GetGlossaryEntry(AbstractedShipSupplyType.Morale, ShipSupplyType.Count); }
		}

		public string GetName(GameData.Gender gender)
		{
			return BaseContent.GetName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			return BaseContent.GetSpriteIcon();
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			// The morale state data is fetched separately for the name and for the bonus.
			string moraleName = StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(756),
				StatBlockUtils.StringKeyColors.Default, SingletonBehavior<ShipCrewManager>.Instance.GetCurrentMoraleStateData().GetName());
			string moraleBonus = StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(3922),
				StatBlockUtils.StringKeyColors.Default,
				TextUtils.MultiplierAsPercentBonus(SingletonBehavior<ShipCrewManager>.Instance.GetCurrentMoraleStateData().ExperienceMultiplier));
			string totalContent = moraleName + "\n" + moraleBonus;
			totalContent = TextUtils.Join("\n\n", totalContent, BaseContent.GetTooltipContent(owner, advancedMode));
			return totalContent;
		}
	}
}
