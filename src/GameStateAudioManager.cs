/*
 * Turns the game's current state into audio state each frame. PreloadDefaultData must run first to
 * hand every tracked state its settings from the shared audio settings, and Update then feeds each
 * state a fresh value read from the game, UI, world time, weather, fade and party systems. Toggle
 * states take a bool and enum states take an int. The two stored parameter names are written
 * straight to the global audio manager: a 0/1 combat value every frame, and a time-of-day value
 * while world time exists. Stealth danger and time of day are derived values worked out by private
 * helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using System; //For Nullable class
using Onyx;
using Game;
using Game.UI;
using Game.GameData;

public class GameStateAudioManager
{	
    #region Member Variables

    //-------------------------
    private AudioToggleState m_mainMenuState = new AudioToggleState();
    private AudioToggleState m_loadingState = new AudioToggleState();
    private AudioToggleState m_pauseState = new AudioToggleState();
    private AudioToggleState m_worldMapState = new AudioToggleState();
    private AudioToggleState m_combatState = new AudioToggleState();
    private AudioToggleState m_soulVisionState = new AudioToggleState();
    private AudioToggleState m_deathState = new AudioToggleState();
    private AudioToggleState m_scriptedInteractionState = new AudioToggleState();
    private AudioToggleState m_conversationState = new AudioToggleState();
    private AudioToggleState m_barkStringState = new AudioToggleState();
    private AudioToggleState m_dayNightState = new AudioToggleState();
    private AudioToggleState m_fatigueWhispersState = new AudioToggleState();
    private AudioToggleState m_interiorSceneState = new AudioToggleState();
    private AudioEnumState m_fadeMusicState = new AudioEnumState();
    private AudioEnumState m_fadeGeneralState = new AudioEnumState();
    private AudioEnumState m_stealthState = new AudioEnumState();
    private AudioWindowState m_windowState = new AudioWindowState();
    private AudioEnumState m_weatherPrecipitationState = new AudioEnumState();
    private AudioEnumState m_weatherAirConditionState = new AudioEnumState();


    /// <summary>
    /// Parameter names copied from the settings during PreloadDefaultData; until then they are
    /// null.
    /// </summary>
    private string m_timeOfDayParam;
    private string m_combatParam;
    #endregion
    #region Properties

	//-------------------------
	private GameStateAudioComponent m_defaultData
	{
		// Read through the settings on every access, so a change to the settings object is seen at
		// once; a null result makes both PreloadDefaultData and Update do nothing.
		get { return GameAudioManager.Instance.settingsData.GameStateAudioComponent; }
	}
	
	public static GameStateAudioManager Instance
    {
        get; private set;
    }
    #endregion
	#region Constructor: Default Functions

	//-------------------------
	public GameStateAudioManager()
	{
		// The latest instance built becomes the static Instance.
		Instance = this;
	}
	
    //-------------------------
	public void PreloadDefaultData( AudioSoundBank globalSoundBank )
	{
		// Without settings the states keep their default construction, and Update will also bail
		// out.
		if ( m_defaultData == null )
			return;
		
		m_mainMenuState.Initialize( m_defaultData.MainMenuState );
		m_loadingState.Initialize( m_defaultData.LoadingState );
		m_pauseState.Initialize( m_defaultData.PauseState );
		m_worldMapState.Initialize( m_defaultData.WorldMapState );
		m_combatState.Initialize( m_defaultData.CombatState );
		m_soulVisionState.Initialize( m_defaultData.SoulVisionState );
		m_deathState.Initialize( m_defaultData.DeathState );
		m_scriptedInteractionState.Initialize( m_defaultData.ScriptedInteractionState );
		m_conversationState.Initialize( m_defaultData.ConversationState );
		m_barkStringState.Initialize( m_defaultData.BarkStringState );
		m_dayNightState.Initialize( m_defaultData.DayNightState );
		m_fatigueWhispersState.Initialize( m_defaultData.FatigueWhispersState );
		m_interiorSceneState.Initialize( m_defaultData.InteriorSceneState );
		m_fadeMusicState.Initialize( m_defaultData.FadeMusicState );
		m_fadeGeneralState.Initialize( m_defaultData.FadeGeneralAudioState );
		m_stealthState.Initialize( m_defaultData.StealthState );
		m_windowState.Initialize( m_defaultData.WindowState );
		m_weatherPrecipitationState.Initialize( m_defaultData.WeatherPrecipitationState );
		m_weatherAirConditionState.Initialize( m_defaultData.WeatherAirConditionState );

		m_timeOfDayParam = m_defaultData.TimeOfDayParam;
		m_combatParam = m_defaultData.CombatParam;
	}
	#endregion
	#region Interface: Update

	//-------------------------
	public void Update()
	{
		if ( m_defaultData == null )
			return;

		// Runs before the null checks below because it reads its own singletons; SceneLoadManager
		// is the only one it reads without a null check.
		UpdateWindowStates();

		//Pause all audio when the game becomes paused, and resume it once the game is unpaused
		if ( !m_pauseState.Active && GameState.Paused )
			GameAudioManager.Instance.PushPauseAll();
		else if ( m_pauseState.Active && !GameState.Paused )
			GameAudioManager.Instance.PopPause();

		// Area-transition fades count as loading too, so the loading state stays on while the
		// screen fades between areas even if the game is not loading.
		bool isAreaTransitionFading = SingletonBehavior<FadeManager>.Instance && SingletonBehavior<FadeManager>.Instance.IsAreaTransitionFadingOnOrActive();
		// The push/pop check above runs before the pause state is updated here, so it compares the
		// new pause flag against the value this state was last given and fires only on the frame
		// it changes.
		m_loadingState.Update( GameState.IsLoading || isAreaTransitionFading );
		m_pauseState.Update( GameState.Paused );
		m_combatState.Update( GameState.InCombat );
		m_soulVisionState.Update( GameState.IsSoulMemoryEnabled );
		m_deathState.Update( GameState.GameOver );
		m_stealthState.Update( GetStealthDangerLevel() );

		// Written every frame as a plain 1 or 0 rather than only when combat starts or ends.
		GlobalAudioManager.Instance.SetParameter( m_combatParam, GameState.InCombat ? 1f : 0f );

		if ( GameState.Instance != null )
		{
			// With no current map the interior state is forced off instead of reading the interior
			// flag.
			if ( DataObject.IsNullOrEmpty( GameState.Instance.CurrentMap ) )
				m_interiorSceneState.Update( false );
			else
				m_interiorSceneState.Update( GameState.Instance.CurrentMapIsInterior );
		}

		if ( UIBarkstringManager.Instance != null )
			m_barkStringState.Update( UIBarkstringManager.Instance.IsAnyBarkStringActive );

		if ( SingletonBehavior<WorldTime>.Instance != null )
		{
			// The time-of-day helper reads world time directly, so it is only called inside this
			// null check.
			GlobalAudioManager.Instance.SetParameter( m_timeOfDayParam, GetTimeOfDayRtpcValue() );
			m_dayNightState.Update( SingletonBehavior<WorldTime>.Instance.IsCurrentlyDaytime() );
		}

		if ( CameraEffectsAudioManager.Instance != null )
			m_fatigueWhispersState.Update( CameraEffectsAudioManager.Instance.IsActive );

		WeatherManager weatherManager = SingletonBehavior<WeatherManager>.Instance;
		if ( weatherManager != null )
		{
			// An inactive precipitation or air condition is sent as the None value, so stopped
			// weather reads the same as no weather.
			m_weatherPrecipitationState.Update( (int)( weatherManager.Precipitation.IsActive ? weatherManager.Precipitation.Type : PrecipitationType.None ) );
			m_weatherAirConditionState.Update( (int)( weatherManager.AirConditions.IsActive ? weatherManager.AirConditions.Type : AirConditionType.None ) );
		}

		FadeManager fadeManager = SingletonBehavior<FadeManager>.Instance;
		if ( fadeManager != null )
		{
			//0 - not fading, 1 - fading to or at black, 2 - fading back from black
			FadeManager.FadeState fadeState = fadeManager.GetCurrentFadeState();
			// The three-way value is sent only if the matching fade flag is set, so with FadeMusic
			// off the music state stays 0 while a general fade can still be 1 or 2.
			int fadeValue = 0;
			if ( fadeState == FadeManager.FadeState.ToBlack || fadeState == FadeManager.FadeState.Full )
				fadeValue = 1;
			else if ( fadeState == FadeManager.FadeState.FromBlack )
				fadeValue = 2;

			m_fadeMusicState.Update( fadeManager.FadeMusic ? fadeValue : 0 );
			m_fadeGeneralState.Update( fadeManager.FadeAudio ? fadeValue : 0 );
		}
	}
	#endregion
	#region Private: Helper Functions

	//-------------------------
	private void UpdateWindowStates()
	{
		WindowType? activeWindowType = SingletonBehavior<UIWindowManager>.Instance ? SingletonBehavior<UIWindowManager>.Instance.GetActiveWindowType() : null;

		//The window state reserves 0 for "no window", so every window type is shifted up by one
		if ( !activeWindowType.HasValue )
			m_windowState.Update( 0 );
		else
			m_windowState.Update( 1 + (int)activeWindowType.Value );

		MapType activeSceneType = SceneLoadManager.Instance.GetActiveSceneType();
		bool isMainMenu = activeSceneType == MapType.MainMenu;
		// Both free world map types map to a single world map state.
		bool isWorldMap = activeSceneType == MapType.FreeWorldMap || activeSceneType == MapType.FreeWorldMapBackerBeta;

		m_mainMenuState.Update( isMainMenu );
		m_worldMapState.Update( isWorldMap );
		m_scriptedInteractionState.Update( UISingletonHudWindow<UIScriptedInteractionManager>.Instance != null && UISingletonHudWindow<UIScriptedInteractionManager>.Instance.WindowActive() );
		m_conversationState.Update( UISingletonHudWindow<UIConversationManager>.Instance != null && UISingletonHudWindow<UIConversationManager>.Instance.WindowActive() );
	}

	//-------------------------
	private static float GetTimeOfDayRtpcValue()
	{
		// Example with daytime start 6 and nighttime start 20: the night span is 6 + (27 − 20) =
		// 13 hours. At hour 13 the value is (13 − 6) / 14 = 0.5; at hour 26.5 it is 1 − 6.5 / 13 =
		// 0.5; at hour 3 it is 1 − (3 + 7) / 13 ≈ 0.23, reaching 0 at hour 6.
		float currentHour = SingletonBehavior<WorldTime>.Instance.CurrentTime.GetTimeAsHours();
		float nighttimeStartHour = WorldTimeSettings.TimeComponent.NighttimeStartHour;
		float daytimeStartHour = WorldTimeSettings.TimeComponent.DaytimeStartHour;
		float hoursPerDay = 27f;

		//During the day the value rises from 0 to 1, during the night it falls back from 1 to 0
		if ( currentHour >= daytimeStartHour && currentHour < nighttimeStartHour )
			return ( currentHour - daytimeStartHour ) / ( nighttimeStartHour - daytimeStartHour );

		// After nighttime start the value falls from 1, and the early-morning branch below
		// continues the same slope past the wrap so the curve has no jump.
		if ( currentHour >= nighttimeStartHour )
			return 1f - ( currentHour - nighttimeStartHour ) / ( daytimeStartHour + ( hoursPerDay - nighttimeStartHour ) );

		return 1f - ( currentHour + ( hoursPerDay - nighttimeStartHour ) ) / ( daytimeStartHour + ( hoursPerDay - nighttimeStartHour ) );
	}

	//-------------------------
	private int GetStealthDangerLevel()
	{
		// 0 means no on-screen stealthed party member; levels 1 to 3 grow with suspicion and the
		// highest member wins.
		int dangerLevel = 0;

		if ( SingletonBehavior<PartyManager>.Instance != null )
		{
			List<PartyMember> partyMembers = SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers();
			for ( int i = 0; i < partyMembers.Count; i++ )
			{
				PartyMember partyMember = partyMembers[i];
				if ( !partyMember )
					continue;

				//Only stealthed party members that are visible on screen contribute to the danger level
				if ( !Stealth.IsInStealthMode( partyMember.gameObject, false ) )
					continue;
				if ( !GameUtilities.IsGameObjectOnScreen( partyMember.gameObject ) )
					continue;

				Stealth stealth = partyMember.GetComponent<Stealth>();
				if ( stealth == null )
					continue;

				int memberDangerLevel;
				float highestSuspicion = stealth.HighestSuspicion;
				// Example: members at suspicion 0 and 40 give levels 1 and 2, so the result is 2;
				// any member above 100 would make it 3.
				if ( highestSuspicion <= 0f )
					memberDangerLevel = 1;
				else if ( highestSuspicion <= 100f )
					memberDangerLevel = 2;
				else
					memberDangerLevel = 3;

				if ( memberDangerLevel > dangerLevel )
					dangerLevel = memberDangerLevel;
			}
		}

		return dangerLevel;
	}
	#endregion
}
