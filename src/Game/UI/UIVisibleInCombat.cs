/*
 * Every frame, fades this object's panel and widget to 0 or 1 alpha depending on whether combat is
 * active, with Invert choosing which state shows it.
 */
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Component to visually hide/show a component in combat or reverse at runtime.
    /// </summary>
    public class UIVisibleInCombat : MonoBehaviour
    {
        public bool Invert = false;

        private UIWidget m_Widget = null;
        private UIPanel m_Panel = null;

        private void Awake()
        {
            m_Widget = GetComponent<UIWidget>();
            m_Panel = GetComponent<UIPanel>();
        }

        private void OnDestroy()
        {
            ComponentUtils.NullOutObjectReferences(this);
        }

        private void Update()
        {
            // Alpha is 0 when InCombat equals Invert. With Invert false, the object is hidden
            // outside combat and shown in it; with Invert true, it is hidden in combat.
            float alpha = GameState.InCombat == Invert ? 0.0f : 1.0f;

            if ( m_Panel )
            {
                m_Panel.alpha = alpha;
            }

            if ( m_Widget )
            {
                m_Widget.alpha = alpha;
            }
        }
    }
}
