/*
 * Describes an affliction as a status effect with an AfflictionComponent that supplies its name,
 * icon, affliction type and a thin-UI flag. Name, icon and type getters forward to that component,
 * which AssignComponentLinks links after the base class and replaces with its Empty object if
 * missing. Tooltip text is built from the inherited status effects rather than from the component.
 * A serializable reference resolves its ID lazily, can be converted implicitly to the data object,
 * and falls back to the shared Empty object on a failed lookup.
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
	public partial class AfflictionGameData : StatusEffectGameData, IAbilityTooltipContent, IDisplayName, IIcon
	{
		public const string DataTypeID = "97b05fe6-7232-43d5-8aa2-b1df0179fe98";
		
		public const string BundleName = "statuseffects";
		
		//The below section will store an "empty" object for when a data object could not be found
		//To make this work, make sure to add the proper return statement and initialize every value in the "InitEmptyGameDataObject()" function
		private static AfflictionGameData s_empty;
		/// <summary>
		/// Lazily created on first access and then shared by every caller, including failed
		/// reference lookups.
		/// </summary>
		public static new AfflictionGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new AfflictionGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public AfflictionGameData()
			: base()
		{
		}
		
		#region Components
	
		public AfflictionComponent AfflictionComponent { get; private set; }
	
		#endregion
	
		#region Component Linking
		/// <summary>
		/// Base links come first so the inherited StatusEffectComponent is set before the
		/// affliction component is resolved.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			AfflictionComponent = GetComponent(typeof(AfflictionComponent)) as AfflictionComponent;
			if(AfflictionComponent == null)
			{
				AfflictionComponent = AfflictionComponent.Empty;
			}
		}
		#endregion

		#region Proxied Component Variable Getters
		public int DisplayName { get { return AfflictionComponent.DisplayName; } }
		public string GetDisplayName() { return AfflictionComponent.GetDisplayName(); }
		public string GetDisplayName( Gender gender ) { return AfflictionComponent.GetDisplayName(gender); }
		public string Icon { get { return AfflictionComponent.Icon; } }
		public AfflictionTypeGameData AfflictionType { get { return AfflictionComponent.AfflictionType; } }
		public System.Guid AfflictionTypeID { get { return AfflictionComponent.AfflictionTypeID; } }
		public bool IsThinUI { get { return AfflictionComponent.IsThinUI; } }
		#endregion
		
		public string GetName( Gender gender ) {
			return AfflictionComponent.GetName( gender );
		}

		public SpriteKey GetSpriteIcon( ) {
			return AfflictionComponent.GetSpriteIcon( );
		}

		/// <summary>
		/// Adds one line for each inherited status effect that reports it should show in the
		/// inspect window, then trims the result. For example, two visible effects give
		/// "first\nsecond" with the trailing newline removed, and no visible effects give an empty
		/// string.
		/// </summary>
		public string GetTooltipContent( GameObject owner, bool advancedMode ) {
			string tooltipContent = string.Empty;
			for (int i = 0; i < StatusEffectsValue.Count; i++)
			{
				if (StatusEffectsValue[i].GetShowInUI(StatusEffectFormatMode.InspectWindow, true))
				{
					tooltipContent += StatusEffectsValue[i].GetDisplayString(StatusEffectFormatProvider.Default) + "\n";
				}
			}
			return tooltipContent.Trim();
		}
	
	}
	
	[System.Serializable]
	public partial class AfflictionGameDataReference : GameDataReference
	{
		private static System.Guid[] s_dataTypeIDs = new System.Guid[]{new System.Guid(AfflictionGameData.DataTypeID)};
	
		public AfflictionGameDataReference() : base()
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
		
		private AfflictionGameData m_data;
		public AfflictionGameData Data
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
		/// Lets a reference be used wherever the data object is expected; it resolves through Data,
		/// so the reference itself must not be null.
		/// </summary>
		public static implicit operator AfflictionGameData ( AfflictionGameDataReference reference )
		{
    		return reference.Data;
		}

		/// <summary>
		/// Replaces a failed lookup with the Empty object, and clears the stored ID only while the
		/// game is playing.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			m_data = ResourceManager.GetGameDataObject(ID) as AfflictionGameData;
			if(m_data == null)
			{
				m_data = AfflictionGameData.Empty;
				if(Application.isPlaying)
				{
					ID = System.Guid.Empty;
				}
			}
		}

		#region Proxied Component Variable Getters
		public AfflictionComponent AfflictionComponent
		{
			get
			{
				if ( m_data != null )
				{
					return m_data.AfflictionComponent;
				}
				AssignReference();
				return m_data.AfflictionComponent;
			}
		}
		/// <summary>
		/// The status effect component comes from the inherited StatusEffectGameData, so it is
		/// available from the reference even though this class does not link it.
		/// </summary>
		public StatusEffectComponent StatusEffectComponent
		{
			get
			{
				if ( m_data != null )
				{
					return m_data.StatusEffectComponent;
				}
				AssignReference();
				return m_data.StatusEffectComponent;
			}
		}
		public int DisplayName { get { return AfflictionComponent.DisplayName; } }
		public string GetDisplayName() { return AfflictionComponent.GetDisplayName(); }
		public string GetDisplayName( Gender gender ) { return AfflictionComponent.GetDisplayName(gender); }
		public string Icon { get { return AfflictionComponent.Icon; } }
		public AfflictionTypeGameData AfflictionType { get { return AfflictionComponent.AfflictionType; } }
		public System.Guid AfflictionTypeID { get { return AfflictionComponent.AfflictionTypeID; } }
		public bool IsThinUI { get { return AfflictionComponent.IsThinUI; } }
		#endregion
	
	}
}
