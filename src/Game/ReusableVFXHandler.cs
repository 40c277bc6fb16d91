/*
 * Times an effect from the moment it is enabled. Once the elapsed time exceeds m_duration (4
 * seconds by default), it raises OnComplete and deactivates the object, and re-enabling restarts
 * the count.
 */
using Onyx;
using UnityEngine;

namespace Game
{
    public class ReusableVFXHandler : MonoBehaviour
    {
        public bool IsOnUI = false;

        [SerializeField]
        private float m_duration = 4.0f;

        private float m_timer = 0.0f;

        public OnyxEvent<GameObject> OnComplete = new OnyxEvent<GameObject>();

        void OnEnable()
        {
            m_timer = 0.0f;
        }

        void Update()
        {
            // UI effects use unscaled time, so they still finish while the time scale is zero.
            if(IsOnUI == true)
            {
                m_timer += Time.unscaledDeltaTime;
            }
            else
            {
                m_timer += Time.deltaTime;
            }

            if(m_timer > m_duration)
            {
                OnComplete.Trigger(gameObject);
                gameObject.SetActive(false);
            }
        }
    }
}
