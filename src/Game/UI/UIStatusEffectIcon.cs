/*
 * Caches the UISprite on first load, stores the given status effect bundle, and has InGameHUD set
 * that sprite's icon from it.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIStatusEffectIcon : MonoBehaviour
    {
        StatusEffectBundle m_bundle;
        UISprite m_sprite;

        public void LoadBundle(StatusEffectBundle bundle)
        {
            if (!m_sprite)
                m_sprite = GetComponent<UISprite>();

            m_bundle = bundle;
            InGameHUD.SetWidgetIcon(null, m_sprite, m_bundle);
        }
    }
}
