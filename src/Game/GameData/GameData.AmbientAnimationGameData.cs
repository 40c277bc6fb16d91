using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.GameData
{
	/// <summary>
	/// Auto generated class.
	/// Inherit from this class to add functionality
	/// </summary>
	public partial class AmbientAnimationGameData : GameDataObject
	{
		public const string DataTypeID = "08dd336e-7abe-4af9-a538-786b9f31c3d9";
		
		public const string BundleName = "characters";
		
		//The below section will store an "empty" object for when a data object could not be found
		//To make this work, make sure to add the proper return statement and initialize every value in the "InitEmptyGameDataObject()" function
		private static AmbientAnimationGameData s_empty;
		public static new AmbientAnimationGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new AmbientAnimationGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public AmbientAnimationGameData()
			: base()
		{
		}
		
		#region Components
	
		public AmbientAnimationComponent AmbientAnimationComponent { get; private set; }
	
		#endregion
	
		#region Component Linking
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			AmbientAnimationComponent = GetComponent(typeof(AmbientAnimationComponent)) as AmbientAnimationComponent;
			if(AmbientAnimationComponent == null)
			{
				AmbientAnimationComponent = AmbientAnimationComponent.Empty;
			}
		}
		#endregion

		#region Proxied Component Variable Getters
		public string Controller { get { return AmbientAnimationComponent.Controller; } }
		public float ExitTime { get { return AmbientAnimationComponent.ExitTime; } }
		public bool ClearProps { get { return AmbientAnimationComponent.ClearProps; } }
		public bool ShowPropsOnInstant { get { return AmbientAnimationComponent.ShowPropsOnInstant; } }
		public PropInfoGameData Props { get { return AmbientAnimationComponent.Props; } }
		public System.Guid PropsID { get { return AmbientAnimationComponent.PropsID; } }
		public bool KithAnimation { get { return AmbientAnimationComponent.KithAnimation; } }
		public CreatureRigTypeGameData ValidCreatureRig { get { return AmbientAnimationComponent.ValidCreatureRig; } }
		public System.Guid ValidCreatureRigID { get { return AmbientAnimationComponent.ValidCreatureRigID; } }
		public WeaponHideType HideWeapons { get { return AmbientAnimationComponent.HideWeapons; } }
		public AmbientAnimationConversationSetting AnimationConversationSetting { get { return AmbientAnimationComponent.AnimationConversationSetting; } }
		public bool DisableStealthDetection { get { return AmbientAnimationComponent.DisableStealthDetection; } }
		#endregion
	
	}
}
