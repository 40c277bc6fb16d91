/*
 * Shows one tutorial in the journal as a stack of page widgets, one per display in the tutorial.
 * Load stores the tutorial, and Reload clears every existing page, sets the journal window title,
 * then fills the pages in order. Page widgets are reused across tutorials and never destroyed, so
 * any surplus pages stay cleared and hidden.
 */
namespace Game.UI
{
    using Game.GameData;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class UIJournalTutorial : MonoBehaviour
    {
        /// <summary>
        /// Pages are created lazily and never removed. An index past the list returns null unless
        /// shouldAddChild is set, and then exactly one clone of RootPage is appended under Table.
        /// Callers must therefore ask for indices in ascending order, as Reload does.
        /// </summary>
        private UIJournalTutorialPage GetChild(int index, bool shouldAddChild)
        {
            if (this.m_children == null)
            {
                this.m_children = new List<UIJournalTutorialPage>();
            }
            if (index < this.m_children.Count)
            {
                return this.m_children[index];
            }
            if (shouldAddChild)
            {
                GameObject child = NGUITools.AddChild(this.Table.gameObject, this.RootPage.gameObject);
                UIJournalTutorialPage component = child.GetComponent<UIJournalTutorialPage>();
                this.m_children.Add(component);
                return component;
            }
            return null;
        }

        public void Load(TutorialGameData content)
        {
            this.m_currentTutorial = content;
            this.Reload();
        }

        private void Reload()
        {
            this.Clear();
            UISingletonHudWindow<UIJournalManager>.Instance.SetTitle((this.m_currentTutorial != null) ? this.m_currentTutorial.GetTitle() : string.Empty);
            for (int i = 0; (this.m_currentTutorial != null) && (i < this.m_currentTutorial.Display.Length); i++)
            {
                UIJournalTutorialPage child = this.GetChild(i, true);
                child.Load(this.m_currentTutorial.Display[i], i, this.m_currentTutorial.Display.Length);
            }
        }

        public UITable Table;
        private TutorialGameData m_currentTutorial;
        private List<UIJournalTutorialPage> m_children;
        public UIJournalTutorialPage RootPage;

        /// <summary>
        /// Pages are cleared rather than destroyed. A 2-display tutorial loaded after a 4-display
        /// one refills pages 1 and 2 and leaves pages 3 and 4 hidden.
        /// </summary>
        private void Clear()
        {
            if (this.m_children != null)
            {
                for (int i = 0; i < this.m_children.Count; i++)
                {
                    this.m_children[i].Clear();
                }
            }
        }
    }
}
