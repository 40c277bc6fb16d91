using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	/// <summary>
	/// A Selector listener that displays a personnel's upkeep values.
	/// </summary>
	public class UIShipCrewUpkeepGetter : UIParentSelectorListener<ShipCrewMemberData>
	{
		/// <summary>
		/// The different data we can print for a crewman.
		/// </summary>
		[System.Flags]
		public enum UpkeepCategory
		{
			/// <summary>
			/// The wages per day the crewman makes.
			/// </summary>
			Wages = 1 << 0,

			/// <summary>
			/// The food rations the crewman consumes per day.
			/// </summary>
			Food = 1 << 1,

			/// <summary>
			/// The water rations the crewman consumes each day.
			/// </summary>
			Water = 1 << 2
		}

		private TMPro.TextMeshPro m_label;

		/// <summary>
		/// The categories of upkeep that should be included in the output.
		/// </summary>
		[SerializeField, EnumFlags]
		private UpkeepCategory m_includeCategories = UpkeepCategory.Wages | UpkeepCategory.Food | UpkeepCategory.Water;

		/// <inheritdoc/>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TMPro.TextMeshPro>();
		}

		/// <inheritdoc/>
		protected override void NotifySelectionChanged(ShipCrewMemberData selection)
		{
			if (selection == null)
			{
				m_label.text = string.Empty;
			}
			else
			{
				string output = string.Empty;
				if ((m_includeCategories & UpkeepCategory.Wages) != 0)
				{
					output += GuiStringTable.Format(2586,
						GuiStringTable.GetText(3563),
						TextTagging.ColorizeText(GuiStringTable.FormatMoney(selection.GetDailyWage()),
						UIGlobalColor.Instance.Get(PresetColor.Money))) + "\n";
				}
				if ((m_includeCategories & UpkeepCategory.Food) != 0)
				{
					output += GuiStringTable.Format(2586,
						GuiStringTable.GetText(3564),
						TextTagging.ColorizeText(TextTagging.CreateTintedSpriteTag("icon_ship_food"),
						UIGlobalColor.Instance.Get(PresetColor.Rations)) + selection.BaseFood.ToStringObfuscate()) + "\n";
				}
				if ((m_includeCategories & UpkeepCategory.Water) != 0)
				{
					output += GuiStringTable.Format(2586,
						GuiStringTable.GetText(3565),
						TextTagging.ColorizeText(TextTagging.CreateTintedSpriteTag("icon_ship_water"),
						UIGlobalColor.Instance.Get(PresetColor.Water)) + selection.BaseDrink.ToStringObfuscate()) + "\n";
				}
				m_label.text = output.Trim();
			}
		}
	}
}
