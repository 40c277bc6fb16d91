using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
	/// <summary>
	/// Ability component for the righteous soul ability
	/// </summary>
    public class RighteousSoulAbilityComponent : GameDataComponent
    {
        private static RighteousSoulAbilityComponent s_empty;
        public RighteousSoulAbilityComponent() { }

        public static RighteousSoulAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new RighteousSoulAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

		#region Properties (4) 

		/// <summary>
		/// A list of the keywords that this ritual protects against
		/// </summary>
		public List<KeywordGameData> ResistedKeywords { get; private set; }

		public List<Guid> ResistedKeywordsIDs
		{ get; private set; }

		/// <summary>
		/// A list of the status effects to protect against
		/// </summary>
		public List<StatusEffectGameData> ResistedStatusEffects { get; private set; }

		public List<Guid> ResistedStatusEffectsIDs
		{ get; private set; }

		/// <summary>
		/// The amount to lower defense when incoming damage is of the protected types
		/// </summary>
		public int ResistedDefenseAdjustment { get; private set; }

		/// <summary>
		/// The amount to lower duration when the activation keyword that activates the component
		/// is a status effect that will be ended because of this ritual
		/// </summary>
		public float ResistedDurationAdjustment { get; private set; }

		#endregion Properties 

		#region Methods (3) 

		// Public Methods (1) 

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			ResistedKeywords = new List<KeywordGameData>();
			if (ResistedKeywordsIDs != null)
			{
				for (int i = 0; i < ResistedKeywordsIDs.Count; ++i)
				{
					if (ResistedKeywordsIDs[i] != Guid.Empty)
					{
						KeywordGameData gameData = gameDataManager.GetGameDataObject(ResistedKeywordsIDs[i]) as KeywordGameData;
						if (gameData != null)
						{
							ResistedKeywords.Add(gameData);
						}
						else
						{
							ResistedKeywords.Add(KeywordGameData.Empty);
						}
					}
					else
					{
						ResistedKeywords.Add(KeywordGameData.Empty);
					}
				}
			}

			ResistedStatusEffects = new List<StatusEffectGameData>();
			if (ResistedStatusEffectsIDs != null)
			{
				for (int i = 0; i < ResistedStatusEffectsIDs.Count; ++i)
				{
					if (ResistedStatusEffectsIDs[i] != Guid.Empty)
					{
						StatusEffectGameData gameData = gameDataManager.GetGameDataObject(ResistedStatusEffectsIDs[i]) as StatusEffectGameData;
						if (gameData != null)
						{
							ResistedStatusEffects.Add(gameData);
						}
						else
						{
							ResistedStatusEffects.Add(StatusEffectGameData.Empty);
						}
					}
					else
					{
						ResistedStatusEffects.Add(StatusEffectGameData.Empty);
					}
				}
			}
		}

		// Protected Methods (1) 

		protected override void InitEmptyComponent()
		{
			ResistedKeywords = new List<KeywordGameData>();
			ResistedStatusEffects = new List<StatusEffectGameData>();
		}

		// Public Methods (1) 

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string name = jsonReader.Value as string;
					if (name.Equals("ResistedKeywordsIDs"))
					{
						this.ResistedKeywordsIDs = ParseGuidArray(jsonReader);
					}
					else if (name.Equals("ResistedStatusEffectsIDs"))
					{
						this.ResistedStatusEffectsIDs = ParseGuidArray(jsonReader);
					}
					else if (name.Equals("ResistedDefenseAdjustment"))
					{
						this.ResistedDefenseAdjustment = jsonReader.ReadAsInt32().Value;
					}
					else if (name.Equals("ResistedDurationAdjustment"))
					{
						this.ResistedDurationAdjustment = (float)jsonReader.ReadAsDecimal().Value;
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
