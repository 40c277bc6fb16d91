/*
 * Lazily creates one hidden MonoBehaviour on first access to Instance and returns it after that,
 * giving editor code a component to start coroutines on.
 */
using UnityEngine;
using Game;

/// <summary>
/// Provides access to a MonoBehavior that can be utilized to run Coroutines in the Editor.
/// </summary>
public class EditorCoroutineRunner : MonoBehaviour
{
    //The current instance
    static EditorCoroutineRunner s_instance;

    /// <summary>
    /// Retrieves the current instance of the Editor Coroutine Runner. If one does not exist, it will be created.
    /// </summary>
    public static EditorCoroutineRunner Instance
    {
        get
        {
            //If the instance has not been created...
            if(s_instance == null)
            {
                //...create a new GameObject which will serve as the MonoBehavior...
                GameObject go = Game.ResourceManager.CreateEmptyGameObject("EditorCoroutineRunner");
                // HideAndDontSave keeps the helper out of the hierarchy and out of saved scenes.
                // Unity's null check is also true for a destroyed instance, so a new one is
                // created then.
                go.hideFlags = HideFlags.HideAndDontSave;

                //...and attach an EditorCoroutineRunner to it!
                s_instance = Game.ResourceManager.AddComponent<EditorCoroutineRunner>(go);
            }

            return s_instance;
        }
    }
}
