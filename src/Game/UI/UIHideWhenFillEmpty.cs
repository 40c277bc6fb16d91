/*
 * Each frame, enables the attached widget only while the Target sprite's fill amount is above
 * zero, hiding it when empty.
 */
namespace Game.UI {
    [UnityEngine.RequireComponent(typeof(UIWidget))]
    public class UIHideWhenFillEmpty : UnityEngine.MonoBehaviour
    {
        public UISprite Target;
        private UIWidget m_Widget;

        private void Start()
        {
            m_Widget = GetComponent<UIWidget>();
        }

        private void Update()
        {
            m_Widget.enabled = Target.fillAmount > 0;
        }
    }
}
