/*
 * Lists a crew member's highest-ranked default traits, one line each with a rank icon and a
 * rank-and-job title, up to TopX lines. Only the data selector path writes text; with an instance
 * selection the label is left unchanged.
 */
using Game.GameData;
using System.Linq;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Populates the attached label with a list of the crewman's top traits.")]
	[RequireComponent(typeof(TMPro.TextMeshPro))]
	public class UIShipCrewTraitListGetter : UIParentShipCrewMemberSelectorListener
	{
		private TMPro.TextMeshPro m_label;

		[Tooltip("The max number of job traits to show.")]
		public int TopX = 3;

		/// <inheritdoc/>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TMPro.TextMeshPro>();
		}

		/// <inheritdoc/>
		protected override void ReloadCharacter()
		{
			if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
			{
				return;
			}
			else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
			{
				var labelValue = string.Empty;
				var iterator = 0;
				// Sorted by descending rank; OrderByDescending is stable, so traits of equal rank
				// keep their DefaultTraits order.
				var topXJobs = ParentDataSelector.SelectedObject.DefaultTraits
					.OrderByDescending(GetTraitSortKey);

				foreach (var entry in topXJobs)
				{
					// Because ranks are sorted in descending order, the first non-positive rank
					// means no later trait qualifies. Example: ranks 2, 0, 3 and 1 with TopX 3
					// produce lines for 3, 2 and 1.
					if (entry.CrewTrait.Rank <= 0)
					{
						break;
					}

					var rankData = ShipCrewTraitGameData.GetRankByIndex(entry.CrewTrait.Rank);
					var job = ShipCrewJobGameData.GetJobData(entry.JobType);
					// When job data is missing, the line shows a marker with the raw job type in
					// place of the job name.
					string jobName = job.IsNullOrEmpty() ? "*No Job:" + entry.JobType + "*" : job.GetName();

					labelValue += TextTagging.CreateSpriteTag(rankData.GetSpriteIcon().SpriteName) + " " +
						GuiStringTable.Format(3321, rankData.GetName(ParentDataSelector.SelectedObject.CharacterStats.Gender), jobName) + "\n";

					iterator++;
					if (iterator >= TopX)
					{
						break;
					}
				}
				if (string.IsNullOrEmpty(labelValue))
				{
					// When no trait qualifies, the label shows the none string.
					m_label.text = GuiStringTable.GetText(GuiStrings.GuiNone);
				}
				else
				{
					// Trim removes the trailing newline left by the last line.
					m_label.text = labelValue.Trim();
				}
			}
		}

		private int GetTraitSortKey(ShipCrewJobTraitStructure trait)
		{
			return trait.CrewTrait.Rank;
		}


	}
}
