/*
 * On enter, removes the behavior that owns this state. If that behavior is current on the
 * AIController's behavior stack, it is popped from the stack. If it is instead the current state's
 * sub-behavior, it is popped from there. If neither matches, nothing is removed.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.AI
{
    public class PopBehaviorState : AIState
    {
        public PopBehaviorState () : base ()
        {

        }

        public override void OnEnter ()
        {
            base.OnEnter ();

            AIController aiController = Owner.GetComponent<AIController> ();
            if (aiController != null)
            {
                if (aiController.BehaviorStack.CurrentBehavior == ParentBehavior)
                {
                    aiController.BehaviorStack.PopCurrentBehavior ();
                }
                else if (aiController.BehaviorStack.CurrentBehavior.CurrentState.SubBehavior == ParentBehavior)
                {
                    aiController.BehaviorStack.CurrentBehavior.CurrentState.PopSubBehavior ();
                }
            }
        }
    }
}
