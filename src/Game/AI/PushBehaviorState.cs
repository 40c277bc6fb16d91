/*
 * On enter, allocates the behavior named by its AIPushBehaviorComponent and puts it on the owner's
 * behavior stack. It can optionally carry over the current behavior's target object, position and
 * in-progress action. How an action is handed off depends on its type. UseObject fills
 * UseObjectParams, UseWaypoint fills PatrolParams, and other types are copied into ActionParams. A
 * fleeing behavior hands off its teleport action instead. With ReplaceCurrentBehavior, the new
 * behavior is queued at the top and the current one is popped; otherwise it is pushed over the
 * current one.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.AI
{
    public class PushBehaviorState : AIState
    {
        public PushBehaviorState () : base ()
        {

        }

        public override void OnEnter ()
        {
            base.OnEnter ();

            AIController aiController = Owner.GetComponent<AIController> ();
            // Without an AIController, nothing is allocated or pushed.
            if (aiController != null)
            {
                AIPushBehaviorComponent pushComponent = AIStateData.Component as AIPushBehaviorComponent;
                AIBehaviorData newBehaviorData = ResourceManager.AIManager.GetAIBehaviorData (pushComponent.Behavior);
                AIBehavior newBehavior = ResourceManager.AIManager.AllocateAIBehavior (newBehaviorData);
                AIBehavior currentBehavior = aiController.BehaviorStack.CurrentBehavior;

                // The pass flags apply only when there is a current behavior to copy from.
                if (currentBehavior != null)
                {
                    if (pushComponent.PassTargetObject)
                    {
                        newBehavior.AIParams.SetTargetObject (currentBehavior.AIParams.GetTargetObject ());
                    }

                    if (pushComponent.PassTargetPosition)
                    {
                        newBehavior.AIParams.SetPosition (currentBehavior.AIParams.GetPosition ());
                    }

                    if (pushComponent.PassCurrentAction)
                    {
                        PreparingToActParams actParams = currentBehavior.AIParams as PreparingToActParams;
                        if (actParams != null)
                        {
                            // Each branch uses its cast without a check, so the new behavior's
                            // params must be the type that branch expects for the action.
                            switch ( actParams.CurrentAction.GetActionType() )
                            {
                                case Action.ActionType.UseObject:
                                    { UseObjectAction useAction = actParams.CurrentAction as UseObjectAction;
                                    UseObjectParams useParams = newBehavior.AIParams as UseObjectParams;
                                    useParams.Usable = useAction.Usable;
                                    useParams.NodeID = useAction.NodeID;
                                    useParams.DecisionTreeID = useAction.DecisionTreeID; }
                                    break;
                                case Action.ActionType.UseWaypoint:
                                {
                                    // A UseWaypoint action is also read as a UseObjectAction here,
                                    // taking its waypoint, node and decision tree IDs.
                                    UseObjectAction useAction = actParams.CurrentAction as UseObjectAction;
                                    PatrolParams patrolParams = newBehavior.AIParams as PatrolParams;
                                    patrolParams.CurrentWaypoint = useAction.Waypoint;
                                    patrolParams.IsOnDestination = false;
                                    patrolParams.Radius = 0.15f;
                                    patrolParams.NodeID = useAction.NodeID;
                                    patrolParams.DecisionTreeID = useAction.DecisionTreeID;
                                    patrolParams.ShouldPopWhenComplete = true;
                                }
                                    break;
                                default:
                                    (newBehavior.AIParams as ActionParams).CurrentAction = actParams.CurrentAction;  
                                    break;
                            }
                        }

                        // This check is independent of the preparing-to-act branch. When the
                        // current behavior is fleeing, its TeleportAction becomes the new
                        // behavior's action.
                        FleeCombatParams fleeParams = currentBehavior.AIParams as FleeCombatParams;
                        if ( fleeParams != null )
                        {
                            (newBehavior.AIParams as ActionParams).CurrentAction = fleeParams.TeleportAction;
                        }
                    }
                }

                // currentBehavior was read above, before the stack changes, so the passed values
                // always come from the behavior being replaced or covered.
                if (pushComponent.ReplaceCurrentBehavior)
                {
                    aiController.BehaviorStack.QueueBehaviorAtTop (newBehavior);
                    aiController.BehaviorStack.PopCurrentBehavior ();
                }
                else
                {
                    aiController.BehaviorStack.PushBehavior(newBehavior);
                }
            }
        }
    }
}
