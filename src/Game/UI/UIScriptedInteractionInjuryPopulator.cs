/*
 * Fills a portrait's injury strip with one icon per status effect and slides it in and out through
 * a tween aggregator; the icons are only removed after the hide tween has finished.
 */
using UnityEngine;

using Game.GameData;

namespace Game.UI
{
    public class UIScriptedInteractionInjuryPopulator : UIPopulator
    {
        public bool IsVisible { get; private set; }
        private UITweenerAggregator m_tweener;

        public void AddInjury(StatusEffectInstance statusEffect)
        {
            UIIconDisplay display = ActivateClone<UIIconDisplay>();
            display.Load(statusEffect);
        }

        /// <summary>
        /// The aggregator's finished event is hooked only once, on first lookup.
        /// </summary>
        private void FindTweener()
        {
            if (m_tweener == null)
            {
                m_tweener = GetComponent<UITweenerAggregator>();
                m_tweener.OnAllFinished += OnTweenEnded;
            }
        }

        public void Show()
        {
            if (!IsEmpty)
            {
                FindTweener();
                IsVisible = true;
                m_tweener.Play(true);
            }
        }

        public void Hide()
        {
            FindTweener();
            m_tweener.Play(false);
        }

        /// <summary>
        /// Only the reverse (hide) run clears the clones, so the icons stay on screen while hiding.
        /// </summary>
        private void OnTweenEnded(UITweenerAggregator sender)
        {
            if (sender.forward == false)
            {
                Populate(0);
                IsVisible = false;
            }
        }
    }
}
