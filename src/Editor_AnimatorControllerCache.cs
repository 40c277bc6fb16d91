/*
 * Assigns each controller in a serialized list to this object's Animator in turn, reports progress
 * through two delegates, and keeps its object alive across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Script which resides on a pinned GameObject that is loaded at the start of each scene
/// This is used since Unity caches all animationsCurves and animator controllers it already
/// found in the active scene, so this prevents animation glitchiness.
/// </summary>
public class Editor_AnimatorControllerCache : MonoBehaviour
{
    public delegate void UpdateProgressBar(string currentController, int currentPhase, int maxPhase);
    public UpdateProgressBar OnUpdateProgressBar;
    public delegate void ClearProgressBar();
    public ClearProgressBar OnClearProgressBar;

    public List<RuntimeAnimatorController> m_cachedControllers = new List<RuntimeAnimatorController>();

    /// <summary>
    /// Function called by the cached item in any scene to force unity to cache the animator controllers
    /// serialized in this script
    /// </summary>
    public void PreloadAnimatorControllers()
    {
        // Needs an Animator on this object, and both delegates must be assigned before the call,
        // because invoking a null delegate throws.
        Animator anim = GetComponent<Animator>();

        for (int i = 0; i < m_cachedControllers.Count; i++)
        {
            // Check for a null item in the Cached Animator Controllers
            if (m_cachedControllers[i] == null)
            {
                Debug.LogError("Null Anim Controller found on Anim Controller cache at index : " + i + ". Please fix.");
                continue;
            }

            // Progress is 1-based, for example 2 of 5 at index 1. Null entries are logged and
            // skipped with no report, and the Animator keeps the last controller assigned.
            OnUpdateProgressBar(m_cachedControllers[i].name, i + 1, m_cachedControllers.Count);
            anim.runtimeAnimatorController = m_cachedControllers[i];
        }

        OnClearProgressBar();
    }

    private void Start()
    {
        DontDestroyOnLoad(this);
    }
}
