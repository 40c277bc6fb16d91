/*
 * Reads the settings of one AI behavior state from a JSON object: its type, its priority against
 * other states, whether the user can cancel it, its queueing rules, its combat behavior kind,
 * whether movement stops on entry, and which AI parameter set applies. Parse walks the tokens of
 * the component's object, turns string values into enums and bools, and returns at the closing
 * EndObject. Any property missing from the JSON keeps its C# default: false, null, or the enum
 * member with value 0.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using Onyx;
	using System;

	/// <summary>
	/// Is a data component that outlines various data, such as priority, of an AI Behavior State.
	/// </summary>
	/// <description>
	/// Type Definition Guidelines
	/// 
	/// Section 1: AI Types
	/// 		1 - Standard AI
	/// 		2 - Boss AI
	/// 		3 - Animal AI (includes Decorations, Rage Mode, Unique AIs, etc.)
	/// 		4 - Ally AI
	/// 
	/// Section 2: Behavior Types
	///			1 - Idle
	///			2 - Alert
	///			3 - Life Threatening
	///			4 - Chat (Dialog window, say in world, etc.)
	///			5 - Patrol
	///		   10 - Combat Move
	///		   11 - Combat Attack
	///		   12 - Combat Back Away
	///		   13 - Combat Wait
	///		  101 - Damage Response
	///		  102 - Melee Response
	///		  103 - Cower
	///		  104 - Consume Item
	///		  201 - Attack Intro
	///		  202 - Cast Intro
	///		  203 - Channel Intro
	///		  204 - Projectile Attack
	///		  205 - Attack Follow Through
	///		  206 - Beam
	///		  207 - Area Effect
	///		  208 - Leap
	///		  209 - Teleport
	///		  210 - Misc Missile
	///		  211 - Buff Projectile Spawner
	///		 1000 - Aggro Warning
	///		 1001 - Aggro
	///		 1002 - Cease Attack
	///		 1003 - GoHome / Evade
	///		 1004 - BeHome
	///		 1005 - TargetFaction
	///		 1006 - Taunt
	///		 1007 - Taunted
	///		 2000 - Summoning
	///		 2001 - LiveSummon
	///		 2002 - ScriptedAction
	///		 2003 - GoTo_Location
	///		 2004 - GfxPlayOnce
	///		 2005 - GfxLoop
	///		 2006 - GfxToggle
	///		 2007 - ConditionalGOToSubbehavior
	///		 2008 - GoTo_TransformPoint
	///		 2009 - PlayAnimOnTarget
	///		 2010 - PlayAnimOnSelf
	///		 2011 - GoToFaceCamera
	///		 2012 - PlayAudio2D
	///		 2013 - PlayAudio3D
	///		 2014 - StartEffectOnBone
	///		 2015 - StopEffectOnBone
	///		 2016 - Attach GameObject To Bone
	///		 2017 - GoTo_TransformPoint With Ground NavMesh
	///		 2018 - Show Alert Icon
	///		 2019 - Hide Alert Icon
	///		 2020 - Taunt Result
	///		 2021 - StartOnTauntTarget
	///		 2022 - Play From Track States
	///		 2023 - PlayerPrompt
	///		 2024 - Teleport To Random Position Around Target
	///		 2025 - Set Facing To Target
	///		 2026 - Log Message
	///		 2027 - Get Pushed Back
	///		 2028 - Projectile Spawner
	///		 3000 - Generic Invisibility
	///		 3001 - Generic Vulnerability
	///		 3002 - Generic Blur
	///		 3003 - Generic Combat Meditation
	///		 3004 - Prowess
	///		 3005 - Endurance
	///		 3006 - MainHand Critical Chance
	///		 3007 - MainHand Damage
	///		 3008 - MainHand Multi Attack
	///		 3009 - Anticipation
	///		 3010 - Origin Shields
	///		 3011 - Stat Mods
	///		 3012 - Self Stat Mods
	///		 3013 - Modify Enemy Attack
	///		 3014 - Health Bar
	///		 3015 - Change Shield Regen Cooldown
	///		 3016 - Modify Critical Hit Stats
	///		 3017 - Modify Incoming Critical Hit Chance
	///		 3018 - Modify Incoming Melee Damage
	///		 3019 - Enrage Target
	///		 3020 - Focused Assault
	///		 3021 - Weapon Switch
	///		 3022 - Change Ability
	///		 3023 - Focus
	///		 3024 - Dueling
	///		 3025 - Healing Over Time
	///		 3026 - Change Thrust Magnitude
	///		 3027 - Weapon Overheat
	///		 3028 - WeaponDeathEffects
	///		 3029 - Basic Self Heal
	///		 3030 - Low Health Bar Shake
	///		 3031 - ForceFacing
	///		 3032 - Add Simple VFX On Self
	///		 3033 - Speed Modifier
	///		 3034 - Movement Profile
	///		 3035 - RageBar
	///		 3036 - Rage Mode
	///		 3037 - Custom RageBar VFX Control
	///		 3038 - Add Invincibility Status
	///		 3039 - Helmet Toggle
	///		 3040 - Enemy Proximity
	///		 3041 - Walk to Target
	///		 3042 - Legendary
	///		 3043 - Light
	///		 3044 - WalkThrough
	///		 3045 - Incoming Damage Modifier
	///		 3046 - SwitchWeapon
	///		 3047 - Show Island By Tag
	///		 3048 - Another Action
	///		 3049 - Shield Reset
	///		 3050 - Resetting
	///</description>
	public class AIBehaviorDataComponent : GameDataComponent
	{
		private static AIBehaviorDataComponent s_empty;

		/// <summary>
		/// Created on first access and then handed to every caller; nothing is parsed into it, so
		/// its properties keep their default values.
		/// </summary>
		public static AIBehaviorDataComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AIBehaviorDataComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public string DebugName { get; private set; }
		public AIBehaviorType BehaviorType { get; private set; }

		/// <summary>
		/// Is the Priority of the state choose a decision between multiple states.
		/// </summary>
		public AIStatePriority Priority { get; private set; }

		/// <summary>
		/// Is used to determine if the state can be cancelled by the user.
		/// </summary>
		/// <value><c>true</c> if this instance can be cancelled by user; otherwise, <c>false</c>.</value>
		public bool CanBeCancelledByUser { get; private set; }

		/// <summary>
		/// Returns whether or not this behavior type allows behavior states of the same type to queue up.
		/// </summary>
		public bool AllowsQueueing { get; private set; }

		/// <summary>
		/// Returns whether or not a new behavior state can be slated for queueing if its priority is lower than the current behavior state.
		/// </summary>
		public bool CanBeQueuedIfLowerPriority { get; private set; }

		public CombatBehaviorType InCombatBehavior { get; private set; }

		public bool StopMovementOnEnter { get; private set; }
		
		public AIParamsType AIParamsType { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			// After a PropertyName token, the matching branch reads the value with a ReadAs call,
			// so the next pass of the loop starts at the following property.
			while (jsonReader.Read())
			{
				switch (jsonReader.TokenType)
				{
					case JsonToken.PropertyName:
						string propertyName = jsonReader.Value as string;

						if (propertyName.Equals("DebugName"))
						{
							// ReadAsString gives null for a JSON null, and that null is stored as
							// it is.
							DebugName = jsonReader.ReadAsString();
						}
						else if (propertyName.Equals("BehaviorType"))
						{
							// Enum.Parse throws when the string is null or names no member, which
							// ends parsing of this component. It also accepts a numeric string, so
							// "11" becomes the member with value 11, or an unnamed value if no
							// member has it.
							BehaviorType = (AIBehaviorType)Enum.Parse(typeof(AIBehaviorType), jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("Priority"))
						{
							// Parsed by name in the same way as BehaviorType.
							Priority = (AIStatePriority)Enum.Parse(typeof(AIStatePriority), jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("CanBeCancelledByUser"))
						{
							// bool.Parse accepts "true" or "false", ignoring case and surrounding
							// whitespace, and throws on anything else, including null.
							CanBeCancelledByUser = bool.Parse(jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("AllowsQueueing"))
						{
							AllowsQueueing = bool.Parse(jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("CanBeQueuedIfLowerPriority"))
						{
							CanBeQueuedIfLowerPriority = bool.Parse(jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("InCombatBehavior"))
						{
							InCombatBehavior = (CombatBehaviorType)Enum.Parse(typeof(CombatBehaviorType), jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("StopMovementOnEnter"))
						{
							StopMovementOnEnter = bool.Parse(jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("AIParamsType"))
						{
							// The property and its enum type share the name AIParamsType; inside
							// the cast and typeof, C# resolves the name to the type.
							AIParamsType = (AIParamsType)Enum.Parse(typeof(AIParamsType), jsonReader.ReadAsString());
						}
						break;
					case JsonToken.EndObject:
						// Returns at the first EndObject, which leaves the reader on this
						// component's closing token for the caller.
						return;
				}
			}
		}
	}
}
