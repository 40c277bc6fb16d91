/*
 * Three trigger-zone components that share the TriggerLink gate: each returns early when
 * CanTrigger rejects the entering object, otherwise performs one action and increments
 * m_triggeredCount. The actions are starting a conversation owned by Owner, writing Value into a
 * named global variable, and advancing a quest that sits at a given stage.
 */
using System;
using UnityEngine;

namespace Game
{
    public class TriggerConversation : TriggerLink
    {
        public ConversationReference Conversation;
        public int Node;
        public GameObject Owner;

        public override void OnTriggerEnter(Collider dude)
        {
            if (!CanTrigger(dude.gameObject))
            {
                return;
            }

            ConversationManager.Instance.StartConversation(Conversation.ID, Node, Owner, false);
            ++m_triggeredCount;
        }
    }

    public class TriggerGlobalVar : TriggerLink
    {
        [GlobalVariableString]
        public string GlobalVariable;
        public int Value;

        public override void OnTriggerEnter(Collider dude)
        {
            if (!CanTrigger(dude.gameObject))
            {
                return;
            }

            GlobalVariables.Instance.SetVariable(GlobalVariable, Value);
            ++m_triggeredCount;
        }
    }

    public class TriggerQuestObjective : TriggerLink
    {
        public Guid QuestID;
        public int QuestStageCheck;

        public override void OnTriggerEnter(Collider dude)
        {
            if (!CanTrigger(dude.gameObject))
            {
                return;
            }

            if (QuestManager.Instance == null)
            {
                return;
            }

            // The count rises for any admitted collider while the stage is active, but only a
            // collider carrying a Player component advances the quest.
            if ( QuestManager.Instance.IsQuestStateActive(QuestID, QuestStageCheck) )
            {
                if (dude.GetComponent<Player>() != null)
                {
                    QuestManager.Instance.AdvanceQuest(QuestID);
                }
                ++m_triggeredCount;
            }

        }
    }
}
