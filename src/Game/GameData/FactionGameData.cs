/*
 * Holds a faction's game data and exposes its values by forwarding every property to a
 * FactionComponent. FactionGameDataReference turns a serialized ID into that data on demand.
 * AssignComponentLinks must run before any forwarding property is read, because until then
 * FactionComponent is null. Once it has run, a missing component is replaced with
 * FactionComponent.Empty. The reference looks up its ID through ResourceManager the first time
 * Data or FactionComponent is read and caches the result. When nothing of this type matches, it
 * falls back to the shared FactionGameData.Empty.
 */
namespace Game.GameData
{
	using UnityEngine;
	using Onyx;
	using System;
	using Game.UI;

	public class FactionGameData : GameDataObject, IDisplayName, IIcon, IHasGlossaryEntry
	{
		/// <summary>
		/// Parsed into a Guid by FactionGameDataReference to state which data type its IDs may
		/// point at.
		/// </summary>
		public const string DataTypeID = "e7b2bb2a-99a8-41cb-b0f2-6f1fb973d5ac";

		public const string BundleName = "factions";

		private static FactionGameData s_empty;

		#region Construction

			public FactionGameData()
			{

			}

		#endregion

		#region Static Properties

			/// <summary>
			/// Builds one placeholder on first read and returns that same instance afterwards.
			/// Failed lookups in FactionGameDataReference hand this shared object back instead of
			/// null.
			/// </summary>
			public static new FactionGameData Empty
				{
				get {
					if( s_empty == null ) {
						s_empty = new FactionGameData();
						s_empty.InitEmptyGameDataObject();
						}

					return s_empty;
					}

				}
		#endregion

		#region Public Properties

			public FactionComponent FactionComponent { get; private set; }


			public int DisplayName { get { return FactionComponent.DisplayName; } }

			public string GetDisplayName() { return FactionComponent.GetDisplayName(); }

			public string GetDisplayName( Gender gender ) { return FactionComponent.GetDisplayName( gender ); }


			public bool IsMajorFaction { get { return FactionComponent.IsMajorFaction; } }

			public int Scale { get { return FactionComponent.Scale; } }


			public GlossaryEntryGameData GlossaryEntry { get { return FactionComponent.GlossaryEntry; } }

			public Guid GlossaryEntryID { get { return FactionComponent.GlossaryEntryID; } }

			public int Positive { get { return FactionComponent.Positive; } }

			public int Negative { get { return FactionComponent.Negative; } }


			public string Icon { get { return FactionComponent.Icon; } }

			public string IconRound { get { return FactionComponent.IconRound; } }

			public string FlagIcon { get { return FactionComponent.FlagIcon; } }

			public string FlagIconSmall { get { return FactionComponent.FlagIconSmall; } }

			public string FlagIconCombat { get { return FactionComponent.FlagIconCombat; } }


			public bool HideFromReputationUI { get { return FactionComponent.HideFromReputationUI; } }

			public bool ReputationCanChangeRelationship { get { return FactionComponent.ReputationCanChangeRelationship; } }

			public ReputationRankScript[] ReputationScripts { get { return FactionComponent.ReputationScripts; } }


		#endregion

		#region Public Methods

			public override void	AssignComponentLinks()
			{
				base.AssignComponentLinks();
				// The as cast yields null both when no FactionComponent is attached and when the
				// match is of another type; either case is replaced by FactionComponent.Empty
				// below.
				FactionComponent = GetComponent(typeof(FactionComponent)) as FactionComponent;
				if (FactionComponent == null)
				{
					FactionComponent = FactionComponent.Empty;
				}
			}


			public GlossaryEntryGameData GetGlossaryEntry()
			{
				return GlossaryEntry;
			}


			public string GetName( Gender gender )
			{
				return GetDisplayName( gender );
			}

			public SpriteKey GetSpriteIcon()
			{
				// Keeps only the bare file name of Icon, so "Icons/faction_a.png" becomes
				// "faction_a", and pairs it with the GameSystemIcons atlas.
				return new SpriteKey( UIAtlasManager.Instance.GameSystemIcons, System.IO.Path.GetFileNameWithoutExtension( Icon ) );
			}

			public SpriteKey GetRoundSpriteIcon()
			{
				return new SpriteKey( UIAtlasManager.Instance.GameSystemIcons, System.IO.Path.GetFileNameWithoutExtension( IconRound ) );
			}

		#endregion
		}

	[Serializable]
	public class FactionGameDataReference : GameDataReference
	{
		#region Fields

			/// <summary>
			/// Built once from DataTypeID. GetDataTypes hands this same array to every caller, so
			/// changing its contents would affect every reference of this type.
			/// </summary>
			static	System.Guid[]	s_dataTypeIDs = new System.Guid[] { new System.Guid(FactionGameData.DataTypeID) };

			private FactionGameData m_data;

		#endregion

		#region Construction

			public FactionGameDataReference()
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

			/// <summary>
			/// The first read runs AssignReference, which always leaves m_data non-null (found data
			/// or Empty). Later reads return the cached object without another lookup.
			/// </summary>
			public FactionGameData Data { get {
				if (m_data != null)
					return m_data;

				AssignReference();
				return m_data;
			} }


			/// <summary>
			/// Repeats the lazy resolution rather than going through Data, so reading this first
			/// also fills m_data.
			/// </summary>
			public FactionComponent FactionComponent { get {
				if (m_data != null)
					return m_data.FactionComponent;

				AssignReference();
				return m_data.FactionComponent;
			} }


			public int DisplayName { get { return FactionComponent.DisplayName; } }

			public string GetDisplayName() { return FactionComponent.GetDisplayName(); }

			public string GetDisplayName( Gender gender ) { return FactionComponent.GetDisplayName( gender ); }


			public bool IsMajorFaction { get { return FactionComponent.IsMajorFaction; } }

			public int Scale { get { return FactionComponent.Scale; } }


			public GlossaryEntryGameData GlossaryEntry { get { return FactionComponent.GlossaryEntry; } }

			public Guid GlossaryEntryID { get { return FactionComponent.GlossaryEntryID; } }

			public int Positive { get { return FactionComponent.Positive; } }

			public int Negative { get { return FactionComponent.Negative; } }


			public string Icon { get { return FactionComponent.Icon; } }

			public string IconRound { get { return FactionComponent.IconRound; } }

			public string FlagIcon { get { return FactionComponent.FlagIcon; } }

			public string FlagIconSmall { get { return FactionComponent.FlagIconSmall; } }

			public string FlagIconCombat { get { return FactionComponent.FlagIconCombat; } }


			public bool HideFromReputationUI { get { return FactionComponent.HideFromReputationUI; } }

			public bool ReputationCanChangeRelationship { get { return FactionComponent.ReputationCanChangeRelationship; } }

			public ReputationRankScript[] ReputationScripts { get { return FactionComponent.ReputationScripts; } }


		#endregion

		#region Private Properties
		#endregion

		#region Functions

			#region Static Functions
			#endregion

			#region Private Functions

				/// <summary>
				/// Overwrites any cached m_data with a fresh lookup of the current ID each time it
				/// is called.
				/// </summary>
				public override void AssignReference()
				{
					base.AssignReference();

					m_data = ResourceManager.GetGameDataObject(ID) as FactionGameData;
					if (m_data == null)
					{
						m_data = FactionGameData.Empty;

						// Only during play is an unresolved ID cleared to Guid.Empty. In the
						// editor the stored ID is kept even though Data falls back to Empty.
						if (UnityEngine.Application.isPlaying)
							ID = Guid.Empty;
					}
				}

			#endregion
		#endregion
	}
}
