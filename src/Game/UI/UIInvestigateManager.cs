/*
 * Keeps one investigation icon per world object, each copied from a hidden template and parented
 * under this object. Callers use the static ShowIcon and UnregisterIcon, which do nothing while no
 * instance is live. The instance registers itself in OnyxAwake and clears itself in OnyxDestroy.
 * ShowIcon reuses the icon already mapped to a target or makes a new one, then restarts it with
 * the given type and duration. UnregisterIcon drops the mapping, so the next ShowIcon for that
 * target builds a fresh icon.
 */
using Game;
using Game.UI;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
    public class UIInvestigateManager : OnyxBehavior
    {
        public GameObject IconProfab;
        static public UIInvestigateManager Instance { get; private set; }

        private Dictionary<GameObject, UIInvestigateIndicator> m_liveIndicators = new Dictionary<GameObject, UIInvestigateIndicator>();

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            
            Instance = this;
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            if (IconProfab.GetComponent<UIInvestigateIndicator>() == null)
            {
                Debug.LogError("UIInvestigateManager prefab isn't a UIInvestigateIndicator.");
            }

            // The template is hidden so it never shows on its own; each copy is switched on in
            // InstantiateIcon.
            IconProfab.SetActive(false);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            // Instance is cleared only if it still points here, so a newer manager that has
            // already taken over stays registered.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public static void ShowIcon(GameObject target, UIInvestigateIndicator.IconType iconType, float duration = 1f)
        {
            if (Instance)
            {
                Instance.ShowIconImpl(target, iconType, duration);
            }
        }

        private void ShowIconImpl(GameObject target, UIInvestigateIndicator.IconType iconType, float duration = 1f)
        {
            // Nothing is shown or created while the in-game UI flag is hidden.
            if (!InGameHUD.Instance.GetHudFlagVisible(HUDVisibleFlags.InGameUI))
            {
                return;
            }

            UIInvestigateIndicator indicator;
            bool found = m_liveIndicators.TryGetValue(target, out indicator);
            
            if (!found)
            {
                indicator = InstantiateIcon();
                m_liveIndicators.Add(target, indicator);
            }
            
            indicator.Begin(target, iconType, duration);
        }

        public static void UnregisterIcon(GameObject target)
        {
            if (Instance)
            {
                Instance.m_liveIndicators.Remove(target);
            }
        }

        private UIInvestigateIndicator InstantiateIcon()
        {
            GameObject go = NGUITools.AddChild(gameObject, IconProfab.gameObject);
            go.SetActive(true);
            go.transform.localScale = IconProfab.transform.localScale;
            return go.GetComponent<UIInvestigateIndicator>();
        }
    }
}
