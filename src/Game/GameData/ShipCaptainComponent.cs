/*
 * Describes a ship captain: the captain's ship, crew trait, faction, personalities, loot list for
 * a sunk ship, mover reference, AI weights, distances, conditions and a map icon. Parse stores raw
 * Guid IDs and values from JSON; UpdateReferences then resolves every ID through the provider and
 * replaces unresolved ones with Empty placeholders, so Parse must run first. Personalities is
 * rebuilt on each UpdateReferences call from PersonalitiesIDs.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipCaptainComponent : GameDataComponent
	{
		private static ShipCaptainComponent s_empty = null;
		public static ShipCaptainComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipCaptainComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public ShipGameData Ship
		{
			get; private set;
		}
		
		public Guid ShipID
		{
			get; private set;
		}
		
		public ShipCrewTraitGameData Trait
		{
			get; private set;
		}
		
		public Guid TraitID
		{
			get; private set;
		}

		public string CaptainPrefab
		{
			get; private set;
		}

		public FactionGameData Faction
		{
			get; private set;
		}
		
		public Guid FactionID
		{
			get; private set;
		}
		
		public List<ShipCrewPersonalityGameData> Personalities
		{
			get; private set;
		}
		
		/// <summary>
		/// Raw IDs read by Parse; stays null if the JSON has no "PersonalitiesIDs", which
		/// UpdateReferences treats as an empty list.
		/// </summary>
		public List<Guid> PersonalitiesIDs
		{
			get; private set;
		}

		public ShipDuelAIWeights AIWeights
		{
			get; set;
		}

		public LootListGameData ShipSunkLootList
		{
			get; private set;
		}
		
		public Guid ShipSunkLootListID
		{
			get; private set;
		}
		
		public float TetherDistance
		{
			get; private set;
		}
		
		public float TriggerDistance
		{
			get; private set;
		}
		
		public float PerceptionDistance
		{
			get; private set;
		}
		
		public MoverGameData MoverReference
		{
			get; private set;
		}
		
		public Guid MoverReferenceID
		{
			get; private set;
		}
		
		public ConditionalExpression Conditionals
		{
			get; private set;
		}
		
		public string PointOfInterestIcon
		{
			get; private set;
		}
		
		/// <summary>
		/// Single references fall back to their type's Empty whenever the lookup finds nothing or
		/// an object of another type, so none of them is null after this call.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			this.Ship = gameDataManager.GetGameDataObject(ShipID) as ShipGameData;
			if (Ship == null)
			{
				this.Ship = ShipGameData.Empty;
			}
			
			this.Trait = gameDataManager.GetGameDataObject(TraitID) as ShipCrewTraitGameData;
			if (Trait == null)
			{
				this.Trait = ShipCrewTraitGameData.Empty;
			}
			
			this.Faction = gameDataManager.GetGameDataObject(FactionID) as FactionGameData;
			if (Faction == null)
			{
				this.Faction = FactionGameData.Empty;
			}
			
			this.ShipSunkLootList = gameDataManager.GetGameDataObject(ShipSunkLootListID) as LootListGameData;
			if (ShipSunkLootList == null)
			{
				this.ShipSunkLootList = LootListGameData.Empty;
			}
			
			this.MoverReference = gameDataManager.GetGameDataObject(MoverReferenceID) as MoverGameData;
			if (MoverReference == null)
			{
				this.MoverReference = MoverGameData.Empty;
			}
			
			// A new list is built on each call, so calling UpdateReferences again replaces the
			// earlier list rather than appending to it.
			this.Personalities = new List<ShipCrewPersonalityGameData>();
			if (PersonalitiesIDs != null)
			{
				for (int i = 0; i < PersonalitiesIDs.Count; i++)
				{
					// Guid.Empty entries skip the lookup but still add a placeholder, keeping
					// Personalities the same length and order as PersonalitiesIDs.
					if (PersonalitiesIDs[i] != Guid.Empty)
					{
						ShipCrewPersonalityGameData element = gameDataManager.GetGameDataObject(PersonalitiesIDs[i]) as ShipCrewPersonalityGameData;
						if (element != null)
						{
							this.Personalities.Add(element);
						}
						else
						{
							// For example, IDs [a, Guid.Empty, c] where only a resolves give [a's
							// object, Empty, Empty]: three entries, matching index for index.
							this.Personalities.Add(ShipCrewPersonalityGameData.Empty);
						}
					}
					else
					{
						this.Personalities.Add(ShipCrewPersonalityGameData.Empty);
					}
				}
			}
		}
		
		protected override void InitEmptyComponent()
		{
			this.Ship = ShipGameData.Empty;
			this.Trait = ShipCrewTraitGameData.Empty;
			this.Faction = FactionGameData.Empty;
			this.ShipSunkLootList = LootListGameData.Empty;
			this.MoverReference = MoverGameData.Empty;
			// The shared Empty captain gets an empty personalities list, so iterating it is safe
			// before any lookup.
			this.Personalities = new List<ShipCrewPersonalityGameData>();
		}
		
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
                if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string propertyName = jsonReader.Value as string;
					
					if (propertyName.Equals("ShipID"))
					{
						this.ShipID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("TraitID"))
					{
						this.TraitID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("CaptainPrefab"))
					{
						this.CaptainPrefab = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("FactionID"))
					{
						this.FactionID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("PersonalitiesIDs"))
					{
						// Only the ID list is stored here; the objects are resolved later in
						// UpdateReferences.
						this.PersonalitiesIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if (propertyName.Equals("AIWeights"))
					{
						// A new AIWeights object is created and filled from the nested JSON value,
						// replacing any earlier one.
						this.AIWeights = new ShipDuelAIWeights();
						GameDataStructure.Parse(jsonReader, this.AIWeights);
					}
					else if (propertyName.Equals("ShipSunkLootListID"))
					{
						this.ShipSunkLootListID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("TetherDistance"))
					{
						// JSON numbers are read as decimal and then narrowed to float, so very
						// precise values are rounded; Value throws on a JSON null.
						this.TetherDistance = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("TriggerDistance"))
					{
						this.TriggerDistance = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("PerceptionDistance"))
					{
						this.PerceptionDistance = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("MoverReferenceID"))
					{
						this.MoverReferenceID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Conditionals"))
					{
						// The conditional expression is parsed straight from the JSON here and is
						// not touched by UpdateReferences.
						this.Conditionals = GameDataObject.ParseConditional(jsonReader);
					}
					else if (propertyName.Equals("PointOfInterestIcon"))
					{
						this.PointOfInterestIcon = jsonReader.ReadAsString();
					}
				}
                else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

	}
}
