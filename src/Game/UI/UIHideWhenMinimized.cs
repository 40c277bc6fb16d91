/*
 * Each frame, sets the attached widget's alpha from the controller's minimized state: hidden when
 * minimized, or when not minimized if Invert is set.
 */
namespace Game.UI {
    [UnityEngine.RequireComponent(typeof(UIWidget))]
    public class UIHideWhenMinimized : UnityEngine.MonoBehaviour
    {
        public UIHUDMinimizeButton Controller;
        public bool Invert;
        private UIWidget m_Widget;

        private void Start()
        {
            m_Widget = GetComponent<UIWidget>();
        }

        private void Update()
        {
            m_Widget.alpha = (Controller.MinimizedState ^ Invert) ? 0 : 1;
        }
    }
}
