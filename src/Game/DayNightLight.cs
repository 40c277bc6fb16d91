/*
 * Each update, while a DayNightRender instance exists, pushes its current tint and intensity onto
 * all child lights. It also sets _TintColor on every child mesh material that has that property.
 * When the tint changes, it rebuilds the particle colour-over-lifetime gradient. Children are
 * gathered once in CacheComponents.
 */
using Game;
using Onyx;
using UnityEngine;

namespace Game
{
	public class DayNightLight : OnyxBehavior
	{
		private Light[] m_lights;
		private MeshRenderer[] m_renderers;

		private ParticleSystem[] m_particleSystems;

		private Color m_particleTintColor;
		private Gradient m_particleGradient = new Gradient();

		/// <summary>
		/// These alpha keys are shared by all instances: alpha fades in to 1 at mid-life and back
		/// out to 0.
		/// </summary>
		private static GradientAlphaKey[] s_gradientAlphaKeyBuffer = new GradientAlphaKey[]
		{
			new GradientAlphaKey(0.0f, 0.0f),
			new GradientAlphaKey(1.0f, .5f),
			new GradientAlphaKey(0.0f, 1.0f)
		};

		/// <summary>
		/// The single colour key is overwritten with the current tint before each rebuild.
		/// </summary>
		private GradientColorKey[] m_gradientColorKeyBuffer = new GradientColorKey[]
		{
			new GradientColorKey(Color.white, 0.0f),
		};

		public override void CacheComponents()
		{
			base.CacheComponents();
			
			m_lights = GetComponentsInChildren<Light>();
			m_renderers = GetComponentsInChildren<MeshRenderer>();
			m_particleSystems = GetComponentsInChildren<ParticleSystem>();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			if (DayNightRender.Instance != null)
			{
				UpdateLight();
				UpdateParticles();
				UpdateRenderer();
			}
		}

		protected void UpdateLight()
		{
			if (m_lights == null)
			{
				return;
			}

			for (int i = 0; i < m_lights.Length; i++)
			{
				m_lights[i].color = DayNightRender.Instance.CurrentTintColor;
				m_lights[i].intensity = DayNightRender.Instance.CurrentIntensity;
			}
		}

		protected void UpdateRenderer()
		{
			if (m_renderers == null)
			{
				return;
			}

			for (int i = 0; i < m_renderers.Length; i++)
			{
				foreach (Material material in MaterialCache.GetMaterials(m_renderers[i]))
				{
					if (!material.HasProperty("_TintColor"))
					{
						continue;
					}

					material.SetColor("_TintColor", DayNightRender.Instance.CurrentTintColor);
				}
			}
		}

		protected void UpdateParticles()
		{
			if (m_particleSystems == null || m_particleSystems.Length == 0)
			{
				return;
			}

			Color gradientColor = DayNightRender.Instance.CurrentTintColor;
			// The gradient is rebuilt only when the tint changes; the field starts as (0,0,0,0),
			// so the first non-clear tint triggers a rebuild.
			if (m_particleTintColor != gradientColor)
			{
				m_particleTintColor = gradientColor;
				m_gradientColorKeyBuffer[0].color = gradientColor;

				m_particleGradient.SetKeys(m_gradientColorKeyBuffer, s_gradientAlphaKeyBuffer);

				for (int i = 0; i < m_particleSystems.Length; i++)
				{
					// The colour module is a struct whose setters write through to its particle
					// system, so assigning to it takes effect.
					var colorModule = m_particleSystems[i].colorOverLifetime;
					colorModule.color = new ParticleSystem.MinMaxGradient(m_particleGradient);
				}
			}
		}
	}
}
