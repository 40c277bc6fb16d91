using System.Collections.Generic;
using Game.GameData;
using Onyx;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.AI;
using OEIFormats.Tools;
using UnityEngine;

namespace Game.AI {

	/// <summary>
	/// This class is responsible for selecting AI actions from the AI decision trees.
	/// </summary>
	public static class AIActionSelection {

		/// <summary>
		/// Initializes potential target caches.
		/// </summary>
		public static void Init() {
			for (int targetType = 0; targetType < s_potentialTargetCache.Length; ++targetType) {
				s_potentialTargetCache[targetType] = new TargetCache();
				for (int deathState = 0; deathState < s_potentialDeathStateTargetCache.GetLength(1); ++deathState) {
					s_potentialDeathStateTargetCache[targetType, deathState] = new TargetCache();
				}
			}
		}

		/// <summary>
		/// Clears all cached potential targets for the current selection.
		/// </summary>
		private static void ClearCache() {
			s_allPotentialTargets.Clear();
			s_isDebugCall = false;
			s_self = null;
			s_selfParams = null;
			s_actionAbilityInstance = null;
			for (int targetType = 0; targetType < s_potentialTargetCache.Length; ++targetType) {
				s_potentialTargetCache[targetType].Clear();
				for (int deathState = 0; deathState < s_potentialDeathStateTargetCache.GetLength(1); ++deathState) {
					s_potentialDeathStateTargetCache[targetType, deathState].Clear();
				}
			}
		}

		/// <summary>
		/// Selects an action based on the given AI controller's decision trees.
		/// </summary>
		/// <param name="aiController">The controller to select an action for.</param>
		/// <returns></returns>
		public static Action SelectAction(AIController aiController, bool reevaluatePrimaryAttack, bool isDebugCall) {
			if (aiController == null) {
				return null;
			}
			InitializeAllPotentialTargets(aiController, isDebugCall);
			aiController.HasRealEnemyNearby = false; // Used for the Go Berserk glyph to detect if there are real (mostly human) enemies nearby.
			foreach (Faction enemy in s_allPotentialTargets) {
				if (enemy.gameObject != aiController.gameObject && (enemy.Health == null || enemy.Health.IsDeadOrUnconscious == false) &&
					 (TeamManager.Instance.GetRelationship(enemy.RealTeam, aiController.Faction.RealTeam) == Relationship.Hostile)) {
					aiController.HasRealEnemyNearby = true;
				}
			}
			if (reevaluatePrimaryAttack) {
				return SelectDefaultAction(true);
			}

			s_decisionTreeActions.Clear();
			try {
				for (int i = 0; i < aiController.DecisionTrees.Count; ++i) {
					Onyx.AIDecisionTreeData decisionTree = aiController.DecisionTrees[i];
					Onyx.AIDecisionTreeData.s_CurrentDecisionTreeProcessing = decisionTree;
					AIConditionalNode aiConditionalNode = decisionTree.GetNodeByID(0) as AIConditionalNode;
					if (aiConditionalNode == null) {
						continue;
					}
					Action action = AIActionSelection.SelectAction(decisionTree, aiConditionalNode);
					if (action != null) {
						s_decisionTreeActions.Add(action);
					}
				}
			}
			finally {
				Onyx.AIDecisionTreeData.s_CurrentDecisionTreeProcessing = null;
			}

			if (s_decisionTreeActions.Count == 0) {
				// If none of our decision trees returned a valid action, then we will use our default action as a fail-safe.
				return AIActionSelection.SelectDefaultAction(false);
			}
			Action newAction = AIActionSelection.SelectActionBasedOnTreeBlending(aiController, s_decisionTreeActions, aiController.GetDecisionTreeSelectionType());
			s_decisionTreeActions.Clear();
			aiController.LastDecisionTreeToRunAction = newAction.DecisionTreeID;
			return newAction;
		}

		/// <summary>
		/// Applies the decision tree blending type to the list of actions, providing a single chosen action among the list.
		/// </summary>
		/// <param name="bestActionFromEachTree">The list of actions, presumably from each tree, that is acceptable to be blended</param>
		/// <param name="treeBlendType">The blending type by which tree to select the action from</param>
		/// <returns></returns>
		public static Action SelectActionBasedOnTreeBlending(AIController aiController, List<Action> bestActionFromEachTree, AIDecisionTreeSelectionType treeBlendType) {
			try {
				if (bestActionFromEachTree.Count == 1) {
					//  Shortcut
					return bestActionFromEachTree[0];
				}

				switch (treeBlendType) {
					case AIDecisionTreeSelectionType.PriorityOrder:
						s_filteredDecisionTreeActions.Add(bestActionFromEachTree[0]);
						break;
					case AIDecisionTreeSelectionType.RandomOrder:
						s_filteredDecisionTreeActions.AddRange(bestActionFromEachTree);
						break;
					case AIDecisionTreeSelectionType.HighestPowerLevel:
						bool hasDefaultAction = false;
						for (int t = 0; t < bestActionFromEachTree.Count; t++) {
							if (s_filteredDecisionTreeActions.Count == 0) {
								s_filteredDecisionTreeActions.Add(bestActionFromEachTree[t]);
								hasDefaultAction = s_filteredDecisionTreeActions[0].Ability == null;

							} else if (bestActionFromEachTree[t].Ability != null && !hasDefaultAction) {
								if (s_filteredDecisionTreeActions[0].Ability.AbilityLevel < bestActionFromEachTree[t].Ability.AbilityLevel) {
									s_filteredDecisionTreeActions.Clear();
									s_filteredDecisionTreeActions.Add(bestActionFromEachTree[t]);
								} else if (s_filteredDecisionTreeActions[0].Ability.AbilityLevel == bestActionFromEachTree[t].Ability.AbilityLevel) {
									s_filteredDecisionTreeActions.Add(bestActionFromEachTree[t]);
								}
							} else if (bestActionFromEachTree[t].Ability == null) {
								// Default actions cant coexist with non default actions.
								if (!hasDefaultAction) {
									s_filteredDecisionTreeActions.Clear();
								}
								s_filteredDecisionTreeActions.Add(bestActionFromEachTree[t]);
								hasDefaultAction = true;
							}
						}
						break;
					case AIDecisionTreeSelectionType.RoundRobin:
						for (int i = 0; i < bestActionFromEachTree.Count; i++) {
							if (bestActionFromEachTree[i].DecisionTreeID != aiController.LastDecisionTreeToRunAction) {
								s_filteredDecisionTreeActions.Add(bestActionFromEachTree[i]);
							}
						}
						if (s_filteredDecisionTreeActions.Count == 0) {
							s_filteredDecisionTreeActions.Add(bestActionFromEachTree[0]);
						}
						break;
				}

				Action outAction = s_filteredDecisionTreeActions[UnityEngine.Random.Range(0, s_filteredDecisionTreeActions.Count)];
				return outAction;
			} finally {
				s_filteredDecisionTreeActions.Clear();
			}
		}

		/// <summary>
		/// Returns whether or not the action's targeting criteria is still met.
		/// </summary>
		/// <param name="action"></param>
		/// <returns></returns>
		public static bool IsActionTargetingConditionsMet(AIController aiController, Action action) {
			if (aiController == null || action == null) {
				return false;
			}
			Onyx.AIDecisionTreeData decisionTree = aiController.GetDecisionTreeByID(action.DecisionTreeID);
			if (decisionTree == null) {
				return true;
			}
			Onyx.AIActionData actionNode = decisionTree.GetNodeByID(action.NodeID) as Onyx.AIActionData;
			if (actionNode == null) {
				return true;
			}
			AIActionComponent actionComponent = actionNode.Component as AIActionComponent;
			GameObject target = action.GetTarget();
			if (target == null) {
				return true;
			}
			Faction targetFaction = target.GetComponent<Faction>();
			if (targetFaction == null) {
				return true;
			}

			bool potentialTargetNeeded = false;
			bool hasTargetingWithConditional = false;
			bool conditionalMet = false;
			for (int i = 0; i < actionNode.Links.Count; i++) {
				Onyx.AITargetingData targetingNode = decisionTree.GetNodeByID(actionNode.Links[i].ToNodeID) as Onyx.AITargetingData;
				if (targetingNode == null) {
					continue;
				}
				hasTargetingWithConditional = true;

				AITargetingComponent targetingComponent = targetingNode.Component as AITargetingComponent;
				bool hasAdditionalTargetingConditional = targetingNode.Conditionals.Components.Count > 0;
				bool hasAbilityTargetingConditional = !targetingComponent.IgnoreAbilityTargetingRequirements && !(actionComponent.Ability == null) && actionComponent.Ability.AITargetingConditional != null && actionComponent.Ability.AITargetingConditional.Conditional.Components.Count > 0;

				AttackBaseGameData targetingAttackBase = actionComponent.GetAttackBase(aiController.Faction);
				if (!DataObject.IsNullOrEmpty(targetingAttackBase)) { // If we are passing an attack base, then we need to make sure we still meet the checks.
					if (action.Attack != null && !targetingAttackBase.DecisionTreeIsValidTarget(targetFaction, aiController.Faction, action.Attack.AbilityOrigin, targetingComponent.IgnoreAbilityPrerequisites)) {
						continue;
					}
				}
				if (hasAbilityTargetingConditional) {
					if (!potentialTargetNeeded && ScriptManager.DoesExpressionRequirePotentialTargetCache(actionComponent.Ability.AITargetingConditional.Conditional) == true) {
						// This is to prevent cached potential targets from being in the wrong death state (while deciding on a target to select).  
						// For example, an enemy that is still unconscious gets up and engages, while the ally still thinks they are unconscious and tries to go all MedOp on them.
						InitializeAllPotentialTargets(aiController, false);
						potentialTargetNeeded = true;
					}
					if (!ScriptManager.EvaluateExpression(actionComponent.Ability.AITargetingConditional.Conditional, aiController.gameObject, targetFaction.gameObject)) {
						continue;
					}
				}
				if (hasAdditionalTargetingConditional) {
					if (!potentialTargetNeeded && ScriptManager.DoesExpressionRequirePotentialTargetCache(targetingNode.Conditionals) == true) {
						InitializeAllPotentialTargets(aiController, false);
						potentialTargetNeeded = true;
					}
					if (!ScriptManager.EvaluateExpression(targetingNode.Conditionals, aiController.gameObject, targetFaction.gameObject)) {
						continue;
					}
				}
				conditionalMet = true;
				break;
			}
			if (hasTargetingWithConditional) {
				return conditionalMet;
			}

			return true;
		}

		/// <summary>
		/// Caches all potential targets that our faction (AIController) could possibly target for the given reason.
		/// </summary>
		/// <param name="aiController"></param>
		/// <param name="isDebugCall"></param>
		public static void InitializeAllPotentialTargets(AIController aiController, bool isDebugCall) {
			ClearCache();
			s_isDebugCall = isDebugCall;
			s_self = aiController.Faction;
			s_selfParams = GetPreparingToActParams(s_self);
			FindAllPotentialTargets(aiController);
		}

		/// <summary>
		/// Selects the default action if none of our action trees gave us a valid target.
		/// 
		/// @HACK: The game should never rely on our default action functionality to run correctly.
		/// </summary>
		private static Action SelectDefaultAction(bool reevaluatePrimaryAttack) {
			if (!s_self.AIController.GetAutoAttackSettings().AttackAsDefaultAction) {
				return null;
			}

			Faction target = GetPrimaryAttackDefaultTarget(GetPotentialTargets(AutoTargetingType.Hostile), reevaluatePrimaryAttack);
			if (target != null) {
				Action action = CreateAction(AIActionComponent.Empty, target, System.Guid.Empty, -1);
				return action;
			}
			return null;
		}

		/// <summary>
		/// Traverses down the AI decision tree to select an action.
		/// </summary>
		/// <param name="decisionTree"></param>
		/// <param name="parentNode"></param>
		/// <returns></returns>
		private static Action SelectAction(Onyx.AIDecisionTreeData decisionTree, AIConditionalNode parentNode) {
			if (parentNode.Conditionals.Components.Count > 0 && ScriptManager.EvaluateExpression(parentNode.Conditionals, s_self.gameObject) == false) {
				return null;
			}

			List<FlowChartLink> linksInOrder = m_flowChartListPool.Allocate();
			linksInOrder.AddRange(parentNode.Links);

			for(int i = 0; i < linksInOrder.Count; ++i) {
				FlowChartNode nextNode = null;
				if (parentNode.PlayType == DecisionTreePlayType.Random) {
					FlowChartLink randomLink = ChooseRandomLink(linksInOrder);
					if (randomLink != null) {
						nextNode = decisionTree.GetNodeByID(randomLink.ToNodeID);
						linksInOrder.Remove(randomLink);
						i = -1;
					} else {
						//Something went really serrously wrong in the decision tree.
						UIDebug.LogOnScreenWarning("A random node in Decision Tree \"" + decisionTree + "\" did not choose a link", UIDebug.Department.Programming, 10.0f);
					}
				} else {
					nextNode = decisionTree.GetNodeByID(linksInOrder[i].ToNodeID);
				}

				Onyx.AIActionData actionNode = nextNode as Onyx.AIActionData;
				if (actionNode != null) {
					Action action = SelectActionFromActionNode(decisionTree, actionNode);
					if (action != null) {
						linksInOrder.Clear();
						m_flowChartListPool.Free(linksInOrder);
						return action;
					}
				} else {
					AIConditionalNode conditionalNode = nextNode as AIConditionalNode;
					if (conditionalNode != null) {
						Action action = SelectAction(decisionTree, conditionalNode);
						if (action != null) {
							linksInOrder.Clear();
							m_flowChartListPool.Free(linksInOrder);
							return action;
						}
					}
				}
			}
			linksInOrder.Clear();
			m_flowChartListPool.Free(linksInOrder);

			return null;
		}

		private static FlowChartLink ChooseRandomLink(List<FlowChartLink> links)
		{
			int totalRandomWeight = 0;
			foreach (var link in links)
			{
				var linkAsAIDecisionTreeLink = link as AIDecisionTreeLink;
				if (linkAsAIDecisionTreeLink != null)
				{
					totalRandomWeight += linkAsAIDecisionTreeLink.RandomWeight;
				}
			}

			int targetRandomWeight = OEIRandom.Range(0, totalRandomWeight);

			int currentRandomWeight = 0;
			foreach (var link in links)
			{
				var linkAsAIDecisionTreeLink = link as AIDecisionTreeLink;
				if (linkAsAIDecisionTreeLink != null)
				{
					currentRandomWeight += linkAsAIDecisionTreeLink.RandomWeight;
					if (currentRandomWeight > targetRandomWeight)
					{
						return link;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Attempts to select an action based on the action node's data.  Traverses down to a targeting node if a targeting node is found.
		/// </summary>
		/// <param name="decisionTree"></param>
		/// <param name="actionNode"></param>
		/// <returns></returns>
		private static Action SelectActionFromActionNode(Onyx.AIDecisionTreeData decisionTree, Onyx.AIActionData actionNode) {
			AIActionComponent actionComponent = actionNode.Component as AIActionComponent;
			float arrivalDistance = 0.1f;
			s_actionAbilityInstance = null;
			if (actionComponent != null) {
				ActionCooldown cooldown = s_self.AIController.Cooldowns[decisionTree.ID][actionNode.NodeID];
				if (!DataObject.IsNullOrEmpty(actionComponent.Ability)) {
					if (s_self.CharacterStats == null) {
						return null;
					}
					s_actionAbilityInstance = s_self.CharacterStats.FindAbilityInstance(actionComponent.Ability);
					if (s_actionAbilityInstance == null) {
						return null;
					}
					if (s_actionAbilityInstance.GenericAbilityData.IsModal && s_actionAbilityInstance.IsActive) {
						// Do not attempt to re-cast already active modal abilities.
						return null;
					}

					int abilityStatus = s_actionAbilityInstance.GetWhyNotReadyDecisionTree();
					bool isAbilityReady = abilityStatus == 0;
					if (isAbilityReady == false) {
						return null;
					}
					arrivalDistance = s_self.AIController.GetAttackArrivalDistance(s_actionAbilityInstance.Attack, null, false);
				} else if (!DataObject.IsNullOrEmpty(actionComponent.Item)) {
					BaseInventory inventory = null;
					if (s_self.CharacterStats && s_self.CharacterStats.IsPartyMember) {
						// Use quickbar only for party members...yes this is why dynamic_cast is evil, but I need to make one function to retrieve inventory.
						inventory = s_self.GetComponent<QuickbarInventory>();
					} else {
						inventory = s_self.GetComponent<Inventory>();
					}
					bool isItemAvailable = (inventory != null && inventory.Contains(actionComponent.Item));
					if (isItemAvailable == false) {
						return null;
					}
				} else if (actionComponent.UseObject != System.Guid.Empty) {
					arrivalDistance = 0.1f;
					GameObject interactive = InstanceID.GetObjectByID(actionComponent.UseObject);

					Usable usable = null;
					Waypoint waypoint = null;
					if (interactive != null) {
						usable = interactive.GetComponent<Usable>();
						waypoint = interactive.GetComponent<Waypoint>();
					}

					bool isTargetValid = (interactive != null) && (usable != null || waypoint != null);
					if (isTargetValid == false) {
						return null;
					}
				} else if (actionComponent.WeaponSetSwitchType != WeaponSetSwitchType.None) {
					Equipment equipment = s_self.AIController.Equipment;
					int currentSelectedWeaponSet = equipment.CurrentItems.SelectedWeaponSet;
					int newSelectedWeaponSet = -1; // Weapon set indices are -1 based for easier comparisons.
					switch (actionComponent.WeaponSetSwitchType) {
						case WeaponSetSwitchType.Swap: {
								if (currentSelectedWeaponSet == 0) {
									newSelectedWeaponSet = 1;
								} else {
									newSelectedWeaponSet = 0;
								}
								break;
							}
						case WeaponSetSwitchType.One: {
								newSelectedWeaponSet = 0;
								break;
							}
						case WeaponSetSwitchType.Two: {
								newSelectedWeaponSet = 1;
								break;
							}
						case WeaponSetSwitchType.Three: {
								newSelectedWeaponSet = 2;
								break;
							}
						case WeaponSetSwitchType.Four: {
								newSelectedWeaponSet = 3;
								break;
							}
					}
					bool isValidWeaponSetSwap = (newSelectedWeaponSet != currentSelectedWeaponSet) && equipment.CurrentItems.GetWeaponSet(newSelectedWeaponSet) != null && !(s_self.CharacterStats && s_self.CharacterStats.IsEquipmentLocked);
					if (!isValidWeaponSetSwap) {
						return null;
					}
				} else if (actionComponent.ContainsInvalidGuids == false && actionComponent.AbilityID == System.Guid.Empty && actionComponent.ItemID == System.Guid.Empty) {
					AttackBase attack = s_self.AIController.GetPrimaryAttack();
					arrivalDistance = s_self.AIController.GetAttackArrivalDistance(attack, null, false);
				} else {
					return null;
				}

				if (!cooldown.HasUsesLeft) {
					return null;
				}
				if (cooldown.InCooldown == true) {
					return null;
				}
			}

			if (actionNode.Conditionals.Components.Count > 0 && ScriptManager.EvaluateExpression(actionNode.Conditionals, s_self.gameObject) == false)
			{
				return null;
			}

			// Traverse down to our targeting node.
			for (int i = 0; i < actionNode.Links.Count; ++i) {
				Onyx.AITargetingData nextNode = decisionTree.GetNodeByID(actionNode.Links[i].ToNodeID) as Onyx.AITargetingData;
				if (nextNode != null) {
					Action action = SelectActionFromTargetingNode(decisionTree, actionNode.NodeID, actionComponent, arrivalDistance, nextNode);
					if (action != null) {
						return action;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Attempts to select an action with the targeting node's data.  
		/// 
		/// Processes:
		/// - Collect all potential targets.
		/// - Narrow down the list of targets through the filters under the targeting node.
		/// - Process the list of potential targets via the targeting preferences.
		/// - Arbitrarily choose a target from the narrowed down list (OR set target to the most preferred target).
		/// - Reevaluate usage restrictions for existing action based on settings retrieved from the targeting node.
		/// - Return an action that is ready to be used by the AIBehaviorController via the AIController.
		/// </summary>
		/// <param name="decisionTree"></param>
		/// <param name="actionNode"></param>
		/// <param name="actionComponent"></param>
		/// <param name="targetingNode"></param>
		/// <returns></returns>
		private static Action SelectActionFromTargetingNode(Onyx.AIDecisionTreeData decisionTree, int actionNodeID, AIActionComponent actionComponent, float arrivalDistance, Onyx.AITargetingData targetingNode) {
			AITargetingComponent targetingComponent = targetingNode.Component as AITargetingComponent;
			s_potentialTargets.Clear();
			s_potentialTargets.AddRange(GetPotentialTargets(targetingComponent.TargetingFilter));
			ScriptManager.SetupTargetingObjects(s_potentialTargets, actionComponent);

			bool hasAdditionalTargetingConditional = targetingNode.Conditionals.Components.Count > 0;
			bool hasAbilityTargetingConditional = !targetingComponent.IgnoreAbilityTargetingRequirements && !(actionComponent.Ability == null) && actionComponent.Ability.AITargetingConditional != null && actionComponent.Ability.AITargetingConditional.Conditional.Components.Count > 0;

			for (int i = s_potentialTargets.Count - 1; i >= 0; --i) {
				AttackBaseGameData targetingAttackBase = actionComponent.GetAttackBase(s_self);
				if (!DataObject.IsNullOrEmpty(targetingAttackBase)) { // If we are passing an attack base, then we need to make sure we still meet the checks.
					if (targetingAttackBase.DecisionTreeIsValidTarget(s_potentialTargets[i], s_self, s_actionAbilityInstance, targetingComponent.IgnoreAbilityPrerequisites) == false) {
						s_potentialTargets.RemoveAt(i);
						continue;
					}
				}
				if (hasAbilityTargetingConditional) {
					if (!ScriptManager.EvaluateExpression(actionComponent.Ability.AITargetingConditional.Conditional, s_self.gameObject, s_potentialTargets[i].gameObject)) {
						s_potentialTargets.RemoveAt(i);
						continue;
					}
				}
				if (hasAdditionalTargetingConditional) {
					if (!ScriptManager.EvaluateExpression(targetingNode.Conditionals, s_self.gameObject, s_potentialTargets[i].gameObject)) {
						s_potentialTargets.RemoveAt(i);
						continue;
					}
				}
			}

			s_preferredTargets.Clear();
			s_processedPreferredTargets.Clear();
			FilterTargetsByAllowedMovementType(actionComponent.AllowedMovementToTarget, arrivalDistance, s_potentialTargets, s_preferredTargets, null);
			if (s_preferredTargets.Count <= 0) {
				return null;
			}

			int scriptCallListCount = 0;
			if (!targetingComponent.IgnoreAbilityTargetingRequirements && !(actionComponent.Ability == null) && actionComponent.Ability.AITargetingConditional != null && actionComponent.Ability.AITargetingConditional.Scripts.Count > 0) {
				s_scriptCallLists[scriptCallListCount] = actionComponent.Ability.AITargetingConditional.Scripts;
				++scriptCallListCount;
			}
			if (targetingNode.TargetingPreferences.Count > 0) {
				s_scriptCallLists[scriptCallListCount] = targetingNode.TargetingPreferences;
				++scriptCallListCount;
			}
			for (int sListIndex = 0; sListIndex < scriptCallListCount; ++sListIndex) {
				List<ScriptCall> targetingScripts = s_scriptCallLists[sListIndex];
				for (int i = 0; i < targetingScripts.Count; ++i) {
					ScriptManager.EvaluateTargetingPreference(s_preferredTargets, s_processedPreferredTargets, s_self.gameObject, actionComponent, targetingScripts[i]);
					if (s_processedPreferredTargets.Count == 1) {
						return CreateAction(actionComponent, s_processedPreferredTargets[0], decisionTree.ID, actionNodeID);
					}
					if (s_processedPreferredTargets.Count > 0 && s_processedPreferredTargets.Count != s_preferredTargets.Count) {
						List<Faction> swapList = s_preferredTargets;
						s_preferredTargets = s_processedPreferredTargets;
						s_processedPreferredTargets = swapList;
						s_processedPreferredTargets.Clear();
					}
				}
			}

			if (s_preferredTargets.Count > 0) {
				Faction defaultTarget = GetActionDefaultTarget(s_preferredTargets, actionComponent);
				if (defaultTarget != null) {
					return CreateAction(actionComponent, defaultTarget, decisionTree.ID, actionNodeID);
				}
			}
			return null;
		}

		/// <summary>
		/// Creates an action from our action component's data, filling out the required information and allocating from our pools.
		/// </summary>
		/// <param name="actionComponent"></param>
		/// <param name="target"></param>
		/// <returns></returns>
		private static Action CreateAction(AIActionComponent actionComponent, Faction target, System.Guid decisionTreeID, int nodeID) {
			if (!DataObject.IsNullOrEmpty(actionComponent.Ability)) {
				GenericAbility ability = s_self.AIController.CharacterStats.FindAbilityInstance(actionComponent.Ability);
				if (actionComponent.Ability.Attack is AttackGrappleGameData) {
					GrappleAction grappleAction = AIBehaviorManager.AllocateGrappleAction(s_self.gameObject, target.gameObject, ability);
					grappleAction.SetAISource(decisionTreeID, nodeID, actionComponent.AllowedMovementToTarget);
					UpdateIsInCombatAgainstParty(target);
					UpdatePreviousAttackTarget(target, false);
					return grappleAction;
				}
				TeleportAttackGameData teleportAttack = ability.GenericAbilityData.Attack as TeleportAttackGameData;
				if (teleportAttack != null && teleportAttack.Retreating) {
					float currentDistance = Math.Distance2D(s_self.transform.position, target.transform.position);
					float maxDistance = teleportAttack.GetTotalAttackDistance(s_self.gameObject);
					Vector3 farestPosition = NavMeshUtility.GetFarthestPositionInSight(s_self.transform.position, currentDistance, maxDistance, s_self.Mover);
					Vector3 pathPosition = NavMeshUtility.GetPositionAlongPath(s_self.transform.position, farestPosition, maxDistance, s_self.Mover);
					Vector3 destination = NavMeshUtility.GetFarthestUnoccupiedPositionAlongPath(s_self.transform.position, pathPosition, 0.05f, s_self.Mover);
					CastAction castActionTeleportRetreat = AIBehaviorManager.AllocateCastAction(s_self.gameObject, destination, ability, false, 1.0f);
					castActionTeleportRetreat.SetAISource(decisionTreeID, nodeID, actionComponent.AllowedMovementToTarget);
					UpdatePreviousAttackTarget(target, false);
					return castActionTeleportRetreat;
				}
				CastAction castAction = AIBehaviorManager.AllocateCastAction(s_self.gameObject, target.gameObject, ability, false, 1.0f);
				castAction.SetAISource(decisionTreeID, nodeID, actionComponent.AllowedMovementToTarget);
				UpdateIsInCombatAgainstParty(target);
				UpdatePreviousAttackTarget(target, true);
				return castAction;
			} else if (!DataObject.IsNullOrEmpty(actionComponent.Item)) {
				Consumable itemToUse = null;
				QuickbarInventory inventory = s_self.GetComponent<QuickbarInventory>();
				if (inventory == null) {
					Inventory normalInventory = s_self.GetComponent<Inventory>();
					if (normalInventory != null) {
						itemToUse = normalInventory.FindFirstItemOfType(actionComponent.Item) as Consumable;
					}
				} else {
					itemToUse = inventory.FindFirstItemOfType(actionComponent.Item) as Consumable;
				}
				if (itemToUse == null) {
					return null;
				}
				itemToUse.Ability.Owner = s_self.gameObject;
				itemToUse.Ability.Origin = itemToUse;
				if (itemToUse.IsFoodDrugOrPotion) {
					ConsumeItemAction consumeItemAIAction = AIBehaviorManager.AllocateConsumeItemAction(s_self.gameObject, target.gameObject, itemToUse.Ability, itemToUse.AnimationVariation);
					consumeItemAIAction.SetAISource(decisionTreeID, nodeID, actionComponent.AllowedMovementToTarget);
					return consumeItemAIAction;
				}
				CastAction castActionItem = AIBehaviorManager.AllocateCastAction(s_self.gameObject, target.gameObject, itemToUse.Ability, false, 1.0f);
				castActionItem.SetAISource(decisionTreeID, nodeID, actionComponent.AllowedMovementToTarget);
				return castActionItem;
			} else if (actionComponent.UseObject != System.Guid.Empty) {
				GameObject useObject = InstanceID.GetObjectByID(actionComponent.UseObject);

				Usable usable = null;
				Waypoint waypoint = null;
				if (useObject != null) {
					usable = useObject.GetComponent<Usable>();
					waypoint = useObject.GetComponent<Waypoint>();
				}

				bool isTargetValid = (useObject != null) && (usable != null || waypoint != null);
				if (isTargetValid == false) {
					return null;
				}

				UseObjectAction useObjectAction = AIBehaviorManager.AllocateUseObjectAction(s_self.gameObject, target.gameObject, useObject);
				useObjectAction.SetAISource(decisionTreeID, nodeID, actionComponent.AllowedMovementToTarget);
				return useObjectAction;
			} else if (actionComponent.WeaponSetSwitchType != WeaponSetSwitchType.None) {
				Equipment equipment = s_self.AIController.Equipment;
				int currentSelectedWeaponSet = equipment.CurrentItems.SelectedWeaponSet;
				int newSelectedWeaponSet = -1; // Weapon set indices are -1 based for easier comparisons.
				switch (actionComponent.WeaponSetSwitchType) {
					case WeaponSetSwitchType.Swap: {
							if (currentSelectedWeaponSet == 0) {
								newSelectedWeaponSet = 1;
							} else {
								newSelectedWeaponSet = 0;
							}
							break;
						}
					case WeaponSetSwitchType.One: {
							newSelectedWeaponSet = 0;
							break;
						}
					case WeaponSetSwitchType.Two: {
							newSelectedWeaponSet = 1;
							break;
						}
					case WeaponSetSwitchType.Three: {
							newSelectedWeaponSet = 2;
							break;
						}
					case WeaponSetSwitchType.Four: {
							newSelectedWeaponSet = 3;
							break;
						}
				}
				bool isValidWeaponSetSwap = (newSelectedWeaponSet != currentSelectedWeaponSet) && equipment.CurrentItems.GetWeaponSet(newSelectedWeaponSet) != null;
				if (!isValidWeaponSetSwap) {
					return null;
				}
				SwitchWeaponSetAction switchWeaponSetAction = AIBehaviorManager.AllocateSwitchWeaponSetAction(s_self.gameObject, target.gameObject, newSelectedWeaponSet);
				switchWeaponSetAction.SetAISource(decisionTreeID, nodeID, actionComponent.AllowedMovementToTarget);
				return switchWeaponSetAction;
			}  else if (actionComponent.ContainsInvalidGuids == false && actionComponent.AbilityID == System.Guid.Empty && actionComponent.ItemID == System.Guid.Empty) {
				if (target.Destructible != null) {
					AttackDestructibleAction attackDestructibleAction = AIBehaviorManager.AllocateAttackDestructibleAction(s_self.gameObject, target.gameObject);
					attackDestructibleAction.SetAISource(decisionTreeID, nodeID, actionComponent.AllowedMovementToTarget);
					UpdateIsInCombatAgainstParty(target);
					UpdatePreviousAttackTarget(target, false);
					return attackDestructibleAction;
				} else {
					AttackAction attackAction = AIBehaviorManager.AllocateAttackAction(s_self.gameObject, target.gameObject, true);
					attackAction.SetAISource(decisionTreeID, nodeID, actionComponent.AllowedMovementToTarget);
					UpdateIsInCombatAgainstParty(target);
					UpdatePreviousAttackTarget(target, false);
					return attackAction;
				}
			}
			return null;
		}

		/// <summary>
		/// Updates Invalid targets currently cached in our PreparingToActParams.
		/// </summary>
		private static void UpdateInvalidTargets() {
			if (s_selfParams == null) {
				return;
			}

			Faction forcedHostileTarget = s_selfParams.ForcedHostileTarget;
			if (forcedHostileTarget != null) {
				if (forcedHostileTarget.Health.IsDeadOrUnconscious || s_self.GetRelationship(forcedHostileTarget) != Relationship.Hostile) {
					s_selfParams.ForcedHostileTarget = null;
				}
			}

			Faction previousAttackTarget = s_selfParams.PreviousAttackTarget;
			if (previousAttackTarget != null) {
				if (previousAttackTarget.Health.IsDeadOrUnconscious || !previousAttackTarget.Health.DecisionTreeIsTargetable() || s_self.GetRelationship(previousAttackTarget) != Relationship.Hostile) {
					s_selfParams.PreviousAttackTarget = null;
				}
			}
		}

		/// <summary>
		/// Updates the PreparingToActParams that we are searching for our last remembered target due to our search-tether running at full distance.
		/// </summary>
		/// <param name="active"></param>
		private static void UpdateIsSearchTetherActive(bool active) {
			if (s_isDebugCall || s_selfParams == null) {
				return;
			}
			s_selfParams.SetSearchTetherActive(active);
		}

		private static void UpdateIsInCombatAgainstParty(Faction target) {
			if (s_isDebugCall || s_selfParams == null || target == null) {
				return;
			}
			if (s_self.IsInPlayerFaction || !target.IsInPlayerFaction) {
				// We have to be a non-party member attempting to attack a party member in order for this check to pass.
				return;
			}
			s_selfParams.IsAttackingParty = true;
		}

		/// <summary>
		/// Updates the PreparingToActParams with our current attack target (so that we can stay on our target if we are attempting to break engagement).
		/// </summary>
		/// <param name="target"></param>
		private static void UpdatePreviousAttackTarget(Faction target, bool checkHostility) {
			if (s_isDebugCall || s_selfParams == null || target == null) {
				return;
			}
			if (checkHostility && !s_self.IsHostile(target)) {
				return;
			}
			s_selfParams.PreviousAttackTarget = target;
		}

		/// <summary>
		/// Selects a potential threat from the list based upon our threat evaluation function and taking into account the primary attack range.
		/// </summary>
		/// <param name="potentialTargets"></param>
		/// <returns></returns>
		private static Faction GetPrimaryAttackDefaultTarget(List<Faction> potentialTargets, bool reevaluatePrimaryAttack) {
			AttackBase primaryAttack = s_self.AIController.GetPrimaryAttack();
			if (primaryAttack == null) {
				return null;
			}
			float distance = 0.0f;
			float rangeSquared = 0.0f;
			float checkDist = 0.0f;
			Faction bestTarget = null;
			float highestThreatLevel = float.MinValue;
			for (int i = 0; i < potentialTargets.Count; i++) {
				Faction potentialTarget = potentialTargets[i];
				if (potentialTarget.Destructible != null) {
					distance = s_self.AIController.GetAttackArrivalDistance(primaryAttack, potentialTarget.Destructible);
				} else {
					distance = s_self.AIController.GetAttackArrivalDistance(primaryAttack, potentialTarget.AIController, false);
				}
				rangeSquared = distance * distance;
				checkDist = Math.Distance2DSquared(s_self.transform.position, potentialTarget.transform.position);
				if (s_self.AIController.IsHoldingPosition || (s_self.AIController.IsEngaging(potentialTarget.AIController) && potentialTarget.Mover.IsMoving) ||
					(s_self.AIController.IsEngaged() && !s_self.AIController.IsEngagedBy(potentialTarget.AIController) && checkDist > rangeSquared)) {
					continue;
				}
				if (primaryAttack.AttackData.DecisionTreeIsValidTarget(potentialTarget, s_self, null, false)) {
					float threatValue = CalculateThreatLevel(potentialTarget);
					if (threatValue > highestThreatLevel) {
						bestTarget = potentialTarget;
						highestThreatLevel = threatValue;
					}
				}
			}

			bool stickToPreviousTarget = false;
			Faction previousTarget = null;
			if (s_selfParams != null) {
				previousTarget = s_selfParams.PreviousAttackTarget;
				if (previousTarget != null) {
					if (previousTarget.Destructible != null) {
						distance = s_self.AIController.GetAttackArrivalDistance(primaryAttack, previousTarget.Destructible);
					} else {
						distance = s_self.AIController.GetAttackArrivalDistance(primaryAttack, previousTarget.AIController, false);
					}
					rangeSquared = distance * distance;

					checkDist = Math.Distance2DSquared(s_self.transform.position, previousTarget.transform.position);
					if (s_self.AIController.IsHoldingPosition || (s_self.AIController.IsEngaging(previousTarget.AIController) && previousTarget.Mover.IsMoving) ||
						(s_self.AIController.IsEngaged() && !s_self.AIController.IsEngagedBy(previousTarget.AIController) && checkDist > rangeSquared)) {
						stickToPreviousTarget = false;
					} else if (previousTarget.Mover != null && primaryAttack.AttackData.DecisionTreeIsValidTarget(previousTarget, s_self, null, false) && potentialTargets.Contains(previousTarget)) {
						float lastTargetThreatValue = CalculateThreatLevel(previousTarget);
						if (highestThreatLevel < GlobalGameSettingsGameData.Instance.PreviousTargetThreatThreshold * lastTargetThreatValue) {
							stickToPreviousTarget = true;
						}
					} else {
						previousTarget = null;
					}
				}
			}

			if (bestTarget == null) {
				return null;
			}

			Faction target;
			if (reevaluatePrimaryAttack) {
				if (previousTarget != null) {
					target = previousTarget;
				} else {
					target = bestTarget;
				}
			} else if (stickToPreviousTarget) {
				target = previousTarget;
			} else {
				target = bestTarget;
			}

			WeaponPreferenceType weaponPreference = s_self.AIController.WeaponPreference;
			if (weaponPreference == WeaponPreferenceType.UsePrimary) {
				return target;
			}

			// If the weapon preference is ever anything other than a Melee/Ranged or RangedIfWeaponLoaded preference, this code will need to be adjusted.
			// No such preferences exist at this point because we do not currently have a way to support or find proper targets given such preferences.

			Equipment equipment = s_self.AIController.Equipment;
			AttackBase meleeAttack = null;
			AttackBase rangedAttack = null;
			int meleeWeaponSet = equipment.CurrentItems.GetFirstMeleeWeaponSetIndex(out meleeAttack);
			int rangedWeaponSet = equipment.CurrentItems.GetFirstRangedWeaponSetIndex(out rangedAttack);

			// If we only have one weapon set to select from, then select it.
			if (meleeWeaponSet == -1 && rangedWeaponSet == -1) {
				return target;
			}
			if (meleeWeaponSet == -1 && rangedWeaponSet != -1) {
				if (!(primaryAttack is AttackRanged)) {
					equipment.SelectWeaponSet(rangedWeaponSet, true);
				}
				return target;
			}
			if (rangedWeaponSet == -1 && meleeWeaponSet != -1) {
				if (!(primaryAttack is AttackMelee)) {
					equipment.SelectWeaponSet(meleeWeaponSet, true);
				}
				return target;
			}

			if (weaponPreference == WeaponPreferenceType.PrefersMelee) {
				// This code expects that our potential targets list is filtered by allowable distance (because otherwise how would we know that we would want to select a melee attack).
				if (primaryAttack is AttackMelee) {
					return target;
				}
				if (meleeAttack.IsInRange(bestTarget.gameObject)) {
					equipment.SelectWeaponSet(meleeWeaponSet, true);
					return bestTarget;
				}
				return target;
			} else if (weaponPreference == WeaponPreferenceType.PrefersRanged || weaponPreference == WeaponPreferenceType.PrefersRangedIfWeaponLoaded) {
				// This code expects that our potential targets list is filtered by allowable distance (because otherwise how would we know that we would want to select a melee attack).
				if (meleeAttack.IsInRange(bestTarget.gameObject)) {
					if (!(primaryAttack is AttackMelee)) {
						equipment.SelectWeaponSet(meleeWeaponSet, true);
						return bestTarget;
					}
					if (reevaluatePrimaryAttack) {
						if (stickToPreviousTarget) {
							return previousTarget;
						}
						return bestTarget;
					}
					return target;
				} else {
					if (weaponPreference == WeaponPreferenceType.PrefersRangedIfWeaponLoaded) {
						AttackFirearm firearm = rangedAttack as AttackFirearm;
						if (firearm == null || !firearm.RequiresReload) { // Firearms need to be reloaded to indicate that they are loaded.  Else, they are considered weapons that are always ready to fire (like bows and crossbows).
							if (!(primaryAttack is AttackRanged)) {
								equipment.SelectWeaponSet(rangedWeaponSet, true);
							}
						} else {
							if (!(primaryAttack is AttackMelee)) {
								equipment.SelectWeaponSet(meleeWeaponSet, true);
							}
						}
					} else {
						if (!(primaryAttack is AttackRanged)) {
							equipment.SelectWeaponSet(rangedWeaponSet, true);
						}
					}
					return target;
				}
			}
			return null;
		}

		/// <summary>
		/// Selects the most threatening target that we can (fishing for best targets for peace condition).
		/// </summary>
		/// <param name="potentialTargets"></param>
		/// <returns></returns>
		private static Faction GetActionDefaultTarget(List<Faction> potentialTargets, AIActionComponent actionComponent) {
			Faction bestTarget = null;
			float highestThreatLevel = float.MinValue;
			for (int i = 0; i < potentialTargets.Count; i++) {
				Faction potentialTarget = potentialTargets[i];
				float threatValue = CalculateThreatLevel(potentialTarget);
				if (threatValue > highestThreatLevel) {
					bestTarget = potentialTarget;
					highestThreatLevel = threatValue;
				}
			}

			if (s_selfParams != null) {
				Faction previousTarget = s_selfParams.PreviousAttackTarget;
				if (previousTarget != null && previousTarget.Mover != null && !previousTarget.Mover.IsMoving && potentialTargets.Contains(previousTarget)) {
					float lastTargetThreatValue = CalculateThreatLevel(previousTarget);
					if (highestThreatLevel < GlobalGameSettingsGameData.Instance.PreviousTargetThreatThreshold * lastTargetThreatValue) {
						return previousTarget;
					}
				}
			}
			return bestTarget;
		}

		/// <summary>
		/// Caches all potential targets for any target type.
		/// </summary>
		/// <param name="aiController"></param>
		private static void FindAllPotentialTargets(AIController aiController) {
			UpdateInvalidTargets();

			Faction forcedHostileTarget = null;
			Faction previousAttackTarget = null;
			if (s_selfParams != null) {
				forcedHostileTarget = s_selfParams.ForcedHostileTarget;
				previousAttackTarget = s_selfParams.PreviousAttackTarget;
			}

			float maxSearchDistance = GlobalGameSettingsGameData.Instance.MaxTargetingSearchDistance;
			float maxSearchDistanceHostile = GlobalGameSettingsGameData.Instance.MaxTargetingSearchDistance;
			PartyMember firstPartyMember = aiController.GetComponent<PartyMember>();
			float maxSearchDistSqr = maxSearchDistance * maxSearchDistance;
			float maxSearchHostileDistSqr = maxSearchDistanceHostile * maxSearchDistanceHostile;
			bool isAggressive = aiController.CanBeTethered();
			bool isAnyEnemyTargettable = false;
			RangeManager rangeManager = RangeManager.Instance;
			RangeManager.Data factionRange = rangeManager.GetFactionRange(aiController.transform.position.x, maxSearchDistance);
			for (int i = factionRange.m_start; i < factionRange.m_end; ++i) {
				Faction potentialTargetFaction = rangeManager.GetFaction(i);
				if (potentialTargetFaction.AIController == null && (potentialTargetFaction.Destructible == null || !potentialTargetFaction.Destructible.IsAITargetable)) {
					continue;
				}
				if (potentialTargetFaction.AIController != null && potentialTargetFaction.AIController.IsPet && !potentialTargetFaction.AIController.IsTargettablePet) {
					continue;
				}
				float distSqr = Math.Distance2DSquared(aiController.transform.position, potentialTargetFaction.transform.position);
				if (distSqr > maxSearchDistSqr) {
					continue;
				}
				if (firstPartyMember != null && potentialTargetFaction.IsFowVisible() == false) { // Sorry about this, but party members will never target things that are not visible on the fog of war.
					continue;
				}
				bool isHostileRelationship = s_self.GetRelationship(potentialTargetFaction) == Relationship.Hostile;
				if (isHostileRelationship) {
					if (forcedHostileTarget != null) {
						continue;
					}
					if (distSqr > maxSearchHostileDistSqr) {
						continue;
					}
				}
				if (!potentialTargetFaction.Health.DecisionTreeIsTargetable()) {
					continue;
				}
				if (Stealth.IsInStealthMode(potentialTargetFaction.gameObject, false)) {
					continue;
				}
				bool isTargetInTetherRange = isAggressive == false || isHostileRelationship == false || aiController.IsInTetherRangePrecomputed(potentialTargetFaction, distSqr);
				if (!isTargetInTetherRange) {
					continue;
				}
				if (isHostileRelationship && isAnyEnemyTargettable == false && potentialTargetFaction.Health.MeetsDeathStateRequirement(Game.GameData.DeathState.Alive)) {
					isAnyEnemyTargettable = true;
				}
				if (GameUtilities.LineofSight(aiController.transform.position, potentialTargetFaction.gameObject)) {
					s_allPotentialTargets.Add(potentialTargetFaction);
				}
			}

			bool isInSearchTether = false;
			if (forcedHostileTarget != null) {
				if (!s_allPotentialTargets.Contains(forcedHostileTarget) && forcedHostileTarget.Health.DecisionTreeIsTargetable()) {
					s_allPotentialTargets.Add(forcedHostileTarget);
				}
				// Intentionally do not set isInSearchTether here.  The behavior tree should set it instead with the forced hostile scripting hookup or something similar.
				// This is so that AIs will not "forget" to switch behavior trees when an AI was actively attacking the party member instead of silently waiting and getting ready.
			} else if (previousAttackTarget != null) {
				if (isAnyEnemyTargettable == false && !s_allPotentialTargets.Contains(previousAttackTarget) && previousAttackTarget.Health.DecisionTreeIsTargetable() && !Stealth.IsInStealthMode(previousAttackTarget.gameObject, false)) {
					if (isAggressive == false || aiController.IsInTetherRange(previousAttackTarget)) {
						isInSearchTether = true;
						s_allPotentialTargets.Add(previousAttackTarget);
					}
				}
			}
			UpdateIsSearchTetherActive(isInSearchTether);
		}

		/// <summary>
		/// Retrieves a cached list of targets for our given targeting type.
		/// </summary>
		/// <param name="targetingType"></param>
		/// <returns></returns>
		private static List<Faction> GetPotentialTargets(AutoTargetingType targetingType) {
			TargetCache targetCache = s_potentialTargetCache[(int)targetingType];
			if (targetCache.HasBeenScanned == false) {
				CachePotentialTargets(targetCache, targetingType);
			}
			return targetCache.PotentialTargets;
		}

		/// <summary>
		/// Retrieves a cached list of targets from our given targeting type, with a specific death state.
		/// </summary>
		/// <param name="targetingType"></param>
		/// <param name="deathState"></param>
		/// <returns></returns>
		public static List<Faction> GetPotentialTargets(AutoTargetingType targetingType, Game.GameData.DeathState deathState) {
			TargetCache targetCache = s_potentialDeathStateTargetCache[(int)targetingType, (int)deathState];
			if (targetCache.HasBeenScanned == false) {
				CachePotentialTargets(targetCache, targetingType, deathState);
			}
			return targetCache.PotentialTargets;
		}

		/// <summary>
		/// This function performs the lowest level relationship checks for all targets that we are caching.
		/// </summary>
		/// <param name="targetCache"></param>
		/// <param name="targetingType"></param>
		private static void CachePotentialTargets(TargetCache targetCache, AutoTargetingType targetingType) {
			switch (targetingType) {
				case AutoTargetingType.Hostile: {
						for (int i = 0; i < s_allPotentialTargets.Count; ++i) {
							Faction potentialTargetFaction = s_allPotentialTargets[i];
							if (s_self.GetRelationship(potentialTargetFaction) == Relationship.Hostile) {
								targetCache.PotentialTargets.Add(potentialTargetFaction);
							}
						}
						break;
					}
				case AutoTargetingType.AllyNotSelf:
				case AutoTargetingType.Ally: {
						bool isOurFactionPartyMember = PartyManager.Instance.IsActivePartyMember(s_self);
						for (int i = 0; i < s_allPotentialTargets.Count; ++i) {
							Faction potentialTargetFaction = s_allPotentialTargets[i];
							if (potentialTargetFaction == s_self) {
								if (targetingType != AutoTargetingType.AllyNotSelf) {
									targetCache.PotentialTargets.Add(s_self);
								}
								continue;
							}
							if (isOurFactionPartyMember && !PartyManager.Instance.IsActivePartyMember(potentialTargetFaction)) {
								continue;
							}
							if (s_self.GetRelationship(potentialTargetFaction) != Relationship.Hostile) {
								targetCache.PotentialTargets.Add(potentialTargetFaction);
							}
						}
						break;
					}
				case AutoTargetingType.Self: {
						if (s_self != null) {
							targetCache.PotentialTargets.Add(s_self);
						}
						break;
					}
			}
			targetCache.HasBeenScanned = true;
		}

		#region Movement Filters
		/// <summary>
		/// Given potential targets, this function will split those results down into the most preferred targets based upon our action's movement type.
		/// </summary>
		/// <param name="allowedMovementType"></param>
		/// <param name="potentialTargets"></param>
		/// <param name="filteredTargets"></param>
		/// <returns></returns>
		private static void FilterTargetsByAllowedMovementType(AllowedMovementToTargetType allowedMovementType, float arrivalDistance, List<Faction> potentialTargets, List<Faction> filteredTargets, TargetingNodeInfo nodeInfo) {
			if (allowedMovementType == AllowedMovementToTargetType.BreakEngagement) {
				//Allow break engagement actions to run regardless of path to target
				filteredTargets.AddRange(potentialTargets);
				return;
			}

			for (int i = 0; i < potentialTargets.Count; i++) {
				Faction potentialTarget = potentialTargets[i];
				float distanceToConsider = !(potentialTarget.Mover != null) ? GlobalGameSettingsGameData.Instance.MinimumMoverRadius : potentialTarget.Mover.Radius;
				distanceToConsider = arrivalDistance + distanceToConsider;
				float sqrDistanceToConsider = distanceToConsider * distanceToConsider;
				float sqrDistanceToTarget = Math.Distance2DSquared(s_self.transform.position, potentialTarget.transform.position);
				if (sqrDistanceToTarget > sqrDistanceToConsider) {
					if (s_self.Mover.Frozen) {
						continue;
					}
					if (allowedMovementType == AllowedMovementToTargetType.WillNotMove || s_self.AIController.IsHoldingPosition || (s_self.AIController.IsEngaging(potentialTarget.AIController) && potentialTarget.Mover.IsMoving)) {
						continue;
					}
					if (allowedMovementType == AllowedMovementToTargetType.MoveWithinRange && s_self.AIController.IsEngaged()) {
						continue;
					}
				}
				filteredTargets.Add(potentialTarget);
			}
		}
		#endregion

		/// <summary>
		/// This function performs a higher level caching of targets from the one above.  This is to account for death-state requirements.
		/// </summary>
		/// <param name="targetCache"></param>
		/// <param name="targetingType"></param>
		/// <param name="deathState"></param>
		private static void CachePotentialTargets(TargetCache targetCache, AutoTargetingType targetingType, Game.GameData.DeathState deathState) {
			CachePotentialTargets(targetCache, targetingType); // We will use the more generic version here to horizontally cache all of our death-state facets here.
			for (int i = targetCache.PotentialTargets.Count - 1; i >= 0; --i) { // After we cache, we will corrode the list down to our targets with the death state requirement.
				if (!targetCache.PotentialTargets[i].Health.MeetsDeathStateRequirement(deathState)) {
					targetCache.PotentialTargets.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Returns the params that are useful to us when deciding on choosing our own threat levels in regards to our previous attack targets.
		/// </summary>
		/// <param name="faction"></param>
		/// <returns></returns>
		private static PreparingToActParams GetPreparingToActParams(Faction faction) {
			AIBehavior behavior = faction.AIController.GetBehavior(AIBehaviorType.PreparingToAct);
			if (behavior != null) {
				return behavior.AIParams as PreparingToActParams;
			}
			return null;
		}

		/// <summary>
		/// Calculates a threat level based upon various target variables.
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		private static float CalculateThreatLevel(Faction target) {
			float distance = Math.Distance2D(s_self.transform.position, target.transform.position);
			float damageThreat = s_self.AIController.GetDamageThreatValue(target) * GlobalGameSettingsGameData.Instance.DamageThreatModifier;
			float levelModifier = GlobalGameSettingsGameData.Instance.LevelThreatModifier <= 0.0f ? 1.0f : GlobalGameSettingsGameData.Instance.LevelThreatModifier;
			float rangeModifier = GlobalGameSettingsGameData.Instance.RangeThreatModifier <= 0.0f ? 1.0f : GlobalGameSettingsGameData.Instance.RangeThreatModifier;
			float threatLevel = (damageThreat + s_self.CharacterStats.Level * levelModifier) / (distance * rangeModifier);
			if (target.IsDominated) {
				threatLevel = threatLevel - 100.0f;
			}

			return threatLevel;
		}

		/// <summary>
		/// This class is our data cache used to contain all of our valid targets.
		/// </summary>
		private class TargetCache {
			public bool HasBeenScanned;
			public List<Faction> PotentialTargets = new List<Faction>();

			/// <summary>
			/// Clears all cached data (done every time a new selection process is made).
			/// </summary>
			public void Clear() {
				HasBeenScanned = false;
				PotentialTargets.Clear();
			}
		}

		// Processing Lists
		private static List<Faction> s_allPotentialTargets = new List<Faction>(); // This is the most raw cache of targets that we can really have -- we create the other caches from the data we have here.
		private static List<Faction> s_preferredTargets = new List<Faction>();
		private static List<Faction> s_processedPreferredTargets = new List<Faction>();
		private static List<Faction> s_potentialTargets = new List<Faction>();
		private static List<ScriptCall>[] s_scriptCallLists = new List<ScriptCall>[2];

		// Init context variables
		private static bool s_isDebugCall = false;
		private static Faction s_self = null;
		private static PreparingToActParams s_selfParams = null;
		private static GenericAbility s_actionAbilityInstance = null;

		// Caching
		private static TargetCache[] s_potentialTargetCache = new TargetCache[4];
		private static TargetCache[,] s_potentialDeathStateTargetCache = new TargetCache[4, 3];

		// Lifetime
		private static Onyx.ObjectPool<List<FlowChartLink>> m_flowChartListPool = new Onyx.ObjectPool<List<FlowChartLink>>(8);
		private static List<Action> s_decisionTreeActions = new List<Action>();
		private static List<Action> s_filteredDecisionTreeActions = new List<Action>();
	}
}
