/*
 * Draws a faction dial for the player, with one active pip on a positive scale and one on a
 * negative scale, plus a pointer sprite chosen by the overall rank type. Enabling and selection
 * changes both call UpdateValues. That method reads the faction's reputation, converts each axis
 * percentage to a pip index and then picks the pointer. OnHover shows the faction's name and
 * glossary text in the shared description box.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// This class controls the faction dial for showing player relationship with a particular faction.
	/// </summary>
	[ClassTooltip("Controls a segmented dial that shows the player's reputation with the selected faction.")]
	public class UIPlayerFactionRelationshipDial : UISelectAnObject<FactionGameData>
	{
		/// <summary>
		/// Pointer sprite whose name is swapped between the four inspector-set names below.
		/// </summary>
		[SerializeField] private UISprite m_pointer;
		[SerializeField] private string goodPointerName;
		[SerializeField] private string badPointerName;
		[SerializeField] private string mixedPointerName;
		[SerializeField] private string defaultPointerName;

		/// <summary>
		/// Pip sprites for each axis, indexed by the axis index returned from the reputation
		/// manager.
		/// </summary>
		[SerializeField] private UISprite[] m_positivePips;
		[SerializeField] private UISprite[] m_negativePips;

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			UpdateValues();
		}

		protected override void NotifySelectionChanged(FactionGameData selection)
		{
			base.NotifySelectionChanged(selection);
			UpdateValues();
		}

		#region Private Methods

		private void UpdateValues()
		{
			var reputation = ReputationManager.Instance.GetReputation(SelectedObject);
			// A faction with no reputation falls back to index 0, so the first pip of each row
			// stays lit.
			var positiveAxisIndex = reputation == null ? 0 : ReputationManager.Instance.GetAxisIndex(Axis.Positive, reputation.GetReputationPct(Axis.Positive));
			for (int i = 0; i < m_positivePips.Length; ++i)
			{
				// Exactly one pip per row is active; an index beyond the array leaves the whole
				// row inactive.
				m_positivePips[i].gameObject.SetActive(i == positiveAxisIndex);
			}
			var negativeAxisIndex = reputation == null ? 0 : ReputationManager.Instance.GetAxisIndex(Axis.Negative, reputation.GetReputationPct(Axis.Negative));
			for (int i = 0; i < m_negativePips.Length; ++i)
			{
				m_negativePips[i].gameObject.SetActive(i == negativeAxisIndex);
			}

			// A missing reputation passes the empty rank so the pointer falls back to the default
			// sprite.
			m_pointer.spriteName = GetPointerSpriteName(reputation == null ? ReputationRankGameData.Empty : reputation.GetRank());
		}

		private string GetPointerSpriteName(ReputationRankGameData reputationRank)
		{
			// Empty ranks, and rank types not listed in the switch, also resolve to the default
			// pointer.
			if (!DataObject.IsNullOrEmpty(reputationRank))
			{
				switch (reputationRank.RankType)
				{
					case RankType.Default:
						return defaultPointerName;
					case RankType.Good:
						return goodPointerName;
					case RankType.Bad:
						return badPointerName;
					case RankType.Mixed:
						return mixedPointerName;
				}
			}
			return defaultPointerName;
		}

		private void OnHover(bool over)
		{
			if (UICharacterSheetReputationDescriptionBox.Instance != null)
			{
				var glossaryName = SelectedObject.GetDisplayName();
				var glossaryText = SelectedObject.GlossaryEntry.GetDescriptionText();
				UICharacterSheetReputationDescriptionBox.Instance.Set(glossaryName, glossaryText);
			}
		}
		#endregion
	}
}
