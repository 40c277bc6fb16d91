/*
 * Turns the air-condition weather setting into fog, dust particles and matching audio.
 * DynamicAirCondition owns one DynamicFog and one DynamicDust and forwards settings and effects
 * initialization to both. Each Update passes the current strength to both helpers, with a flag
 * saying which one is active. Both helpers take the Fog from the effects' FogEffects, so dust
 * borrows that fog for its haze, and its m_fogInUse flag lets it hide the fog only while dust
 * holds it. The activation hooks set fog colors and modes and start or stop the audio events.
 */
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;

public class DynamicDust
{
	private Fog m_fog;
	private Color m_fogColor;
	/// <summary>
	/// Set by OnActivate and cleared by OnDeactivate; while it is false, dust never hides the fog
	/// and leaves it to DynamicFog.
	/// </summary>
	private bool m_fogInUse;

	private AnimationCurve m_fogDensityCurve;
	private AnimationCurve m_fogMinDepthDensityCurve;
	private AnimationCurve m_fogDepthDensityCurve;

	private ParticleSystemWrapper m_dustParticleSystem;
	private ParticleSystemWrapper m_dustMeshParticleSystem;

	private AnimationCurve m_dustAlphaCurve;
	private AnimationCurve m_dustMeshAlphaCurve;
	private AnimationCurve m_dustMeshEmissionRateCurve;

	public DynamicDust()
	{
	}

	public void InitializeSettings()
	{
		AirConditionTypeSettingsStruct dustSettings = GlobalGameSettingsGameData.Instance.AirConditionsSettings.DustSettings;
		DustVFXSettingsStruct dustVFXSettings = GlobalGameSettingsGameData.Instance.AirConditionsSettings.DustVFXSettings;

		InitializeDustSettings(dustSettings, dustVFXSettings);
		InitializeFogSettings(dustSettings, dustVFXSettings);
	}

	private void InitializeDustSettings(AirConditionTypeSettingsStruct dustSettings, DustVFXSettingsStruct dustVFXSettings)
	{
		// Each curve is built from four strength settings, pairing a strength level with the VFX
		// value at the same index, so both setting arrays need at least four entries.
		m_dustAlphaCurve = WeatherHelper.ConstructCurve(
			4,
			index => dustSettings.StrengthSettings[index].Strength,
			index => dustVFXSettings.StrengthSettings[index].DustAlpha);

		m_dustMeshAlphaCurve = WeatherHelper.ConstructCurve(
			4,
			index => dustSettings.StrengthSettings[index].Strength,
			index => dustVFXSettings.StrengthSettings[index].DustMeshAlpha);

		m_dustMeshEmissionRateCurve = WeatherHelper.ConstructCurve(
			4,
			index => dustSettings.StrengthSettings[index].Strength,
			index => dustVFXSettings.StrengthSettings[index].DustMeshEmissionRate);
	}

	private void InitializeFogSettings(AirConditionTypeSettingsStruct dustSettings, DustVFXSettingsStruct dustVFXSettings)
	{
		m_fogColor = ColorUtilities.Color( dustVFXSettings.FogColor );

		m_fogDensityCurve = WeatherHelper.ConstructCurve(
			4,
			index => dustSettings.StrengthSettings[index].Strength,
			index => dustVFXSettings.StrengthSettings[index].FogDensity);

		m_fogMinDepthDensityCurve = WeatherHelper.ConstructCurve(
			4,
			index => dustSettings.StrengthSettings[index].Strength,
			index => dustVFXSettings.StrengthSettings[index].FogMinDepthDensity);

		m_fogDepthDensityCurve = WeatherHelper.ConstructCurve(
			4,
			index => dustSettings.StrengthSettings[index].Strength,
			index => dustVFXSettings.StrengthSettings[index].FogDepthDensity);
	}

	public void InitializeEffects(WeatherEffects weatherEffects)
	{
		m_dustParticleSystem = null;
		m_dustMeshParticleSystem = null;
		m_fog = null;

		// With no effects, all three targets stay null and each Update step returns early.
		if (weatherEffects != null)
		{
			DustEffects dustEffects = weatherEffects.AirConditions.DustEffects;
			m_dustParticleSystem = new ParticleSystemWrapper(dustEffects.DustParticleSystem);
			m_dustMeshParticleSystem = new ParticleSystemWrapper(dustEffects.DustMeshParticleSystem);

			FogEffects fogEffects = weatherEffects.AirConditions.FogEffects;
			m_fog = fogEffects.Fog;
		}
	}

	public void Update(bool isActive, float strength)
	{
		UpdateDust(isActive, strength);
		UpdateDustMesh(isActive, strength);
		UpdateFog(isActive, strength);

		if (isActive)
		{
			WeatherAudioManager.Instance.UpdateEventStrength(WeatherAudioManager.EventType.Dust, strength);
		}
	}

	private void UpdateDust(bool isActive, float strength)
	{
		if (m_dustParticleSystem == null) return;

		if (isActive)
		{
			float alpha = m_dustAlphaCurve.Evaluate(strength);

			// The system is switched on only when the alpha is above float.Epsilon, so a strength
			// that maps to zero alpha hides it.
			bool active = alpha > float.Epsilon;
			if (m_dustParticleSystem.Active != active)
			{
				m_dustParticleSystem.Active = active;
			}

			m_dustParticleSystem.Alpha = alpha;
		}
		else if (m_dustParticleSystem.Active)
		{
			m_dustParticleSystem.Active = false;
		}
	}

	private void UpdateDustMesh(bool isActive, float strength)
	{
		if (m_dustMeshParticleSystem == null) return;

		if (isActive)
		{
			float alpha = m_dustMeshAlphaCurve.Evaluate(strength);

			bool active = alpha > float.Epsilon;
			if (m_dustMeshParticleSystem.Active != active)
			{
				m_dustMeshParticleSystem.Active = active;
			}

			m_dustMeshParticleSystem.Alpha = alpha;
			// Only the mesh system also has its emission rate driven by strength.
			m_dustMeshParticleSystem.EmissionRate = m_dustMeshEmissionRateCurve.Evaluate(strength);
		}
		else if (m_dustMeshParticleSystem.Active)
		{
			m_dustMeshParticleSystem.Active = false;
		}
	}

	private void UpdateFog(bool isActive, float strength)
	{
		if (m_fog == null) return;

		if (isActive)
		{
			// Fog density decides visibility, as alpha does for the particles; the min-depth and
			// depth densities are set even when the object ends up hidden.
			float fogDensity = m_fogDensityCurve.Evaluate(strength);

			bool active = fogDensity > float.Epsilon;
			if (m_fog.gameObject.activeSelf != active)
			{
				m_fog.gameObject.SetActive(active);
			}

			m_fog.density = fogDensity;
			m_fog.minDepthFogDensity = m_fogMinDepthDensityCurve.Evaluate(strength);
			m_fog.depthFogDensity = m_fogDepthDensityCurve.Evaluate(strength);
		}
		else if (m_fogInUse && m_fog.gameObject.activeSelf)
		{
			m_fog.gameObject.SetActive(false);
		}
	}

	public void OnActivate()
	{
		// Only the colors and depth mode are set here; UpdateFog shows the fog object once the
		// density curve gives a visible value.
		m_fogInUse = true;
		if (m_fog != null)
		{
			m_fog.fogColor = m_fogColor;
			m_fog.depthFogColor = m_fogColor;
			m_fog.enableDepthFog = true;
		}

		WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Dust, WeatherAudioManager.EventAction.Activate);
	}

	public void OnDeactivate()
	{
		// The flag check keeps a dust deactivation from hiding fog that dust never claimed.
		if (m_fog != null && m_fogInUse)
		{
			m_fog.gameObject.SetActive(false);
		}
		m_fogInUse = false;
		WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Dust, WeatherAudioManager.EventAction.Deactivate);
	}
}

/// <summary>
/// Drives the shared Fog for depth or volume fog. OnActivate picks the mode and shows the object,
/// Update sets densities from strength and wind from speed and angle, and OnDeactivate hides the
/// object and clears both modes.
/// </summary>
public class DynamicFog
{
	private Fog m_fog;
	private Color m_depthFogColor;

	private AnimationCurve m_minDepthFogDensityCurve;
	private AnimationCurve m_depthFogDensityCurve;
	private AnimationCurve m_volumeFogDensityCurve;
	private AnimationCurve m_volumeFogWindStrengthCurve;

	public DynamicFog()
	{
	}

	public void InitializeSettings()
	{
		AirConditionTypeSettingsStruct fogSettings = GlobalGameSettingsGameData.Instance.AirConditionsSettings.DepthFogSettings;
		FogVFXSettingsStruct fogVFXSettings = GlobalGameSettingsGameData.Instance.AirConditionsSettings.FogVFXSettings;

		m_depthFogColor = ColorUtilities.Color( fogVFXSettings.DepthFogColor );

		m_minDepthFogDensityCurve = WeatherHelper.ConstructCurve(
			4,
			index => fogSettings.StrengthSettings[index].Strength,
			index => fogVFXSettings.StrengthSettings[index].MinDepthFogDensity);

		m_depthFogDensityCurve = WeatherHelper.ConstructCurve(
			4,
			index => fogSettings.StrengthSettings[index].Strength,
			index => fogVFXSettings.StrengthSettings[index].DepthFogDensity);

		m_volumeFogDensityCurve = WeatherHelper.ConstructCurve(
			4,
			index => fogSettings.StrengthSettings[index].Strength,
			index => fogVFXSettings.StrengthSettings[index].VolumeFogDensity);

		// This curve is keyed on the wind strength settings rather than fog strength, because
		// Update evaluates it with the wind speed.
		m_volumeFogWindStrengthCurve = WeatherHelper.ConstructCurve(
			4,
			index => GlobalGameSettingsGameData.Instance.WindSettings.StrengthSettings[index].Strength,
			index => fogVFXSettings.StrengthSettings[index].VolumeFogWindSpeed);
	}

	public void InitializeEffects(WeatherEffects weatherEffects)
	{
		m_fog = null;

		if (weatherEffects != null)
		{
			FogEffects fogEffects = weatherEffects.AirConditions.FogEffects;
			m_fog = fogEffects.Fog;
		}
	}

	public void Update(bool isActive, float strength, float angle, float speed)
	{
		// Nothing happens while inactive; hiding the fog is left to OnDeactivate.
		if (isActive && m_fog != null)
		{
			m_fog.minDepthFogDensity = m_minDepthFogDensityCurve.Evaluate(strength);
			m_fog.depthFogDensity = m_depthFogDensityCurve.Evaluate(strength);
			m_fog.density = m_volumeFogDensityCurve.Evaluate(strength);
			m_fog.windStrength = m_volumeFogWindStrengthCurve.Evaluate(speed);
			m_fog.windDirection = Mathf.Rad2Deg * angle;

			// The audio event follows whichever mode OnActivate enabled.
			var eventType = m_fog.enableDepthFog ? WeatherAudioManager.EventType.DepthFog : WeatherAudioManager.EventType.VolumeFog;
			WeatherAudioManager.Instance.UpdateEventStrength(eventType, strength);
		}
	}

	public void OnActivate(bool depthFog)
	{
		if (m_fog != null)
		{
			m_fog.depthFogColor = m_depthFogColor;
			m_fog.enableDepthFog = depthFog;
			m_fog.enableVolumeFog = !depthFog;
			m_fog.gameObject.SetActive(true);

			var eventType = m_fog.enableDepthFog ? WeatherAudioManager.EventType.DepthFog : WeatherAudioManager.EventType.VolumeFog;
			WeatherAudioManager.Instance.ExecuteEvent(eventType, WeatherAudioManager.EventAction.Activate);
		}
	}

	public void OnDeactivate()
	{
		if (m_fog != null)
		{
			m_fog.gameObject.SetActive(false);

			// The event type is read before both modes are cleared. In the reverse order,
			// enableDepthFog would always be false, and deactivating depth fog would stop the
			// volume fog event instead.
			var eventType = m_fog.enableDepthFog ? WeatherAudioManager.EventType.DepthFog : WeatherAudioManager.EventType.VolumeFog;

			m_fog.enableDepthFog = false;
			m_fog.enableVolumeFog = false;

			WeatherAudioManager.Instance.ExecuteEvent(eventType, WeatherAudioManager.EventAction.Deactivate);
		}
	}
}

/// <summary>
/// Air-condition weather property; Angle, Direction and Speed come from the global wind, not from
/// the air-condition settings.
/// </summary>
public class DynamicAirCondition : DynamicWeatherProperty<AirConditionSetting, AirConditionSetting.AirConditionTransition>
{
	private DynamicFog m_fog = new DynamicFog();
	private DynamicDust m_dust = new DynamicDust();

	public DynamicAirCondition()
	{
	}

	public AirConditionType Type
	{
		get { return m_settings.Type; }
	}

	public float Strength
	{
		get { return m_settings.Strength; }
	}

	public float Angle
	{
		get { return WeatherManager.Instance.Wind.Angle; }
	}

	public Vector3 Direction
	{
		get { return WeatherManager.Instance.Wind.Direction; }
	}

	public float Speed
	{
		get { return WeatherManager.Instance.Wind.Strength; }
	}

	protected override void InitializeSettings()
	{
		m_fog.InitializeSettings();
		m_dust.InitializeSettings();
	}

	public override void InitializeEffects(WeatherEffects weatherEffects)
	{
		m_fog.InitializeEffects(weatherEffects);
		m_dust.InitializeEffects(weatherEffects);
	}

	public override void Update()
	{
		// Both helpers run every frame, and the inactive one gets false: dust then hides its
		// effects, while fog simply skips its update.
		m_fog.Update(Type == AirConditionType.DepthFog || Type == AirConditionType.VolumeFog, Strength, Angle, Speed);
		m_dust.Update(Type == AirConditionType.Dust, Strength);
	}

	protected override string GetActiveDebugInfo()
	{
		return "Type - " + Type + "\n" +
			   "Strength - " + Strength.ToString("n2");
	}

	protected override void OnTransition()
	{
	}

	protected override void OnActivate()
	{
		// When the type has changed since the transition's start, the start type's effect is shut
		// down first. For example, switching from dust to depth fog releases the dust fog claim
		// and stops the dust audio before depth fog is set up.
		if (Type != m_transition.Start.Type)
		{
			Deactivate(m_transition.Start.Type);
		}

		Activate(Type);
	}

	protected override void OnDeactivate()
	{
		// Deactivation targets the transition's start type rather than the current Type.
		Deactivate(m_transition.Start.Type);
	}

	private void Activate(AirConditionType airConditionType)
	{
		switch (airConditionType)
		{
			case AirConditionType.DepthFog:
				m_fog.OnActivate(true);
				break;

			case AirConditionType.VolumeFog:
				m_fog.OnActivate(false);
				break;

			case AirConditionType.Dust:
				m_dust.OnActivate();
				break;
		}
	}

	private void Deactivate(AirConditionType airConditionType)
	{
		switch (airConditionType)
		{
			// Both fog types share DynamicFog.OnDeactivate, which reads the enabled mode itself to
			// pick the audio event.
			case AirConditionType.DepthFog:
				m_fog.OnDeactivate();
				break;

			case AirConditionType.VolumeFog:
				m_fog.OnDeactivate();
				break;

			case AirConditionType.Dust:
				m_dust.OnDeactivate();
				break;
		}
	}
}
