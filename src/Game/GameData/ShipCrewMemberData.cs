using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
	public class ShipCrewMemberData : ItemGameData, IDisplayName
	{
		#region IGameDataObject Implementation
		public const string DataTypeID = "f79da832-1b78-4847-8fea-f83c43c2f206";

		public const string BundleName = "ships";

		/// <summary>
		/// Static instance of an 'empty' version of the associated data class.
		/// </summary>
		private static ShipCrewMemberData s_empty;

		/// <summary>
		/// Gets or sets the cached property for when there is no data type or subtype found.
		/// </summary>
		/// <value>
		/// The cached instance of an empty version of this data class.
		/// </value>
		public static ShipCrewMemberData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipCrewMemberData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}
		#endregion

		#region Data Properties
		/// <summary>
		/// Gets or sets the ShipCrewMemberDataComponent component for this data type.
		/// </summary>
		public ShipCrewMemberDataComponent ShipCrewMemberDataComponent { get; private set; }

		/// <summary>
		/// Gets the crewPrefab property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public string CrewPrefab
		{
			get
			{
				return ShipCrewMemberDataComponent.CrewPrefab;
			}
		}

		/// <summary>
		/// Gets the characterStats property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public CharacterStatsGameData CharacterStats
		{
			get
			{
				return ShipCrewMemberDataComponent.CharacterStats;
			}
		}

		/// <summary>
		/// Gets the characterStatsID property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public Guid CharacterStatsID
		{
			get
			{
				return ShipCrewMemberDataComponent.CharacterStatsID;
			}
		}

		/// <summary>
		/// Gets the visibilityConditions property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public Game.GameData.PrerequisiteData VisibilityConditions
		{
			get
			{
				return ShipCrewMemberDataComponent.VisibilityConditions;
			}
		}

		/// <summary>
		/// Gets the hireCost property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public int HireCost
		{
			get
			{
				return ShipCrewMemberDataComponent.HireCost;
			}
		}

		/// <summary>
		/// Gets the baseWage property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public int BaseWage
		{
			get
			{
				return ShipCrewMemberDataComponent.BaseWage;
			}
		}

		/// <summary>
		/// Gets the baseFood property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public int BaseFood
		{
			get
			{
				return ShipCrewMemberDataComponent.BaseFood;
			}
		}

		/// <summary>
		/// Gets the baseDrink property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public int BaseDrink
		{
			get
			{
				return ShipCrewMemberDataComponent.BaseDrink;
			}
		}

		/// <summary>
		/// Gets the overrideSailorTales property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public int OverrideSailorTales
		{
			get
			{
				return ShipCrewMemberDataComponent.OverrideSailorTales;
			}
		}

		/// <summary>
		/// Gets the defaultTraits property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public ShipCrewJobTraitStructure[] DefaultTraits
		{
			get
			{
				return ShipCrewMemberDataComponent.DefaultTraits;
			}
		}

		/// <summary>
		/// Gets the personality property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public System.Collections.Generic.List<Game.GameData.ShipCrewPersonalityGameData> Personality
		{
			get
			{
				return ShipCrewMemberDataComponent.Personality;
			}
		}

		/// <summary>
		/// Gets the portrait property for the <see cref="ShipCrewMemberDataComponent"/> component.
		/// </summary>
		public string Portrait
		{
			get
			{
				return ShipCrewMemberDataComponent.Portrait;
			}
		}

		/// <summary>
		/// Assigns the component links for this data object.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ShipCrewMemberDataComponent = GetComponent(typeof(ShipCrewMemberDataComponent)) as ShipCrewMemberDataComponent;
			if (ShipCrewMemberDataComponent == null)
			{
				ShipCrewMemberDataComponent = Game.GameData.ShipCrewMemberDataComponent.Empty;
			}
		}

		#endregion

		private static System.Collections.ObjectModel.ReadOnlyCollection<ShipCrewMemberData> s_allCrewMembers;

		private bool m_loadedPrefab;
		private GameObject m_prefab;

		public static System.Collections.Generic.IList<ShipCrewMemberData> AllCrewMembers
		{
			get
			{
				if (s_allCrewMembers == null)
				{
					var crewMembers = new List<ShipCrewMemberData>();
					ResourceManager.GetGameDataObjects(crewMembers);
					s_allCrewMembers = new System.Collections.ObjectModel.ReadOnlyCollection<ShipCrewMemberData>(crewMembers);
				}

				return s_allCrewMembers;
			}
		}

		public Texture GetPortrait()
		{
			if (!string.IsNullOrEmpty(Portrait))
			{
				return ResourceManager.LoadTextureFromPath(Portrait);
			}
			else
			{
				return null;
			}
		}

		public override Texture GetLargeIcon()
		{
			return GetPortrait();
		}

		public GameObject GetPrefab()
		{
			if (!m_loadedPrefab)
			{
				if (!string.IsNullOrEmpty(CrewPrefab))
				{
					UnityEngine.Object prefabObject = ResourceManager.LoadAsset(CrewPrefab, Game.AssetBundleHint.Characters, false, Game.RootObjectContainer.ContainerType.LocalScene);
					m_prefab = prefabObject as GameObject;

					if (prefabObject == null)
					{
						Debug.LogError("Crew Member '" + DebugName + "': character prefab not found at asset path '" + CrewPrefab + "'.");
					}
					else if (m_prefab == null)
					{
						Debug.LogError("Crew Member '" + DebugName + "': character prefab file '" + CrewPrefab + "' is not a prefab.", prefabObject);
					}
				}
				m_loadedPrefab = true;
			}
			return m_prefab;
		}

		public ShipCrewJobType GetBestJob()
		{
			// figure out which job this is the best suited for
			ShipCrewJobType bestJob = ShipCrewJobType.None;
			int maxRank = 0;
			foreach (ShipCrewJobTraitStructure jobTrait in DefaultTraits)
			{
				int crew_rank = jobTrait.CrewTrait.Rank;
				if (crew_rank > maxRank)
				{
					maxRank = crew_rank;
					bestJob = jobTrait.JobType;
				}
			}
			return bestJob;
		}

		public ShipCrewTraitGameData GetJobLevel(ShipCrewJobType jobType)
		{
			foreach (ShipCrewJobTraitStructure jobTrait in DefaultTraits)
			{
				if (jobTrait.JobType == jobType)
				{
					return jobTrait.CrewTrait;
				}
			}

			return ShipCrewTraitGameData.GetRankByIndex(0);
		}

		public int GetBaseRate(DailyResourceType supplyType)
		{
			switch (supplyType)
			{
				case DailyResourceType.Food: return this.BaseFood;
				case DailyResourceType.Drink: return this.BaseDrink;
				case DailyResourceType.Wages: return this.BaseWage;
			}

			return 0;
		}

		public int GetDailyWage()
		{
			return GetDailyWage(GetTotalTraitLevel());
		}

		public int GetDailyWage(int crewRank)
		{
			return this.BaseWage * crewRank;
		}

		public int GetTotalTraitLevel()
		{
			int retVal = 0;
			foreach (ShipCrewJobTraitStructure jobTraitIter in DefaultTraits)
			{
				retVal += jobTraitIter.CrewTrait.Rank;
			}

			return retVal;
		}

		public override Game.InspectWindowType GetInspectWindowType()
		{
			return Game.InspectWindowType.None;
		}

		#region IDisplayName
		public override string GetName(Gender gender)
		{
			return CharacterStats.GetDisplayName(gender);
		}
		#endregion
	}
}
