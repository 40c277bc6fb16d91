/*
 * Fades TextureB over TextureA each frame, driven by FadeValue or by a TweenValue on the same
 * object.
 */
using UnityEngine;

namespace Game.UI
{
	public class UICrossFade : MonoBehaviour
	{
		public UITexture TextureA;

		public UITexture TextureB;

		public float FadeValue;

		private TweenValue tweenControlled;

		private void Start()
		{
			tweenControlled = GetComponent<TweenValue>();
		}

		// Update is called once per frame
		void Update()
		{
			if (tweenControlled)
			{
				FadeValue = tweenControlled.Value;
			}

			// FadeValue 0 shows TextureB fully and 1 hides it.
			TextureB.alpha = 1.0f - FadeValue;
		}
	}
}
