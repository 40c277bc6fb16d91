/*
 * Exposes a selected class and a change event through ISelectAnObject on a character listener.
 * SelectedObject has a private setter, so only this class can change it.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
  [ClassTooltip("Listens to the parent character. Selects that character's class.")]
  public class UICharacterClassSelector : UIParentCharacterSelectorListener, ISelectAnObject<CharacterClassGameData>
  {
    public CharacterClassGameData SelectedObject { get; private set; }

    private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
    public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }
  }
}
