using Game.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Game.GameData
{
	public class ShipCrewJobGameData : Onyx.GameDataObject, IAbilityTooltipContent, IShipAssignTarget, IDisplayName, IIcon
	{
		private System.Comparison<ShipCrewMember> m_crewRankDescendingComparison;

		private static System.Collections.ObjectModel.ReadOnlyCollection<ShipCrewJobGameData> s_allJobsReadOnly;

		#region IGameDataObject Implementation
		public const string DataTypeID = "97921cb9-21cc-4573-bf1c-a2f7a2761012";

		public const string BundleName = "ships";

		/// <summary>
		/// Static instance of an 'empty' version of the associated data class.
		/// </summary>
		private static ShipCrewJobGameData s_empty;

		/// <summary>
		/// Gets or sets the cached property for when there is no data type or subtype found.
		/// </summary>
		/// <value>
		/// The cached instance of an empty version of this data class.
		/// </value>
		public static ShipCrewJobGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipCrewJobGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}
		#endregion

		#region Data Properties
		/// <summary>
		/// Gets or sets the ShipCrewJob component for this data type.
		/// </summary>
		public ShipCrewJob ShipCrewJob { get; private set; }

		/// <summary>
		/// Gets the type property for the <see cref="ShipCrewJob"/> component.
		/// </summary>
		public ShipCrewJobType Type
		{
			get
			{
				return ShipCrewJob.Type;
			}
		}

		/// <summary>
		/// Gets the location property for the <see cref="ShipCrewJob"/> component.
		/// </summary>
		public ShipLocation Location
		{
			get
			{
				return ShipCrewJob.Location;
			}
		}

		/// <summary>
		/// Gets the jobName property for the <see cref="ShipCrewJob"/> component.
		/// </summary>
		public int JobName
		{
			get
			{
				return ShipCrewJob.JobName;
			}
		}

		/// <summary>
		/// Gets the job name for the current language.
		/// </summary>
		public string GetJobName()
		{
			return ShipCrewJob.GetJobName();
		}

		/// <summary>
		/// Gets the job name for the current language and gender.
		/// </summary>
		/// <param name="gender">The gender.</param>
		public string GetJobName(Gender gender)
		{
			return ShipCrewJob.GetJobName(gender);
		}

		/// <summary>
		/// Gets the icon property for the <see cref="ShipCrewJob"/> component.
		/// </summary>
		public string Icon
		{
			get
			{
				return ShipCrewJob.Icon;
			}
		}

		/// <summary>
		/// Assigns the component links for this data object.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ShipCrewJob = GetComponent(typeof(ShipCrewJob)) as ShipCrewJob;
			if (ShipCrewJob == null)
			{
				ShipCrewJob = Game.GameData.ShipCrewJob.Empty;
			}
		}

		public static System.Collections.ObjectModel.ReadOnlyCollection<ShipCrewJobGameData> AllJobs
		{
			get
			{
				if (s_allJobsReadOnly == null)
				{
					var jobs = new List<ShipCrewJobGameData>();
					ResourceManager.GetGameDataObjects(jobs);
					s_allJobsReadOnly = new System.Collections.ObjectModel.ReadOnlyCollection<ShipCrewJobGameData>(jobs);
				}

				return s_allJobsReadOnly;
			}
		}

		public static ShipCrewJobGameData GetJobData(ShipCrewJobType job)
		{
			foreach (ShipCrewJobGameData jobData in AllJobs)
			{
				if (jobData.Type == job)
				{
					return jobData;
				}
			}

			return ShipCrewJobGameData.Empty;
		}

		public void SortCrewByRank(List<ShipCrewMember> crewMembers)
		{
			if (m_crewRankDescendingComparison == null)
			{
				m_crewRankDescendingComparison = CompareCrewByRankDescending;
			}

			crewMembers.Sort(m_crewRankDescendingComparison);
		}

		public int CompareCrewByRankDescending(ShipCrewMember a, ShipCrewMember b)
		{
			return b.GetJobLevel(this).Rank.CompareTo(a.GetJobLevel(this).Rank);
		}

		public static implicit operator ShipCrewJobType(ShipCrewJobGameData jobData)
		{
			return jobData.Type;
		}
		#endregion

		#region IShipAssignTarget
		public int GetMaxSlots(ShipState state)
		{
			return state.Configuration.ShipData.GetSlotCount(Type);
		}

		public bool IsRealSlot
		{
			get { return true; }
		}

		public void SortCrew(List<ShipCrewMember> crewMembers)
		{
			SortCrewByRank(crewMembers);
		}
		#endregion

		#region IDisplayName
		public string GetName(Gender gender)
		{
			return GetJobName(gender);
		}

		#endregion

		#region IIcon
		/// <summary>
		/// Gets the sprite for this object's icon.
		/// </summary>
		/// <returns>The sprite for this icon.</returns>
		public SpriteKey GetSpriteIcon()
		{
			return new SpriteKey(UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(Icon));
		}
		#endregion

		#region IAbilityTooltipContent
		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			return string.Empty;
		}
		#endregion
	}
}
