using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.AI
{
    /// <summary>
    /// Represents the dialogue state for an AI unit.
    /// </summary>
    public class DialogueState : AIState
    {
        protected AIController m_aiController;
        protected AnimationController m_animController;
        protected DialogueParams m_dialogueParams;
        protected float m_timer;
        protected int m_currentNodeID;


        /// <summary>
        /// Default constructor for DialogueState
        /// </summary>
        public DialogueState()
        {
        }

        /// <summary>
        /// Reset all fields to their default state in preparation for recycling.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_aiController = null;
            m_animController = null;
            m_dialogueParams = null;
            m_timer = 0.0f;
        }

        /// <summary>
        /// Cache the AIController, AnimationController and dialogue parameters, then
        /// listen for conversation animation changes.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            m_aiController = Owner.GetComponent<AIController>();
            m_animController = Owner.GetComponent<AnimationController>();
            m_dialogueParams = m_params as DialogueParams;

            if (m_dialogueParams.Conversation == null)
            {
                m_isStateFinished = true;
            }

            if (m_aiController)
            {
                m_aiController.OnConversationAnimation += OnConversationAnimation;
            }

            OnConversationAnimation(m_dialogueParams.DesiredAnimation);
        }

        /// <summary>
        /// Performs starting up code before the first update call is executed.
        /// </summary>
        public override void OnFirstUpdate()
        {
            base.OnFirstUpdate();
        }

        /// <summary>
        /// Performs frame by frame updates.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (!m_isStateFinished)
            {
                // if the AI has a controller and wants to face the target
                // then make sure to face it
                if (m_aiController != null && m_dialogueParams.FaceUser)
                {
                    m_aiController.FaceTarget(m_dialogueParams.GetTargetObject());
                }

                if (m_dialogueParams.Conversation != null)
                {
                    if (!SingletonBehavior<ConversationManager>.Instance.IsConversationActive(m_dialogueParams.Conversation))
                    {
                        m_isStateFinished = true;
                    }

                    if (m_dialogueParams.Conversation.CurrentNodeID != m_currentNodeID && m_animController)
                    {
                        m_animController.DialogueVariation = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Stops listening for conversation animation changes and resets the dialogue variation.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            if (m_aiController)
            {
                m_aiController.OnConversationAnimation -= OnConversationAnimation;
            }

            if (m_animController)
            {
                m_animController.DialogueVariation = 0;
            }
        }

        private void OnConversationAnimation(int variation)
        {
            if (m_animController)
            {
                m_animController.DialogueVariation = variation;
            }

            if (m_dialogueParams.Conversation != null)
            {
                m_currentNodeID = m_dialogueParams.Conversation.CurrentNodeID;
            }
        }
    }
}
