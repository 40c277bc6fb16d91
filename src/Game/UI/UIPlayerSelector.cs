/*
 * Provides the player character's CharacterStats as a selection. It checks every frame and raises
 * the change event whenever the selection is null or belongs to a different GameObject than the
 * player character.
 */
using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.UI
{
    [ClassTooltip("ISelectAnObject component that always selects the player character.")]
    public class UIPlayerSelector : MonoBehaviour, ISelectAnObject<CharacterStats>, IMonoBehaviour
    {
        public CharacterStats SelectedObject { get; private set; }
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
        private void Update()
        {
            if (SelectedObject == null || SelectedObject.gameObject != GameState.PlayerCharacter.gameObject)
            {
                SelectedObject = ComponentUtils.GetComponent<CharacterStats>(GameState.PlayerCharacter);
                m_onSelectedObjectChanged.Trigger();
            }
        }

        /// <summary>
        /// Explicit implementation, so the event is reachable only through the ISelectAnObject
        /// interface.
        /// </summary>
        OnyxEvent ISelectAnObject<CharacterStats>.OnSelectedObjectChanged
        {
            get { return m_onSelectedObjectChanged; }
        }
    }
}
