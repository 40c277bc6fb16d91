/*
 * Loops two pulse tweens while the selected character has concentration, and switches them to play
 * once when it doesn't. The check runs again whenever a status effect is added or cleared. The
 * class holds subscriptions on the selected character's status effect manager and drops them on
 * every selection change and on destroy.
 */
using UnityEngine;

namespace Game.UI
{
  public class UICharacterConcentrationSignal : UIParentSelectorListener<CharacterStats>
  {
    [SerializeField] private UITweenerAggregator m_pulse1Tween;
    [SerializeField] private UITweenerAggregator m_pulse2Tween;

    private CharacterStats m_selectedCharacter;

    protected override void OnyxDestroy()
    {
      Unsubscribe();

      base.OnyxDestroy();
    }

    protected override void NotifySelectionChanged(CharacterStats selection)
    {
      // Unsubscribe reads m_selectedCharacter, so it has to run before that field is replaced.
      // Otherwise the old character's handlers would stay attached.
      Unsubscribe();

      if (selection)
      {
        selection.StatusEffectManager.OnAddStatusEffect += OnAddStatusEffect;
        selection.StatusEffectManager.OnClearStatusEffect += OnClearStatusEffect;
      }

      m_selectedCharacter = selection;

      UpdateActive();

      base.NotifySelectionChanged(selection);
    }

    private void Unsubscribe()
    {
      if (m_selectedCharacter)
      {
        m_selectedCharacter.StatusEffectManager.OnAddStatusEffect -= OnAddStatusEffect;
        m_selectedCharacter.StatusEffectManager.OnClearStatusEffect -= OnClearStatusEffect;
      }
    }

    private void OnAddStatusEffect(StatusEffectManager manager, StatusEffectInstance instance)
    {
      UpdateActive();
    }

    private void OnClearStatusEffect(StatusEffectManager manager, StatusEffectInstance instance)
    {
      UpdateActive();
    }

    private void UpdateActive()
    {
      if (m_selectedCharacter && m_selectedCharacter.HasConcentration())
      {
        m_pulse1Tween.SetStyle(UITweener.Style.Loop);
        m_pulse2Tween.SetStyle(UITweener.Style.Loop);
        m_pulse1Tween.Play(true);
        m_pulse2Tween.Play(true);
      }
      else
      {
        // Without concentration the style changes to Once, but Play is not called again.
        m_pulse1Tween.SetStyle(UITweener.Style.Once);
        m_pulse2Tween.SetStyle(UITweener.Style.Once);
      }
    }
  }
}
