/*
 * Holds a set of wait interruptions and reports whether they may apply. Party members are tracked
 * as they enter and leave this object's trigger. IsValid is true when there is no collider, the
 * collider is not a trigger, or at least one tracked member remains. Until CacheComponents runs,
 * the collider reference is null and IsValid is always true.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
    [ClassTooltip("If attached to a Trigger Collider, the interruptions will only occur if a party member is standing in it. Otherwise, the interruptions will occur anywhere in the scene. You can have more than one of these in each scene.")]
    public class WaitInterruptor : OnyxBehavior
    {
        public WaitInterruptionDataReference[] Interruptions;

        private Collider m_collider;
        private List<PartyMember> m_partyMembersInTrigger = new List<PartyMember>();

        public bool IsValid
        {
            get
            {
                // Walks backwards so RemoveAt does not skip entries while it prunes members whose
                // objects were destroyed.
                for ( int i = m_partyMembersInTrigger.Count-1; i >= 0; --i )
                {
                    if ( !m_partyMembersInTrigger[i] )
                    {
                        m_partyMembersInTrigger.RemoveAt(i);
                    }
                }
                return !m_collider || !m_collider.isTrigger || m_partyMembersInTrigger.Count > 0;
            }
        }

        public override void CacheComponents()
        {
            m_collider = GetComponent<Collider>();
            base.CacheComponents();
        }

        private void OnTriggerEnter( Collider other )
        {
            PartyMember member = ComponentUtils.GetComponent<PartyMember>(other);
            if ( member && !m_partyMembersInTrigger.Contains(member) )
            {
                m_partyMembersInTrigger.Add(member);
            }
        }

        private void OnTriggerExit( Collider other )
        {
            PartyMember member = ComponentUtils.GetComponent<PartyMember>(other);
            m_partyMembersInTrigger.Remove(member);
        }
    }
}
