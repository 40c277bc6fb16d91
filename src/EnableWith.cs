/*
 * Each frame, copies whether Source is active in the hierarchy onto Target.enabled. Copying stops
 * while this component is disabled or inactive, because Update does not run then, and both fields
 * must be set.
 */
using UnityEngine;

/// <summary>
/// Simple utility script that specifies a different source GameObject to determine when the target GameObject is to be enabled.
/// </summary>
public class EnableWith : MonoBehaviour
{
	/// <summary>
	/// The GameObject to use as a source for determining whether or not the target object should be enabled.
	/// </summary>
	public GameObject Source;

	/// <summary>
	/// The MonoBehaviour whose enabled state we want to turn on and off based on the state of the source.
	/// </summary>
	public MonoBehaviour Target;
	
	/// <summary>
	/// Updates the enabled state of the target, based on the activated state of the source.
	/// </summary>
	void Update()
	{
		Target.enabled = Source.activeInHierarchy;
	}
}
