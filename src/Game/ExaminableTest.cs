/*
 * Test object that starts its assigned conversation when the interact control is released while
 * the mouse ray hits the bounds of a collider on it or its children. It ignores input until that
 * conversation ends.
 */
using Onyx;
using UnityEngine;

namespace Game
{
    public class ExaminableTest : MonoBehaviour
    {
        #region Public members
        public ConversationReference Conversation = new ConversationReference();
        #endregion


        #region Private members
        /// <summary>
        /// Player returned by ConversationManager, and non-null while this object's conversation is
        /// running.
        /// </summary>
        FlowChartPlayer ActiveConversation;
        #endregion


        #region Unity functions
        void Start()
        {
            ActiveConversation = null;
        }

        void Update()
        {
            if (ActiveConversation != null)
            {
                // While the conversation is still active, input is skipped so it cannot be
                // restarted; once it ends the field is cleared.
                if (SingletonBehavior<ConversationManager>.Instance.IsConversationActive(ActiveConversation) == true)
                    return;
                else
                    ActiveConversation = null;
            }
            
            if (GameInput.GetControlUp(MappedControl.INTERACT) == true)
            {
                Ray ray = OnyxMainCamera.MainCamera.ScreenPointToRay(GameInput.MousePosition);

                Collider[] colliders = transform.GetComponentsInChildren<Collider>();
                if (colliders == null)
                    return;

                foreach (Collider col in colliders)
                {   
                    // Tests the axis-aligned bounds rather than the collider shape, so clicks near
                    // a rotated or concave collider can also count.
                    if (col.bounds.IntersectRay(ray) == true)
                    {
                        StartConversation();
                        break;
                    }
                }
            }
        }
        #endregion


        #region Private functions
        private void StartConversation()
        {
            if (Conversation.IsEmpty() == false)
            {
                ActiveConversation = SingletonBehavior<ConversationManager>.Instance.StartConversation(Conversation.ID, gameObject, false);
            }
        }
        #endregion
    }
}
