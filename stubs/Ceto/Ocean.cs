// Stands in for the Ceto ocean package: a flat, calm sea at height 0 (no waves, no rendering).
using UnityEngine;

namespace Ceto
{
	public class Ocean : MonoBehaviour
	{
		public static Ocean Instance { get; private set; }

		public float level = 0f;
		public float foamFadePerSecond = 1f;
		public float edgeFoamAttenuation = 1f;
		public int numFoamBlurPasses = 1;
		public float foamBlurAmount = 1f;
		public Cubemap environmentCubemap;

		public OverlayManager OverlayManager { get; } = new OverlayManager();

		void Awake() { Instance = this; }
		void OnDestroy() { if (Instance == this) Instance = null; }

		// The sea is calm: the surface is at the ocean's level everywhere.
		public float QueryWaves(float x, float z) { return level; }

		// Structures float by their own forces against QueryWaves; the calm sea has nothing to push them with.
		public static void RegisterBuoyantStructure(Component structure) { }
		public static void UnregisterBuoyantStructure(Component structure) { }
	}

	// Clip meshes cut the rendered sea; nothing is rendered, so they are only accepted.
	public class OverlayManager
	{
		public void AddClipMesh(Component clipMesh) { }
		public void RemoveClipMesh(Component clipMesh) { }
	}

	// Wind settings are kept; the calm sea makes no waves from them.
	public class WaveSpectrum : MonoBehaviour
	{
		public float windSpeed;
		public float weatherWindSpeedMultiplier = 1f;
	}

	public class AddWaveOverlay : MonoBehaviour
	{
		public float rotation;
	}

	// A floating sphere: Mass from its density and volume; UpdateForces gives the lift of the water it displaces.
	public class Buoyancy : MonoBehaviour
	{
		const float WaterDensity = 1000f;
		public float radius = 0.5f;
		public float density = 400f;

		public bool PartOfStructure { get; set; }
		public Vector3 TotalForces { get; private set; }
		public float Mass { get { return density * Volume; } }
		float Volume { get { return 4f / 3f * Mathf.PI * radius * radius * radius; } }

		public void UpdateForces(Rigidbody body, Vector3 position, float surface)
		{
			float submerged = Mathf.Clamp01((surface - (position.y - radius)) / (2f * radius));
			TotalForces = Vector3.up * (WaterDensity * 9.81f * Volume * submerged);
		}
	}
}
