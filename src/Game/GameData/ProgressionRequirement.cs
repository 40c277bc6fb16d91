/*
 * Describes what a progression choice needs: a minimum character level, a nested power-level
 * requirement, a prerequisite unlockable stored by GUID, two conditional expressions and a
 * mutual-exclusion flag. Parse fills these from JSON, building the nested requirement and the
 * conditionals through shared helpers. UpdateReferences then resolves the prerequisite ID and
 * forwards the provider to the nested requirement so that its class is resolved too.
 */
using Onyx;
using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ProgressionRequirement : GameDataStructure
	{
		public ProgressionRequirement()
		{
		}
		
		#region Properties
		public int MinimumCharacterLevel
		{
			get; private set;
		}
		public ProgressionPowerLevelRequirement PowerLevelRequirement
		{
			get; set;
		}
		public ProgressionUnlockableGameData RequiresAbility
		{
			get; private set;
		}
		public Guid RequiresAbilityID
		{
			get; private set;
		}
		
		public ConditionalExpression Conditional
		{
			get; private set;
		}
		public ConditionalExpression VisibilityConditional
		{
			get; private set;
		}

		public bool IsMutuallyExclusiveUpgrade
		{
			get; private set;
		}
		#endregion
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			RequiresAbility = gameDataManager.GetGameDataObject(RequiresAbilityID) as ProgressionUnlockableGameData;
			if(RequiresAbility==null)
			{
				RequiresAbility = ProgressionUnlockableGameData.Empty;
			}
			// Needs PowerLevelRequirement to be non-null; InitEmptyComponent sets it, and Parse
			// sets it again whenever the key is present.
			PowerLevelRequirement.UpdateReferences(gameDataManager);
		}
		protected override void InitEmptyComponent()
		{
			RequiresAbility = ProgressionUnlockableGameData.Empty;
			PowerLevelRequirement = new ProgressionPowerLevelRequirement();
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("MinimumCharacterLevel"))
					{
						MinimumCharacterLevel=(int)jsonReader.ReadAsInt32();
					}
					else if(propertyName.Equals("PowerLevelRequirement"))
					{
						// A fresh instance is made for each occurrence, so if the key repeats,
						// only the last nested object is kept.
						PowerLevelRequirement = new ProgressionPowerLevelRequirement();
						GameDataStructure.Parse(jsonReader, PowerLevelRequirement);
					}
					else if(propertyName.Equals("RequiresAbilityID"))
					{
						RequiresAbilityID=new Guid(jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("Conditional"))
					{
						this.Conditional = GameDataObject.ParseConditional(jsonReader);
					}
					else if(propertyName.Equals("VisibilityConditional"))
					{
						this.VisibilityConditional = GameDataObject.ParseConditional(jsonReader);
					}
					else if(propertyName.Equals("IsMutuallyExclusiveUpgrade"))
					{
						// bool.Parse accepts only "true" or "false", ignoring case and surrounding
						// white space, and throws on anything else.
						IsMutuallyExclusiveUpgrade = bool.Parse(jsonReader.ReadAsString());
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
