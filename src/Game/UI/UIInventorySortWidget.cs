/*
 * Lets the player choose how an inventory grid is ordered, using two buttons. Each click on the
 * type button steps the SortType value around a cycle, and each click on the direction button
 * flips SortAscending. After every change, ReSort hands the matching comparison delegate to the
 * target grid, and the button sprite and tooltip are refreshed. Both properties are shared by
 * ReSort and the sprite and tooltip helpers. OnyxStart must run before any click, because the
 * handlers use the UIIsButton and the tooltip triggers it fetches.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIInventorySortWidget : OnyxBehavior
	{
		/// <summary>
		/// The click handler steps through these values with modular arithmetic, so they must stay
		/// consecutive from 0, with Count last. A new type added before Count also needs a case in
		/// all three switches, or those switches throw.
		/// </summary>
		public enum SortType : int
		{
			None = 0,
			MoneyValue = 1,
			EnchantValue = 2,
			Chronological = 3,
			Count = 4,
		}

		[SerializeField]
		private UIInventoryItemGrid m_targetGrid;

		[SerializeField]
		private UISprite m_typeButton;
		/// <summary>
		/// Added at start-up with GetOrAddComponent rather than serialized.
		/// </summary>
		private UIActionBarTooltipTrigger m_typeTooltipper = null;
		public UIInventorySortWidget.SortType Type { get; private set; }

		[SerializeField]
		private UISprite m_directionButton;
		private UIIsButton m_directionButtonButton = null;
		private UIActionBarTooltipTrigger m_directionTooltipper = null;
		public bool SortAscending { get; private set; }

		/// <summary>
		/// When set, a type click skips Chronological, so store grids only cycle through None,
		/// MoneyValue and EnchantValue.
		/// </summary>
		[SerializeField]
		private bool m_isStore;

		protected override void OnyxStart()
		{
			base.OnyxStart();
			UIEventListener.Get(m_typeButton.gameObject).onClick += OnTypeClicked;
			UIEventListener.Get(m_directionButton.gameObject).onClick += OnDirectionClicked;
			m_directionButtonButton = m_directionButton.GetComponent<UIIsButton>();
			// Type is never set before this point, so it is None and the direction button starts
			// disabled.
			m_directionButtonButton.SetEnabled(Type != UIInventorySortWidget.SortType.None);
			m_typeTooltipper = ResourceManager.GetOrAddComponent<UIActionBarTooltipTrigger>(m_typeButton.gameObject);
			m_directionTooltipper = ResourceManager.GetOrAddComponent<UIActionBarTooltipTrigger>(m_directionButton.gameObject);
			UpdateTooltips();
		}

		private void OnTypeClicked(GameObject sender)
		{
			// Example: EnchantValue (2) plus 1 gives Chronological (3). Chronological (3) plus 1
			// is 4, and 4 % 4 wraps back to None (0).
			Type = (UIInventorySortWidget.SortType)(((int)Type + 1) % (int)UIInventorySortWidget.SortType.Count);
			// One extra step is always enough: after Chronological the next value is None, which
			// is never skipped. For a store, EnchantValue goes 2 → 3 → 0.
			if (m_isStore && Type == UIInventorySortWidget.SortType.Chronological)
			{
				Type = (UIInventorySortWidget.SortType)(((int)Type + 1) % (int)UIInventorySortWidget.SortType.Count);
			}
			m_typeButton.spriteName = GetSortTypeSprite(Type);
			m_typeButton.MakePixelPerfect();
			ReSort();
			UpdateTypeTooltip();
			// Direction means nothing for None, because ReSort clears the comparison whatever
			// SortAscending is.
			m_directionButtonButton.SetEnabled(Type != UIInventorySortWidget.SortType.None);
		}

		private void OnDirectionClicked(GameObject sender)
		{
			// Checks the component's enabled flag before toggling. The tooltip and sprite change
			// only when the toggle happens.
			if (m_directionButtonButton.enabled)
			{
				SortAscending = !SortAscending;
				m_directionButton.spriteName = GetDirectionSprite(SortAscending);
				m_directionButton.MakePixelPerfect();
				ReSort();
				UpdateDirectionTooltip();
			}
		}

		private void UpdateTooltips()
		{
			UpdateTypeTooltip();
			UpdateDirectionTooltip();
		}

		private void UpdateTypeTooltip()
		{
			// Looks up the tooltip text in the Gui string table, using the ID chosen for the
			// current Type.
			m_typeTooltipper.SetText(StringTableType.Gui, GetSortTypeStringID(Type));
		}

		private void UpdateDirectionTooltip()
		{
			m_directionTooltipper.SetText(StringTableType.Gui, SortAscending ? 3575 : 3576);
		}

		/// <summary>
		/// Count, or any value with no case, throws NotImplementedException.
		/// </summary>
		private int GetSortTypeStringID(UIInventorySortWidget.SortType sortType)
		{
			switch (sortType)
			{
				case UIInventorySortWidget.SortType.None:
				{
					return 3572;
				}
				case UIInventorySortWidget.SortType.MoneyValue:
				{
					return 3573;
				}
				case UIInventorySortWidget.SortType.EnchantValue:
				{
					return 3574;
				}
				case UIInventorySortWidget.SortType.Chronological:
				{
					return 4471;
				}
				default:
				{
					throw new System.NotImplementedException();
				}
			}
		}

		private static string GetSortTypeSprite(UIInventorySortWidget.SortType type)
		{
			switch (type)
			{
				case UIInventorySortWidget.SortType.None:
				{
					return "ICO_filterNone";
				}
				case UIInventorySortWidget.SortType.MoneyValue:
				{
					return "ICO_filterValue";
				}
				case UIInventorySortWidget.SortType.EnchantValue:
				{
					return "ICO_filterEnchantment";
				}
				case UIInventorySortWidget.SortType.Chronological:
				{
					return "ICO_filterChronological";
				}
				default:
				{
					throw new System.NotImplementedException();
				}
			}
		}

		private static string GetDirectionSprite(bool ascending)
		{
			return ascending ? "ICO_filterUp" : "ICO_filterDown";
		}

		/// <summary>
		/// Maps the pair (Type, SortAscending) to one of six BaseInventory comparers, or to null
		/// for None. Ascending uses the Compare method and descending uses its Reverse twin.
		/// Example: EnchantValue with SortAscending false gives ReverseCompareItemsByEnchantment.
		/// </summary>
		private void ReSort()
		{
			switch (Type)
			{
				case UIInventorySortWidget.SortType.None:
				{
					m_targetGrid.SortComparison = null;
					break;
				}
				case UIInventorySortWidget.SortType.MoneyValue:
				{
					if (SortAscending)
					{
						m_targetGrid.SortComparison = BaseInventory.CompareItemsBySellValue;
					}
					else
					{
						m_targetGrid.SortComparison = BaseInventory.ReverseCompareItemsBySellValue;
					}
					break;
				}
				case UIInventorySortWidget.SortType.EnchantValue:
				{
					if (SortAscending)
					{
						m_targetGrid.SortComparison = BaseInventory.CompareItemsByEnchantment;
					}
					else
					{
						m_targetGrid.SortComparison = BaseInventory.ReverseCompareItemsByEnchantment;
					}
					break;
				}
				case UIInventorySortWidget.SortType.Chronological:
				{
					if (SortAscending)
					{
						m_targetGrid.SortComparison = BaseInventory.CompareItemsByTimeAcquired;
					}
					else
					{
						m_targetGrid.SortComparison = BaseInventory.ReverseCompareItemsByTimeAcquired;
					}
					break;
				}
				default:
				{
					throw new System.NotImplementedException();
				}
			}
		}
	}
}
