/*
 * Sets a sprite's fill amount each frame from the selected character's attack intro progress. The
 * fill is zero when there is no controller, no current behavior, or a current state that isn't an
 * attack intro.
 */
using UnityEngine;

namespace Game.UI
{
  [RequireComponent(typeof(UISprite))]
  public class UICharacterCastProgressGetter : UIParentSelectorListener<CharacterStats>
  {
    private AIController m_selectedController;
    private UISprite m_sprite;

    protected override void OnyxAwake()
    {
      base.OnyxAwake();
      m_sprite = GetComponent<UISprite>();
    }

    protected override void OnyxUpdate()
    {
      base.OnyxUpdate();

      if (m_selectedController)
      {
        if (m_selectedController.BehaviorStack.CurrentBehavior != null)
        {
          Game.AI.AttackIntroState attackIntro = m_selectedController.BehaviorStack.CurrentBehavior.CurrentState as Game.AI.AttackIntroState;
          m_sprite.fillAmount = attackIntro == null ? 0.0f : attackIntro.GetNormalizedProgress();
        }
        else
        {
          m_sprite.fillAmount = 0.0f;
        }
      }
      else
      {
        m_sprite.fillAmount = 0.0f;
      }
    }

    protected override void NotifySelectionChanged(CharacterStats selection)
    {
      base.NotifySelectionChanged(selection);
      m_selectedController = ComponentUtils.GetComponent<AIController>(selection);

      // Running the update at once makes the fill match the new selection without waiting for the
      // next frame.
      OnyxUpdate();
    }
  }
}
