/*
 * Shows one class name from the character being created: the first class, the second class, or the
 * combined multiclass title. The subclass can be added through string table entry 3504. The label
 * is cleared first and hidden afterwards if nothing was written.
 */
using TMPro;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
  [ClassTooltip("Fills the attached Label with the name of the selected character's class.")]
  [RequireComponent(typeof(TextMeshPro))]
  public class UICharacterCreationClassNameGetterSimple : UIParentCharacterSelectorListener
  {
    private enum CharacterClassIndex { First, Second, Combined }

    private TextMeshPro m_label;
    [Tooltip("Determines whether the displayed icon will belong to the player's first or second class (or combined class name).")]
    [SerializeField] private CharacterClassIndex m_classIndex;
    [SerializeField] private bool m_displaySubclassInParens = true;
    [SerializeField] private bool m_hideLabelIfEmpty = true;

    /// <summary>
    /// Calls CheckFindParent when the creation selector is still null, then reads that selector's
    /// selected object.
    /// </summary>
    private CharacterCreationCharacter m_character
    {
      get
      {
        if (ParentCreationSelector == null)
        {
          CheckFindParent();
        }
        return ParentCreationSelector.SelectedObject;
      }
    }

    protected override void ReloadCharacter()
    {
      base.ReloadCharacter();

      // Cache reference to m_label once character has been assigned.
      if (m_label == null)
      {
        m_label = GetComponent<TextMeshPro>();
      }
      m_label.text = string.Empty;

      var classes = m_character.ClassSelections;

      if (m_classIndex == CharacterClassIndex.First)
      {
        // The First case assumes ClassSelections has at least one entry.
        var firstClass = classes[0];
        var subclass = m_character.GetSubClass(firstClass);
        SetClassLabel(firstClass, subclass, m_label, m_displaySubclassInParens);
      }
      else if (m_classIndex == CharacterClassIndex.Second)
      {
        // The second class is only shown for a multiclass character with a non-empty second entry,
        // and otherwise the label stays empty.
        if (m_character.IsMulticlassCharacter && !Onyx.DataObject.IsNullOrEmpty(classes[1]))
        {
          var firstClass = classes[1];
          var subclass = m_character.GetSubClass(firstClass);
          SetClassLabel(firstClass, subclass, m_label, m_displaySubclassInParens);
        }
      }
      else if (m_classIndex == CharacterClassIndex.Combined)
      {
        // The Combined case writes nothing for a single-class character.
        if (m_character.IsMulticlassCharacter)
        {
          m_label.text = GuiStringTable.GetText(m_character.GetClassTitleStringID(), (Gender)m_character.Gender);
        }
      }

      if (m_hideLabelIfEmpty)
      {
        m_label.gameObject.SetActive(!string.IsNullOrEmpty(m_label.text));
      }
    }

    private void SetClassLabel(CharacterClassGameData classData, CharacterSubClassGameData subclassData, TextMeshPro label, bool showSubclass)
    {
      // A null class leaves the label as ReloadCharacter cleared it.
      if (classData == null)
      {
        return;
      }

      // The subclass is only shown when the option is on and the subclass is present, non-empty
      // and not the global None subclass. Otherwise the plain class name is used.
      if (showSubclass && subclassData != null && !Onyx.DataObject.IsNullOrEmpty(subclassData)
          && subclassData != GlobalReferencesGameData.Instance.NoneSubclass)
      {
        int stringId;
        stringId = 3504;

        m_label.text = GuiStringTable.Format(stringId, classData.GetDisplayName(), subclassData.GetDisplayName());
      }
      else
      {
        m_label.text = classData.GetDisplayName();
      }
    }
  }
}
