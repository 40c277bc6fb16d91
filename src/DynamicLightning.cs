/*
 * Schedules random thunder and lightning and routes each event to VFX and audio.
 * InitializeSettings wires the private ThunderCluster's event to FireLightningFlash and loads
 * default VFX and sound-delay settings, which OnTransition replaces for the goal strength and
 * distance. Update waits a random interval between strikes. Strike then picks thunder or a ground
 * strike, and thunder either plays one flash or starts a cluster whose further flashes fire on
 * later Updates.
 */
using Game;
using Game.GameData;
using Onyx;
using UnityEngine.AI;
using UnityEngine;

public class DynamicLightning : DynamicWeatherProperty<LightningSetting, LightningSetting.LightningTransition>
{
	public delegate void OnStrikeEvent();

	private ThunderCluster m_thunderCluster = new ThunderCluster();

	private float m_timer;
	private float m_timeBetween;

	private LightningEffects m_lightningEffects;
	private IndividualLightningVFXSettingsStruct m_vfxSettings;

	private float m_minSoundDelay;
	private float m_maxSoundDelay;
	private float m_absoluteMaxSoundDelay;

	public event OnStrikeEvent OnStrike;

	public DynamicLightning()
	{
	}

	public LightningType Type
	{
		get { return m_settings.Type; }
	}

	public DistanceType Distance
	{
		get { return m_settings.Distance; }
	}

	protected override void InitializeSettings()
	{
		m_thunderCluster.FireThunderEvent.Subscribe(FireLightningFlash);
		m_vfxSettings = GlobalGameSettingsGameData.Instance.LightningSettings.VFXSettings[0];

		var lightningAudioDelays = GameAudioManager.Instance.settingsData.WeatherAudioSettingsComponent.LightningAudioDelays;
		// The first delay entry supplies the default min and max delays, and the fourth entry
		// supplies the longest delay, which later normalizes flash VFX timing; OnTransition never
		// changes that ceiling.
		LightningAudioDelayItem minDistanceDelay = lightningAudioDelays[0];
		LightningAudioDelayItem maxDistanceDelay = lightningAudioDelays[3];

		m_minSoundDelay = minDistanceDelay.MinDelay;
		m_maxSoundDelay = minDistanceDelay.MaxDelay;
		m_absoluteMaxSoundDelay = maxDistanceDelay.MaxDelay;
	}

	public override void InitializeEffects(WeatherEffects weatherEffects)
	{
		m_lightningEffects = null;

		if (weatherEffects)
		{
			m_lightningEffects = weatherEffects.LightningEffects;
		}
	}

	protected override void OnTransition()
	{
		// The goal enums are cast straight to indices, so their values must stay within the VFX
		// settings and delay arrays.
		m_vfxSettings = GlobalGameSettingsGameData.Instance.LightningSettings.VFXSettings[(int)m_transition.GoalStrengthType];

		var lightningAudioDelays = GameAudioManager.Instance.settingsData.WeatherAudioSettingsComponent.LightningAudioDelays;
		LightningAudioDelayItem distanceDelays = lightningAudioDelays[(int)m_transition.GoalDistanceType];

		m_minSoundDelay = distanceDelays.MinDelay;
		m_maxSoundDelay = distanceDelays.MaxDelay;
	}

	public override void Update()
	{
		if (Type != LightningType.None)
		{
			m_thunderCluster.Update();

			m_timer += Time.deltaTime;
			// The second test caps the wait at the current maximum, so an interval picked before
			// the settings changed cannot hold back a strike past it.
			if (m_timer >= m_timeBetween || m_timer > m_settings.MaxTimeBetween)
			{
				Strike();
				ResetTimer();
			}
		}
	}

	protected override void OnActivate()
	{
		ResetTimer();
	}

	protected override void OnDeactivate()
	{
		m_thunderCluster.Clear();
	}

	/// <summary>
	/// ThunderAndLightning rolls once: a roll below ThunderVsLightningProbability gives thunder,
	/// otherwise a ground strike. Thunder always gives thunder, and any other non-None type only
	/// raises OnStrike, which follows every strike.
	/// </summary>
	private void Strike()
	{
		if( Type == LightningType.ThunderAndLightning )
		{
			if( UnityEngine.Random.value < m_vfxSettings.ThunderVsLightningProbability )
			{
				FireThunder();
			}
			else
			{
				FireLightningStrike();
			}
		}

		if( Type == LightningType.Thunder )
		{
			FireThunder();
		}

		if( OnStrike != null )
		{
			OnStrike();
		}
	}

	private void FireThunder()
	{
		float soundDelay = PickFlashSoundDelay();
		if (UnityEngine.Random.value < m_vfxSettings.ThunderClusterProbability)
		{
			// Integer Random.Range excludes its upper bound, hence the +1: a min of 2 and a max of
			// 4 yield 2, 3 or 4 flashes.
			int thunderAmount = UnityEngine.Random.Range(m_vfxSettings.ThunderClusterMinCount, m_vfxSettings.ThunderClusterMaxCount + 1);
			m_thunderCluster.Initialize(soundDelay, thunderAmount, m_vfxSettings.ThunderClusterMinTimeBetween, m_vfxSettings.ThunderClusterMaxTimeBetween);
		}
		else
		{
			FireLightningFlash(soundDelay, true);
		}
	}

	private void FireLightningStrike()
	{
		if (m_lightningEffects != null)
		{
			Vector3 position = PickStrikePosition();
			bool vfxAvailable = m_lightningEffects.FireLightningStrikeVFX(position);
			if (vfxAvailable)
			{
				WeatherAudioManager.Instance.PlayLightningStrike(position);
			}
			else
			{
				UIDebug.LogOnScreenWarning("All lightning strike VFX are in-use. Consider adding more lightning strike VFX to the WeatherEffects prefab.", UIDebug.Department.Programming, 10f);
			}
		}
		else
		{
			// Without effects no strike position is picked, and only a flash sound with zero delay
			// is played.
			WeatherAudioManager.Instance.PlayLightningFlash(0, true);
		}
	}

	private void FireLightningFlash(float flashSoundDelay, bool isPrimaryFlash)
	{
		// vfxAvailable stays true without effects, so the sound still plays. With effects, a delay
		// of 2 and a longest delay of 8 give the VFX 0.25.
		bool vfxAvailable = true;
		if (m_lightningEffects != null)
		{
			float normalizedDelay = flashSoundDelay / m_absoluteMaxSoundDelay;
			vfxAvailable = m_lightningEffects.FireLightningFlashVFX(normalizedDelay);
		}

		if (vfxAvailable)
		{
			WeatherAudioManager.Instance.PlayLightningFlash(flashSoundDelay, isPrimaryFlash);
		}
		else
		{
			UIDebug.LogOnScreenWarning("All lightning flash VFX are in-use. Consider adding more lightning flash VFX to the WeatherEffects prefab.", UIDebug.Department.Programming, 10f);
		}
	}

	private Vector3 PickStrikePosition()
	{
		Camera camera = OnyxMainCamera.MainCamera;
		if (camera != null)
		{
			// Each factor is at most 0.7, so the ray passes through the lower-left 70% of the
			// view: on 1920x1080, x reaches at most 1344 and y at most 756 pixels.
			float randomX = UnityEngine.Random.value * .7f;
			float randomY = UnityEngine.Random.value * .7f;

			Ray ray = camera.ScreenPointToRay(new Vector3(camera.pixelWidth * randomX, camera.pixelHeight * randomY, 0));
			RaycastHit hitInfo;
			if (GameUtilities.Raycast(ray, out hitInfo, Mathf.Infinity, LayerUtility.WalkableLayersMask))
			{
				return hitInfo.point;
			}

			// If no walkable collider is hit, the ray meets the y=0 plane and the nearest walkable
			// NavMesh point within 100 units is used. Failing that, or without a camera, the
			// strike lands at the origin.
			Vector3 worldPosition = GameUtilities.GetPlaneRayIntersectionPosition(new Plane(new Vector3(0, 1, 0), 0), ray);
			NavMeshHit navMeshInfo;
			if (NavMesh.SamplePosition(worldPosition, out navMeshInfo, 100, NavMeshUtility.WalkableAreasMask))
			{
				return navMeshInfo.position;
			}
		}

		return Vector3.zero;
	}

	private float PickFlashSoundDelay()
	{
		return UnityEngine.Random.Range(m_minSoundDelay, m_maxSoundDelay);
	}

	private void ResetTimer()
	{
		m_timeBetween = UnityEngine.Random.Range(m_settings.MinTimeBetween, m_settings.MaxTimeBetween);
		m_timer = 0;
	}

	protected override string GetActiveDebugInfo()
	{
		return "Type - " + Type + "\n" +
			   "Distance - " + Distance + "\n" +
			   m_timer.ToString("n1") + " / " + m_timeBetween.ToString("n1");
	}

	/// <summary>
	/// Repeats one sound delay a set number of times. Initialize fires the primary flash at once,
	/// and each later Update fires the next one after a fresh random wait, until the count hits
	/// zero or Clear empties it.
	/// </summary>
	private class ThunderCluster
	{
		public OnyxEvent<float, bool> FireThunderEvent = new OnyxEvent<float, bool>();

		private float m_flashSoundDelay;

		private int m_count;
		private float m_minTimeBetween;
		private float m_maxTimeBetween;

		private float m_timer;
		private float m_timeBetween;

		public ThunderCluster()
		{
		}

		public void Initialize(float flashSoundDelay, int count, float minTimeBetween, float maxTimeBetween)
		{
			m_flashSoundDelay = flashSoundDelay;

			m_count = count;
			m_minTimeBetween = minTimeBetween;
			m_maxTimeBetween = maxTimeBetween;

			Fire(true);
		}

		public void Clear()
		{
			m_count = 0;
		}

		public void Update()
		{
			if (m_count > 0)
			{
				m_timer += Time.deltaTime;
				if (m_timer >= m_timeBetween)
				{
					Fire(false);
				}
			}
		}

		private void Fire(bool isPrimaryFlash)
		{
			if (m_count > 0)
			{
				FireThunderEvent.Trigger(m_flashSoundDelay, isPrimaryFlash);

				m_count--;
				m_timer = 0;
				m_timeBetween = UnityEngine.Random.Range(m_minTimeBetween, m_maxTimeBetween);
			}
		}
	}
}
