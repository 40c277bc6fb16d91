/*
 * Shows the selected character's concentration stack count. The count is checked every frame and
 * on each selection change, and the label is only rewritten when the count differs from the cached
 * value. HideIfNone hides the label by setting its alpha instead of deactivating it.
 */
using TMPro;

namespace Game.UI
{
  [ClassTooltip("Fills in the attached label with the number of concentration effects on the selected character.")]
  [UnityEngine.RequireComponent(typeof(TextMeshPro))]
  public class UICharacterConcentrationGetter : UIParentSelectorListener<CharacterStats>
  {
    [UnityEngine.Tooltip("If set, includes a 'Concentration: ' prefix.")]
    public bool IncludeLabel;
    [UnityEngine.Tooltip("If set, the label hides itself if the character has no concentration.")]
    public bool HideIfNone;

    private TextMeshPro m_label;
    /// <summary>
    /// It starts at -1, below any real count, so the first Refresh always writes the label.
    /// </summary>
    private int m_cachedConcentrationCount = -1;

    protected override void OnyxAwake()
    {
      base.OnyxAwake();

      m_label = GetComponent<TextMeshPro>();
    }

    protected override void OnyxUpdate()
    {
      base.OnyxUpdate();

      Refresh();
    }

    protected override void NotifySelectionChanged(CharacterStats selection)
    {
      Refresh();

      base.NotifySelectionChanged(selection);
    }

    private void Refresh()
    {
      // When no character is selected, the count is taken as zero stacks.
      var currConcentrationStacks = !ParentSelector.SelectedObject ? 0 : ParentSelector.SelectedObject.GetConcentrationStacks();
      if (currConcentrationStacks == m_cachedConcentrationCount)
      {
        return;
      }
      m_cachedConcentrationCount = currConcentrationStacks;

      if (currConcentrationStacks == 0 && HideIfNone)
      {
        // Alpha 0 keeps the object active and keeps its old text, and a later nonzero count sets
        // the alpha back to 1.
        m_label.alpha = 0f;
      }
      else if (IncludeLabel)
      {
        m_label.alpha = 1f;
        m_label.text = GuiStringTable.Format(1729, currConcentrationStacks.ToStringObfuscate());
      }
      else
      {
        m_label.alpha = 1f;
        m_label.text = currConcentrationStacks.ToStringObfuscate();
      }
    }
  }
}
