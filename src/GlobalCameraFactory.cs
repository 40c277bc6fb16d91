/*
 * Keeps a static handle to the most recently awakened factory object so other code can reach it
 * through Instance.
 */
using UnityEngine;

/// <summary>
/// This is the primary factory for creating (and caching?) the various cameras.
/// </summary>
public class GlobalCameraFactory : MonoBehaviour
{
    /// <summary>
    /// This will instantiate the main tactical camera prefab. Just assign this in the inspector.
    /// </summary>
    public GameObject MainCamera;

    /// <summary>
    /// Singleton
    /// </summary>
    private static GlobalCameraFactory s_instance = null;
    /// <summary>
    /// Null until some factory has run Awake, and null again after that factory is destroyed.
    /// </summary>
    public static GlobalCameraFactory Instance { get { return s_instance; } }

	/// <summary>
	/// Awake gets called typically just before Start, but before the scene loads.
	/// It is a convenient place for initializing components, if they don't need to 
	/// be accessed elsewhere
	/// </summary>
	private void Awake () 
    {
        s_instance = this;
	}

    /// <summary>
    /// Whenever this object gets destroyed clear out the singleton
    /// </summary>
    private void OnDestroy()
    {
        // Only the current holder clears the handle, so destroying an older duplicate leaves a
        // newer factory reachable.
        if (s_instance == this)
        {
            s_instance = null;
        }
        ComponentUtils.NullOutObjectReferences(this);
    }
}
