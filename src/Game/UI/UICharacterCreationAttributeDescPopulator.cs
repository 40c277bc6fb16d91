/*
 * Shows a description of one attribute in the screen's shared description window while the pointer
 * is over this widget, using NGUI's hover event hooked up at start and the owner's selected
 * character.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using System;
    using UnityEngine;

    [RequireComponent(typeof(UIWidget))]
    public class UICharacterCreationAttributeDescPopulator : UICharacterCreationElement
    {
        public AttributeType Stat;

        protected override void OnyxStart()
        {
            base.OnyxStart();
            UIEventListener.Get(base.gameObject).onHover += new Action<GameObject, bool>(this.OnHoverCollider);
        }

        private void OnHoverCollider(GameObject go, bool over)
        {
            // Leaving the widget does nothing, so the last description stays until something else
            // sets the window.
            if (over)
            {
                CharacterCreationAttributeDescription inspectable = new CharacterCreationAttributeDescription(CustomGameDataLookup.GetAttributeGameDataObject(this.Stat), base.Owner.SelectedObject);
                base.Owner.DescriptionWindow.Set(inspectable);
            }
        }
    }
}
