/*
 * Sets the label to a crew member's rank and job title. An instance selection is read first, then
 * a data selection, and the label is cleared when neither has a selected object.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(TMPro.TextMeshPro))]
	public class UIShipCrewTitleGetter : UIParentShipCrewMemberSelectorListener
	{
		private TMPro.TextMeshPro m_Label;

		/// <inheritdoc/>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_Label = GetComponent<TMPro.TextMeshPro>();
		}

		protected override void ReloadCharacter()
		{
			var rankData = ShipCrewTraitGameData.GetRankByIndex(0);
			var jobType = ShipCrewJobType.None;

			if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
			{
				var crewMember = ParentInstanceSelector.SelectedObject;
				jobType = crewMember.AssignedJob;

				// If the member is an idler, get the best job
				if (crewMember.AssignedJob == ShipCrewJobType.Count || crewMember.AssignedJob == ShipCrewJobType.None|| crewMember.AssignedJob == ShipCrewJobType.Reserve)
				{
					// Members without a working assignment show their best job instead.
					jobType = crewMember.GetBestJob();
				}

				rankData = crewMember.GetJobLevel(jobType);
			}
			else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
			{
				jobType = ParentDataSelector.SelectedObject.GetBestJob();
				rankData = ParentDataSelector.SelectedObject.GetJobLevel(jobType);
			}
			else
			{
				m_Label.text = string.Empty;
				return;
			}

			// The job types Count and None get a fixed string instead of a rank and job name.
			if (jobType == ShipCrewJobType.Count || jobType == ShipCrewJobType.None)
			{
				m_Label.text = GuiStringTable.GetText(3257);
			}
			else
			{
				// Formats the rank's trait name together with the job's display name.
				m_Label.text = GuiStringTable.Format(3321, rankData.GetTraitName(), CustomGameDataLookup.GetShipCrewJobDataObject(jobType).GetJobName());
			}

		}
	}
}
