/*
 * Builds the selected character's class label from several parts: a gendered class title, a link
 * for a single class, subclass names, an ordinal level prefix, and for multiclassed characters a
 * breakdown of each class with icons. The breakdown goes either on indented lines or inline. Data
 * comes from the first of the instance, creation or data selectors that has a selected object.
 * Each step appends to or wraps classString, so the order of the steps fixes the final layout.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TMPro;
using Onyx;
using Game;
using Game.GameData;

namespace Game.UI
{
  [ClassTooltip("Fills the attached Label with the name of the selected character's class.")]
  [RequireComponent(typeof(TextMeshPro))]
  public class UICharacterClassNameGetter : UIParentCharacterSelectorListener
  {
    private TextMeshPro m_label;

    [Tooltip("If set, the label will include a breakdown of each class for multiclass characters.")]
    [SerializeField] private bool m_includeBreakdown;
    [Tooltip("If set, the label will include a breakdown of each class for multiclass characters.")]
    [SerializeField] private bool m_includeBreakdownInline;
    [Tooltip("If set, the label will also mention the character's level.")]
    [SerializeField] private bool m_includeLevel = true;
    [Tooltip("If set, the label will include the names of each subclass, too.")]
    [SerializeField] private bool m_includeSubclasses = true;

    private CharacterCreationCharacter m_character { get { return ParentCreationSelector.SelectedObject; } }
    private CharacterStats m_characterStats { get { return ParentInstanceSelector.SelectedObject; } }

    protected override void ReloadCharacter()
    {
      base.ReloadCharacter();
      
      // Cache reference to m_label once character has been assigned.
      if (m_label == null)
      {
        m_label = GetComponent<TextMeshPro>();
      }
      
      // initialize the return value for the sake of setting the text whenever this method returns.
      var classString = string.Empty;

      var gender = Gender.Neuter;
      var overallLevel = 0;
      var isMulticlass = false;
      Dictionary<CharacterClassGameData, CharacterClassLevelData> classData = null;

      if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
      {
        // attempt to get data from the owner's stats
        gender = m_characterStats.Gender;
        overallLevel = m_characterStats.Level;
        var stringID = m_characterStats.GetClassTitleStringID();
        // With a string id of -1 the title lookup is skipped, and classString stays empty for the
        // later steps to build on.
        if (stringID != -1)
        {
          classString = GuiStringTable.GetText(stringID, gender);
        }

        classData = m_characterStats.GetAllClassLevelData();
        isMulticlass = m_characterStats.IsMulticlassed();
        if (!isMulticlass)
        {
          // Only the instance path wraps a single-class title in a game data link, while the
          // creation and data paths keep plain text.
          classString = GameDataUtility.AddGameDataLink(m_characterStats.GetSingleClass(), classString);
        }
      }
      else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
      {
        // attempt to get data from the creation object
        gender = (Gender)m_character.Gender;
        overallLevel = m_character.GetCharacterLevel();
        var stringID = m_character.GetClassTitleStringID();
        if (stringID != -1)
        {
          classString = GuiStringTable.GetText(stringID, gender);
        }

        classData = m_character.AllClassLevelData;
        isMulticlass = m_character.IsMulticlassed();
      }
      else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
      {
        // attempt to get data from the owner's data object
        gender = ParentDataSelector.SelectedObject.Gender;
        overallLevel = ParentDataSelector.SelectedObject.GetCharacterLevel();
        var stringID = ParentDataSelector.SelectedObject.GetClassTitleStringID();

        if (stringID != -1)
        {
          classString = GuiStringTable.GetText(stringID, gender);
        }

        classData = ParentDataSelector.SelectedObject.GetAllClassLevelData();
        isMulticlass = ParentDataSelector.SelectedObject.IsMulticlassed();
      }

      // add subclasses if this is a single-class character
      if (classData != null && isMulticlass == false && m_includeSubclasses)
      {
        // using this instead of GetSingleActiveClass() because level could be 0
        foreach (var classLevelPair in classData)
        {
          // Each class that reports HasClass and has a non-empty subclass appends that subclass
          // through string table entry 1731, as a linked, gendered name.
          if (classLevelPair.Value.HasClass() && !Onyx.DataObject.IsNullOrEmpty(classLevelPair.Value.CharacterSubClass))
          {
            var subclass = classLevelPair.Value.CharacterSubClass;
            classString += GuiStringTable.Format(1731, GameDataUtility.AddGameDataLink(subclass, subclass.GetDisplayName(gender)));
          }
        }
      }

      // This runs after the subclasses are appended, so the ordinal level formatted with entry
      // 1485 wraps the whole title-plus-subclass string. A level of 0 adds nothing.
      if (m_includeLevel && overallLevel > 0)
      {
        classString = GuiStringTable.Format(1485, Ordinal.Get(overallLevel), classString);
      }

      var hasBreakdown = m_includeBreakdown || m_includeBreakdownInline;
      // The breakdown is only built for multiclassed characters, and either flag turns it on. The
      // inline flag picks the inline layout even when m_includeBreakdown is also set.
      if (classData != null && isMulticlass == true && hasBreakdown)
      {
        var breakdownBuilder = new StringBuilder();

        if (m_includeBreakdownInline == false)
        {
          // The block layout opens an indent tag built from 15, which is closed by the </indent>
          // appended after the loop.
          breakdownBuilder.Append(TextTagging.CreatePercentageIndentTag(15));
        }

        var isFirstClass = true;
        foreach (var pair in classData)
        {
          // Empty class entries and classes that don't report HasClass are skipped and don't clear
          // isFirstClass, so no leading comma appears.
          if (Onyx.DataObject.IsNullOrEmpty(pair.Key) || !pair.Value.HasClass())
          {
            continue;
          }

          var charClass = pair.Key;

          // Inline entries get a comma before every entry but the first, while block entries each
          // start on a new line.
          if (m_includeBreakdownInline == true)
          {
            if (isFirstClass == false)
            {
              breakdownBuilder.Append(GuiStringTable.Comma());
            }
          }
          else
          {
            breakdownBuilder.Append("\n");
          }

          // The sprite name is the icon path's file name without its extension, so "a/b/icon.png"
          // gives "icon".
          breakdownBuilder.Append(TextTagging.CreateTintedSpriteTag(System.IO.Path.GetFileNameWithoutExtension(charClass.Icon)));
          // A non-breaking space keeps the icon and the class name from being split across lines.
          breakdownBuilder.Append('\u00A0');
          breakdownBuilder.Append(GameDataUtility.AddGameDataLink(charClass, charClass.GetDisplayName(gender)));

          // Unlike the single-class step, this only lists a subclass when its SummaryText is zero
          // or more.
          if (Onyx.DataObject.IsNullOrEmpty(pair.Value.CharacterSubClass) == false
              && pair.Value.CharacterSubClass.SummaryText >= 0
              && m_includeSubclasses)
          {
            var subclass = pair.Value.CharacterSubClass;
            breakdownBuilder.AppendGuiFormat(1731, GameDataUtility.AddGameDataLink(subclass, subclass.GetDisplayName(gender)));
          }

          isFirstClass = false;
        }

        if (m_includeBreakdownInline == false)
        {
          breakdownBuilder.Append("</indent>");
        }
        

        // An inline breakdown is wrapped in entry 1731 before it is appended, while a block
        // breakdown is appended as built.
        if (m_includeBreakdownInline)
        {
          classString += GuiStringTable.Format(1731, breakdownBuilder.ToString());
        }
        else
        {
          classString += breakdownBuilder.ToString();
        }
      }

      // A character found in no selector ends with an empty label.
      m_label.text = classString;
    }
  }
}
