/*
 * Colors and sizes a line sprite between the player and a companion according to the player's
 * relationship with that companion. The companion comes from the parent selector, but
 * ReloadRelationship first lets a relationship meter above the parent override it. The sign of the
 * relationship threshold chooses between a thin default line and thick good or bad lines, using
 * the colors defined on the faction line class.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Sets the attached sprite between the player and a companion when it should be shown.
	/// </summary>
	public class UIPlayerToCompanionRelationshipLine : UIParentSelectorListener<CompanionGameData>
	{
		/// <summary>
		/// Sprite names for non-neutral (thick) and neutral (thin) lines, set in the inspector.
		/// </summary>
		[SerializeField] private string m_thickLineSprite = string.Empty;
		[SerializeField] private string m_thinLineSprite = string.Empty;

		private UISprite m_sprite;
		/// <summary>
		/// Companion last received from the parent selector. GrabSource may replace it.
		/// </summary>
		private CompanionGameData m_selection;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_sprite = GetComponent<UISprite>();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			// Reloads on enable so the line matches any relationship change made while it was
			// hidden.
			ReloadRelationship();
		}

		protected override void NotifySelectionChanged(CompanionGameData selection)
		{
			base.NotifySelectionChanged(selection);
			m_selection = selection;
			ReloadRelationship();
		}

		private void ReloadRelationship()
		{
			GrabSource();
			// The raw value is mapped to a threshold and then to a signed int, so only its sign
			// matters below; no companion counts as 0.
			int rank = m_selection == null ? 0 : PartyManager.Instance.GetPlayerRelationshipValue(m_selection);
			int number = CompanionRelationship.RelationThresholdToInt(CompanionManager.GetRelationshipFromValue(rank));
			if (number == 0)
			{
				m_sprite.color = UIPlayerToFactionRelationshipLine.DefaultColor;
				m_sprite.spriteName = m_thinLineSprite;
			}
			else if (number < 0)
			{
				m_sprite.color = UIPlayerToFactionRelationshipLine.BadColor;
				m_sprite.spriteName = m_thickLineSprite;
			}
			else
			{
				m_sprite.color = UIPlayerToFactionRelationshipLine.GoodColor;
				m_sprite.spriteName = m_thickLineSprite;
			}
			// Resizes to the chosen sprite's native size, so thick and thin lines keep their own
			// dimensions.
			m_sprite.MakePixelPerfect();
		}

		private void GrabSource()
		{
			// Searches from the parent upward, so a meter on this object itself is not found. Its
			// selection wins over the selector's whenever it is non-null.
			var m = transform.parent.GetComponentInParent<UIRelationshipMeterGetter>();
			if (m != null && m.SelectedObject != null)
			{
				m_selection = CompanionManager.GetCompanionData(m.SelectedObject);
			}
		}
	}
}
