/*
 * Scene component exposing an InterstitialList through a static Instance that is set in Awake. The
 * most recently awakened container wins.
 */
using UnityEngine;

namespace Game
{
    public class InterstitialContainer : MonoBehaviour
    {
        public InterstitialList Interstitials;

        private static InterstitialContainer s_Instance;

        public static InterstitialContainer Instance
        {
            get { return s_Instance; }
        }


        private void Awake()
        {
            s_Instance = this;
        }

        private void OnDestroy()
        {
            // The check stops an older container's destruction from clearing a newer Instance.
            if (s_Instance == this)
            {
                s_Instance = null;
            }

            ComponentUtils.NullOutObjectReferences(this);
        }
    }
}
