/*
 * One row of the tutorial notification list: it shows a tutorial title and a new marker, and
 * forwards view and dismiss clicks to the manager singleton along with the notification it was
 * given. The grid calls SetTutorial on each clone it activates.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UITutorialNotificationGridItem : OnyxBehavior
    {
        public UIMultiSpriteImageButton ViewButton;
        public UIMultiSpriteImageButton DismissButton;
        public TextMeshPro TutorialTitle;
        public UISprite NewTutorialSprite;        

        private UITutorialNotificationManager.TutorialNotification m_tutorial;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // Handlers are attached once in Awake, so a reused row keeps them and only its
            // m_tutorial changes.
            ViewButton.onClick += OnViewClick;
            DismissButton.onClick += OnDismissClick;
        }

        public void SetTutorial(UITutorialNotificationManager.TutorialNotification tutorial)
        {
            m_tutorial = tutorial;

            TextContainer container = TutorialTitle.GetComponent<TextContainer>();
            if ( !!container )
            {
                // The title's text container is fixed at a height of 50 before the text is set.
                container.height = 50.0f;
            }

            TutorialTitle.text = m_tutorial.TutorialData.GetTitle();
            // IsNew is true for freshly queued notifications and cleared by the manager each time
            // the panel hides.
            NewTutorialSprite.gameObject.SetActive(m_tutorial.IsNew);
        }

        private void OnViewClick( GameObject go )
        {
            UITutorialNotificationManager.Instance.DisplayTutorialForNotification(m_tutorial);
        }

        private void OnDismissClick( GameObject go )
        {
            UITutorialNotificationManager.Instance.DismissTutorial(m_tutorial);
        }
    }
}
