/*
 * A serializable reference that stores a captain's GUID and resolves it into a ShipCaptainGameData
 * on first use. Data and the ShipCaptainComponent getter both call AssignReference while the cache
 * is empty. AssignReference takes the object from ResourceManager or, if that fails, uses
 * ShipCaptainGameData.Empty and clears ID in play mode. Every other property forwards through
 * ShipCaptainComponent, so reading any of them first resolves the reference if needed. The cache
 * is kept afterwards, so a changed ID only shows after AssignReference runs again.
 */
using System;
using Onyx;
using UnityEngine;
using System.Collections.Generic;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	[Serializable]
	public class ShipCaptainGameDataReference : GameDataReference 
	{
      	public ShipCaptainGameDataReference() : base() { }
      	
		/// <summary>
		/// Single-entry list matching ShipCaptainGameData.DataTypeID. GetDataTypes returns this
		/// same static array on every call.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("8bad429f-54c8-4661-9283-6dcafb9ccf16") };

		public override Guid[] GetDataTypes()
		{ 
			return s_dataTypeIDs;
		}

		/// <summary>
		/// Goes through Data, so the base class gets the lazy lookup and the Empty fallback.
		/// </summary>
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		/// <summary>
		/// Cache of the resolved captain. It is null until the first resolution and never null
		/// afterwards.
		/// </summary>
		private ShipCaptainGameData m_data;
		
		public ShipCaptainGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				else
				{
					AssignReference();
					return m_data;
				}
			}
		}

		/// <summary>
		/// For example, an ID that names a ship rather than a captain makes the as-cast give null.
		/// m_data then becomes the shared Empty, and ID becomes Guid.Empty only while the
		/// application is playing.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as ShipCaptainGameData;
			if (m_data == null)
			{
				m_data = ShipCaptainGameData.Empty;
				if (Application.isPlaying) { ID = Guid.Empty; }
			}
		}
		
		/// <summary>
		/// Same lazy pattern as Data. It returns the component that the data object's own
		/// AssignComponentLinks set.
		/// </summary>
		public ShipCaptainComponent ShipCaptainComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ShipCaptainComponent;
				}
				else
				{
					AssignReference();
					return m_data.ShipCaptainComponent;
				}
			}
		}

		/// <summary>
		/// From here on each property reads through ShipCaptainComponent and mirrors the matching
		/// member of ShipCaptainGameData.
		/// </summary>
		public ShipGameData Ship
		{
			get
			{
				return ShipCaptainComponent.Ship;
			}
		}

		public Guid ShipID
		{
			get
			{
				return ShipCaptainComponent.ShipID;
			}
		}

		public ShipCrewTraitGameData Trait
		{
			get
			{
				return ShipCaptainComponent.Trait;
			}
		}

		public Guid TraitID
		{
			get
			{
				return ShipCaptainComponent.TraitID;
			}
		}

		public String CaptainPrefab
		{
			get
			{
				return ShipCaptainComponent.CaptainPrefab;
			}
		}

		public FactionGameData Faction
		{
			get
			{
				return ShipCaptainComponent.Faction;
			}
		}

		public Guid FactionID
		{
			get
			{
				return ShipCaptainComponent.FactionID;
			}
		}

		/// <summary>
		/// List comes from System.Collections.Generic, the reason for that using directive.
		/// </summary>
		public List<ShipCrewPersonalityGameData> Personalities
		{
			get
			{
				return ShipCaptainComponent.Personalities;
			}
		}

		public ShipDuelAIWeights AIWeights
		{
			get
			{
				return ShipCaptainComponent.AIWeights;
			}
		}

		public LootListGameData ShipSunkLootList
		{
			get
			{
				return ShipCaptainComponent.ShipSunkLootList;
			}
		}

		public Guid ShipSunkLootListID
		{
			get
			{
				return ShipCaptainComponent.ShipSunkLootListID;
			}
		}

		public Single TetherDistance
		{
			get
			{
				return ShipCaptainComponent.TetherDistance;
			}
		}

		public Single TriggerDistance
		{
			get
			{
				return ShipCaptainComponent.TriggerDistance;
			}
		}

		public Single PerceptionDistance
		{
			get
			{
				return ShipCaptainComponent.PerceptionDistance;
			}
		}

		public MoverGameData MoverReference
		{
			get
			{
				return ShipCaptainComponent.MoverReference;
			}
		}

		public Guid MoverReferenceID
		{
			get
			{
				return ShipCaptainComponent.MoverReferenceID;
			}
		}

		public ConditionalExpression Conditionals
		{
			get
			{
				return ShipCaptainComponent.Conditionals;
			}
		}

		public String PointOfInterestIcon
		{
			get
			{
				return ShipCaptainComponent.PointOfInterestIcon;
			}
		}
 
	}
} // namespace Game.GameData
