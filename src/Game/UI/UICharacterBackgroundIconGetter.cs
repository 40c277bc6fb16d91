/*
 * Shows the selected character's background as a tinted sprite tag, a space and the background's
 * display name. The label is empty when no background is found.
 */
using UnityEngine;
using TMPro;
using Game.GameData;

namespace Game.UI
{
  [ClassTooltip("Fills the attached Label with the icon of the selected character's background.")]
  [RequireComponent(typeof(TextMeshPro))]
  public class UICharacterBackgroundIconGetter : UIParentCharacterSelectorListener
  {
    private TextMeshPro m_label;
    private BackgroundGameData m_background { get; set; }

    protected override void ReloadCharacter()
    {
      base.ReloadCharacter();

      // Cache reference to m_label once character has been assigned.
      if (m_label == null)
      {
        m_label = GetComponent<TextMeshPro>();
      }

      // The selectors are tried in the order instance, creation, data, and the first one with a
      // selected object supplies the background.
      if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
      {
        m_background = ParentInstanceSelector.SelectedObject.Background;
      }
      else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
      {
        m_background = ParentCreationSelector.SelectedObject.Background;
      }
      else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
      {
        m_background = ParentDataSelector.SelectedObject.Background;
      }
      else
      {
        m_background = null;
      }

      // IsNullOrEmpty guards against both a missing and an empty background before its icon and
      // name are read.
      if (m_label && !Onyx.DataObject.IsNullOrEmpty(m_background))
      {
        m_label.text = TextTagging.CreateTintedSpriteTag(m_background.GetSpriteIcon().SpriteName) + " " + m_background.GetDisplayName();
      }
      else if (m_label)
      {
        m_label.text = string.Empty;
      }
    }
  }
}
