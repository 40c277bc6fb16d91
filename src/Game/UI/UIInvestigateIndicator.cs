/*
 * Shows a stealth icon over a target character, fades it out over a set lifetime and destroys it
 * when it expires. Begin sets the sprite, the world anchor, the target and the lifetime, and it
 * must run before the first update because OnyxUpdate reads the sprite and anchor without checking
 * them. Each update counts down unscaled time and works out the alpha. The icon is hidden in fog,
 * cutscenes, conversations, while the target is inactive, and for guard icons while the guard is
 * in combat. When the icon expires over a living guard, it restarts as a guard icon; otherwise it
 * destroys itself and unregisters its target.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIInvestigateIndicator : OnyxBehavior
    {
        public enum IconType
        {
            Investigate,
            Spotted,
            Guard
        }

        public bool Expired
        {
            get
            {
                // The target check relies on Unity's overloaded null test, so a destroyed target
                // also counts as expired.
                return m_Lifetime <= 0.0f || m_target == null;
            }
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            UIInvestigateManager.UnregisterIcon(m_target);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            bool stopLifetime = false;

            // A guard icon over a living guard never counts down, so it stays at full alpha for as
            // long as the guard lives.
            if (m_iconType == IconType.Guard)
            {
                if (m_targetAi != null)
                {
                    if (m_targetAi.IsGuard)
                    {
                        if (m_targetHealth != null)
                        {
                            if (!m_targetHealth.IsDead)
                            {
                                stopLifetime = true;
                            }
                        }
                    }
                }
            }

            if (!stopLifetime)
            {
                m_Lifetime -= TimeController.UnscaledDeltaTime;
            }

            // With a total of 4 and 2 remaining, totalLerp is 0.5 and fadeLerp is (0.5 - 0.25) /
            // 0.75 ≈ 0.33. The first quarter of the life holds full alpha, and the rest
            // smooth-steps down to zero.
            float totalLerp = 1.0f - (m_Lifetime / m_TotalLifetime);

            float FADE_DELTA = 0.25f;

            float fadeLerp = (totalLerp - FADE_DELTA) / (1.0f - FADE_DELTA);
            m_sprite.alpha = isVisible ? Mathf.SmoothStep(1.0f, 0.0f, totalLerp < FADE_DELTA ? 0.0f : fadeLerp) : 0.0f;

            // These checks run after the fade, so they override its alpha for this frame only.
            if (Cutscene.CutsceneActive || SingletonBehavior<ConversationManager>.Instance.IsConversationOrSIRunning())
            {
                m_sprite.alpha = 0.0f;
            }

            if (m_target && !m_target.activeInHierarchy)
            {
                m_sprite.alpha = 0.0f;
            }
            else if (m_iconType == IconType.Guard && m_targetAi != null)
            {
                if (m_targetAi.IsInCombat)
                {
                    m_sprite.alpha = 0.0f;
                }
            }

            CheckFogOfWarVisibility();

            if (Expired)
            {
                // Begin resets the lifetime and switches the icon to Guard, so a Spotted or
                // Investigate icon over a living guard becomes a lasting guard icon instead of
                // being destroyed.
                if (m_targetAi != null && m_targetAi.IsGuard && m_targetHealth != null && !m_targetHealth.IsDead)
                {
                    Begin(m_target, IconType.Guard, m_TotalLifetime);
                }
                // non-guards and dead guards get destroyed
                else
                {
                    ResourceManager.DestroyGameObject(gameObject);
                }
            }
        }

        public void Begin(GameObject target, IconType iconType, float duration)
        {
            // Components are cached on the first call, so later calls to Begin reuse them.
            if (m_sprite == null)
            {
                m_sprite = GetComponent<UISprite>();
            }

            switch (iconType)
            {
                case IconType.Investigate: 
                    m_sprite.spriteName = "ICO_stealth_curious"; 
                    break;
                case IconType.Spotted: 
                    m_sprite.spriteName = "ICO_stealth_alert"; 
                    break;
                case IconType.Guard: 
                    m_sprite.spriteName = "ICO_stealth_guard"; 
                    break;
            }

            m_sprite.MakePixelPerfect();

            if (m_worldAnchor == null)
            {
                m_worldAnchor = GetComponent<UIAnchorToWorld>();
            }

            m_iconType = iconType;
            m_worldAnchor.Anchor = m_target = target;
            m_targetAi = ComponentUtils.GetComponent<AIController>(m_target);
            m_targetHealth = ComponentUtils.GetComponent<Health>(m_target);

            // The check is throttled, so a call to Begin soon after an earlier check keeps the
            // cached visibility.
            CheckFogOfWarVisibility();

            m_TotalLifetime = duration;
            m_Lifetime = m_TotalLifetime;
        }
        
        private void CheckFogOfWarVisibility()
        {
            // The timestamp starts at -1, so the first call always checks. After that, the fog
            // query runs at most once every 0.33 seconds of scaled Time.time.
            if ((m_LastCheckVisibilityTimestamp < 0.0f) ||
                (Time.time - m_LastCheckVisibilityTimestamp > VISIBILITY_CHECK_DUR))
            {
                isVisible = m_worldAnchor.Anchor != null && FogOfWar.IsFullyVisible(m_worldAnchor.Anchor.transform.position);
                m_LastCheckVisibilityTimestamp = Time.time;
            }
        }

        private GameObject m_target;
        private AIController m_targetAi;
        private Health m_targetHealth;
        private IconType m_iconType;
        private UISprite m_sprite;
        private float m_Lifetime;
        private float m_TotalLifetime;

        private const float VISIBILITY_CHECK_DUR = 0.33f;

        private UIAnchorToWorld m_worldAnchor;
        private float m_LastCheckVisibilityTimestamp = -1.0f;
        private bool isVisible = true;
    }
}
