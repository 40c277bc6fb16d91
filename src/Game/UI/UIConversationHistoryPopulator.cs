/*
 * Reuses MaxCount pooled clones as a ring and names each one with a zero-padded running count.
 * With MaxCount at 20, the 21st node (id 20) reuses clone 0 and is named 0020.
 */
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Populates the specified child for each previous conversation nodes from this conversation.")]

    public class UIConversationHistoryPopulator : UIPopulator
    {

        private int m_currentID = 0;
        /// <summary>
        /// Must be above zero, since both the add and the lookup take the id modulo this value.
        /// </summary>
        public int MaxCount = 20;

        protected override void OnyxStart()
        {
            base.OnyxStart();
            Init();
        }

        public GameObject AddNode()
        {
            GameObject go = ActivateClone(m_currentID % MaxCount);
            go.name = m_currentID.ToStringInvariant("0000");
            m_currentID++;
            return go;
        }
        
        public GameObject GetMostRecentNode()
        {
            // Returns null before any node has been added.
            if (m_currentID == 0) return null;

            return m_clones[ (m_currentID - 1) % MaxCount];
        }

        public void ClearAll()
        {
            // Repopulates with no clones, then restarts the count at 0 so that the next node
            // reuses clone 0.
            Populate(0);
            m_currentID = 0;
        }
    }
}
