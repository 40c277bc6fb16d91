/*
 * Fills the notification panel from a list of queued tutorials, showing at most five and the most
 * recently added first.
 */
using System.Collections.Generic;

namespace Game.UI
{
    public class UITutorialNotificationItemGrid : UIPopulator
    {
        private const int MaxTutorialsVisible = 5;

        private List<UITutorialNotificationManager.TutorialNotification> m_queuedTutorials = new List<UITutorialNotificationManager.TutorialNotification>();
     
        public void SetTutorials(List<UITutorialNotificationManager.TutorialNotification> tutorials)
        {
            // This keeps a reference to the caller's list, not a copy; the manager passes its own
            // queue.
            m_queuedTutorials = tutorials;
            Refresh();
        }

        private void Refresh()
        {
            Populate(0);

            int tutorialCount = 0;            
            // Walks from the end so the newest entries come first. For example, with 7 queued,
            // indices 6 to 2 are shown and 0 and 1 are left out until others are dismissed.
            for(int i = m_queuedTutorials.Count - 1; i >= 0; --i)
            {
                UITutorialNotificationGridItem tutorial = ActivateClone<UITutorialNotificationGridItem>();
                tutorial.SetTutorial(m_queuedTutorials[i]);
                
                tutorialCount++;
                if (tutorialCount >= MaxTutorialsVisible)
                {
                    break;
                }
            }
        }

    }
}
