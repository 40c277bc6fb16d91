/*
 * Creates retargeting markers by cloning a template element under the template's own parent and
 * activating the copy. The template itself is deactivated on awake so that it never shows.
 * UnselectedAlpha is the dimmed alpha that elements use when their character is not the only one
 * selected.
 */
namespace Game.UI
{
    /// <summary>
    /// Manages generation and clean up of UIRetargetingElement.
    /// </summary>
    public class UIRetargetingManager : Onyx.SingletonBehavior<UIRetargetingManager>
    {
        [UnityEngine.SerializeField]
        private UIRetargetingElement m_baseElement;
        public float UnselectedAlpha = 0.5f;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_baseElement.gameObject.SetActive(false);
        }

        public UIRetargetingElement Allocate()
        {
            var newGo = UnityEngine.Object.Instantiate(m_baseElement.gameObject, m_baseElement.transform.parent);
            newGo.SetActive(true);
            return newGo.GetComponent<UIRetargetingElement>();
        }
    }
}
