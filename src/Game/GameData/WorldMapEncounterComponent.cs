/*
 * A world map encounter: its pop-up and map icon texts (maps string table), the scripted interaction or
 * conversation it starts, when it may happen, where it plays (biome or an override map), what it spawns
 * (creatures or a ship), its level and rewards, and how its combat ends.
 */
using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class WorldMapEncounterComponent : GameDataComponent
	{
		private static WorldMapEncounterComponent s_empty;
		/// <summary>
		/// Built once on first read through InitEmptyComponent below, and shared by every caller
		/// that asks for the placeholder.
		/// </summary>
		public static WorldMapEncounterComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WorldMapEncounterComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// The three int properties are string IDs into the Maps string table; each getter looks
		/// its text up again on every call, and the Gender overload passes the gender to the
		/// lookup.
		/// </summary>
		public int PopUpTitle { get; private set; }
		public string GetPopUpTitle() { return StringTableManager.GetText(StringTableType.Maps, PopUpTitle); }
		public string GetPopUpTitle(Gender gender) { return StringTableManager.GetText(StringTableType.Maps, PopUpTitle, gender); }
		public int PopUpText { get; private set; }
		public string GetPopUpText() { return StringTableManager.GetText(StringTableType.Maps, PopUpText); }
		public string GetPopUpText(Gender gender) { return StringTableManager.GetText(StringTableType.Maps, PopUpText, gender); }
		public int MapIconName { get; private set; }
		public string GetMapIconName() { return StringTableManager.GetText(StringTableType.Maps, MapIconName); }
		public string GetMapIconName(Gender gender) { return StringTableManager.GetText(StringTableType.Maps, MapIconName, gender); }

		/// <summary>
		/// Filled in place by Assign during Parse, so the property keeps its initial object.
		/// </summary>
		public ConversationReference ScriptedInteraction { get; private set; } = new ConversationReference();
		public int EncounterConversationStartID { get; private set; }
		public Game.ConditionalScript PreEncounterScripts { get; private set; } = new Game.ConditionalScript();
		public ConditionalExpression ValidityConditions { get; private set; } = new ConditionalExpression();
		/// <summary>
		/// Each of Biome, OverrideMap and ShipSpawn pairs with an ID that Parse reads; the object
		/// is null until UpdateReferences resolves it, except on the placeholder.
		/// </summary>
		public EncounterBiomeGameData Biome { get; private set; }
		public Guid BiomeID { get; private set; }
		public MapGameData OverrideMap { get; private set; }
		public Guid OverrideMapID { get; private set; }
		public WorldMapEncounterSpawn[] CreatureSpawns { get; private set; } = new WorldMapEncounterSpawn[0];
		public ShipGameData ShipSpawn { get; private set; }
		public Guid ShipSpawnID { get; private set; }
		public string AudioEvent { get; private set; }
		public bool OnceOnly { get; private set; }
		public int EncounterLevel { get; private set; }
		public WorldMapEncounterType EncounterType { get; private set; }
		public int SailorTalesReward { get; private set; }
		public bool IsHostile { get; private set; }
		public bool IsCritPath { get; private set; }
		public string ScriptedMusicForSI { get; private set; }
		public bool CombatEndsWhenAllAreDead { get; private set; }

		protected override void InitEmptyComponent()
		{
			// The placeholder marks all three text IDs with -1 and points its three references at
			// each type's Empty object.
			PopUpTitle = PopUpText = MapIconName = -1;
			Biome = EncounterBiomeGameData.Empty;
			OverrideMap = MapGameData.Empty;
			ShipSpawn = ShipGameData.Empty;
		}

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// Call after Parse: an ID that finds no object, or finds one of another type, falls
			// back to that type's Empty placeholder, so these three are non-null afterwards.
			Biome = gameDataManager.GetGameDataObject(BiomeID) as EncounterBiomeGameData ?? EncounterBiomeGameData.Empty;
			OverrideMap = gameDataManager.GetGameDataObject(OverrideMapID) as MapGameData ?? MapGameData.Empty;
			ShipSpawn = gameDataManager.GetGameDataObject(ShipSpawnID) as ShipGameData ?? ShipGameData.Empty;
			// Each spawn resolves its own references; with no CreatureSpawns in the JSON the
			// initial empty array makes this loop run zero times.
			foreach (WorldMapEncounterSpawn spawn in CreatureSpawns)
			{
				spawn.UpdateReferences(gameDataManager);
			}
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					// Names that match no case are passed over; each case reads the value token
					// right after its name.
					switch (jsonReader.Value as string)
					{
						// ReadAsInt32 returns a nullable int; .Value throws when the JSON value is
						// null, here and in every ReadAsInt32 and ReadAsBoolean case below.
						case "PopUpTitle": PopUpTitle = jsonReader.ReadAsInt32().Value; break;
						case "PopUpText": PopUpText = jsonReader.ReadAsInt32().Value; break;
						case "MapIconName": MapIconName = jsonReader.ReadAsInt32().Value; break;
						case "ScriptedInteraction": ScriptedInteraction.Assign(ParseReference(jsonReader)); break;
						case "EncounterConversationStartID": EncounterConversationStartID = jsonReader.ReadAsInt32().Value; break;
						// These two replace the defaults made by the initializers with the parsed
						// script and expression.
						case "PreEncounterScripts": PreEncounterScripts = ParseConditionalScript(jsonReader); break;
						case "ValidityConditions": ValidityConditions = ParseConditional(jsonReader); break;
						// new Guid throws on a null or malformed string; the ID only becomes an
						// object in UpdateReferences.
						case "BiomeID": BiomeID = new Guid(jsonReader.ReadAsString()); break;
						case "OverrideMapID": OverrideMapID = new Guid(jsonReader.ReadAsString()); break;
						// Replaces the empty default array; the spawns are resolved later in
						// UpdateReferences.
						case "CreatureSpawns": CreatureSpawns = ParseArray<WorldMapEncounterSpawn>(jsonReader); break;
						case "ShipSpawnID": ShipSpawnID = new Guid(jsonReader.ReadAsString()); break;
						case "AudioEvent": AudioEvent = jsonReader.ReadAsString(); break;
						case "OnceOnly": OnceOnly = jsonReader.ReadAsBoolean().Value; break;
						case "EncounterLevel": EncounterLevel = jsonReader.ReadAsInt32().Value; break;
						// Enum.Parse is case-sensitive and throws when the string names no
						// WorldMapEncounterType member.
						case "EncounterType": EncounterType = (WorldMapEncounterType)Enum.Parse(typeof(WorldMapEncounterType), jsonReader.ReadAsString()); break;
						case "SailorTalesReward": SailorTalesReward = jsonReader.ReadAsInt32().Value; break;
						case "IsHostile": IsHostile = jsonReader.ReadAsBoolean().Value; break;
						case "IsCritPath": IsCritPath = jsonReader.ReadAsBoolean().Value; break;
						case "ScriptedMusicForSI": ScriptedMusicForSI = jsonReader.ReadAsString(); break;
						case "CombatEndsWhenAllAreDead": CombatEndsWhenAllAreDead = jsonReader.ReadAsBoolean().Value; break;
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// The first EndObject ends the loop; properties absent from the JSON keep
					// their defaults.
					break;
				}
			}
		}
	}
}
