/*
 * Keeps a sprite showing the current formation's icon. The sprite is set once in OnyxAwake and
 * then updated from FormationManager's change event. The unsubscribe in OnyxDestroy runs only if
 * the manager still exists.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIGetCurrentFormationIcon : OnyxBehavior
    {
        private UISprite m_sprite;

        protected override void OnyxAwake()
        {
            m_sprite = GetComponent<UISprite>();

            SingletonBehavior<FormationManager>.Instance.OnFormationChanged.Subscribe(NotifyFormationChanged);
            // The handler is called directly after subscribing so the sprite is correct before any
            // change event arrives.
            NotifyFormationChanged(SingletonBehavior<FormationManager>.Instance.CurrentFormationIndex);
            base.OnyxAwake();
        }

        protected override void OnyxDestroy()
        {
            if (SingletonBehavior<FormationManager>.Instance)
            {
                OnyxEventUtility.UnsubscribeSafe(SingletonBehavior<FormationManager>.Instance.OnFormationChanged, NotifyFormationChanged);
            }
            base.OnyxDestroy();
        }

        private void NotifyFormationChanged(int index)
        {
            m_sprite.spriteName = SingletonBehavior<FormationManager>.Instance.GetFormation(index).Icon;
        }
    }
}
