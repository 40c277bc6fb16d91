/*
 * Holds a gender's game data, forwarding its type, name, icon and description to a GenderComponent
 * linked in AssignComponentLinks. It lets a gender appear in an inspect window and be converted
 * implicitly to the Gender enum. For inspection only the description is supplied, as flavor text;
 * the stat block and type block are empty and the window is the small kind.
 * GenderGameDataReference resolves a serialized ID into this data on first access and caches it.
 * It falls back to the shared Empty instance when the ID matches nothing.
 */
namespace Game.GameData
{
	using UnityEngine;
	using Onyx;
	using System;
	using Game.UI;

	public class GenderGameData : GameDataObject, IDisplayName, IIcon, IInspectable
	{
		public const string DataTypeID = "ef18ec77-f639-473c-a652-df7321369bd3";

		public const string BundleName = "characters";

		private static GenderGameData s_empty;

		#region Construction

			public GenderGameData()
			{

			}

		#endregion

		#region Static Properties

			/// <summary>
			/// Built on first read and then shared; unresolved references return this instance.
			/// </summary>
			public static new GenderGameData Empty
				{
				get {
					if( s_empty == null ) {
						s_empty = new GenderGameData();
						s_empty.InitEmptyGameDataObject();
						}

					return s_empty;
					}

				}
		#endregion

		#region Public Properties

			public GenderComponent GenderComponent { get; private set; }


			public Gender Type { get { return GenderComponent.Type; } }


			public int DisplayName { get { return GenderComponent.DisplayName; } }

			public string GetDisplayName() { return GenderComponent.GetDisplayName(); }

			public string GetDisplayName( Gender gender ) { return GenderComponent.GetDisplayName( gender ); }


			public string Icon { get { return GenderComponent.Icon; } }


			public int Description { get { return GenderComponent.Description; } }

			public string GetDescription() { return GenderComponent.GetDescription(); }

			public string GetDescription( Gender gender ) { return GenderComponent.GetDescription( gender ); }


		#endregion

		#region Public Methods

			public override void	AssignComponentLinks()
			{
				base.AssignComponentLinks();
				// The fallback to GenderComponent.Empty keeps the forwarding members usable when
				// the component is missing.
				GenderComponent = GetComponent(typeof(GenderComponent)) as GenderComponent;
				if (GenderComponent == null)
				{
					GenderComponent = GenderComponent.Empty;
				}
			}


			/// <summary>
			/// Flavor text is the ungendered description.
			/// </summary>
			public string GetFlavorText()
			{
				return GetDescription();
			}


			public string GetStatBlock( GameObject owner )
			{
				return string.Empty;
			}


			/// <summary>
			/// Adds nothing; the collection passed in is returned as is.
			/// </summary>
			public StringEffects GetStatBlockEffects( StringEffects stringEffects, GameObject owner )
			{
				return stringEffects;
			}


			public string GetTypeBlock()
			{
				return string.Empty;
			}


			public InspectWindowType GetInspectWindowType()
			{
				return InspectWindowType.Small;
			}

			public string GetName( Gender gender )
			{
				return GetDisplayName( gender );
			}

			public SpriteKey GetSpriteIcon()
			{
				// Strips directory and extension from Icon, so "Icons/female.png" becomes
				// "female", and pairs the name with the GameSystemIcons atlas.
				return new SpriteKey( UIAtlasManager.Instance.GameSystemIcons, System.IO.Path.GetFileNameWithoutExtension( Icon ) );
			}

			public static implicit operator Gender( GenderGameData gameData)
			{
				// A null GenderGameData converts to Gender.Neuter instead of throwing. Otherwise
				// the component's Type is used, which comes from GenderComponent.Empty when the
				// component was missing.
				return gameData == null ? Gender.Neuter : gameData.Type;
			}


		#endregion
		}

	[Serializable]
	public class GenderGameDataReference : GameDataReference
	{
		#region Fields

			static	System.Guid[] s_dataTypeIDs = new System.Guid[] { new System.Guid(GenderGameData.DataTypeID) };

			private GenderGameData m_data;

		#endregion

		#region Construction

			public GenderGameDataReference()
			{

			}

		#endregion

		#region Public Methods

			public override System.Guid[] GetDataTypes()
			{
				return s_dataTypeIDs;
			}

			protected override GameDataObject GetGameDataObject()
			{
				return Data;
			}

		#endregion

		#region Public Properties

			public GenderGameData Data { get {
				if (m_data != null)
					return m_data;

				AssignReference();
				return m_data;
			} }


			/// <summary>
			/// Resolves the reference on first read, as Data does, before returning the component.
			/// </summary>
			public GenderComponent GenderComponent { get {
				if (m_data != null)
					return m_data.GenderComponent;

				AssignReference();
				return m_data.GenderComponent;
			} }


			public Gender Type { get { return GenderComponent.Type; } }


			public int DisplayName { get { return GenderComponent.DisplayName; } }

			public string GetDisplayName() { return GenderComponent.GetDisplayName(); }

			public string GetDisplayName( Gender gender ) { return GenderComponent.GetDisplayName( gender ); }


			public string Icon { get { return GenderComponent.Icon; } }


			public int Description { get { return GenderComponent.Description; } }

			public string GetDescription() { return GenderComponent.GetDescription(); }

			public string GetDescription( Gender gender ) { return GenderComponent.GetDescription( gender ); }


		#endregion

		#region Private Properties
		#endregion

		#region Functions

			#region Static Functions
			#endregion

			#region Private Functions

				public override void AssignReference()
				{
					base.AssignReference();

					// An ID that names data of another type fails the as cast and is treated as
					// unresolved.
					m_data = ResourceManager.GetGameDataObject(ID) as GenderGameData;
					if (m_data == null)
					{
						m_data = GenderGameData.Empty;

						// The ID is cleared only during play; in the editor it stays as serialized
						// while Data returns Empty.
						if (UnityEngine.Application.isPlaying)
							ID = Guid.Empty;
					}
				}

			#endregion
		#endregion
	}
}
