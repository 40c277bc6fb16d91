/*
 * Adds an AchievementComponent to the challenge data it inherits and exposes that component's API
 * name. The component is linked after the base links in AssignComponentLinks, with the component's
 * Empty object used when none is found. A serializable reference resolves its ID on first use,
 * falls back to the shared Empty object, and proxies both the inherited challenge component and
 * the achievement component.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.GameData
{
	/// <summary>
	/// Auto generated class.
	/// Inherit from this class to add functionality
	/// </summary>
	public partial class AchievementGameData : ChallengeGameData
	{
		public const string DataTypeID = "577d44df-190b-429f-a21d-d667f1e120a7";
		
		public const string BundleName = "gui";
		
		//The below section will store an "empty" object for when a data object could not be found
		//To make this work, make sure to add the proper return statement and initialize every value in the "InitEmptyGameDataObject()" function
		private static AchievementGameData s_empty;
		/// <summary>
		/// Created once on first access and shared by every caller, including the reference class's
		/// fallback.
		/// </summary>
		public static new AchievementGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new AchievementGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public AchievementGameData()
			: base()
		{
		}
		
		#region Components
	
		public AchievementComponent AchievementComponent { get; private set; }
	
		#endregion
	
		#region Component Linking
		/// <summary>
		/// Base linking runs first so the inherited ChallengeComponent is set before this one is
		/// added.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			AchievementComponent = GetComponent(typeof(AchievementComponent)) as AchievementComponent;
			if(AchievementComponent == null)
			{
				AchievementComponent = AchievementComponent.Empty;
			}
		}
		#endregion

		#region Proxied Component Variable Getters
		/// <summary>
		/// Returns the Empty component's value when no AchievementComponent was linked.
		/// </summary>
		public string AchievementAPIName { get { return AchievementComponent.AchievementAPIName; } }
		#endregion
	
	}
	
	[System.Serializable]
	public partial class AchievementGameDataReference : GameDataReference
	{
		private static System.Guid[] s_dataTypeIDs = new System.Guid[]{new System.Guid(AchievementGameData.DataTypeID)};
	
		public AchievementGameDataReference() : base()
		{
		}
		
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
	
		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}
		
		private AchievementGameData m_data;
		public AchievementGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				AssignReference();
				return m_data;
			}
		}

		/// <summary>
		/// A failed lookup yields the shared Empty object; the ID is cleared only when
		/// Application.isPlaying is true.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			m_data = ResourceManager.GetGameDataObject(ID) as AchievementGameData;
			if(m_data == null)
			{
				m_data = AchievementGameData.Empty;
				if(Application.isPlaying)
				{
					ID = System.Guid.Empty;
				}
			}
		}

		#region Proxied Component Variable Getters
		/// <summary>
		/// The challenge component is inherited from the base data class, so the reference can
		/// expose it alongside the achievement component.
		/// </summary>
		public ChallengeComponent ChallengeComponent
		{
			get
			{
				if ( m_data != null )
				{
					return m_data.ChallengeComponent;
				}
				AssignReference();
				return m_data.ChallengeComponent;
			}
		}
		public AchievementComponent AchievementComponent
		{
			get
			{
				if ( m_data != null )
				{
					return m_data.AchievementComponent;
				}
				AssignReference();
				return m_data.AchievementComponent;
			}
		}
		public string AchievementAPIName { get { return AchievementComponent.AchievementAPIName; } }
		#endregion
	
	}
}
