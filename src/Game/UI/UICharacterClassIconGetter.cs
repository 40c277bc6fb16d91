/*
 * Shows class icons for the selected character: the first class, the second class or all of them,
 * optionally followed by the overall level. The label is hidden when it ends up empty. Classes are
 * gathered into a static list shared by every instance, refilled at the start of a reload from the
 * instance, creation or data selector. The branch chosen by m_classIndex then reads that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Game.GameData;

namespace Game.UI
{
  [ClassTooltip("Fills the attached Label with the icon of the selected character's class.")]
  [RequireComponent(typeof(TextMeshPro))]
  public class UICharacterClassIconGetter : UIParentCharacterSelectorListener
  {
    private enum CharacterClassIndex
    {
      First,
      Second,
      All,
    }

    private TextMeshPro m_label;
    [Tooltip("Determines whether the displayed icon will belong to the player's first or second class.")]
    [SerializeField]
    private CharacterClassIndex m_classIndex;
    [SerializeField]
    private bool m_includeLevel;
    [SerializeField]
    private bool m_hideLabelIfEmpty = true;

    private CharacterCreationCharacter m_character { get { return ParentCreationSelector.SelectedObject; } }
    private CharacterStats m_characterStats { get { return ParentInstanceSelector.SelectedObject; } }
    /// <summary>
    /// The list is static, so all instances share one buffer. Its contents only hold for the
    /// instance that refilled it, within the same ReloadCharacter call.
    /// </summary>
    private static List<CharacterClassGameData> s_selectedClasses = new List<CharacterClassGameData>();

    protected override void ReloadCharacter()
    {
      base.ReloadCharacter();
      
      // Cache reference to m_label once character has been assigned.
      if (m_label == null)
      {
        m_label = GetComponent<TextMeshPro>();
      }

      var isMulticlass = false;
      var isPartyMember = false;
      var overallLevel = 0;
      s_selectedClasses.Clear();
      if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
      {
        GetClasses(m_characterStats.GetAllClassLevelData());
        isMulticlass = m_characterStats.IsMulticlassed();
        overallLevel = m_characterStats.GetCharacterLevel();
        isPartyMember = Onyx.SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(ParentInstanceSelector.SelectedObject);
      }
      else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
      {
        s_selectedClasses.Clear();
        s_selectedClasses.AddRange(m_character.ClassSelections);
        isMulticlass = m_character.IsMulticlassed();
        overallLevel = m_character.GetCharacterLevel();
        // Party membership picks how the level is formatted below, and a character under creation
        // always counts as a party member.
        isPartyMember = true;
      }
      else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
      {
        GetClasses(ParentDataSelector.SelectedObject.GetAllClassLevelData());
        isMulticlass = ParentDataSelector.SelectedObject.IsMulticlassed();
        overallLevel = ParentDataSelector.SelectedObject.GetCharacterLevel();
        isPartyMember = false;
      }

      if (m_classIndex == CharacterClassIndex.All)
      {
        m_label.text = string.Empty;
        foreach (var charClass in s_selectedClasses)
        {
          m_label.text += TextTagging.CreateTintedSpriteTag(charClass.GetSpriteIcon().SpriteName);
        }
      }
      else if (isMulticlass == false && m_classIndex == CharacterClassIndex.Second || s_selectedClasses.Count < 1)
      {
        m_label.text = string.Empty;
      }
      else if (isMulticlass && m_classIndex == CharacterClassIndex.Second && s_selectedClasses.Count > 1 && !Onyx.DataObject.IsNullOrEmpty(s_selectedClasses[1]))
      {
        m_label.text = TextTagging.CreateTintedSpriteTag(s_selectedClasses[1].GetSpriteIcon().SpriteName);
      }
      else if (m_classIndex == CharacterClassIndex.First && s_selectedClasses.Count > 0 && !Onyx.DataObject.IsNullOrEmpty(s_selectedClasses[0]))
      {
        m_label.text = TextTagging.CreateTintedSpriteTag(s_selectedClasses[0].GetSpriteIcon().SpriteName);
      }
      else
      {
        m_label.text = string.Empty;
        Debug.LogError("Error: UICharacterClassIconGetter failed to populate class icon on gameobject " + name);
      }

      if (m_includeLevel)
      {
        // Party members get their level through ToStringLocal, while all other characters use a
        // different formatting call.
        if (isPartyMember)
        {
          m_label.text += overallLevel.ToStringLocal();
        }
        else
        {
          m_label.text += overallLevel.ToStringObfuscate();
        }
      }

      if (m_hideLabelIfEmpty)
      {
        // This runs after the level is appended, so with m_includeLevel set the label stays
        // visible even when no icon was found.
        m_label.gameObject.SetActive(!string.IsNullOrEmpty(m_label.text));
      }
    }

    /// <summary>
    /// Replaces the shared list's contents with the classes whose level data reports HasClass, in
    /// dictionary enumeration order.
    /// </summary>
    private void GetClasses(Dictionary<CharacterClassGameData, CharacterClassLevelData> classData)
    {
      s_selectedClasses.Clear();
      foreach (var classPair in classData)
      {
        if (classPair.Value.HasClass())
        {
          s_selectedClasses.Add(classPair.Key);
        }
      }
    }
  }
}
