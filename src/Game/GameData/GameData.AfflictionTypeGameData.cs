/*
 * Describes a category of afflictions, with its display name, icon, associated attribute, the type
 * it hard-counters and the list of afflictions in it. Every value comes from one
 * AfflictionTypeComponent, linked in AssignComponentLinks with the component's Empty object as a
 * fallback. Helper methods derive whether a name and an icon exist, and turn the icon path into a
 * sprite key in the dynamic spell and ability icon atlas. A serializable reference resolves its ID
 * lazily and substitutes the shared Empty object when lookup fails.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Onyx;
using Game.GameData;
using Game.UI;

namespace Game.GameData
{
	/// <summary>
	/// Auto generated class.
	/// Inherit from this class to add functionality
	/// </summary>
	public partial class AfflictionTypeGameData : GameDataObject, IDisplayName, IIcon
	{
		public const string DataTypeID = "7e2ef43a-1bbc-4ed1-baf6-6c69412b2132";
		
		public const string BundleName = "statuseffects";
		
		//The below section will store an "empty" object for when a data object could not be found
		//To make this work, make sure to add the proper return statement and initialize every value in the "InitEmptyGameDataObject()" function
		private static AfflictionTypeGameData s_empty;
		/// <summary>
		/// Built once on first access and shared by every caller, including the reference class
		/// when its lookup fails.
		/// </summary>
		public static new AfflictionTypeGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new AfflictionTypeGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public AfflictionTypeGameData()
			: base()
		{
		}
		
		#region Components
	
		public AfflictionTypeComponent AfflictionTypeComponent { get; private set; }
	
		#endregion
	
		#region Component Linking
		/// <summary>
		/// Until this runs, AfflictionTypeComponent is null and every proxied getter would throw;
		/// afterwards it holds either the found component or the Empty one.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			AfflictionTypeComponent = GetComponent(typeof(AfflictionTypeComponent)) as AfflictionTypeComponent;
			if(AfflictionTypeComponent == null)
			{
				AfflictionTypeComponent = AfflictionTypeComponent.Empty;
			}
		}
		#endregion

		#region Proxied Component Variable Getters
		public int DisplayName { get { return AfflictionTypeComponent.DisplayName; } }
		public string GetDisplayName() { return AfflictionTypeComponent.GetDisplayName(); }
		public string GetDisplayName( Gender gender ) { return AfflictionTypeComponent.GetDisplayName(gender); }
		public string Icon { get { return AfflictionTypeComponent.Icon; } }
		public AttributeGameData AssociatedAttribute { get { return AfflictionTypeComponent.AssociatedAttribute; } }
		public System.Guid AssociatedAttributeID { get { return AfflictionTypeComponent.AssociatedAttributeID; } }
		public AfflictionTypeGameData HardCountersType { get { return AfflictionTypeComponent.HardCountersType; } }
		public System.Guid HardCountersTypeID { get { return AfflictionTypeComponent.HardCountersTypeID; } }
		public List<AfflictionGameData> Afflictions { get { return AfflictionTypeComponent.Afflictions; } }
		#endregion
		
		/// <summary>
		/// DisplayName is an integer, so any negative value means no name, while 0 counts as having
		/// one.
		/// </summary>
		public bool HasName( ) {
			return DisplayName >= 0;
		}

		/// <summary>
		/// Both a null and an empty icon path count as having no icon.
		/// </summary>
		public bool HasIcon( ) {
			return !string.IsNullOrEmpty(Icon);
		}
		
		/// <summary>
		/// True only when the type has both an icon and a name; for example, a type with
		/// DisplayName -1 has no advanced mode even if it has an icon.
		/// </summary>
		public bool HasAdvancedMode
		{
			get {
				return HasIcon ( ) && HasName ( );
			}
		}
		
		/// <summary>
		/// Gives the GetName form by forwarding to the component's gendered display name.
		/// </summary>
		public string GetName( Gender gender )
		{
			return GetDisplayName ( gender );
		}

		public SpriteKey GetSpriteIcon( )
		{
			// Strips the directories and the extension from the icon path, so a value like
			// "icons/poison.png" becomes "poison", which is the key looked up in the atlas.
			string iconName = Path.GetFileNameWithoutExtension (Icon);
			return UIAtlasManager.Instance.GetKeyForDynamicSprite( DynamicAtlasType.SpellAbilityIcons, iconName );
		}
	
	}
	
	[System.Serializable]
	public partial class AfflictionTypeGameDataReference : GameDataReference
	{
		private static System.Guid[] s_dataTypeIDs = new System.Guid[]{new System.Guid(AfflictionTypeGameData.DataTypeID)};
	
		public AfflictionTypeGameDataReference() : base()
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
		
		private AfflictionTypeGameData m_data;
		/// <summary>
		/// After AssignReference, m_data always holds either the found object or Empty, so later
		/// reads return it without another lookup.
		/// </summary>
		public AfflictionTypeGameData Data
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
		/// A failed lookup falls back to the Empty object; the stored ID is cleared only when the
		/// game is playing, so it is kept while editing.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			m_data = ResourceManager.GetGameDataObject(ID) as AfflictionTypeGameData;
			if(m_data == null)
			{
				m_data = AfflictionTypeGameData.Empty;
				if(Application.isPlaying)
				{
					ID = System.Guid.Empty;
				}
			}
		}

		#region Proxied Component Variable Getters
		/// <summary>
		/// Calls AssignReference first when nothing is cached, so every proxied getter below also
		/// resolves the reference on first use.
		/// </summary>
		public AfflictionTypeComponent AfflictionTypeComponent
		{
			get
			{
				if ( m_data != null )
				{
					return m_data.AfflictionTypeComponent;
				}
				AssignReference();
				return m_data.AfflictionTypeComponent;
			}
		}
		public int DisplayName { get { return AfflictionTypeComponent.DisplayName; } }
		public string GetDisplayName() { return AfflictionTypeComponent.GetDisplayName(); }
		public string GetDisplayName( Gender gender ) { return AfflictionTypeComponent.GetDisplayName(gender); }
		public string Icon { get { return AfflictionTypeComponent.Icon; } }
		public AttributeGameData AssociatedAttribute { get { return AfflictionTypeComponent.AssociatedAttribute; } }
		public System.Guid AssociatedAttributeID { get { return AfflictionTypeComponent.AssociatedAttributeID; } }
		public AfflictionTypeGameData HardCountersType { get { return AfflictionTypeComponent.HardCountersType; } }
		public System.Guid HardCountersTypeID { get { return AfflictionTypeComponent.HardCountersTypeID; } }
		public List<AfflictionGameData> Afflictions { get { return AfflictionTypeComponent.Afflictions; } }
		#endregion
	
	}
}
