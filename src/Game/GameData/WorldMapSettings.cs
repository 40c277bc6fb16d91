/*
 * The global world map settings: travel speeds, the game time that passes per real second, the map's
 * coordinate corners and the radii at which the player reveals fog and discovers and identifies things.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class WorldMapSettings : GameDataComponent
	{
		private static WorldMapSettings s_empty;
		/// <summary>
		/// Built on first read and kept in s_empty; every later read returns that same instance.
		/// </summary>
		public static WorldMapSettings Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WorldMapSettings();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public float BaseSailSpeed { get; private set; }
		public float BaseWalkSpeed { get; private set; }
		public float ShallowWaterSpeedMultiplier { get; private set; }
		public float GameSecondsPerRealSecond { get; private set; }
		public Vector2 CoordinatesBottomLeft { get; private set; }
		public Vector2 CoordinatesTopRight { get; private set; }
		/// <summary>
		/// The three transit-mode tables are created here and never reassigned. Parse hands the
		/// existing instance to the two-argument Parse, so any reference a caller holds stays the
		/// one the property returns, and a settings object without that key keeps a non-null table.
		/// </summary>
		public WorldMapTransitModeValues PlayerFogRevealRadius { get; private set; } = new WorldMapTransitModeValues();
		/// <summary>
		/// Unlike the per-transit-mode radii above, these two are single values that do not vary by
		/// mode of travel.
		/// </summary>
		public float PlayerAtLocationFogRevealRadius { get; private set; }
		public float RevealedLocationFogRevealRadius { get; private set; }
		public WorldMapTransitModeValues DiscoveryRadius { get; private set; } = new WorldMapTransitModeValues();
		public WorldMapTransitModeValues IdentifyRadius { get; private set; } = new WorldMapTransitModeValues();

		public override void Parse(JsonTextReader jsonReader)
		{
			// Reads property/value pairs until the EndObject that closes this object. Decimal
			// values are read with ReadAsDecimal and cast to float, so a JSON null makes .Value
			// throw instead of leaving the field at 0. Property names without a case are not
			// assigned.
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					switch (jsonReader.Value as string)
					{
						case "BaseSailSpeed": BaseSailSpeed = (float)jsonReader.ReadAsDecimal().Value; break;
						case "BaseWalkSpeed": BaseWalkSpeed = (float)jsonReader.ReadAsDecimal().Value; break;
						case "ShallowWaterSpeedMultiplier": ShallowWaterSpeedMultiplier = (float)jsonReader.ReadAsDecimal().Value; break;
						case "GameSecondsPerRealSecond": GameSecondsPerRealSecond = (float)jsonReader.ReadAsDecimal().Value; break;
						case "CoordinatesBottomLeft": CoordinatesBottomLeft = ParseVector2(jsonReader); break;
						case "CoordinatesTopRight": CoordinatesTopRight = ParseVector2(jsonReader); break;
						case "PlayerFogRevealRadius": Parse(jsonReader, PlayerFogRevealRadius); break;
						case "PlayerAtLocationFogRevealRadius": PlayerAtLocationFogRevealRadius = (float)jsonReader.ReadAsDecimal().Value; break;
						case "RevealedLocationFogRevealRadius": RevealedLocationFogRevealRadius = (float)jsonReader.ReadAsDecimal().Value; break;
						case "DiscoveryRadius": Parse(jsonReader, DiscoveryRadius); break;
						case "IdentifyRadius": Parse(jsonReader, IdentifyRadius); break;
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
