/*
 * Lets the player rename the selected ship through a TMP input field. The field shows the ship's
 * name on each selection change, and the edit button focuses it. Submitting or deselecting writes
 * the text back through SetName. Listeners are added on enable and removed on disable, so they are
 * held only while the object is active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI
{
  [RequireComponent(typeof(TMP_InputField))]
  public class UIShipNameInputSetter : UIParentSelectorListener<ShipConfiguration>
  {
    [SerializeField]
    private GameObject m_editButton = null;

    private TMP_InputField m_input = null;

    protected override void OnyxAwake()
    {
      base.OnyxAwake();
      m_input = GetComponent<TMP_InputField>();
    }

    protected override void OnyxEnable()
    {
      base.OnyxEnable();

      m_input.onSubmit.AddListener(OnSubmit);
      m_input.onDeselect.AddListener(OnDeselect);
      UIEventListener.Get(m_editButton).onClick += OnEdit;
    }

    protected override void OnyxDisable()
    {
      base.OnyxDisable();

      m_input.onSubmit.RemoveListener(OnSubmit);
      m_input.onDeselect.RemoveListener(OnDeselect);
      UIEventListener.Get(m_editButton).onClick -= OnEdit;
    }

    private void OnEdit(GameObject sender)
    {
      m_input.ActivateInputField();
    }

    protected override void NotifySelectionChanged(ShipConfiguration selection)
    {
      base.NotifySelectionChanged(selection);

      m_input.text = selection == null ? string.Empty : selection.ShipName;
    }
    
    private void OnDeselect(string newText)
    {
      SetName(newText);
    }

    private void OnSubmit(string newText)
    {
      SetName(newText);

      m_input.DeactivateInputField();
      // Submitting also ends editing and clears the event system's selection.
      EventSystem.current.SetSelectedGameObject(null);
    }

    private void SetName(string newText)
    {
      // An empty entry restores the field to the ship's current name instead of renaming the ship;
      // both branches need a selected ship.
      if(string.IsNullOrEmpty(newText))
      {
        m_input.text = ParentSelector.SelectedObject.ShipName;
      }
      else
      {
        ParentSelector.SelectedObject.ShipName = newText;
      }
    }
  }
}
