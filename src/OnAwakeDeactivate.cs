/*
 * Hides its GameObject on Awake, then hands this component to
 * Game.ResourceManager.DestroyComponent.
 */
using UnityEngine;

public class OnAwakeDeactivate : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);

        Game.ResourceManager.DestroyComponent(this);
    }
}
