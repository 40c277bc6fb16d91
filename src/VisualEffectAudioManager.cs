/*
 * Handles the sounds attached to visual effects. Each effect handler references an audio event
 * list, and the methods here load or unload that list's sound bank and play or stop its activate,
 * active and deactivate events on the effect's own game object. GetVfxTarget is the shared guard:
 * it returns null for a missing handler or an empty reference, so every public call for such an
 * effect does nothing. Unloading is given the longest configured event delay plus a margin.
 */
using UnityEngine;
using Onyx;
using Game;
using Game.GameData;

public class VisualEffectAudioManager
{
	public VisualEffectAudioManager()
	{
		Instance = this;
	}

    #region Properties
    VisualEffectsAudioComponent m_defaultData { get { return SingletonBehavior<GameAudioManager>.Instance.settingsData.VisualEffectsAudioComponent; } }

    public static VisualEffectAudioManager Instance { get; private set; }
    #endregion

    #region General Functionality
    public void PreloadDefaultData(AudioSoundBank globalSoundBank)
    {
        if (globalSoundBank == null || m_defaultData == null)
        {
            return;
        }

        globalSoundBank.LoadBank(m_defaultData.SharedVisualEffectSoundBank);
    }
    #endregion
    #region Event Triggers

    public void LoadData(EndVFXHandler vfx)
    {
        GameObject target = GetVfxTarget(vfx);
        if (target == null)
        {
            return;
        }

        // A blank bank name skips loading, so the effect plays from banks that are already loaded.
        if (!string.IsNullOrEmpty(vfx.AudioEventList.Data.SoundBank))
        {
            SingletonBehavior<GameAudioManager>.Instance.SoundBank.LoadBank(vfx.AudioEventList.Data.SoundBank);
        }
    }

    public void UnloadData(EndVFXHandler vfx)
    {
        GameObject target = GetVfxTarget(vfx);
        if (target == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(vfx.AudioEventList.Data.SoundBank))
        {
            // The delay from GetVfxAudioMaximumDelay is passed with the unload, so the bank is
            // released after the longest configured event delay plus a margin.
            SingletonBehavior<GameAudioManager>.Instance.SoundBank.UnloadBank(vfx.AudioEventList.Data.SoundBank, GetVfxAudioMaximumDelay(vfx));
        }
    }

    public void PlayActivate(EndVFXHandler vfx)
    {
        GameObject target = GetVfxTarget(vfx);
        if (target == null)
        {
            return;
        }

        if (SingletonBehavior<GlobalAudioManager>.Instance)
        {
            // Activation plays the one-shot activate events and starts the active events together.
            // PlayDeactivate later stops those active events on the same game object, so both
            // calls need the same handler.
            SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents(vfx.AudioEventList.ActivateAudioEvents, target);
            SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents(vfx.AudioEventList.ActiveAudioEvents, target);
        }
    }

    public void PlayDeactivate(EndVFXHandler vfx)
    {
        GameObject target = GetVfxTarget(vfx);
        if (target == null)
        {
            return;
        }

        if (SingletonBehavior<GlobalAudioManager>.Instance)
        {
            SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents(vfx.AudioEventList.DeactivateAudioEvents, target);
            SingletonBehavior<GlobalAudioManager>.Instance.StopGameDataEvents(vfx.AudioEventList.ActiveAudioEvents, target);
        }
    }
    #endregion

    #region Helpers

    private GameObject GetVfxTarget(EndVFXHandler vfx)
    {
        if (vfx == null || DataReference.IsNullOrEmpty(vfx.AudioEventList))
        {
            return null;
        }

        return vfx.gameObject;
    }

    /// <summary>
    /// Takes the largest delay among the activate, deactivate and active events. If all are zero it
    /// returns 0.01; otherwise it adds 0.5, so delays of 0.2, 1.0 and 0 give 1.5.
    /// </summary>
    private float GetVfxAudioMaximumDelay(EndVFXHandler vfx)
    {
        VisualEffectAudioEventListGameData audioData = vfx.AudioEventList.Data;

        float delay = 0;
        delay = Mathf.Max(delay, SingletonBehavior<GlobalAudioManager>.Instance.GetMaximumDelay(audioData.ActivateAudioEvents));
        delay = Mathf.Max(delay, SingletonBehavior<GlobalAudioManager>.Instance.GetMaximumDelay(audioData.DeactivateAudioEvents));
        delay = Mathf.Max(delay, SingletonBehavior<GlobalAudioManager>.Instance.GetMaximumDelay(audioData.ActiveAudioEvents));

        if (delay == 0)
        {
            return 0.01f;
        }

        return delay + 0.5f;

    }
    #endregion
}
