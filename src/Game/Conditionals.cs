using UnityEngine;
using System;
using System.Collections.Generic;

using Onyx;


namespace Game
{
	/// <summary>
	/// Scripted conditional operators.
	/// </summary>
	public static partial class Conditionals
	{

		#region AI

		#region Basic

		#region Info

		/// <summary>
		/// Is Auto Attack Enabled?
		/// </summary>
		[ConditionalScript("Is Auto Attack Enabled", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsAutoAttackEnabled(Guid objectGuid)
		{
			// Get the object
			AIController character = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
			if (character != null)
			{
				AutoAttackSettings aasettings = character.GetAutoAttackSettings();
				return aasettings.AutoAttackType != GameData.AutoAttackType.Passive;
			}

			return false;
		}

		/// <summary>
		/// Is Immobile?
		/// </summary>
		[ConditionalScript("Is Immobile", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsImmobile(Guid objectGuid)
		{
			Mover mover = Scripts.GetComponentByGuid<Mover>(objectGuid);
			return mover.CannotMove;
		}

		/// <summary>
		/// Has Forced Action?
		/// </summary>
		[ConditionalScript("Has Forced Action", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		HasForcedAction(Guid objectGuid)
		{
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && preparingToActParams.ForcedAction != null)
			{
				return true;
			}
			return false;
		}

		#endregion Info

		#region Preparing To Act

		/// <summary>
		/// Is it time to reevaluate primary attack?
		/// </summary>
		[ConditionalScript("Is Time To Reevaluate Primary Attack", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsTimeToReevaluatePrimaryAttack(Guid objectGuid)
		{
			// Get the object
			AIController owner = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
			if (owner != null)
			{
				GameData.WeaponPreferenceType weaponPref = owner.WeaponPreference;

				 // A character that always uses its primary attack
				if (weaponPref == GameData.WeaponPreferenceType.UsePrimary)
				{
					return false;
				}

				// Evaluate if the character currently prefers melee
				else if (weaponPref == GameData.WeaponPreferenceType.PrefersMelee )
				{
					// Don't change weapon if not time or the current attack is not ranged
					AttackRanged attack = owner.GetPrimaryAttack() as AttackRanged;
					if (attack != null &&
						owner.IsTimeToReevaluatePrimaryAttack)
					{
						// it is definitely time to re-evaluate
						return true;
					}
				}

				// Evaluate if the character currently prefers ranged
				else if (weaponPref == GameData.WeaponPreferenceType.PrefersRanged)
				{
					// don't change weapon if not time
					if (owner.IsTimeToReevaluatePrimaryAttack)
					{
						// it is definitely time to re-evaluate
						return true;
					}
				}
				else if (weaponPref == GameData.WeaponPreferenceType.PrefersRangedIfWeaponLoaded)
				{
					// don't change weapon if not time or the firearm is not loaded
					AttackBase attackBase;
					owner.Equipment.CurrentItems.GetFirstRangedWeaponSetIndex(out attackBase);
					AttackFirearm attack = attackBase as AttackFirearm;
					if (attack != null)
					{
						// if the firearm requires reload, we don't want to re-evaluate
						if (!attack.RequiresReload &&
							owner.IsTimeToReevaluatePrimaryAttack)
						{
							// it is definitely time to re-evaluate
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Is it time to give up on this search action?
		/// </summary>
		[ConditionalScript("Is Time To Give Up On Search", "Conditionals\\AI\\PreparingToAct")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsTimeToGiveUpOnSearch(Guid objectGuid)
		{
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && preparingToActParams.IsTimeToGiveUpOnSearch)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Is it time to reevaluate action?
		/// </summary>
		[ConditionalScript("Is Time To Reevaluate Action", "Conditionals\\AI\\PreparingToAct")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsTimeToReevaluateAction(Guid objectGuid)
		{
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && preparingToActParams.IsTimeToReevaluateAction)
			{
				return true;
			}
			return false;
		}

		[ConditionalScript("Is Current Action Valid", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsCurrentActionValid(Guid objectGuid)
		{
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && 
				preparingToActParams.CurrentAction != null &&
				preparingToActParams.CurrentAction.IsValid())
			{
				return true;
			}
			return false;
		}

		[ConditionalScript("Is Current Action Null", "Conditionals\\AI\\PreparingToAct")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsCurrentActionNull(Guid objectGuid)
		{
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams == null ||
				preparingToActParams.CurrentAction == null)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Is the target object still qualified for this action to be able to reevaluate the target?
		/// </summary>
		[ConditionalScript("Is Current Action Targeting Conditions Met", "Conditionals\\AI\\PreparingToAct")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsCurrentActionTargetingConditionsMet(Guid objectGuid)
		{
			// Get the object
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && Game.AI.AIActionSelection.IsActionTargetingConditionsMet(preparingToActParams.Owner, preparingToActParams.CurrentAction))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Does PreparingToAct think we are ready to run after our target?
		/// </summary>
		[ConditionalScript("Is Allowed To Move To Target", "Conditionals\\AI\\PreparingToAct")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsAllowedToMoveToTarget(Guid objectGuid)
		{
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && preparingToActParams.CurrentAction != null)
			{
				// Get the target
				AIController target = ComponentUtils.GetComponent<AIController>(preparingToActParams.GetTargetObject());

				// Check whether I am currently engaging the target and the target is moving
				if (preparingToActParams.Owner.IsEngaging(target) && target.Mover.IsMoving)
				{
					return false;
				}

				// Get the allowed movement type
				GameData.AllowedMovementToTargetType moveType = preparingToActParams.CurrentAction.AllowedMovementType;

				// Check if the action can move the owner to the target
				// We will allow our action to break engagement, if this action is desired.
				if (moveType == GameData.AllowedMovementToTargetType.BreakEngagement) // break engagement
				{
					return true;
				}
				// Check if the current action will not allow the owner to move
				else if (moveType == GameData.AllowedMovementToTargetType.WillNotMove) // not allow move
				{
					return false;
				}
				// Check if the owner wants to move use as desired range if not engaged or any if we are allowed to break engage
				else if (moveType == GameData.AllowedMovementToTargetType.MoveWithinRange) // can move to
				{
					// Ignore engagement if we are already engaged and trying to preserve it
					return !preparingToActParams.Owner.IsEngaged() || preparingToActParams.Owner.IsEngagedBy(target);
				}
			}

			return true;
		}

		/// <summary>
		/// Is the forced action valid?
		/// </summary>
		[ConditionalScript("Is Forced Action Valid", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsForcedActionValid(Guid objectGuid)
		{
			// Get the object
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null &&
				preparingToActParams.ForcedAction != null &&
				preparingToActParams.ForcedAction.IsValid())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Check forced target?
		/// </summary>
		[ConditionalScript("Is Forced Action Targeting Hostile", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsForcedActionTargetingHostile(Guid objectGuid)
		{
			// Get the object
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && preparingToActParams.ForcedAction != null)
			{
				GameObject target = preparingToActParams.ForcedAction.GetTarget();
				if (target != null)
				{
					Faction owner = Scripts.TryGetComponentByGuid<Faction>(objectGuid);
					if (owner != null)
					{
						return owner.IsHostile(target);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Should this preparing attack continue attacking after the forced target object is gone?
		/// </summary>
		[ConditionalScript("Should Continue Attack On Forced Hostile Target", "Conditionals\\AI\\PreparingToAct")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		ShouldContinueAttackOnForcedHostileTarget(Guid objectGuid)
		{
			// Get the object
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && preparingToActParams.ShouldContinueAttackOnForcedHostileTarget)
			{
				return true;
			}
			return false;
		}
		#endregion Preparing To Act

		#region Active

		/// <summary>
		/// Is Current Action ready?
		/// </summary>
		[ConditionalScript("Is Current Action Ready", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsCurrentActionReady(Guid objectGuid)
		{
			// Get the object
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && preparingToActParams.CurrentAction != null &&
				preparingToActParams.CurrentAction.IsReady())
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Is Current Action a specific type?
		/// </summary>
		[ConditionalScript("Is Current Action Type", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1(
			"Action Type",
			"Check if the current action is this type.",
			AI.Action.ActionType.Attack)]
		public static bool
		IsCurrentActionType(Guid objectGuid, AI.Action.ActionType actionType)
		{
			// Get the object
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && preparingToActParams.CurrentAction != null &&
				preparingToActParams.CurrentAction.GetActionType() == actionType)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Is the character finished with the action
		/// </summary>
		[ConditionalScript("Is Current Action Finished", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsCurrentActionFinished(Guid objectGuid)
		{
			// Get the object
			Onyx.AIParams baseaiParams = Scripts.GetCurrentAIParams(objectGuid);
			Game.AI.PreparingToActParams preparingToActParams = baseaiParams as Game.AI.PreparingToActParams;
			Game.AI.ActionParams actionParams = baseaiParams as Game.AI.ActionParams;
			if (preparingToActParams != null)
			{
				if (preparingToActParams.CurrentAction != null &&
					preparingToActParams.CurrentAction.IsActionFinished)
				{
					return true;
				}
			}
			else if (actionParams == null)
				return true;
			else if (actionParams.CurrentAction != null &&
				actionParams.CurrentAction.IsActionFinished)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Is the action in the middle of execution?
		/// </summary>
		[ConditionalScript("Is Current Action Mid Cast", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsCurrentActionMidCast(Guid objectGuid)
		{
			// Get the object
			Game.AI.ActionParams actionParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.ActionParams;
			if (actionParams != null && actionParams.CurrentAction != null &&
				actionParams.CurrentAction.IsMidAction)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Is the character casting the ability with their primary attack
		/// </summary>
		[ConditionalScript("Is Casting With Primary Attack", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsCastingWithPrimaryAttack(Guid objectGuid)
		{
			// Get the object
			Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
			if (preparingToActParams != null && preparingToActParams.CurrentAction != null)
			{
				AI.Action action = preparingToActParams.CurrentAction;
				if (action.GetActionType() == Game.AI.Action.ActionType.Cast)
				{
					Game.AI.CastAction castAction = (Game.AI.CastAction)action;
					return castAction.IsCastingWithPrimaryAttack();
				}
			}
			return false;
		}

		/// <summary>
		/// Is Reload Required?
		/// </summary>
		[ConditionalScript("Is Reload Required", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsReloadRequired(Guid objectGuid)
		{
			// Get the object
			AIController owner = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
			if (owner != null)
			{
				// Get the attack
				AttackFirearm attackFirearm = owner.GetDesiredFirearmAttack();
				if (attackFirearm != null)
				{
					return attackFirearm.RequiresReload;
				}
			}

			return false;
		}

		/// <summary>
		/// Is I within range?
		/// </summary>
		[ConditionalScript("Is Within Range and LOS", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsWithInRangeAndLOS(Guid objectGuid)
		{
			// Get the character
			AIController owner = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
			if ( owner != null && owner.BehaviorStack.CurrentBehavior != null )
			{
				Onyx.AIParams aiparams = owner.BehaviorStack.CurrentBehavior.AIParams;
				if ( aiparams != null )
				{
					Vector3 center = aiparams.GetPosition();
					float radiusSqr = aiparams.GetRadius();
					radiusSqr = radiusSqr * radiusSqr; // optimize out sqrt
					if (Onyx.Math.Distance2DSquared(center, owner.transform.position) <= radiusSqr )
					{
						if ( aiparams.RequiresLOS )
						{
							if(GameUtilities.LineofSight(owner.transform.position, center))
							{
								return true;
							}
						}
						else
							return true;
					}
				}
			}

			return false;
		}
		#endregion Active
		#endregion Basic

		#region Behaviors
		/// <summary>
		/// Is this character in combat?
		/// </summary>
		[ConditionalScript("Is Character In Combat", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsCharacterInCombat(Guid objectGuid)
		{
			// Get the character
			AIController owner = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
			if (owner != null )
			{
				return owner.IsInCombat;
			}
			return false;
		}

		/// <summary>
		/// Is this character being kited?
		/// </summary>
		[ConditionalScript("Is Being Kited", "Conditionals\\AI\\PreparingToAct")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsBeingKited(Guid objectGuid)
		{
			// Get the character
			AIController owner = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
			if (owner != null)
			{
				return owner.IsBeingKited();
			}
			return false;
		}

		/// <summary>
		/// Does this character belong to the player party?
		/// </summary>
        [ConditionalScript("Is Party Member", "Conditionals\\AI\\PreparingToAct")]
        [ScriptParam0(
            "Character",
            "Character to check.",
            "7d150000-0000-0000-0000-000000000000",
            Scripts.BrowserType.ObjectGuid)]
        public static bool
        IsPartyMember(Guid objectGuid)
        {
            // Get the character
            AIController owner = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (owner != null)
            {
                return (owner.PartyMember != null);
            }
            return false;
        }

        /// <summary>
        /// Is this character a controllable member of the player party?
        /// </summary>
        [ConditionalScript("Is Controllable Party Member", "Conditionals\\AI\\PreparingToAct")]
        [ScriptParam0(
            "Character",
            "Character to check.",
            "7d150000-0000-0000-0000-000000000000",
            Scripts.BrowserType.ObjectGuid)]
        public static bool
        IsControllablePartyMember(Guid objectGuid)
        {
            // Get the character
            AIController owner = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (owner != null)
            {
                return (owner.PartyMember != null) && owner.PartyMember.IsControllable;
            }
            return false;
        }

		/// <summary>
		/// Is this character responding to a shout?
		/// </summary>
		[ConditionalScript("Is Responding To Shout", "Conditionals\\AI\\PreparingToAct")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsRespondingToShout(Guid objectGuid)
		{
            Game.AI.PreparingToActParams preparingToActParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.PreparingToActParams;
            if (preparingToActParams != null && preparingToActParams.RequestHelpOrigin != null)
            {
                return true;
            }
			return false;
		}

		/// <summary>
		/// Does the character's schedule have a destination object to interact with?
		/// </summary>
		[ConditionalScript("Has Valid Interaction Object", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		HasValidInteractionObject(Guid objectGuid)
		{
			AIController character = Scripts.TryGetComponentByGuid<AIController>(objectGuid);

			if (character != null &&
				character.AISchedule.DesiredDestinationObjectGuid != Guid.Empty)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Check if the schedule's destination is the interaction object of the given time slice
		/// </summary>
		[ConditionalScript("Is Schedule Interacting With Time Slice Object", "Conditionals\\AI")]
		[ScriptParam0(
			"Object",
			"Object to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1(
			"Time Slice Index",
			"Index of the AI schedule time slice to compare.",
			0)]
		public static bool
		IsScheduleInteractingWithTimeSliceObject(Guid objectGuid, int timeSliceIndex)
		{
			AIController character = Scripts.TryGetComponentByGuid<AIController>(objectGuid);

			if (character != null &&
				character.ScriptedBehavior == GameData.ScriptedBehaviorType.None &&
				character.AISchedule.DesiredDestinationObjectGuid != Guid.Empty &&
				character.AISchedule.DesiredDestinationObjectGuid == character.ScheduleInteractionObjects.InteractionObjects[timeSliceIndex].InteractionObjectGuid)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Check if the character has a queued action behavior
		/// </summary>
		[ConditionalScript("Has Queued Action", "Conditionals\\AI")]
		[ScriptParam0(
			"Object",
			"Object to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		HasQueuedAction(Guid objectGuid)
		{
			AIController character = Scripts.TryGetComponentByGuid<AIController>(objectGuid);

			if (character != null)
			{
				AIBehavior behavior = character.GetBehavior( GameData.AIBehaviorType.QueuedAction );
				if( behavior != null )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Am I too far from this character?
		/// </summary>
		[ConditionalScript("Is Far From Follow Object", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1(
			"Distance Squared",
			"Check if follow object is further than specified distance.",
			36 )]
		public static bool
		IsFarFromFollowObject(Guid objectGuid, float distanceSquared)
		{
			// Get the character
			AIController character = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
			if (character != null)
			{
				GameObject followObject = character.GetFollowObject();
				if (followObject != null)
				{
					Vector3 direction = followObject.transform.position - character.transform.position;
					return (direction.sqrMagnitude > distanceSquared);
				}
			}
			return false;
		}

		#endregion Behaviors

		#region Timer
		/// <summary>
		/// Is it currently the specified time to do this?
		/// </summary>
		[ConditionalScript("Is Time To", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsTimeTo(Guid objectGuid)
		{
			// Get the object
			Game.AI.TimerParams timerParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.TimerParams;
			if (timerParams != null &&
				timerParams.IsTime())
			{
				return true;
			}
			return false;
		}
		#endregion Timer

		#region Use Objects

		/// <summary>
		/// Am I in range to use the usable?
		/// </summary>
		[ConditionalScript("Is In Range To Use", "Conditionals\\AI\\UseObject")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsInRangeToUse(Guid objectGuid)
		{
			AIController character = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
			Game.AI.UseObjectParams behaviorParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.UseObjectParams;
			if (character != null &&
				behaviorParams != null )
			{
				float magnitude = Onyx.Math.Distance2DSquared(character.transform.position, behaviorParams.GetPosition());
				return ( magnitude < behaviorParams.UsableRadius * behaviorParams.UsableRadius );
			}
			return false;
		}

		/// <summary>
		/// Has the NPC been trying to get into range?
		/// </summary>
		[ConditionalScript("Is Attempt Count", "Conditionals\\AI\\UseObject")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1(
			"Operator",
			"Comparison operator.",
			GameData.Operator.GreaterThan)]
		[ScriptParam2(
			"Attempt Count",
			"Attempt count to compare to.",
			1)]
		public static bool
		IsAttemptCount(Guid objectGuid, GameData.Operator comparisonOperator, int attemptCount)
		{
			Game.AI.UseObjectParams behaviorParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.UseObjectParams;
			if (behaviorParams != null)
			{
				return CompareInt(behaviorParams.AttemptsToGetInRange, attemptCount, comparisonOperator);
			}
			return false;
		}

		/// <summary>
		/// Am I allowed to use the usable?
		/// </summary>
		[ConditionalScript("Is Allowed To Use", "Conditionals\\AI\\UseObject")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsAllowedToUse(Guid objectGuid)
		{
			AIController character = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
			Game.AI.UseObjectParams behaviorParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.UseObjectParams;
			if ( character != null &&
				behaviorParams != null )
			{
				// Make sure we are in turn
				if (TacticalModeManager.IsInTacticalCombat(character) &&
					 SingletonBehavior<TacticalModeManager>.Instance.WhoseTurn != character )
				{
					return false;
				}

				// Get the usable
				Usable usable = behaviorParams.Usable;
				if (usable == null || !usable.IsUsable)
				{
					SingletonBehavior<ChatterManager>.Instance.StartSoundSetChatter(
						GameData.ChatterEventType.CannotDo, character.gameObject, false);
					return false;
				}
				Door door = usable as Door;
				if (door != null)
				{
					if (door.CurrentState == GameData.OCLState.Open &&
						door.IsAnyMoverIntersectingNavMeshObstacle())
					{
						SingletonBehavior<ChatterManager>.Instance.StartSoundSetChatter(
							GameData.ChatterEventType.CannotDo, character.gameObject, false);
						return false;
					}
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Preparing to act want to know if it is told how to get prerequisite or how to order prerequisite to be
		/// performed first.
		/// </summary>
		[ConditionalScript("Requires Prerequisite Action", "Conditionals\\AI\\UseObject")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		RequiresPrerequisiteAction(Guid objectGuid)
		{
			Game.AI.UseObjectParams behaviorParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.UseObjectParams;
			if (behaviorParams != null)
			{
				return behaviorParams.RequiresPrerequisiteAction;
			}
			return false;
		}

		/// <summary>
		/// Prerequisite action has returned and already asked the player to decide if player wants it to do prerequisite.
		/// </summary>
		[ConditionalScript("Has User Decided Prerequisite Action", "Conditionals\\AI\\UseObject")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		HasUserDecidedPrerequisiteAction(Guid objectGuid)
		{
			Game.AI.UseObjectParams behaviorParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.UseObjectParams;
			if (behaviorParams != null)
			{
				return behaviorParams.HasUserDecidedPrerequisiteAction;
			}
			return false;
		}

		/// <summary>
		/// Is the prerequisite action funnel return to find out if player wants it to do prerequisite?
		/// </summary>
		[ConditionalScript("Returned Prerequisite Action Decision", "Conditionals\\AI\\UseObject")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		ReturnedPrerequisiteActionDecision(Guid objectGuid)
		{
			Game.AI.UseObjectParams behaviorParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.UseObjectParams;
			if (behaviorParams != null)
			{
				return behaviorParams.ReturnedPrerequisiteActionDecision;
			}
			return false;
		}
		#endregion Use Objects

		#region Consume Potion

		/// <summary>
		/// Is the potion triggered for the consume potion action
		/// </summary>
		[ConditionalScript("Is Potion Triggered", "Conditionals\\AI\\ConsumePotion")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsPotionTriggered(Guid objectGuid)
		{
			Game.AI.ActionParams actionParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.ActionParams;
			if (actionParams != null)
			{
				Game.AI.ConsumeItemAction consumeItemAction = actionParams.CurrentAction as Game.AI.ConsumeItemAction;
				if (consumeItemAction != null)
				{
					return consumeItemAction.IsAbilityTriggered;
				}
			}
			return false;
		}
		#endregion Consume Potion

		#region Flee

		/// <summary>
		/// Is this character fleeing to guard?
		/// </summary>
		[ConditionalScript("Is Fleeing To Guard", "Conditionals\\AI\\Flee")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsFleeingToGuard(Guid objectGuid)
		{
			// Get the object
			Game.AI.FleeParams fleeParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.FleeParams;
			if (fleeParams != null)
			{
				Faction guard = fleeParams.Guard;
				return guard != null;
			}
			return false;
		}

		#endregion Flee

		#region Grabbed

		/// <summary>
		/// Have we been interrupted in the middle of being grappled
		/// </summary>
		[ConditionalScript("Is Grapple Interrupted", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsGrappleInterrupted(Guid objectGuid)
		{
			// Get the object
			Game.AI.GrabbedParams grabbedParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.GrabbedParams;
			if (grabbedParams != null && grabbedParams.Interrupted)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Was the action that just finished a miss
		/// </summary>
		[ConditionalScript("Is Grapple Missed", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsGrappleMissed(Guid objectGuid)
		{
			// Get the object
			Game.AI.ActionParams actionParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.ActionParams;
			if (actionParams != null && actionParams.IsMiss)
			{
				return true;
			}
			return false;
		}

		#endregion Grabbed

		#region Cast

		/// <summary>
		/// Are we casting a full attack
		/// </summary>
		[ConditionalScript("Is Full Attack", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsFullAttack(Guid objectGuid)
		{
			// Get the object
			Game.AI.ActionParams actionParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.ActionParams;
			if (actionParams != null)
			{
				Game.AI.Action action = actionParams.CurrentAction;
				if (action != null && action.SecondaryAttack != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Is the cast done without a melee attack animation
		/// </summary>
		[ConditionalScript("Is Instant Cast", "Conditionals\\AI")]
		[ScriptParam0(
			"Character",
			"Character to check.",
			"7d150000-0000-0000-0000-000000000000",
			Scripts.BrowserType.ObjectGuid)]
		public static bool
		IsInstantCast(Guid objectGuid)
		{
			// Get the object
			Game.AI.ActionParams actionParams = Scripts.GetCurrentAIParams(objectGuid) as Game.AI.ActionParams;
			if (actionParams != null)
			{
				Game.AI.CastAction castAction = actionParams.CurrentAction as Game.AI.CastAction;
				if (castAction != null)
				{
					// if it does not have a primary attack we can assume we are doing no melee combat stuff
					return castAction.Attack == null || Onyx.DataObject.IsNullOrEmpty(castAction.Attack.AttackData.AttackVariation);
				}
			}
			return false;
		}

		#endregion Cast

		#endregion AI

		#region Player

		private static string[] s_CommandLineArgs;

		public static List<string> s_TestCommandLineArgs = new List<string>(); // used for testing purposes

		#endregion Player

		#region Inhibitors

        #region Cast Ability

        /// <summary>
        /// Check if target is valid
        /// </summary>
        private static System.Predicate<Faction> s_hasTargetPredicate;
        private static GameObject s_hasTargetTarget;

        #region New Field

        private static System.Predicate<Faction> s_hasCastingDurationAtLeastPredicate;
        private static GameData.Operator s_hasCastingDurationAtLeastOperator;
        private static float s_hasCastingDurationAtLeastTime;

        #endregion New Field

        #region New Field

        private static System.Predicate<Faction> s_isAllyCastingAbilityPredicate;
        private static Game.GameData.GenericAbilityGameData s_isAllyCastingAbilityAbility;

        #endregion

        #endregion Cast Ability

        #endregion Inhibitors

        #region HUD Progression Meter Panel

        public static CharacterStats.CoreData ProgressionTableThis;
        #endregion

        #region Scripted Ability

        private static List<StatusEffectInstance> s_statusEffectInstances = new List<StatusEffectInstance>();
        private static List<GenericAbility> s_abilityList = new List<GenericAbility>();

        #endregion Scripted Ability
    }
}
