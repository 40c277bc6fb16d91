/*
 * Draws a segmented dial for the player's rank in the selected disposition. A border tint shows
 * whether the player's religion favors or disfavors that disposition. Selection changes and
 * enabling both call Refresh, which updates the segments and then the border. OnHover fills a
 * shared description box with the disposition's name, its favored and disfavored lines and its
 * description.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// This class controls the disposition dial for showing reputation with a specific disposition.
	/// </summary>
	[ClassTooltip("Controls a segmented dial that shows the player's rank in the selected disposition.")]
	public class UIPlayerDispositionDial : UISelectAnObject<DispositionGameData>
	{
		/// <summary>
		/// Segment widgets in fill order. Index i is shown only while i is below the current rank.
		/// </summary>
		[SerializeField] private UIWidget[] m_segments;
		[SerializeField] private UISprite m_border;

		/// <summary>
		/// Cached selection read by UpdateSegments; UpdateBorder uses SelectedObject instead.
		/// </summary>
		private DispositionGameData m_selection;
		#region Overrides

		protected override void NotifySelectionChanged(DispositionGameData selection)
		{
			base.NotifySelectionChanged(selection);
			m_selection = selection;
			Refresh();
		}
		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			Refresh();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Public so other code can redraw the dial without a selection change.
		/// </summary>
		public void Refresh()
		{
			UpdateSegments();
			UpdateBorder();
		}

		#endregion

		#region Utility Methods

		private void UpdateSegments()
		{
			// No selection counts as rank 0, which hides every segment.
			int rank = m_selection == null ? 0 : ReputationManager.Instance.PlayerDisposition.GetRank(m_selection);
			if (m_segments != null)
			{
				for (int i = 0; i < m_segments.Length; ++i)
				{
					// With rank 3 and five segments, segments 0 to 2 are opaque and 3 and 4 are
					// fully transparent.
					m_segments[i].alpha = i >= rank ? 0.0f : 1.0f;
				}
			}
		}
		private void UpdateBorder()
		{
			var player = GameState.PlayerCharacter.GetComponent<CharacterStats>();
			// Neutral preference clears the border, while positive and negative preferences reuse
			// the relationship meter's colors.
			switch (Religion.GetPreferenceForDisposition(player, SelectedObject))
			{
				case AxisNeutral.Neutral:
					m_border.color = Color.clear;
					break;
				case AxisNeutral.Positive:
					m_border.color = UIRelationshipMeterGetter.PositiveColor;
					break;
				case AxisNeutral.Negative:
					m_border.color = UIRelationshipMeterGetter.NegativeColor;
					break;
			}
			// Resizes the border to its sprite's native size after the color change.
			m_border.MakePixelPerfect();
		}
		
		private void OnHover(bool over)
		{
			if (UICharacterSheetReputationDescriptionBox.Instance != null)
			{
				var gender = GameState.PlayerCharacter.GetGender();
				var stats = GameState.PlayerCharacter.GetComponent<CharacterStats>();
				// The title combines a fixed label string with the disposition name in the
				// player's gender form.
				var glossaryName = GuiStringTable.GetText(3616) + ": " + SelectedObject.GetDisplayName(gender);
				var favored = Religion.GetFavoredByList(stats, SelectedObject);
				var disfavored = Religion.GetDisfavoredByList(stats, SelectedObject);
				var relationship = string.Empty;
				if (!string.IsNullOrEmpty(favored))
				{
					// Favored and disfavored lines are appended only when their lists are
					// non-empty, one per line.
					relationship = TextUtils.Join("\n", relationship, GuiStringTable.Format(3628, favored));
				}
				if (!string.IsNullOrEmpty(disfavored))
				{
					relationship = TextUtils.Join("\n", relationship, GuiStringTable.Format(3629, disfavored));
				}
				// A negative Description id means the disposition has no description, so only the
				// relationship lines are shown.
				var glossaryText = TextUtils.Join("\n\n", relationship, SelectedObject.Description < 0 ? string.Empty : SelectedObject.GetDescription(gender));
				UICharacterSheetReputationDescriptionBox.Instance.Set(glossaryName, glossaryText);
			}
		}
		#endregion
	}
}
