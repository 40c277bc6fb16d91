/*
 * Describes a map as loaded game data: scene and path strings, many flags, scaling settings, and
 * GUIDs that point at other game data objects. Parse reads one JSON object and stores only the
 * GUIDs. UpdateReferences must come after Parse, because it reads those GUIDs. It turns each GUID
 * into an object from the provider and uses the target type's Empty object wherever nothing
 * resolves. InitEmptyComponent gives the shared Empty instance the same fallback objects and empty
 * lists without doing any lookup.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class MapDataComponent : GameDataComponent
	{
		private static MapDataComponent s_empty;

		

		public static MapDataComponent Empty
		{
			get
			{
				// The instance is built on first access and then shared. Its defaults come from
				// InitEmptyComponent, not from Parse.
				if (s_empty == null)
				{
					s_empty = new MapDataComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public MapType MapType { get; private set; }

		public String SceneName { get; private set; } 

		public String Path { get; private set; } 

		/// <summary>
		/// Only UpdateReferences fills this list, with one entry per GUID in ScenesToPreloadIDs, in
		/// the same order.
		/// </summary>
		public List<MapGameData> ScenesToPreload { get; private set; }

		/// <summary>
		/// Stays null when the JSON has no ScenesToPreloadIDs property. In that case
		/// UpdateReferences builds an empty ScenesToPreload.
		/// </summary>
		public List<Guid> ScenesToPreloadIDs { get;  private set; }

		public LoadScreenGameData LoadScreen { get; private set; }

		public Guid LoadScreenID { get; private set; }

		public String DiscordImageKey { get; private set; } 

		public Boolean GrantsExplorationXp { get; private set; }

		public AudioSceneGameData AudioData { get; private set; }

		public Guid AudioDataID { get; private set; }

		public WeatherForecastGameData WeatherForecast { get; private set; }

		public Guid WeatherForecastID { get; private set; }

		public Boolean CanCamp { get; private set; }

		public Boolean CanAccessStash { get; private set; }

		public Boolean Interior { get; private set; }

		public Boolean IsWellLit { get; private set; }

		public Boolean IsSeaMap { get; private set; }

		public Boolean IsRandomEncounterMap { get; private set; }

		public Boolean IsCritPathArea { get; private set; }

		public Boolean HasShipCrew { get; private set; }

		public Boolean ShowOnCityMap { get; private set; }

		/// <summary>
		/// String id that GetCityMapOverrideName looks up in the Maps table. The Empty instance
		/// holds -1.
		/// </summary>
		public Int32 CityMapOverrideName { get; private set; }
		public StringTableType CityMapOverrideNameStringTable
		{
			get { return StringTableType.Maps; }
		}

		public string GetCityMapOverrideName()
		{
			return StringTableManager.GetText(StringTableType.Maps, CityMapOverrideName);
		}

		public string GetCityMapOverrideName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Maps, CityMapOverrideName, gender);
		}

		/// <summary>
		/// Filled through Enum.Parse on the JSON text, which is case-sensitive and throws for a
		/// name that GameDifficulty lacks.
		/// </summary>
		public GameDifficulty StoryTimeSpawnSetting { get; private set; }

		public CharacterLevelScalingTableGameData OverridePlayerLevelBasedScalingTable { get; private set; }

		public Guid OverridePlayerLevelBasedScalingTableID { get; private set; }

		public PartySizeLevelScalingTableGameData OverridePartySizeBasedScalingTable { get; private set; }

		public Guid OverridePartySizeBasedScalingTableID { get; private set; }

		public Int32 ExpectedPlayerLevel { get; private set; }

		public Int32 ExpectedPartySize { get; private set; }

		public List<MapGameData> AdditiveSceneLayers { get; private set; }

		public List<Guid> AdditiveSceneLayersIDs { get;  private set; }

		public Boolean IncludedInBeta { get; private set; }

		public Boolean CanStartDLC { get; private set; }

		public SceneFadeColorType SceneTransitionFadeColor { get; private set; }

	

		/// <summary>
		/// Resolves every stored GUID through the provider. A failed lookup, or a result of another
		/// type (which the as cast turns into null), is replaced by that type's Empty object.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			{
				// A default Guid, left by JSON without LoadScreenID, is still passed to the
				// provider. Any null result falls back to LoadScreenGameData.Empty.
				LoadScreen = gameDataManager.GetGameDataObject(LoadScreenID) as LoadScreenGameData;
				if (LoadScreen == null)
				{
					LoadScreen = LoadScreenGameData.Empty;
				}
			}

			{
				AudioData = gameDataManager.GetGameDataObject(AudioDataID) as AudioSceneGameData;
				if (AudioData == null)
				{
					AudioData = AudioSceneGameData.Empty;
				}
			}

			{
				WeatherForecast = gameDataManager.GetGameDataObject(WeatherForecastID) as WeatherForecastGameData;
				if (WeatherForecast == null)
				{
					WeatherForecast = WeatherForecastGameData.Empty;
				}
			}

			{
				OverridePlayerLevelBasedScalingTable = gameDataManager.GetGameDataObject(OverridePlayerLevelBasedScalingTableID) as CharacterLevelScalingTableGameData;
				if (OverridePlayerLevelBasedScalingTable == null)
				{
					OverridePlayerLevelBasedScalingTable = CharacterLevelScalingTableGameData.Empty;
				}
			}

			{
				OverridePartySizeBasedScalingTable = gameDataManager.GetGameDataObject(OverridePartySizeBasedScalingTableID) as PartySizeLevelScalingTableGameData;
				if (OverridePartySizeBasedScalingTable == null)
				{
					OverridePartySizeBasedScalingTable = PartySizeLevelScalingTableGameData.Empty;
				}
			}

			{
				// The list is rebuilt on every call, so a repeat call replaces the earlier results
				// instead of appending to them. Example: IDs [A, Guid.Empty, C], where only A
				// resolves to a MapGameData, give [A's map, MapGameData.Empty, MapGameData.Empty],
				// so positions stay aligned with the IDs.
				ScenesToPreload = new List<MapGameData>();
				if (ScenesToPreloadIDs != null)
				{
					for (Int32 i = 0; i < ScenesToPreloadIDs.Count; i++)
					{
						// A Guid.Empty entry skips the lookup but still adds a placeholder, so
						// indexes keep matching the ID list.
						if (ScenesToPreloadIDs[i] != Guid.Empty)
						{
							var dataObject = gameDataManager.GetGameDataObject(ScenesToPreloadIDs[i]) as MapGameData;
							if (dataObject != null)
							{
								ScenesToPreload.Add(dataObject);
							}
							else
							{
								ScenesToPreload.Add(MapGameData.Empty);
							}
						}
						else
						{
							ScenesToPreload.Add(MapGameData.Empty);
						}
					}
				}
			}

			{
				// Resolved the same way as ScenesToPreload: one entry per GUID, an Empty
				// placeholder for Guid.Empty or an unresolved id, and an empty list when no IDs
				// were parsed.
				AdditiveSceneLayers = new List<MapGameData>();
				if (AdditiveSceneLayersIDs != null)
				{
					for (Int32 i = 0; i < AdditiveSceneLayersIDs.Count; i++)
					{
						if (AdditiveSceneLayersIDs[i] != Guid.Empty)
						{
							var dataObject = gameDataManager.GetGameDataObject(AdditiveSceneLayersIDs[i]) as MapGameData;
							if (dataObject != null)
							{
								AdditiveSceneLayers.Add(dataObject);
							}
							else
							{
								AdditiveSceneLayers.Add(MapGameData.Empty);
							}
						}
						else
						{
							AdditiveSceneLayers.Add(MapGameData.Empty);
						}
					}
				}
			}

		}

		/// <summary>
		/// The object references and both lists are set here, so code reading Empty does not find
		/// null in them. The GUID properties keep Guid.Empty and the ID lists stay null.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			LoadScreen = LoadScreenGameData.Empty;

			AudioData = AudioSceneGameData.Empty;

			WeatherForecast = WeatherForecastGameData.Empty;

			OverridePlayerLevelBasedScalingTable = CharacterLevelScalingTableGameData.Empty;
			OverridePartySizeBasedScalingTable = PartySizeLevelScalingTableGameData.Empty;

			ScenesToPreload = new List<MapGameData>();
			AdditiveSceneLayers = new List<MapGameData>();

			CityMapOverrideName = -1;
		}

		/// <summary>
		/// Reads tokens until the EndObject that closes this component. Each recognised property
		/// name is followed by a read of its value. Flags arrive as text and go through
		/// Boolean.Parse, which accepts true or false in any letter case and throws on null or
		/// other text. Enums go through case-sensitive Enum.Parse. GUIDs go through new Guid, which
		/// throws on malformed text.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					var propertyName = jsonReader.Value as string;
					if (propertyName.Equals("MapType"))
					{
						MapType = (MapType)Enum.Parse(typeof(MapType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("SceneName"))
					{
						SceneName = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("Path"))
					{
						Path = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("ScenesToPreloadIDs"))
					{
						// Only the GUIDs are kept here. UpdateReferences builds the MapGameData
						// list from them later.
						ScenesToPreloadIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("LoadScreenID"))
					{
						LoadScreenID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("DiscordImageKey"))
					{
						DiscordImageKey = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("GrantsExplorationXp"))
					{
						GrantsExplorationXp = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("AudioDataID"))
					{
						AudioDataID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("WeatherForecastID"))
					{
						WeatherForecastID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("CanCamp"))
					{
						CanCamp = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("CanAccessStash"))
					{
						CanAccessStash = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Interior"))
					{
						Interior = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("IsWellLit"))
					{
						IsWellLit = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("IsSeaMap"))
					{
						IsSeaMap = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("IsRandomEncounterMap"))
					{
						IsRandomEncounterMap = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("IsCritPathArea"))
					{
						IsCritPathArea = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("HasShipCrew"))
					{
						HasShipCrew = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("ShowOnCityMap"))
					{
						ShowOnCityMap = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("CityMapOverrideName"))
					{
						// ReadAsInt32().Value throws when the JSON value is null, so a null here
						// stops parsing with an exception.
						CityMapOverrideName = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("StoryTimeSpawnSetting"))
					{
						StoryTimeSpawnSetting = (GameDifficulty)Enum.Parse(typeof(GameDifficulty), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("OverridePlayerLevelBasedScalingTableID"))
					{
						OverridePlayerLevelBasedScalingTableID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("OverridePartySizeBasedScalingTableID"))
					{
						OverridePartySizeBasedScalingTableID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("ExpectedPlayerLevel"))
					{
						ExpectedPlayerLevel = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("ExpectedPartySize"))
					{
						ExpectedPartySize = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("AdditiveSceneLayersIDs"))
					{
						AdditiveSceneLayersIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("IncludedInBeta"))
					{
						IncludedInBeta = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("CanStartDLC"))
					{
						CanStartDLC = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("SceneTransitionFadeColor"))
					{
						SceneTransitionFadeColor = (SceneFadeColorType)Enum.Parse(typeof(SceneFadeColorType), jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Returning at the first EndObject leaves the reader on that token for the
					// caller.
					return;
				}
			}
		}

		
	}
}
