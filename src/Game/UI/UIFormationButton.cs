/*
 * Shows one selectable party formation as a HUD icon. UIFormationSet is told about hovers and
 * clicks, a right click opens that formation in the formations window, and a tooltip shows its
 * name. SetFormation must be called first to bind the index. Until then the index is -1 and never
 * matches the current formation. Every frame, Update shows the active-formation effect only while
 * this button holds the current formation and its icon has stopped moving.
 */
using UnityEngine;
using TMPro;
using Onyx;

namespace Game.UI
{
    public class UIFormationButton : MonoBehaviour
    {
        public TextMeshPro NumberLabel;
        public UISprite Icon;
        public UISprite IconFrame;
        [HideInInspector]
        public string TooltipText;

        private int m_formation = -1;
        private GameObject m_ModalActiveVfx;
        /// <summary>
        /// The icon's position in the previous frame, used to notice when the icon is moving.
        /// </summary>
        private Vector3 m_lastIconPosition = new Vector3();

        void Update()
        {
            if (SingletonBehavior<FormationManager>.Instance != null && Icon.transform != null)
            {
                if (SingletonBehavior<FormationManager>.Instance.CurrentFormationIndex == m_formation)
                {
                    // A moving icon, for example while the set animates, destroys the effect. A
                    // later still frame then creates it again at the new place.
                    if (m_lastIconPosition != Icon.transform.position)
                    {
                        if (m_ModalActiveVfx)
                        {
                            ResourceManager.DestroyGameObject(m_ModalActiveVfx);
                        }
                    }
                    else if (m_ModalActiveVfx == null || !m_ModalActiveVfx.activeSelf)
                    {
                        if (m_ModalActiveVfx == null)
                        {
                            // The offset puts the effect at the frame's lower-left corner, one
                            // unit further out and slightly forward. For example, a 40 by 40 frame
                            // gives (-21, -21, -3).
                            m_ModalActiveVfx = UIAbilityBar.Instance.InstantiateActiveVfx(transform, new Vector3(-IconFrame.transform.localScale.x / 2 - 1, -IconFrame.transform.localScale.y / 2 - 1, -3));
                        }
                        m_ModalActiveVfx.SetActive(true);
                    }
                }
                else if (m_ModalActiveVfx != null)
                {
                    // For a formation that is not current, the effect is hidden rather than
                    // destroyed, so it can be shown again without being recreated.
                    m_ModalActiveVfx.SetActive(false);
                }
            }
            // This runs every frame, even when there is no FormationManager, so the movement check
            // always compares consecutive frames.
            m_lastIconPosition = Icon.transform.position;
        }

        void OnHover(bool over)
        {
            UIFormationSet.Instance.OnChildHover(gameObject, over);
        }

        void OnClick()
        {
            // The manager's current index is set before UIFormationSet is notified, so the set
            // already sees the new formation.
            SingletonBehavior<FormationManager>.Instance.CurrentFormationIndex = m_formation;
            UIFormationSet.Instance.OnChildClick(gameObject);
        }

        void OnRightClick()
        {
            UISingletonHudWindow<UIFormationsManager>.Instance.ShowFormation(m_formation);
        }

        /// <summary>
        /// OnTooltip event handler - shows button tooltips when the mouse hovers over them
        /// </summary>
        /// <param name="over"></param>
        void OnTooltip(bool over)
        {
            if (over)
            {
                UIActionBarTooltip.GlobalShow(Icon, SingletonBehavior<FormationManager>.Instance.GetFormation(m_formation).DisplayName.GetText());
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        public void SetFormation(int index)
        {
            // If a formation past the "built in" ones is being set
            if (index >= 3)
            {
                NumberLabel.gameObject.SetActive(true);
                NumberLabel.text = IntUtils.ToStringLocal(index - 3 + 1);
            }
            else
            {
                NumberLabel.gameObject.SetActive(false);
            }

            Icon.spriteName = SingletonBehavior<FormationManager>.Instance.GetFormation(index).Icon;

            m_formation = index;
        }
    }
}
