/*
 * Hides characters of a TextMesh Pro label and reveals them gradually by setting the alpha of
 * their vertex colours. Callers queue Animation ranges through StartAnimation. Each frame,
 * OnyxUpdate advances every animation by unscaled time and then reapplies alpha. Text regeneration
 * triggers the same reapply, so characters stay hidden after a rebuild. A character stays hidden
 * while any animation still covers it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class TypewriterText : Onyx.OnyxBehavior
	{
		// References.
		private TMP_Text m_text;

		// Settings.
		[Tooltip("Reveal speed, in characters per second.")]
		public float RevealSpeed = 20.0f;

		// State.
		private List<Animation> m_animations = new List<Animation>();

		// Properties.
		public float SpeedFactor { get; set; }
		/// <summary>
		/// True for an empty list, so with no animations the per-frame update does nothing.
		/// </summary>
		public bool IsDone {
			get {
				foreach(var animation in m_animations) {
					if (!animation.IsDone) {
						return false;
					}
				}
				return true;
			}
		}

		// Initializers
		protected override void OnyxAwake() {
			base.OnyxAwake();
			SpeedFactor = 1.0f;
			m_text = GetComponent<TMP_Text>();
			// Regeneration rebuilds the mesh colours, so the alpha pass is reapplied after every
			// generation.
			m_text.OnTextGenerated.Subscribe(OnTextGenerated);
		}

		// System Functions.
		protected override void OnyxUpdate() {
			base.OnyxUpdate();
			if (!IsDone) {
				for(int i = 0; i < m_animations.Count; i++) {
					m_animations[i].Update(SpeedFactor);
				}
				UpdateVisibleCharacters();
			}
		}

		// Functions.
		private void OnTextGenerated(TMP_Text text) {
			UpdateVisibleCharacters();
		}

		/// <summary>
		/// A zero-length range covers indices 0 to -1, so it never hides anything and counts as
		/// done from the start. It therefore advances only while some other animation is
		/// unfinished, and its use is its delay and OnAnimationStart event.
		/// </summary>
		public Animation StartDummyAnimation(float delay) {
			var animation = new Animation(0, 0, float.MaxValue, delay);
			m_animations.Add(animation);
			return animation;
		}

		/// <summary>
		/// Starts an animation at the character indices specified.
		/// </summary>
		public Animation StartAnimation(int startIndex, int length, float delay) {
			if (startIndex < 0) {
				throw new ArgumentOutOfRangeException("startIndex", startIndex, "");
			}
			if (length <= 0) {
				throw new ArgumentOutOfRangeException("length", length, "");
			}

			var animation = new Animation(startIndex, length, RevealSpeed, delay);
			m_animations.Add(animation);

			// Applied at once so the new range is hidden this frame instead of showing until the
			// next update.
			UpdateVisibleCharacters();

			return animation;
		}

		/// <summary>
		/// Clears all animations.
		/// </summary>
		public void ResetAnimation() {
			// Fetched here too because this can run before OnyxAwake has set the reference.
			if (m_text == null) {
				m_text = GetComponent<TMP_Text>();
			}
			m_animations.Clear();
			// With no animations left, every visible character gets alpha 255 again.
			UpdateVisibleCharacters();
		}

		/// <summary>
		/// Show the revealed portions of the text based on the current animations.
		/// </summary>
		public void UpdateVisibleCharacters() {
			var info = m_text.textInfo;
			// Skips the pass while the character array is smaller than the reported count.
			if (info.characterCount > info.characterInfo.Length) {
				return;
			}
			var meshInfo = m_text.textInfo.meshInfo;

			for (int i = 0; i < info.characterCount; i++) {
				var charInfo = info.characterInfo[i];
				if (charInfo.isVisible) {
					// Characters no animation covers are forced to full alpha, overwriting any
					// alpha set elsewhere.
					byte alpha = 255;
					var vertexColors = meshInfo[charInfo.materialReferenceIndex].colors32;
					if (vertexColors != null) {
						foreach(var animation in m_animations) {
							if (animation.IsCharacterHidden(i)) {
								alpha = 0;
								break;
							}
						}
						Color32 color;

						// Each character quad has four vertices starting at vertexIndex, and all
						// four take the same alpha.
						color = vertexColors[charInfo.vertexIndex + 0];
						color.a = alpha;
						vertexColors[charInfo.vertexIndex + 0] = color;

						color = vertexColors[charInfo.vertexIndex + 1];
						color.a = alpha;
						vertexColors[charInfo.vertexIndex + 1] = color;

						color = vertexColors[charInfo.vertexIndex + 2];
						color.a = alpha;
						vertexColors[charInfo.vertexIndex + 2] = color;

						color = vertexColors[charInfo.vertexIndex + 3];
						color.a = alpha;
						vertexColors[charInfo.vertexIndex + 3] = color;
					}
				}
			}
			m_text.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
		}

		// - Structures
		[Serializable]
		public class Animation
		{
			// Events
			public event Action OnAnimationStart;

			// State
			public int StartIndex;
			public int Length;
			public float RevealSpeed;

			private float m_characterProgress;
			private float m_startDelay;

			// Properties
			public int EndIndex { get { return StartIndex + Length - 1; } }
			public bool IsDone { get { return m_characterProgress >= Length; } }

			// Constructor
			public Animation(int startIndex, int length, float speed, float delay) {
				StartIndex = startIndex;
				Length = length;
				RevealSpeed = speed;
				m_startDelay = delay;
			}

			// Functions
			public void Update(float speedMult) {
				var deltaTime = Time.unscaledDeltaTime * speedMult;
				// A negative delay skips this block, so OnAnimationStart fires only for a delay of
				// zero or more, and only once, when it runs out.
				if (m_startDelay >= 0.0f) {
					m_startDelay -= deltaTime;
					if (m_startDelay <= 0.0f) {
						if (OnAnimationStart != null) {
							OnAnimationStart();
						}
						// Time left after the delay runs out carries into this frame. With delay
						// 0.1, a 0.15 s frame and factor 1, 0.05 s remains, so a 20 cps animation
						// reveals one character at once.
						deltaTime = -m_startDelay;
					}
					else {
						return;
					}
				}

				// Progress is fractional, and the speed factor is already applied through
				// deltaTime.
				m_characterProgress += RevealSpeed * deltaTime;
			}
			public bool IsCharacterHidden(int index) {
				// Hidden from the first unreached index through EndIndex. With StartIndex 10,
				// Length 5 and progress 2.5, indices 13 and 14 are hidden.
				return index >= StartIndex + m_characterProgress && index <= EndIndex;
			}
		}
	}
}
