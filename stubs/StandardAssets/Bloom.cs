// Stands in for the Standard Assets image effect Bloom: keeps its intensity; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Bloom : MonoBehaviour
	{
		public float bloomIntensity;
	}
}
