/*
 * Drives the scene's cloud component from the cloudiness settings and the global wind.
 * InitializeEffects must run first to find and enable the cloud object. After that, each Update
 * copies density, intensity, water intensity, edge softness and speed onto it, turning the wind
 * angle into degrees.
 */
using Game;
using UnityEngine;
using Onyx;

public class DynamicCloudiness : DynamicWeatherProperty<CloudinessSetting, CloudinessSetting.CloudinessTransition>
{
	private Clouds m_clouds;

	public DynamicCloudiness()
	{
	}

	public float Density
	{
		get { return m_settings.Density; }
	}

	public float Intensity
	{
		get { return m_settings.Intensity; }
	}

	public float WaterIntensity
	{
		get { return m_settings.WaterIntensity; }
	}

	public float EdgeSoftness
	{
		get { return m_settings.EdgeSoftness; }
	}

	public Vector3 Direction
	{
		get { return WeatherManager.Instance.Wind.Direction; }
	}

	public float Speed
	{
		get { return m_settings.Speed; }
	}

	protected override void InitializeSettings()
	{
	}

	public override void InitializeEffects(WeatherEffects weatherEffects)
	{
		m_clouds = null;

		if( weatherEffects != null )
		{
			m_clouds = weatherEffects.Clouds.Clouds;
		}

		if (m_clouds == null)
		{
			return;
		}

		m_clouds.gameObject.SetActive(true);
	}

	public override void Update()
	{
		if (m_clouds == null)
		{
			return;
		}

		m_clouds.m_enableClouds = IsActive;

		// The cloud component takes the wind angle in degrees.
		m_clouds.m_cloudDirection =  WeatherManager.Instance.Wind.Angle * Mathf.Rad2Deg;
		m_clouds.m_cloudSpeed = Speed;

		// Density is inverted into a start value: a density of 0.3 gives a cloud start of 0.7, so
		// a higher density gives a lower start.
		m_clouds.m_cloudStart = 1.0f - Density;
		m_clouds.m_cloudIntensity = Intensity;
		m_clouds.m_cloudWaterIntensity = WaterIntensity;

		m_clouds.m_cloudEdgeSoftness = EdgeSoftness;
	}

	protected override string GetActiveDebugInfo()
	{
		return "Density - " + Density.ToString("n2") + "\n" +
			   "Intensity - " + Intensity + "\n" +
			   "Speed - " + Speed.ToString("n2");
	}
}
