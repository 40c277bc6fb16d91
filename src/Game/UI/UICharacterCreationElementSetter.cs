/*
 * Abstract clickable setter: NGUI's click message applies its value through Set, and subclasses
 * decide what Set writes to the character.
 */
using UnityEngine;

namespace Game.UI
{
    [AddComponentMenu("Scripts/Game/UI/CharacterCreation/UICharacterCreationElementSetter")]
    public abstract class UICharacterCreationElementSetter : UICharacterCreationElement
    {
        public abstract void Set();

        private void OnClick()
        {
            Set();
        }

        // If this is the first time on this screen the user should have a default selection
        public virtual void SetIfUndefined() { }
    }
}
