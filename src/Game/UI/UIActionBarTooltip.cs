/*
 * A single label tooltip for action-bar buttons, reached through a static Instance that is set on
 * awake and cleared on destroy. GlobalShow writes the text and then anchors the tooltip to the
 * given widget.
 */
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIActionBarTooltip : UIBaseTooltip
    {
        public static UIActionBarTooltip Instance { get; private set; }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            Instance = this;
        }

        protected override void OnyxDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            base.OnyxDestroy();
        }

        protected void SetText(string text)
        {
            this.Label.text = text;
        }

        /// <summary>
        /// Does nothing when no instance exists. The text is set before Show so the tooltip never
        /// appears with the previous label.
        /// </summary>
        public static void GlobalShow(UIWidget button, string text)
        {
            if (Instance != null)
            {
                Instance.SetText(text);
                Instance.Show(button);
            }
        }

        //-- Data
        public TextMeshPro Label;
    }
}
