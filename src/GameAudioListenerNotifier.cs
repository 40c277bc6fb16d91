/*
 * Hands this object's camera to AudioListenerManager as the main camera while enabled and clears
 * it on disable, only when a GameAudioManager exists.
 */
using UnityEngine;

public class GameAudioListenerNotifier : MonoBehaviour
{
    public void OnEnable()
    {
        Camera pGameCam = GetComponent<Camera>();

        if (pGameCam != null && Game.GameAudioManager.Instance != null)
        {
            AudioListenerManager.Instance.SetMainCamera(pGameCam);
        }
    }

    public void OnDisable()
    {
        if (Game.GameAudioManager.Instance != null)
        {
            AudioListenerManager.Instance.ClearMainCamera();
        }
    }
}
