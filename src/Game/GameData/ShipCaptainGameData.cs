/*
 * Game data for a ship captain, where every property reads from one ShipCaptainComponent.
 * AssignComponentLinks must run before any property is read, because it is what sets that
 * component, using ShipCaptainComponent.Empty when the object has none. Linked records appear
 * twice, as a resolved object and as its Guid, and both are taken from the component. Empty offers
 * a placeholder captain that is created once and shared.
 */
using System;
using Onyx;
using System.Collections.Generic;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipCaptainGameData : GameDataObject 
	{
		public const string DataTypeID = "8bad429f-54c8-4661-9283-6dcafb9ccf16";
		public const string BundleName = "ships";

		/// <summary>
		/// Backing field for Empty. It stays null until Empty is first read.
		/// </summary>
		private static ShipCaptainGameData s_empty;

		public ShipCaptainGameData() : base() { }

		public static ShipCaptainGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipCaptainGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		/// <summary>
		/// Only AssignComponentLinks sets this. Until it runs the value is null, and each getter
		/// below would dereference null.
		/// </summary>
		public ShipCaptainComponent ShipCaptainComponent { get; private set; }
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
		/// <summary>
		/// The three distances are Single values passed through unchanged. No unit or range is
		/// applied here.
		/// </summary>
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
		/// <summary>
		/// ConditionalExpression comes from OEIFormats.FlowCharts, which is why that namespace is
		/// imported.
		/// </summary>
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

		/// <summary>
		/// The base linking runs before the lookup. A missing or wrong-typed component is replaced
		/// by ShipCaptainComponent.Empty.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.ShipCaptainComponent = GetComponent(typeof(ShipCaptainComponent)) as ShipCaptainComponent;
			if (this.ShipCaptainComponent == null)
			{
				this.ShipCaptainComponent = Game.GameData.ShipCaptainComponent.Empty;
			}

		}
	}
} // namespace Game.GameData
