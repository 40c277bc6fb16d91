/*
 * Holds the selected CharacterStats for child UI and raises OnSelectedObjectChanged on every
 * assignment. The IMonoBehaviour members are explicit interface implementations that forward to
 * the component's own enabled, name, gameObject and transform.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Simple component that allows a specific GameObject to act as a selection parent for specifically
    /// CharacterStats.
    /// </summary>
    public class UISelectionParent : MonoBehaviour, ISelectAnObjectMutable<CharacterStats>
    {
        private CharacterStats m_selectedCharacter;
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        public CharacterStats SelectedObject
        {
            get { return m_selectedCharacter; }
            // No comparison with the old value, so listeners are notified for repeated and null
            // assignments too.
            set
            {
                m_selectedCharacter = value;
                OnSelectedObjectChanged.Trigger();
            }
        }

        public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

        #region IMonoBehaviour Interface Implementation

        bool IMonoBehaviour.enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        string IMonoBehaviour.name
        {
            get { return name; }
            set { name = value; }
        }

        GameObject IMonoBehaviour.gameObject
        {
            get { return gameObject; }
        }

        Transform IMonoBehaviour.transform
        {
            get { return transform; }
        }

        #endregion
    }
}
