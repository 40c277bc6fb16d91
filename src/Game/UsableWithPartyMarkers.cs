/*
 * A usable with markers where the party members stand while using it (a scripted interaction,
 * say). Using it sends each active party member to the marker of its party slot (or gathers them
 * around the object when it has no markers); once all stand where they should, the usable is told
 * that all its users are present and does its work.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public abstract class UsableWithPartyMarkers : Usable
    {
        public static new readonly System.Guid TypeID = new System.Guid("3826ee58-bfcc-43fc-84a8-0688e3f0b642");
        public Transform[] PartyMarkers = new Transform[0];
        public float UseRadius = 2f;
        public float ArrivalDistance = 1f;

        private bool m_gathering;

        public override float UsableRadius { get { return UseRadius; } }
        public override float ArrivalRadius { get { return ArrivalDistance; } }

        /// <summary>How far from its marker a party member may stand.</summary>
        public virtual float DesiredPartyMemberRadius { get { return 0.5f; } }

        public bool HasPartyMarkers { get { return PartyMarkers != null && PartyMarkers.Length > 0; } }

        private static List<PartyMember> Party { get { return SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers(); } }

        public Vector3 GetMarkerPosition(PartyMember member)
        {
            int slot = member != null ? Mathf.Max(0, Party.IndexOf(member)) : 0;
            if (!HasPartyMarkers || PartyMarkers[slot % PartyMarkers.Length] == null) return transform.position;
            return PartyMarkers[slot % PartyMarkers.Length].position;
        }

        /// <summary>Called once every user stands at its place; true if the usable did its work.</summary>
        protected virtual bool NotifyAllUsersPresent() { return true; }

        public override bool Use(GameObject user)
        {
            if (!base.Use(user)) return false;
            if (!HasPartyMarkers) return NotifyAllUsersPresent();
            foreach (PartyMember member in Party)
            {
                AIController ai = member.GetComponent<AIController>();
                if (ai != null) ai.BehaviorStack.PushBehavior(AIBehaviorManager.AllocateMoveBehavior(GetMarkerPosition(member), DesiredPartyMemberRadius, MovementType.Walk));
            }
            m_gathering = true;
            return true;
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (!m_gathering) return;
            float radius = DesiredPartyMemberRadius + 0.1f;
            foreach (PartyMember member in Party)
                if (Onyx.Math.Distance2DSquared(member.transform.position, GetMarkerPosition(member)) > radius * radius) return;
            m_gathering = false;
            NotifyAllUsersPresent();
        }
    }
}
