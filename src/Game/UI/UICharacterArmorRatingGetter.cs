/*
 * Adds one cloned row per damage type whose armor rating differs from the character's all-types
 * rating, or to which the character is immune. Each row's stat, icon and breakdown tooltip are set
 * to that type. A selection change only records the character, and the rebuild runs in the next
 * late update.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
  public class UICharacterArmorRatingGetter : UIParentSelectorListenerPopulator<CharacterStats>
  {
    private CharacterStats m_needsReload;

    protected override void NotifySelectionChanged(CharacterStats selection)
    {
      base.NotifySelectionChanged(selection);
      // Storing the selection defers the rebuild, so several changes before the late update cause
      // only one rebuild, for the last character.
      m_needsReload = selection;
    }

    protected override void OnyxLateUpdate()
    {
      base.OnyxLateUpdate();
      if (m_needsReload)
      {
        ReloadCharacter(m_needsReload);
        m_needsReload = null;
      }
    }

    private void MarkReload(CharacterStats pai)
    {
      m_needsReload = pai;
    }

    private void ReloadCharacter(CharacterStats stats)
    {
      Populate(0);
      
      var totalGeneralAR = stats.CalculateArmorRating(DamageType.All);
      for (DamageType i = DamageType.Slash; i < DamageType.All; i++)
      {
        var curAR = stats.CalculateArmorRating(i);
        // Example: if All gives 5, a type at 5 without immunity gets no row, while a type at 7, or
        // an immune type, gets one.
        if(curAR != totalGeneralAR || stats.IsImmuneToDamageType(i))
        {
          var o = ActivateClone();
          var getter = o.GetComponentInChildren<UICharacterStatGetter>();
          if (getter)
          {
            getter.Damage = i;
          }

          var iconGetter = o.GetComponentInChildren<UICharacterStatIconGetter>();
          if (iconGetter)
          {
            iconGetter.Damage = i;
          }

          var tooltipper = o.GetComponentInChildren<UIStatBreakdownTrigger>();
          if (tooltipper)
          {
            tooltipper.Stat = UIStatBreakdownTrigger.Style.ArmorRating;
            tooltipper.DamageType = i;
          }
        }
      }
    }
  }
}
