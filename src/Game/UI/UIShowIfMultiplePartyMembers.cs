/*
 * Each frame, sets the attached UIWidget's alpha to 0 when the active primary party has one member
 * or none, and to 1 otherwise.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIShowIfMultiplePartyMembers : MonoBehaviour
    {
        private UIWidget m_Widget;

        void Start()
        {
            m_Widget = GetComponent<UIWidget>();
        }

        void Update()
        {
            if (m_Widget)
            {
                m_Widget.alpha = SingletonBehavior<PartyManager>.Instance.GetActivePrimaryPartyMembers().Count <= 1 ? 0 : 1;
            }
        }

        void OnDestroy()
        {
            ComponentUtils.NullOutObjectReferences(this);
        }
    }
}
