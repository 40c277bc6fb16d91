/*
 * Asset holding a generated SDF-plus-mask texture together with the native size of its source
 * mask, which SetOriginalDimensions copies from a given texture.
 */
using UnityEngine;

namespace Game
{
	public class WorldMapLandmassData : ScriptableObject
	{
		[Tooltip("Generated SDF + mask texture.")]
		public Texture2D SdfTexture;

		[Tooltip("The native width of the source mask texture.")]
		public int OriginalWidth;

		[Tooltip("The native height of the source mask texture.")]
		public int OriginalHeight;

		public void SetOriginalDimensions(Texture2D texture)
		{
			OriginalWidth = texture.width;
			OriginalHeight = texture.height;
		}

	}
}
