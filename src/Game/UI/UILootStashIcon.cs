/*
 * Shows one pickup icon for an item and plays its child tweens. Once the sprite's alpha reaches
 * zero, the icon deactivates itself and returns itself to the UILootStashIconManager above it for
 * reuse. Begin must run each time a recycled icon is shown.
 */
using UnityEngine;
using Game;

namespace Game.UI
{
    public class UILootStashIcon : Onyx.OnyxBehavior
    {
        public UISprite Sprite;
        public UIWidget Background;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_parent = GetComponentInParent<UILootStashIconManager>();
        }

        private UITweener[] m_Tween;
        private UILootStashIconManager m_parent;
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (Sprite.alpha == 0)
            {
                this.End();
            }
        }
        public void Begin(Item item)
        {
            if(m_Tween == null)
            {
                // The tweeners are looked up once, including inactive children, and cached for
                // every later reuse of this icon.
                m_Tween = GetComponentsInChildren<UITweener>(true);
            }
            gameObject.SetActive(true);
            InGameHUD.SetWidgetIcon(null, Sprite, item);

            // Enable and cue tweeners
            for (int i = 0; i < m_Tween.Length; ++i)
            {
                // Resetting before playing makes a recycled icon start from its first frame
                // instead of from where its last fade stopped.
                m_Tween[i].ResetToStart();
                m_Tween[i].Play(true);
            }
        }
        public void End()
        {
            gameObject.SetActive(false);
            m_parent.RecycleIcon(this);
        }
    }
}
