using System;

namespace Game.GameData
{
	public class SkillManagerGameData : Onyx.GameDataObject
	{
		#region Private Data
		public const System.String DataTypeID = "192e8d3f-d081-421f-adb4-d9d6f804948a";
		public const System.String BundleName = "global";

		private static SkillManagerGameData s_empty;
		private static SkillManagerGameData s_instance;
		#endregion

		#region Public Properties
		public static SkillManagerGameData Empty
		{
			get
			{
				if (!SkillManagerGameData.s_empty)
				{
					SkillManagerGameData.s_empty = new SkillManagerGameData();
					SkillManagerGameData.s_empty.InitEmptyGameDataObject();
				}
				return SkillManagerGameData.s_empty;
			}
		}

		public static SkillManagerGameData Instance
		{
			get
			{
				if (!SkillManagerGameData.s_instance)
				{
					SkillManagerGameData.s_instance = ResourceManager.GetFirstGameDataObject<SkillManagerGameData>();
				}
				return SkillManagerGameData.s_instance;
			}
		}

		public SkillManagerComponent SkillManagerComponent
		{
			get;
			private set;
		}

		///<summary>
		///Skill used to determine if a Player or NPC is hidden.
		///</summary>
		public SkillGameData StealthSkill
		{
			get
			{
				return this.SkillManagerComponent.StealthSkill;
			}
		}
		public System.Guid StealthSkillID
		{
			get
			{
				return this.SkillManagerComponent.StealthSkillID;
			}
		}

		///<summary>
		///Skill used whenever Game attempts to run, climb or swim.
		///</summary>
		public SkillGameData AthleticsSkill
		{
			get
			{
				return this.SkillManagerComponent.AthleticsSkill;
			}
		}
		public System.Guid AthleticsSkillID
		{
			get
			{
				return this.SkillManagerComponent.AthleticsSkillID;
			}
		}

		///<summary>
		///Skill used when Game disarms traps.
		///</summary>
		public SkillGameData MechanicsSkill
		{
			get
			{
				return this.SkillManagerComponent.MechanicsSkill;
			}
		}
		public System.Guid MechanicsSkillID
		{
			get
			{
				return this.SkillManagerComponent.MechanicsSkillID;
			}
		}

		///<summary>
		///Skill used whenever Game attempts to track, spot ambushes or identify the seasons.
		///</summary>
		public SkillGameData SurvivalSkill
		{
			get
			{
				return this.SkillManagerComponent.SurvivalSkill;
			}
		}
		public System.Guid SurvivalSkillID
		{
			get
			{
				return this.SkillManagerComponent.SurvivalSkillID;
			}
		}

		///<summary>
		///Skill used whenever the player Decants a 'Spell' into an 'Alchemical Aspectum'.
		///</summary>
		public SkillGameData AlchemySkill
		{
			get
			{
				return this.SkillManagerComponent.AlchemySkill;
			}
		}
		public System.Guid AlchemySkillID
		{
			get
			{
				return this.SkillManagerComponent.AlchemySkillID;
			}
		}

		///<summary>
		///Skill used whenever the player Decants a 'Spell' into an 'Herbal Aspectum'.
		///</summary>
		public SkillGameData HerbalismSkill
		{
			get
			{
				return this.SkillManagerComponent.HerbalismSkill;
			}
		}
		public System.Guid HerbalismSkillID
		{
			get
			{
				return this.SkillManagerComponent.HerbalismSkillID;
			}
		}

		///<summary>
		///Skill used whenever the player Decants a 'Spell' into an 'Arcane Aspectum'.
		///</summary>
		public SkillGameData ArcanaSkill
		{
			get
			{
				return this.SkillManagerComponent.ArcanaSkill;
			}
		}
		public System.Guid ArcanaSkillID
		{
			get
			{
				return this.SkillManagerComponent.ArcanaSkillID;
			}
		}

		///<summary>
		///Skill used whenever the player attempts to pickpocket something.
		///</summary>
		public SkillGameData SleightOfHandSkill
		{
			get
			{
				return this.SkillManagerComponent.SleightOfHandSkill;
			}
		}
		public System.Guid SleightOfHandSkillID
		{
			get
			{
				return this.SkillManagerComponent.SleightOfHandSkillID;
			}
		}

		public SkillAssistThresholdComponent SkillAssistThresholdComponent
		{
			get;
			private set;
		}

		///<summary>
		///Threshold settings showing when a skill assist will be showing up in a skill check.
		///</summary>
		public SkillAssist[] AssistThresholds
		{
			get
			{
				return this.SkillAssistThresholdComponent.AssistThresholds;
			}
		}

		public SleightOfHandSettingsComponent SleightOfHandSettingsComponent
		{
			get;
			private set;
		}

		///<summary>
		///How much NPCs can see what you are doing when you have the sleight of hand skill that pick pockets
		///</summary>
		public System.Int32 VisionModifier
		{
			get
			{
				return this.SleightOfHandSettingsComponent.VisionModifier;
			}
		}

		///<summary>
		///Amount of the character's skill level is added to this number to create the DC when a
		///role is required to sneak up on NPCs and pick pocket them.
		///</summary>
		public System.Int32 DetectionModifier
		{
			get
			{
				return this.SleightOfHandSettingsComponent.DetectionModifier;
			}
		}

		///<summary>
		///Sleight of Hand Level Modifier array
		///Description: Distance and weight is calculated relative to the character's level. You get
		///harder for lower level characters (Penalty), and easier for higher level characters (Bonus).
		///</summary>
		public SleightOfHandLevelModifier[] LevelModifiers
		{
			get
			{
				return this.SleightOfHandSettingsComponent.LevelModifiers;
			}
		}

		///<summary>
		///Sleight of Hand Item Modifier
		///Description: Distance and weight is calculated relative to the weapon of the target you are stealing from.
		///including one or more of the en Item Type.
		///</summary>
		public SleightOfHandItemModifier[] ItemModifiers
		{
			get
			{
				return this.SleightOfHandSettingsComponent.ItemModifiers;
			}
		}

		public StealthSettingsComponent StealthSettingsComponent
		{
			get;
			private set;
		}

		///<summary>
		///Describes how much an NPC's suspicion metric should be increased for each unit of distance
		///between the NPC and the Player when the NPC hears the Player. A negative number will cause
		///the NPC to become suspicious when the player is far from the NPC and become not suspicious
		///when the player is close to the NPC. A positive value does the opposite. Zero will cause
		///any sound the player makes to have no effect on the NPC's suspicion.
		///</summary>
		public System.Int32 HearingSuspicionRate
		{
			get
			{
				return this.StealthSettingsComponent.HearingSuspicionRate;
			}
		}

		///<summary>
		///Describes how much an NPC's suspicion metric should be increased when the NPC sees the player.
		///</summary>
		public System.Int32 VisionSuspicionRate
		{
			get
			{
				return this.StealthSettingsComponent.VisionSuspicionRate;
			}
		}

		///<summary>
		///Used as a decimal multiplier between 0 and 1, 1 represents full hearing suspicion rate and 0 represents
		///having no effect for the NPC's suspicion metric. The input value from the author does not have to be between
		///0 and 1. A minus value will cause the NPC's hearing sensitivity to decrease when the player is moving, causing
		///the player to be able to move when it is less apparent in the presence of enemies. A positive value causes
		///the opposite. The input value from the author is expected to be a whole number, it is converted to represent
		///a percentage when used by the simulation.
		///</summary>
		public System.Single HearingMovementRatio
		{
			get
			{
				return this.StealthSettingsComponent.HearingMovementRatio;
			}
		}

		///<summary>
		///Describes the suspicion decay rate as the player is out of all enemy's sights.
		///</summary>
		public System.Single StealthDecayRate
		{
			get
			{
				return this.StealthSettingsComponent.StealthDecayRate;
			}
		}

		///<summary>
		///Describes how long the player must be completely out of all enemy's sight before the suspicion meter
		///begins to decay at the StealthDecayRate.
		///</summary>
		public System.Single StealthDecayDelay
		{
			get
			{
				return this.StealthSettingsComponent.StealthDecayDelay;
			}
		}

		///<summary>
		///Describes the multiplier to the max speed at which the player can run towards a hostile NPC without the
		///hostile NPC being able to spots the player.
		///</summary>
		public System.Single MaxSuspicionStealthAccelerationMultiplier
		{
			get
			{
				return this.StealthSettingsComponent.MaxSuspicionStealthAccelerationMultiplier;
			}
		}

		///<summary>
		///Describes the multiplier to the max speed at which the player can run away from a hostile NPC without the
		///hostile NPC being able to spots the player.
		///</summary>
		public System.Single MaxSuspicionStealthDecelerationMultiplier
		{
			get
			{
				return this.StealthSettingsComponent.MaxSuspicionStealthDecelerationMultiplier;
			}
		}

		///<summary>
		///Describes the multiplier to the distance threshold when considering the effects of gait on
		///making the player noisy.
		///</summary>
		public System.Single MinDistanceMultiplier
		{
			get
			{
				return this.StealthSettingsComponent.MinDistanceMultiplier;
			}
		}

		///<summary>
		///Describes the multiplier to the distance threshold when considering the effects of gait on making the player
		///silent.
		///</summary>
		public System.Single MaxDistanceMultiplier
		{
			get
			{
				return this.StealthSettingsComponent.MaxDistanceMultiplier;
			}
		}
		#endregion

		#region Public Methods
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			this.SkillManagerComponent = GetComponent(typeof(SkillManagerComponent)) as SkillManagerComponent;
			if (this.SkillManagerComponent == null)
				this.SkillManagerComponent = Game.GameData.SkillManagerComponent.Empty;
			this.SkillAssistThresholdComponent = GetComponent(typeof(SkillAssistThresholdComponent)) as SkillAssistThresholdComponent;
			if (this.SkillAssistThresholdComponent == null)
				this.SkillAssistThresholdComponent = Game.GameData.SkillAssistThresholdComponent.Empty;
			this.SleightOfHandSettingsComponent = GetComponent(typeof(SleightOfHandSettingsComponent)) as SleightOfHandSettingsComponent;
			if (this.SleightOfHandSettingsComponent == null)
				this.SleightOfHandSettingsComponent = Game.GameData.SleightOfHandSettingsComponent.Empty;
			this.StealthSettingsComponent = GetComponent(typeof(StealthSettingsComponent)) as StealthSettingsComponent;
			if (this.StealthSettingsComponent == null)
				this.StealthSettingsComponent = Game.GameData.StealthSettingsComponent.Empty;
		}
		#endregion
	}
}
