/*
 * Copies Factor into the _DayNightFactor property of every material on this object's particle
 * renderer that has it, once at start.
 */
using UnityEngine;
using Onyx;

public class DayNightController : MonoBehaviour
{
	[Range(0f, 3f)]
	public float Factor = 1f;

	void Start()
	{
		ParticleSystemRenderer renderer = GetComponent<ParticleSystemRenderer>();
		if (renderer != null)
		{
			foreach (Material mat in renderer.materials)
			{
				if (mat != null && mat.HasProperty("_DayNightFactor"))
				{
					mat.SetFloat("_DayNightFactor", Factor);
				}
			}
		}
	}
}
