/*
 * Describes a ship: prefab and visual assets, type, crew minimums, upgrade slots, actions,
 * movement effects, crew jobs, base stats, supply limits, colours, audio and boarding damage
 * multipliers, and two names stored as string-table IDs. Parse fills everything from one JSON
 * object; UpdateReferences then lets each upgrade slot and crew job resolve its own references.
 * The Get…Name methods turn the integer IDs into text, ship names from the Characters table and
 * type names from the Gui table.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;
using OEIFormats;

namespace Game.GameData
{
	public class ShipComponent : GameDataComponent
	{
		private static ShipComponent s_empty = null;
		public static ShipComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public string ShipPrefab
		{
			get; private set;
		}
		
		public string NameplateFBX
		{
			get; private set;
		}
		
		public ShipType ShipType
		{
			get; private set;
		}
		
		public string WorldMapModelVisualData
		{
			get; private set;
		}
		
		public int MinimumCrewSize
		{
			get; private set;
		}
		
		/// <summary>
		/// Arrays stay null until Parse reads them or UpdateReferences and InitEmptyComponent put
		/// empty arrays in for Slots and CrewJobs; Actions, MovementEffects, BaseStats and
		/// SupplyLimits get no such default.
		/// </summary>
		public ShipUpgradeSlotDefinition[] Slots
		{
			get; set;
		}

		public ShipActionData[] Actions
		{
			get; set;
		}

		public ShipMovementEffect[] MovementEffects
		{
			get; set;
		}

		public string WorldMapMovementEffect
		{
			get; private set;
		}

		public int MinimumDeckhandRanks
		{
			get; private set;
		}

		public int MinimumHelmsmanRanks
		{
			get; private set;
		}

		public ShipCrewJobCount[] CrewJobs
		{
			get; set;
		}
		
		public ShipAttributeStat[] BaseStats
		{
			get; set;
		}

		public ShipSupplyCount[] SupplyLimits
		{
			get; set;
		}

		/// <summary>
		/// String-table ID, resolved in the Characters table by GetShipName.
		/// </summary>
		public int ShipName
		{
			get; private set;
        }
		
		/// <summary>
		/// Characters, matching the table GetShipName queries.
		/// </summary>
		public StringTableType ShipNameStringTable
		{
			get { return StringTableType.Characters; }
		}
		
		public string GetShipName()
		{
			return StringTableManager.GetText(StringTableType.Characters, ShipName);
        }

		public string GetShipName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Characters, ShipName, gender);
        }

		/// <summary>
		/// String-table ID, resolved in the Gui table by GetShipTypeName, unlike ShipName.
		/// </summary>
		public int ShipTypeName
		{
			get; private set;
        }
		
		public StringTableType ShipTypeNameStringTable
		{
			get { return StringTableType.Gui; }
		}
		
		public string GetShipTypeName()
		{
			return StringTableManager.GetText(StringTableType.Gui, ShipTypeName);
        }

		public string GetShipTypeName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, ShipTypeName, gender);
        }

		public string ShipTypeIconMetal
		{
			get; private set;
		}
		
		public string ShipTypeIconParchment
		{
			get; private set;
		}
		
		public string ShipPortrait
		{
			get; private set;
		}
		
		public int Defenders
		{
			get; private set;
		}
		
		public OEIColor SailsMajorColor
		{
			get; private set;
		}
		
		public OEIColor SailsMinorColor
		{
			get; private set;
		}
		
		public OEIColor ShipNameColor
		{
			get; private set;
		}
		
		public OEIColor HullColor
		{
			get; private set;
		}
		
		public float RTPCValue
		{
			get; private set;
		}
		
		public float CloseToBoardDamageMultiplier
		{
			get; private set;
		}
		
		public float CloseToBoardDefensiveDamageMultiplier
		{
			get; private set;
		}
		
		/// <summary>
		/// Only Slots and CrewJobs carry references; each element resolves its own through the same
		/// provider.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// Turns a missing array into an empty one so the loop below runs zero times and later
			// readers never see null for Slots.
			if (this.Slots == null)
			{
				this.Slots = new ShipUpgradeSlotDefinition[0];
			}
			// Calls UpdateReferences on each element in place through the array index.
			for (int i = 0; i < this.Slots.Length; i++)
			{
				this.Slots[i].UpdateReferences(gameDataManager);
			}

			// Same null-to-empty step as for Slots, applied to CrewJobs.
			if (this.CrewJobs == null)
			{
				this.CrewJobs = new ShipCrewJobCount[0];
			}
			for (int i = 0; i < this.CrewJobs.Length; i++)
			{
				this.CrewJobs[i].UpdateReferences(gameDataManager);
			}
		}
		
		/// <summary>
		/// Empty arrays make UpdateReferences a no-op for the shared placeholder ship.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			this.Slots = new ShipUpgradeSlotDefinition[0];
			this.CrewJobs = new ShipCrewJobCount[0];
			// -1 marks both name IDs as unset for the Empty ship instead of the default 0.
			this.ShipName = -1;
			this.ShipTypeName = -1;
		}
		
		/// <summary>
		/// Reads tokens until the EndObject that closes this ship; each recognised name is read
		/// right away, and arrays, colours and nested data are read through the GameDataObject
		/// helpers.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
                if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string propertyName = jsonReader.Value as string;
					
					if (propertyName.Equals("ShipPrefab"))
					{
						this.ShipPrefab = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("NameplateFBX"))
					{
						this.NameplateFBX = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("ShipType"))
					{
						this.ShipType = (ShipType)Enum.Parse(typeof(ShipType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("WorldMapModelVisualData"))
					{
						this.WorldMapModelVisualData = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("MinimumCrewSize"))
					{
						this.MinimumCrewSize = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("Slots"))
					{
						// A new array replaces any earlier value; its elements still need
						// UpdateReferences before their references are usable.
						this.Slots = GameDataObject.ParseArray<ShipUpgradeSlotDefinition>(jsonReader);
					}
					else if (propertyName.Equals("Actions"))
					{
						this.Actions = GameDataObject.ParseArray<ShipActionData>(jsonReader);
					}
					else if (propertyName.Equals("MovementEffects"))
					{
						this.MovementEffects = GameDataObject.ParseArray<ShipMovementEffect>(jsonReader);
					}
					else if (propertyName.Equals("WorldMapMovementEffect"))
					{
						this.WorldMapMovementEffect = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("MinimumDeckhandRanks"))
					{
						this.MinimumDeckhandRanks = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("MinimumHelmsmanRanks"))
					{
						this.MinimumHelmsmanRanks = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("CrewJobs"))
					{
						this.CrewJobs = GameDataObject.ParseArray<ShipCrewJobCount>(jsonReader);
					}
					else if (propertyName.Equals("BaseStats"))
					{
						this.BaseStats = GameDataObject.ParseArray<ShipAttributeStat>(jsonReader);
					}
					else if (propertyName.Equals("SupplyLimits"))
					{
						this.SupplyLimits = GameDataObject.ParseArray<ShipSupplyCount>(jsonReader);
					}
					else if (propertyName.Equals("ShipName"))
					{
						this.ShipName = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("ShipTypeName"))
					{
						this.ShipTypeName = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("ShipTypeIconMetal"))
					{
						this.ShipTypeIconMetal = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("ShipTypeIconParchment"))
					{
						this.ShipTypeIconParchment = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("ShipPortrait"))
					{
						this.ShipPortrait = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("Defenders"))
					{
						this.Defenders = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("SailsMajorColor"))
					{
						// Each of the four colours is read as one value through ParseColor.
						this.SailsMajorColor = GameDataObject.ParseColor(jsonReader);
					}
					else if (propertyName.Equals("SailsMinorColor"))
					{
						this.SailsMinorColor = GameDataObject.ParseColor(jsonReader);
					}
					else if (propertyName.Equals("ShipNameColor"))
					{
						this.ShipNameColor = GameDataObject.ParseColor(jsonReader);
					}
					else if (propertyName.Equals("HullColor"))
					{
						this.HullColor = GameDataObject.ParseColor(jsonReader);
					}
					else if (propertyName.Equals("RTPCValue"))
					{
						// Read as decimal and narrowed to float; Value throws on a JSON null, as
						// for the two multipliers below.
						this.RTPCValue = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("CloseToBoardDamageMultiplier"))
					{
						this.CloseToBoardDamageMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("CloseToBoardDefensiveDamageMultiplier"))
					{
						this.CloseToBoardDefensiveDamageMultiplier = (float)jsonReader.ReadAsDecimal().Value;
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
