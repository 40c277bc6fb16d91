/*
 * Keeps an unscaled copy of baked probe coefficients and writes a scaled copy into the scene's
 * baked light probes. Apply runs at Start, and during play it also runs on every inspector change.
 * The scale is the interior or exterior map setting multiplied by ProbeScalar.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Game
{
	[System.Serializable]
	[ExecuteInEditMode]
	public class BakedLightProbeData : MonoBehaviour
	{
		public LightProbeCoeff[] Coeff;
		public bool ReapplyLightProbes = false;
		[Range(0.0f, 5.0f)] public float ProbeScalar = 1.0f;
		
		void Start()
		{
			Apply();
		}
		
		void OnValidate()
		{
			if (Application.isPlaying)
			{
				Apply();
				// Any change fires OnValidate, so clearing the flag lets ticking it in the
				// inspector act as a one-shot reapply.
				ReapplyLightProbes = false;
			}
		}

		public void Apply()
		{
			if (LightmapSettings.lightProbes == null || LightmapSettings.lightProbes.bakedProbes == null || Coeff == null)
				return;

			// A length mismatch leaves the scene probes untouched, and the error is logged only in
			// play mode.
			if (LightmapSettings.lightProbes.bakedProbes.Length != Coeff.Length)
			{
				if (Application.isPlaying)
					Debug.LogError("The Unity bakedProbes array is not the same size as the BakedLightProbeData coefficients array (" + LightmapSettings.lightProbes.bakedProbes.Length + " vs. " + Coeff.Length + "). Updating of the Unity bakedProbes was SKIPPED.");
				return;
			}

			// The map factor stays 1 when there is no game state or no map is loaded.
			float lightProbeScalar = 1.0f;
			if (GameState.Instance && !Onyx.DataObject.IsNullOrEmpty(GameState.Instance.CurrentMap))
			{
				lightProbeScalar = GameState.Instance.CurrentMapIsInterior ? Game.GameData.GlobalGameSettingsGameData.Instance.ArtSettingsComponent.InteriorLightProbeScalar : Game.GameData.GlobalGameSettingsGameData.Instance.ArtSettingsComponent.ExteriorLightProbeScalar;
			}
			
			// Each call builds a fresh array from Coeff, so repeated calls never compound the
			// scale; for example, interior 0.8 × ProbeScalar 1.5 scales by 1.2.
			SphericalHarmonicsL2[] scaledCoeff = new SphericalHarmonicsL2[Coeff.Length];
			for (var i = 0; i < Coeff.Length; i++)
			{
				scaledCoeff[i] = (SphericalHarmonicsL2)Coeff[i];
				scaledCoeff[i] *= (lightProbeScalar * ProbeScalar);
			}
			LightmapSettings.lightProbes.bakedProbes = scaledCoeff;
		}
	}
}
