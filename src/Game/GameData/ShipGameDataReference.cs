/*
 * Points at one ship definition by ID and resolves it lazily. Data, ShipComponent and
 * GetGameDataObject look the object up through ResourceManager only while nothing is cached. When
 * the ID does not resolve to a ShipGameData they use ShipGameData.Empty, and at play time they
 * also clear the ID. The remaining members repeat ShipGameData's forwarding properties, reading
 * from the resolved object's ShipComponent, so a holder of the reference gets the same values
 * without converting it.
 */
using UnityEngine;
using System;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class ShipGameDataReference : GameDataReference
	{
		//Const-------------------------------------------------------------------------------------
		private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(ShipGameData.DataTypeID) };

		/// <summary>
		/// Null until the first access; AssignReference sets it to the matched ship or to
		/// ShipGameData.Empty.
		/// </summary>
		private ShipGameData m_data;

		public ShipGameDataReference()
		{
		}

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		/// <summary>
		/// Resolves on first read only; once m_data is set, changing the data behind ID has no
		/// effect on this reference.
		/// </summary>
		public ShipGameData Data
		{
			get
			{
				if( m_data != null )
				{
					return m_data;
				}
				AssignReference();
				return m_data;
			}
		}
		
		public override void AssignReference()
		{
			base.AssignReference();
			// The as cast turns both a missing object and an object of another data type into
			// null, which sends both to the Empty fallback.
			m_data = ResourceManager.GetGameDataObject( ID ) as ShipGameData;
			if( m_data == null )
			{
				m_data = ShipGameData.Empty;

				// In the editor the unmatched ID is kept; at play time it becomes Guid.Empty while
				// m_data holds the empty ship.
				if( Application.isPlaying )
				{
					ID = Guid.Empty;
				}
			}
		}


		/// <summary>
		/// Resolves like Data and hands back the component that ShipGameData bound in
		/// AssignComponentLinks.
		/// </summary>
		public ShipComponent ShipComponent
		{
			get
			{
				if( m_data != null )
				{
					return m_data.ShipComponent;
				}
				AssignReference();
				return m_data.ShipComponent;
			}
		}

		/// <summary>
		/// Each of these reads ShipComponent again on every call, so the first one read resolves
		/// the reference.
		/// </summary>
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
	}
}
