/*
 * Dissolves a picture in and out through a noise texture; each dissolve starts from a random place
 * of the texture so no two look alike.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIDissolve : OnyxBehavior
	{
		public UITexture Target;

		public void RandomOffsetDissolveTexture()
		{
			UITexture texture = Target ? Target : GetComponent<UITexture>();
			if (texture != null && texture.material != null)
				{
				texture.material.SetFloat("_DissolveOffsetX", Random.value);
				texture.material.SetFloat("_DissolveOffsetY", Random.value);
			}
		}
	}
}
