using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	/// <summary>
	/// A component that can be used to define a rank for a faction.  When the player 
	/// changes reputation values with a faction, they will cross rank thresholds and reputation
	/// rank components will be used to determine how the player ranks compared to other factions
	/// </summary>
	public class ReputationRankComponent : GameDataComponent
	{
		private static ReputationRankComponent s_empty;
		public ReputationRankComponent() { }

		public static ReputationRankComponent Empty
    {
			get
			{
				if (s_empty == null)
				{
					s_empty = new ReputationRankComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		#region Properties (11) 

		/// <summary>
		/// The string id of the title of this faction rank
		/// </summary>
		public int Title { get; private set; }

		public StringTableType TitleStringTable
		{
			get { return StringTableType.Factions; }
		}

		public string GetTitle()
		{
			return StringTableManager.GetText(StringTableType.Factions,
				  Title);
		}

		public string GetTitle(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Factions,
				  Title, gender);
		}

		/// <summary>
		/// The reputation rank with respect to this faction
		/// </summary>
		public int Rank { get; private set; }

		public RankType RankType { get; private set; }

		/// <summary>
		/// The amount of relation change that occurs when a positive event happens
		/// </summary>
		public int PositiveValue { get; private set; }

		/// <summary>
		/// The amount of relation change that occurs when a negative event happens
		/// </summary>
		public int NegativeValue { get; private set; }

		/// <summary>
		/// Indicates whether to force a relation change when a player changes status with this faction
		/// This ensures that the relation change will happen at least once
		/// </summary>
		public bool ForceRelationChange { get; private set; }

		/// <summary>
		/// Indicates whether to call faction reputation scripts when this faction ranking changes
		/// </summary>
		public bool CallFactionScripts { get; private set; }

		/// <summary>
		/// The vendor prices for this faction. If any other factions draw upon this
		/// reputation value, their vendor prices will be set to the most extreme of any
		/// reputations on this threshold
		/// </summary>
	    public VendorRatesGameData VendorRates { get; private set; }

        public Guid VendorRatesID { get; private set; }

		#endregion Properties 

		#region Methods (3) 

		// Public Methods (1) 

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			VendorRates = gameDataManager.GetGameDataObject(VendorRatesID) as VendorRatesGameData;
			if (VendorRates == null)
			{
				VendorRates = VendorRatesGameData.Empty;
			}
		}

		// Protected Methods (1) 

		protected override void InitEmptyComponent()
		{
			VendorRates = VendorRatesGameData.Empty;
			Title = -1;
		}

		// Public Methods (1) 

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string name = jsonReader.Value as string;
					if (name.Equals("Title"))
					{
						Title = jsonReader.ReadAsInt32().Value;
					}
					if (name.Equals("Rank"))
					{
						Rank = jsonReader.ReadAsInt32().Value;
					}
					else if (name.Equals("RankType"))
					{
						this.RankType = (RankType)Enum.Parse(typeof(RankType), jsonReader.ReadAsString());
					}
					else if (name.Equals("PositiveValue"))
					{
						this.PositiveValue = jsonReader.ReadAsInt32().Value;
					}
					else if (name.Equals("NegativeValue"))
					{
						this.NegativeValue = jsonReader.ReadAsInt32().Value;
					}
					else if (name.Equals("ForceRelationChange"))
					{
						this.ForceRelationChange = bool.Parse(jsonReader.ReadAsString());
					}
					else if (name.Equals("CallFactionScripts"))
					{
						this.CallFactionScripts = bool.Parse(jsonReader.ReadAsString());
					}
					else if (name.Equals("VendorRatesID"))
					{
						VendorRatesID = new Guid(jsonReader.ReadAsString());
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion Methods 
	}
}
