/*
 * Keeps the conversation history panel. A box copied in from the same speaker object as the most
 * recent entry is appended to that entry; any other box becomes a new pooled node. The text
 * overload always adds a new node shown as the player's. The collapse button's handler is
 * subscribed on awake and removed on destroy, and it asks the conversation manager to toggle the
 * history panel.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIConversationHistory : Onyx.OnyxBehavior
    {
        public UIMultiSpriteImageButton CollapseButton;
        public UIConversationHistoryPopulator ContentList;
        public UIDraggablePanel DragPanel;
        public UITweener TweenOnShowHide;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            if (CollapseButton)
            {
                CollapseButton.onClick += OnCollapseButton;
            }
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            if (CollapseButton)
            {
                CollapseButton.onClick -= OnCollapseButton;
            }
        }

        void OnCollapseButton(GameObject go)
        {
            UIConversationManager.Instance.ToggleHistoryPanel(false);
        }

        public void AddHistoryNode( UIConversationBox boxToCopy )
        {
            GameObject mostRecentNodeGo = ContentList.GetMostRecentNode();
            UIConversationBox mostRecentNodeBox = ComponentUtils.GetComponent<UIConversationBox>(mostRecentNodeGo);

            // Entries merge only when the speaker objects are the same; two null speakers also
            // count as the same.
            if (mostRecentNodeBox != null && mostRecentNodeBox.SpeakerObject == boxToCopy.SpeakerObject)
            {
                mostRecentNodeBox.AppendBox(boxToCopy);
            }
            else
            {
                GameObject nodeGo = ContentList.AddNode();
                UIConversationBox box = nodeGo.GetComponent<UIConversationBox>();
                box.CopyBoxForHistory(boxToCopy);
            }
        }

        public void AddHistoryNode( string text )
        {
            GameObject nodeGo = ContentList.AddNode();
            UIConversationBox box = nodeGo.GetComponent<UIConversationBox>();

            // A clone without a box component receives no text.
            if (box)
            {
                box.CopyTextForHistory(text);
            }
        }

        public void Clear()
        {
            ContentList.ClearAll();
        }
    }
}
