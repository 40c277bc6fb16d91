/*
 * Drives the fatigue-whisper and soul-vision sounds as global, untargeted events.
 * PreloadDefaultData caches both event structures from the settings and loads their banks. The
 * soul-vision play methods read those cached structures, so PreloadDefaultData has to run first.
 * Initialization waits until the default data, the player character and its CharacterStats all
 * exist. Update keeps retrying it until it succeeds, and OnFirstLevelLoaded resets the state and
 * retries.
 */
using Onyx;
using Game;
using Game.GameData;
using UnityEngine;

public class CameraEffectsAudioManager
{
    private Game.GameData.CameraEffectsAudioComponent m_defaultData
    {
        get { return GameAudioManager.Instance.settingsData.CameraEffectsAudioComponent; }
    }

    public static CameraEffectsAudioManager Instance { get; private set; }

    /// <summary>
    /// True whenever the recorded fatigue level is anything other than None, which is exactly when
    /// the whisper loop is meant to be running.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return m_currentFatigueLevel != Game.GameData.FatigueLevel.None;
        }
    }

    public CameraEffectsAudioManager()
    {
        if (CameraEffectsAudioManager.Instance != null)
        {

        }
        CameraEffectsAudioManager.Instance = this;
    }

    public void PreloadDefaultData(AudioSoundBank globalSoundBank)
    {
        if (globalSoundBank == null || m_defaultData == null)
            return;

        m_fatigueWhisperData = m_defaultData.FatigueWhispersAudioEventList;
        m_soulVisionData = m_defaultData.SoulVisionAudioEventList;

        globalSoundBank.LoadBank(m_fatigueWhisperData.FatigueWhispersAudioBank);
        globalSoundBank.LoadBank(m_soulVisionData.SoulVisionAudioBank);
    }

    /// <summary>
    /// Clears the initialized flag, the fatigue level and the volume override so that a new game
    /// starts from None, then tries to initialize at once.
    /// </summary>
    public void OnFirstLevelLoaded()
    {
        m_isInitialized = false;
        m_currentFatigueLevel = Game.GameData.FatigueLevel.None;
        m_isVolumeOverriden = false;

        Initialize();
    }

    public void Update()
    {
        if (!m_isInitialized)
        {
            Initialize();
        }
    }

    private void Initialize()
    {
        if (m_defaultData == null)
            return;

        if (GameState.PlayerCharacter == null)
            return;

        CharacterStats playerCharacterStats = GameState.PlayerCharacter.GetComponent<CharacterStats>();
        if (playerCharacterStats == null)
            return;

        UpdateVolume();
        m_isInitialized = true;
    }

    /// <summary>
    /// Starts the whisper loop when leaving None and stops it when returning to None. Going from
    /// one non-None level to another only records the new level, so the loop never restarts.
    /// </summary>
    private void OnFatigueChanged(Game.GameData.FatigueLevel fatigueLevel)
    {
        if (m_currentFatigueLevel != fatigueLevel)
        {
            if (fatigueLevel == Game.GameData.FatigueLevel.None)
            {
                GlobalAudioManager.Instance.StopGameDataEvent(m_fatigueWhisperData.LoopingAudioEvent, null);
            }
            else if (m_currentFatigueLevel == Game.GameData.FatigueLevel.None)
            {
                GlobalAudioManager.Instance.PlayGameDataEvent(m_fatigueWhisperData.LoopingAudioEvent, null);
            }

            m_currentFatigueLevel = fatigueLevel;
        }
    }

    /// <summary>
    /// Any value of 0 or above turns the override on and any negative value turns it off: 0.5 sets
    /// it and -1 clears it.
    /// </summary>
    public void SetVolumeOverride(float volume)
    {
        if (volume >= 0)
            m_isVolumeOverriden = true;
        else
            m_isVolumeOverriden = false;

        UpdateVolume();
    }

    public void ReleaseVolumeOverride()
    {
        m_isVolumeOverriden = false;

        UpdateVolume();
    }

    private void UpdateVolume()
    {
        if (m_isVolumeOverriden)
        {
        }
    }

    /// <summary>
    /// The loop starts before the one-shot begin event, and PlaySoulVisionEnd stops that same loop
    /// before it plays the end event.
    /// </summary>
    public void PlaySoulVisionBegin()
    {
        GlobalAudioManager.Instance.PlayGameDataEvent(m_soulVisionData.LoopingAudioEvent, null);
        GlobalAudioManager.Instance.PlayGameDataEvent(m_soulVisionData.BeginAudioEvent, null);
    }

    public void PlaySoulVisionEnd()
    {
        GlobalAudioManager.Instance.StopGameDataEvent(m_soulVisionData.LoopingAudioEvent, null);
        GlobalAudioManager.Instance.PlayGameDataEvent(m_soulVisionData.EndAudioEvent, null);
    }

    private Game.GameData.FatigueWhispersAudioEventListStructure m_fatigueWhisperData;
    private Game.GameData.SoulVisionAudioEventListStructure m_soulVisionData;
    private bool m_isInitialized = false;
    private Game.GameData.FatigueLevel m_currentFatigueLevel;

    // Default volume.
    private const float m_volumeDefault = 1.0f;

    // Volume override.
    private bool m_isVolumeOverriden;
}
