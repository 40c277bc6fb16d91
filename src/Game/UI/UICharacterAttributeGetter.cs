/*
 * Shows the selected character's value for the attribute picked by an attribute selector found
 * from this transform. The value is coloured by comparing the calculated value with the base
 * value. The label reloads when either the character or the attribute selection changes.
 */
using UnityEngine;
using TMPro;
using Game.GameData;
using Onyx;

namespace Game.UI
{
  [ClassTooltip("Fills the attached label with the value of the specified attribute for the selected character.")]
  [RequireComponent(typeof(TMP_Text))]
  public class UICharacterAttributeGetter : UIParentCharacterSelectorListener
  {
    private TMP_Text m_label;

    private ISelectAnObject<AttributeGameData> m_attributeSelector;

    private int baseAttribute;
    private int calculatedAttribute;
    private Color textColor;

    public override void FindParent()
    {
      // Subscribing here makes a change of attribute call ReloadCharacter as well, not only a
      // change of character.
      UIParentSelectorListener<AttributeGameData>.FindAndSubscribe(ref m_attributeSelector, transform, OnSelectedAttributeChanged, false);

      base.FindParent();
    }

    private void OnSelectedAttributeChanged()
    {
      ReloadCharacter();
    }

    protected override void ReloadCharacter()
    {
      base.ReloadCharacter();

      CheckFindParent();
      if (m_label == null)
      {
        m_label = GetComponent<TMP_Text>();
      }

      if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
      {
        baseAttribute = ParentInstanceSelector.SelectedObject.GetBaseAttribute((AttributeType)m_attributeSelector.SelectedObject);
        calculatedAttribute = ParentInstanceSelector.SelectedObject.CalculateAttribute((AttributeType)m_attributeSelector.SelectedObject);

        // Example: with a base of 10, a calculated 12 gets the buff link colour, 8 gets the debuff
        // colour and 10 stays black.
        if (calculatedAttribute > baseAttribute)
        {
          textColor = UIGlobalColor.Instance.Get(PresetColor.Link, UIGlobalColor.LinkStyle.Parchment, false, UIGlobalColor.LinkType.Buff);
        }
        else if (calculatedAttribute < baseAttribute)
        {
          textColor = UIGlobalColor.Instance.Get(PresetColor.Link, UIGlobalColor.LinkStyle.Parchment, false, UIGlobalColor.LinkType.Debuff);
        }
        else
        {
          textColor = Color.black;
        }

        // Only the instance selector is read, so creation or data selections leave the label as it
        // was.
        m_label.text = TextTagging.ColorizeText(calculatedAttribute.ToStringLocal(), textColor);
      }
    }
  }
}
