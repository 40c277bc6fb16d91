using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;

namespace Game
{
	/// <summary>
	/// Point of interest, used for persistency and tracking point of interest visits.
	/// </summary>
	[Serializable]
	public class PointOfInterest : Onyx.OnyxBehavior, Onyx.IPersistentData, Onyx.IPersistentDataJson
	{
		new public static readonly Guid TypeID = new Guid("25a78931-baff-4cfe-a58f-c052561bba88");

		public static List<PointOfInterest> AllPointsOfInterest = new List<PointOfInterest>();

		public const int SaveVersion = 1;

		#region Persistent Variables

		[NonSerialized]
		private int m_loadVersion = 0;

		[Serializable]
		private class PersistentData
		{
			public bool HasBeenVisited = false;
		}

		[SerializeField]
		private PersistentData m_persistentPointOfInterest = new PersistentData();

		#endregion Persistent Variables

		public bool InitiallyVisited = false;

		public DatabaseString DisplayText = new DatabaseString(Game.StringTableType.PointsOfInterest);

		public bool GivesDiscoveryXP = false;

		public int OverrideXPLevel = 0;

		public GameData.PointOfInterestVisualDataGameDataReference Visuals = null;

		#region Properties

		public bool HasBeenVisited
		{
			get { return m_persistentPointOfInterest.HasBeenVisited; }
			set { m_persistentPointOfInterest.HasBeenVisited = value; }
		}

		#endregion Properties

		#region Persistent Methods

		/// <summary>
		/// Used for creating sane save data on first run.
		/// </summary>
		public PointOfInterest() { }

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		public virtual void PreSave() { }

		public virtual void PostLoad() { }

		public virtual bool ShouldSave() { return true; }

		/// <summary>
		/// Save callback that the PointOfInterest will write to the provided stream. Use BinaryWriter to write data. For bit packing values, contact the programing team.
		/// </summary>
		/// <param name="writer"></param>
		public virtual void Save(BinaryWriter writer)
		{
			// Version SaveVersion
			Onyx.PersistentUtils.WriteBool(writer, m_persistentPointOfInterest.HasBeenVisited);
		}

		/// <summary>
		/// Save callback that the PointOfInterest will write to the provided StringBuilder to create a json formatted output.
		/// </summary>
		/// <param name="writer"></param>
		public virtual void SaveJson(StringBuilder writer)
		{
			Onyx.PersistentUtils.WriteJsonBool(writer, "HasBeenVisited", m_persistentPointOfInterest.HasBeenVisited);
		}

		/// <summary>
		/// Load callback that the PointOfInterest will read from the from the specified stream using the specified version. Use BinaryReader to read data.
		/// </summary>
		/// <param name="reader"></param>
		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, m_loadVersion);

			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion1(reader);
					break;

				default:
					throw new Exception("Invalid version number " + version + " passed into PointOfInterest.");
			}
		}

		public virtual void LoadJson(JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
		}

		// Version 1 of loading
		private void LoadVersion1(BinaryReader reader)
		{
			m_persistentPointOfInterest.HasBeenVisited = Onyx.PersistentUtils.ReadBool(reader);
		}

		#endregion Persistent Methods

		#region Functions

		/// <summary>
		/// We need to handle this for character map points, this function should return the text we want to use in the logic of the point of interest
		/// </summary>
		/// <returns>The text to be used to log the point of interest</returns>
		public string GetDisplayString()
		{
			if (Visuals != null && Visuals.Type == GameData.PointOfInterestType.UserNote)
			{
				return string.Empty;
			}

			// If we have our own string, use that
			if (DisplayText.IsValidString)
			{
				return DisplayText.GetText();
			}

			// Otherwise check to see if there is a monster on there. This will
			// override any point of interest half of its logic, by world map anyway
			IDisplayName name = GetComponent<IDisplayName>();
			if (name != null)
			{
				return IDisplayNameUtilities.GetName(name);
			}
			
			return string.Empty;
		}

		public bool IsRevealedInFog
		{
			get
			{
				if (Onyx.SingletonBehavior<WorldMapFogOfWar>.Instance != null)
				{
					return WorldMapFogOfWar.Instance.IsFogRevealed(transform.position);
				}
				else
				{
					return FogOfWar.Instance.PointRevealed(transform.position);
				}
			}
		}

		/// <summary>
		/// Initializes default values.
		/// </summary>
		protected override void InitializeDefaultValues()
		{
			base.InitializeDefaultValues();

			HasBeenVisited = InitiallyVisited;

			// If we're expecting XP, make sure we have a persistent, else we cannot grant an award
			if (GivesDiscoveryXP && GetComponent<Persistence>() == false)
			{
				UIDebug.LogOnScreenWarning(
					"POI \"" + name + "\" grants XP but has no Persistence component. Please add one.",
					this);
			}
		}

		/// <summary>
		/// Performed when the POI is created.
		/// </summary>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			// Setup list
			if (AllPointsOfInterest == null)
			{
				AllPointsOfInterest = new List<PointOfInterest>();
			}

			// Add list
			if (AllPointsOfInterest.Contains(this) == false)
			{
				AllPointsOfInterest.Add(this);
			}

			if (SmartCamera.Instance && GetComponent<CharacterStats>() == null)
			{
				SmartCamera.Instance.AddAdditionalGameObjectToFollow(SmartCamera.TrackingTargetType.PointOfInterest, gameObject);
			}
		}

		/// <summary>
		/// Performed when the POI is disabled.
		/// </summary>
		protected override void OnyxDisable()
		{
			base.OnyxDisable();

			// Stop tracking this point of interest
			if (SmartCamera.Instance && GetComponent<CharacterStats>() == null)
			{
				SmartCamera.Instance.RemoveGameObjectToFollow(SmartCamera.TrackingTargetType.PointOfInterest, gameObject);
			}
		}

		/// <summary>
		/// Performed when the POI is destroyed.
		/// </summary>
		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			// Clean up list
			if (AllPointsOfInterest != null && this != null)
			{
				AllPointsOfInterest.Remove(this);
			}
		}

		/// <summary>
		/// Performed once per frame, will check for visiting.
		/// </summary>
		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			if (GameState.IsLoading)
			{
				return;
			}

			// If the player is near the map marker reveal it
			if (HasBeenVisited == false)
			{
				if (FogOfWar.Instance != null && FogOfWar.Instance.PointFullyVisible(transform.position))
				{
					// Only award XP if we were expecting it
					if (GivesDiscoveryXP)
					{
						int xp = ExperienceTable.GameData.MapMarkerDiscoveryExperience
							* (DataObject.IsNullOrEmpty(GameState.Instance.CurrentMap)
								? 1
								: GameState.Instance.CurrentMap.ExpectedPlayerLevel);
						if (!DataObject.IsNullOrEmpty(GameState.Instance.CurrentMap) && GameState.Instance.CurrentMap.IsWorldMap() && OverrideXPLevel > 0)
						{
							xp = ExperienceTable.GameData.MapMarkerDiscoveryExperience * OverrideXPLevel;
						}


						// Give XP, split by party members
						int totalExperience = Onyx.SingletonBehavior<PartyManager>.Instance.GetSumTotalXPAssignedToParty(xp);

						// Log breakdown
						ExperienceBreakdown summary = new ExperienceBreakdown();
						summary.SetContent_ExplorePOI(DisplayText.GetText());
						summary.SetTotalXP(totalExperience);

						// Distribute experience
						Onyx.SingletonBehavior<PartyManager>.Instance.AssignXPToParty(xp, 
							believeDirectorsNotes: true,
							summary: summary);
					}

					HasBeenVisited = true;
				}
			}
		}

		#endregion Functions
	}
}
