/*
 * Switches a tweener between its two ends on each click, and can flip a transform vertically while
 * the state is on. Awake applies the default state and snaps the tweener to the matching end.
 */
namespace Game
{
    using UnityEngine;

    public class UITweenerToggle : MonoBehaviour
    {
        [SerializeField, Tooltip("The state this toggle should start in.")]
        private bool m_defaultState = false;

        [SerializeField, Tooltip("The tweener to toggle.")]
        private UITweener m_tweener;

        [SerializeField, Tooltip("If set, the transform will flip vertically to signify its active state.")]
        private Transform m_verticalFlipOnActive;

        private bool m_state = false;

        public bool State
        {
            get
            {
                return this.m_state;
            }
            private set
            {
                this.m_state = value;
                // Plays forward when the state turns on and in reverse when it turns off.
                this.m_tweener.Play(this.State);

                // Taking the absolute value before applying the sign makes the flip repeatable: y
                // scale is positive when off and negative when on, whatever its prior sign.
                if (this.m_verticalFlipOnActive)
                {
                    this.m_verticalFlipOnActive.localScale = new Vector3(
                        this.m_verticalFlipOnActive.localScale.x,
                        Mathf.Abs(this.m_verticalFlipOnActive.localScale.y) * ((!this.m_state)  ? 1f : -1f),
                        this.m_verticalFlipOnActive.localScale.z);
                }
            }
        }

        private void Awake()
        {
            this.State = this.m_defaultState;
            // Snaps the tweener to 0 for off or 1 for on, so the default state appears without an
            // animation.
            this.m_tweener.ResetTo((!this.m_defaultState) ? 0f : 1f);
        }

        private void OnClick()
        {
            this.Toggle();
        }

        public void Toggle()
        {
            this.State = !this.State;
        }
    }
}
