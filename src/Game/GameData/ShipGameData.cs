/*
 * Describes one ship type and derives values from it. After AssignComponentLinks binds
 * ShipComponent, or the empty component when the data has none, most properties just forward to
 * it, while the methods compute attribute totals from base stats plus default upgrades, slot
 * counts with per-type minimums, crew and supply limits, and text for action durations and the
 * stat block. Several component arrays are indexed by an enum's numeric value, so their order must
 * match those enums.
 */
using UnityEngine;
using System;
using System.Text;

using Onyx;

namespace Game.GameData
{
	// Ship Game Data
	// ===================================================================================================================
	public class ShipGameData : GameDataObject, IInspectable, IDisplayName, IIcon
	{
		//Const-------------------------------------------------------------------------------------
		public const string DataTypeID	= "991b7dc9-d413-4618-8fce-93dc880e0ae0";
		public const string BundleName	= "ships";

		//Cached Values-----------------------------------------------------------------------------
		private static ShipGameData s_empty;
		/// <summary>
		/// Created on first read and reused afterwards. It is the object that ShipGameDataReference
		/// substitutes when its ID finds no ship.
		/// </summary>
		public static ShipGameData Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new ShipGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}
		/// <summary>
		/// Null until AssignComponentLinks runs, so every forwarding property below depends on that
		/// call having been made first.
		/// </summary>
		public ShipComponent ShipComponent { get; private set; }

		public string ShipPrefab { get { return ShipComponent.ShipPrefab; } }
		public string NameplateFBX { get { return ShipComponent.NameplateFBX; } }
		public ShipType ShipType { get { return ShipComponent.ShipType; } }
		public string WorldMapModelVisualData { get { return ShipComponent.WorldMapModelVisualData; } }
		public int MinimumCrewSize { get { return ShipComponent.MinimumCrewSize; } }
		public ShipUpgradeSlotDefinition[] Slots { get { return ShipComponent.Slots; } }
		public ShipActionData[] Actions { get { return ShipComponent.Actions; } }
		public ShipMovementEffect[] MovementEffects { get { return ShipComponent.MovementEffects; } }
		public string WorldMapMovementEffect { get { return ShipComponent.WorldMapMovementEffect; } }
		public int MinimumDeckhandRanks { get { return ShipComponent.MinimumDeckhandRanks; } }
		public int MinimumHelmsmanRanks { get { return ShipComponent.MinimumHelmsmanRanks; } }
		public ShipCrewJobCount[] CrewJobs { get { return ShipComponent.CrewJobs; } }
		public ShipAttributeStat[] BaseStats { get { return ShipComponent.BaseStats; } }
		public ShipSupplyCount[] SupplyLimits { get { return ShipComponent.SupplyLimits; } }

		public int ShipName { get { return ShipComponent.ShipName; } }

		public string GetShipName()
		{
			return ShipComponent.GetShipName();
		}

		public string GetShipName(Gender gender)
		{
			return ShipComponent.GetShipName(gender);
		}

		public int ShipTypeName { get { return ShipComponent.ShipTypeName; } }

		public string GetShipTypeName()
		{
			return ShipComponent.GetShipTypeName();
		}

		public string GetShipTypeName(Gender gender)
		{
			return ShipComponent.GetShipTypeName(gender);
		}

		public string ShipTypeIconMetal { get { return ShipComponent.ShipTypeIconMetal; } }
		public string ShipTypeIconParchment { get { return ShipComponent.ShipTypeIconParchment; } }
		public string ShipPortrait { get { return ShipComponent.ShipPortrait; } }

		public int Defenders { get { return ShipComponent.Defenders; } }

		public OEIFormats.OEIColor SailsMajorColor { get { return ShipComponent.SailsMajorColor; } }
		public OEIFormats.OEIColor SailsMinorColor { get { return ShipComponent.SailsMinorColor; } }
		public OEIFormats.OEIColor ShipNameColor { get { return ShipComponent.ShipNameColor; } }
		public OEIFormats.OEIColor HullColor { get { return ShipComponent.HullColor; } }

		public float RTPCValue { get { return ShipComponent.RTPCValue; } }

		public float CloseToBoardDamageMultiplier { get { return ShipComponent.CloseToBoardDamageMultiplier; } }
		public float CloseToBoardDefensiveDamageMultiplier { get { return ShipComponent.CloseToBoardDefensiveDamageMultiplier; } }

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			ShipComponent = GetComponent( typeof( ShipComponent ) ) as ShipComponent;
			// A missing component is replaced by the shared empty component, so the forwarding
			// properties read its values instead.
			if( ShipComponent == null )
			{
				ShipComponent = Game.GameData.ShipComponent.Empty;
			}
		}

		/// <summary>
		/// Starts from the base stat at the attribute's index (0 if BaseStats is null), then adds
		/// the bonuses of default upgrades slot by slot. For example, a base of 3, plus a Hull
		/// definition whose single default item gives 2, plus a Misc definition with no defaults,
		/// gives 5: GetSlotCount reports 2 Misc slots, but with no default items there, nothing is
		/// added for them.
		/// </summary>
		public int CalculateAttribute(ShipAttributeType attribute)
		{
			int result = 0;

			if( BaseStats != null )
			{
				result = BaseStats[(int)attribute].StatValue;
			}

			foreach( ShipUpgradeSlotDefinition slotDefinition in Slots )
			{
				int upgradeCount = GetSlotCount( slotDefinition.UpgradeType );
				for( int slotNumber = 0; slotNumber < upgradeCount; ++slotNumber )
				{
					ShipUpgradeGameData upgrade = slotNumber >= slotDefinition.DefaultItems.Count ? null : slotDefinition.DefaultItems[ slotNumber ];
					if( DataObject.IsNullOrEmpty( upgrade ) )
					{
						upgrade = GlobalShipSettingsGameData.Instance.GetPlaceholderItem(slotDefinition.UpgradeType);
					}

					// Only a default item that exists at this slot number and is not empty adds
					// its bonus, read from StatBonuses at the attribute's index in the same way as
					// BaseStats.
					if( slotNumber < slotDefinition.DefaultItems.Count && !DataObject.IsNullOrEmpty( slotDefinition.DefaultItems[ slotNumber ] ) )
					{
						result += slotDefinition.DefaultItems[ slotNumber ].StatBonuses[(int)attribute].StatValue;
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Checks only the first definition whose type matches and ignores the key's Index; a type
		/// with no definition counts as unlocked.
		/// </summary>
		public bool IsSlotLocked( ShipUpgradeSlotKey slot )
		{
			foreach( ShipUpgradeSlotDefinition slotDef in Slots )
			{
				if( slotDef.UpgradeType == slot.Type )
				{
					return slotDef.Locked;
				}
			}
			return false;
		}

		public bool HasSlot(ShipUpgradeSlotType slot)
		{
			return GetSlotCount( slot ) > 0;
		}

		/// <summary>
		/// Misc keys count as present at any index, so a Misc key with Index 5 returns true even
		/// when GetSlotCount reports 2; for other types the index must be below the count.
		/// </summary>
		public bool HasSlot(ShipUpgradeSlotKey slot)
		{
			return slot.Type == ShipUpgradeSlotType.Misc || slot.Index < GetSlotCount( slot.Type );
		}

		/// <summary>
		/// Uses the first definition of the type. An empty default list is raised to 1 for Hull,
		/// Sails, Wheel, Lantern and Anchors and to 2 for Misc, while other types stay at 0. Three
		/// default items give 3, and a type with no definition gives 0.
		/// </summary>
		public int GetSlotCount(ShipUpgradeSlotType slotType)
		{
			foreach(ShipUpgradeSlotDefinition slotDef in Slots)
			{
				if(slotDef.UpgradeType == slotType)
				{
					int defaultItemsCount = slotDef.DefaultItems.Count;
					if( defaultItemsCount < 1 )
					{
						if( slotDef.UpgradeType == ShipUpgradeSlotType.Hull ||
							slotDef.UpgradeType == ShipUpgradeSlotType.Sails  ||
							slotDef.UpgradeType == ShipUpgradeSlotType.Wheel ||
							slotDef.UpgradeType == ShipUpgradeSlotType.Lantern ||
							slotDef.UpgradeType == ShipUpgradeSlotType.Anchors )
						{
							return 1;
						}
						else if( slotDef.UpgradeType == ShipUpgradeSlotType.Misc )
						{
							return 2;
						}
					}

					return defaultItemsCount;
				}
			}
			return 0;
		}

		public int GetStartingCrewCount()
		{
			int result = 0;
			foreach( ShipCrewJobCount jobCount in CrewJobs )
			{
				foreach( ShipCrewMemberData data in jobCount.DefaultCrew  )
				{
					if( !DataObject.IsNullOrEmpty( data ) )
					{
						++result;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sums the slot capacity Count of each job except None and Captain, not the number of crew
		/// actually assigned.
		/// </summary>
		public int GetMaxActiveCrewCount()
		{
			int result = 0;
			foreach( ShipCrewJobCount jobCount in CrewJobs )
			{
				if( jobCount.JobType == ShipCrewJobType.None || jobCount.JobType == ShipCrewJobType.Captain )
				{
					continue;
				}

				result += jobCount.Count;
			}
			return result;
		}

		/// <summary>
		/// CrewJobs must hold one entry per job in enum order, because it is indexed by the job's
		/// numeric value; SupplyLimits, Actions and BaseStats are indexed the same way below.
		/// </summary>
		public int GetSlotCount(ShipCrewJobType job)
		{
			return CrewJobs[(int)job].Count;
		}

		public int[] GetCrewSlotCounts()
		{
			// Indexed by job value, with an entry filled for each job from None up to, but not
			// including, Count.
			int[] result = new int[10];
			for (ShipCrewJobType job = ShipCrewJobType.None; job < ShipCrewJobType.Count; ++job )
			{
				result[(int)job] = GetSlotCount( job );
			}

			return result;
		}

		public bool HasSlot(ShipCrewJobType job)
		{
			return GetSlotCount(job) > 0;
		}

		public int GetMaxSupply(ShipSupplyType supply)
		{
			return SupplyLimits[(int)supply].Count;
		}

		public ShipActionData GetActionData(ShipDuelActionType actionType)
		{
			return Actions[(int)actionType];
		}

		/// <summary>
		/// An unavailable action yields string 2931. A duration of 1 yields an empty string unless
		/// includeDefault is set. Any other duration, say 3, picks one of two string IDs through
		/// TextUtils.SwitchPlural by the duration and formats the chosen string with 3.
		/// </summary>
		public string GetActionDurationString(ShipDuelActionType shipAction, bool includeDefault)
		{
			ShipActionData actionData = GetActionData(shipAction);
			if(actionData.IsAvailable == false)
			{
				return GuiStringTable.GetText(2931);
			}
			if(actionData.Duration != 1 || includeDefault)
			{
				return GuiStringTable.Format( TextUtils.SwitchPlural
					(
						4472,
						1900,
						actionData.Duration
					), IntUtils.ToStringObfuscate(actionData.Duration ) );
			}
			return string.Empty;
		}

		/// <summary>
		/// The first lines read BaseStats at fixed indices, so it needs at least five entries. Then
		/// one line is added per action whose duration text is non-empty, because includeDefault is
		/// false: only unavailable actions and ones lasting other than one turn appear.
		/// </summary>
		public string GetStatBlock(GameObject owner)
		{
			StringBuilder builder = new StringBuilder();
			
			builder.AppendLine( StatBlockUtils.FormatPropertyWC( GuiStringTable.GetText( 4501 ), StatBlockUtils.StringKeyColors.Default, IntUtils.ToStringObfuscate( MinimumCrewSize ) ) );//"Minimum Crew"
			builder.AppendLine( StatBlockUtils.FormatPropertyWC( GuiStringTable.GetText( 3276 ), StatBlockUtils.StringKeyColors.Default, IntUtils.ToStringObfuscate( BaseStats[2].StatValue ) ) );//"Deadeye"
			builder.AppendLine( StatBlockUtils.FormatPropertyWC( GuiStringTable.GetText( 3275 ), StatBlockUtils.StringKeyColors.Default, IntUtils.ToStringObfuscate( BaseStats[1].StatValue ) ) );//"Deckhand"
			builder.AppendLine( StatBlockUtils.FormatPropertyWC( GuiStringTable.GetText( 3772 ), StatBlockUtils.StringKeyColors.Default, GuiStringTable.Format( 1277, IntUtils.ToStringObfuscate(BaseStats[4].StatValue) ) ) );//"Defenders";
			for(ShipDuelActionType action = ShipDuelActionType.None; action < ShipDuelActionType.Count; ++action)
			{
				string actionString = GetActionDurationString(action, false);
				if( !string.IsNullOrEmpty( actionString ) )
				{
					builder.AppendLine( StatBlockUtils.FormatPropertyWC(UI.UIShipDuelActionHistoryItem.GetDisplayName( action ), StatBlockUtils.StringKeyColors.Default, actionString ) );
				}
			}
			return builder.ToString();
		}

		public string GetTypeBlock()
		{
			return string.Empty;
		}

		public string GetFlavorText()
		{
			return string.Empty;
		}

		public StringEffects GetStatBlockEffects( StringEffects stringEffects, GameObject owner )
		{
			return stringEffects;
		}

		public InspectWindowType GetInspectWindowType()
		{
			return InspectWindowType.Small;
		}

		/// <summary>
		/// The inspectable name is the gendered ship name from the component.
		/// </summary>
		public string GetName(Gender gender)
		{
			return GetShipName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			return SpriteKey.Empty;
		}
	}
}
