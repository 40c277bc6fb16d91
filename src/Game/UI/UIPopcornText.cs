/*
 * A number or word that pops up over a character (damage, healing, warnings, effects), rises and
 * fades over its duration and then returns to the popcorn text manager's pool. Texts over the same
 * character stack upwards through PixelOffset.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIPopcornText : OnyxBehavior
	{
		public TMP_Text Label;
		[Tooltip("How far the text rises over its life, in pixels.")]
		public float RiseDistance = 40f;

		private float m_duration, m_elapsed;

		public GameObject Target { get; private set; }
		public Vector3 PixelOffset { get; set; }
		public float FontSize { get { return Label ? Label.fontSize : 0f; } }

		public override void CacheComponents()
		{
			base.CacheComponents();
			if (Label == null)
				Label = GetComponentInChildren<TMP_Text>(true);
		}

		public void Set(string text, Color color)
		{
			if (Label)
			{
				Label.text = text;
				Label.color = color;
			}
		}

		/// A change of health: healing shows in the friendly colour with a plus sign.
		public void Set(float amount)
		{
			UIPopcornTextManager manager = SingletonBehavior<UIPopcornTextManager>.Instance;
			bool healing = amount < 0f;
			string text = (healing ? "+" : string.Empty) + Mathf.RoundToInt(Mathf.Abs(amount)).ToString();
			Set(text, manager == null ? Color.white : healing ? manager.HealingColor : manager.DamageColor);
		}

		public void Set(DamageInfo damage)
		{
			if (damage.IsMiss)
				Set(GuiStringTable.GetHitTypeString(HitType.Miss), Color.white);
			else
				Set(damage.FinalAdjustedDamage);
		}

		public void Play(GameObject target, float duration)
		{
			Target = target;
			m_duration = duration;
			m_elapsed = 0f;
			PixelOffset = Vector3.zero;
			gameObject.SetActive(true);
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			if (m_duration <= 0f)
				return;
			m_elapsed += Time.unscaledDeltaTime;
			float t = Mathf.Clamp01(m_elapsed / m_duration);
			if (Label)
				Label.alpha = 1f - t;
			Camera world = Camera.main, ui = UICamera.mainCamera;
			if (Target && world && ui)
			{
				Vector3 screen = world.WorldToScreenPoint(Target.transform.position) + PixelOffset + new Vector3(0f, RiseDistance * t, 0f);
				transform.position = ui.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
			}
			if (t >= 1f)
			{
				m_duration = 0f;
				if (SingletonBehavior<UIPopcornTextManager>.Instance)
					SingletonBehavior<UIPopcornTextManager>.Instance.DestroyPopcornText(this);
				else
					gameObject.SetActive(false);
			}
		}
	}
}
