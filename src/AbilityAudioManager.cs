/*
 * Routes an ability's audio through GlobalAudioManager, reading each sound list from the ability's
 * AudioEventList. LoadData and UnloadData load and unload that list's sound bank, but only on the
 * main thread. The cast methods run in order: begin-cast starts the casting loop, and then either
 * end-cast-early or activate stops it. Toggles, beams and projectiles share one looping path,
 * where ActiveAudioEvents start on activate and stop on deactivate. Constructing the class
 * replaces the static Instance with the new object.
 */
using Onyx;
using Game;
using Game.GameData;
using UnityEngine;

public class AbilityAudioManager
{
    /// <summary>
    /// Read again on every access through the GameAudioManager singleton's settings, so it reflects
    /// whatever settings object is current at the time.
    /// </summary>
    private Game.GameData.AbilityAudioComponent m_defaultData
    {
        get { return GameAudioManager.Instance.settingsData.AbilityAudioComponent; }
    }
    public static AbilityAudioManager Instance { get; private set; }

    /// <summary>
    /// Each construction overwrites Instance, so the most recently built manager is the one callers
    /// reach.
    /// </summary>
    public AbilityAudioManager()
    {
        if (AbilityAudioManager.Instance != null)
        {

        }
        AbilityAudioManager.Instance = this;
    }

    /// <summary>
    /// Puts the shared ability bank into the caller's global bank and does nothing if either that
    /// bank or the default settings is null.
    /// </summary>
    public void PreloadDefaultData(AudioSoundBank globalSoundBank)
    {
        if (globalSoundBank == null || m_defaultData == null)
            return;
        globalSoundBank.LoadBank(m_defaultData.SharedAbilitySoundBank);
    }

    /// <summary>
    /// Off the main thread this returns without loading, so a caller on a worker thread gets no
    /// bank and no error.
    /// </summary>
    public void LoadData(GenericAbility ability)
    {
        if (!GameState.IsMainThread)
            return;

        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        if (GlobalAudioManager.Instance != null)
            GlobalAudioManager.Instance.LoadBank(ability.AudioEventList.SoundBank, true);
    }

    /// <summary>
    /// Pairs with LoadData, releasing the same SoundBank; like LoadData it does nothing off the
    /// main thread.
    /// </summary>
    public void UnloadData(GenericAbility ability)
    {
        if (!GameState.IsMainThread)
            return;

        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        if (GlobalAudioManager.Instance != null)
            GlobalAudioManager.Instance.UnloadBank(ability.AudioEventList.SoundBank);
    }

    /// <summary>
    /// Begin events fire first, then the casting events start on the same caster; the casting
    /// events are the ones that early-end or activate later stop.
    /// </summary>
    public void PlayBeginCast(GenericAbility ability, GameObject caster)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.BeginCastingAudioEvents, caster);

        GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.CastingAudioEvents, caster);
    }

    /// <summary>
    /// Stops only the casting events; begin-cast events that were already played are left alone.
    /// </summary>
    public void PlayEndCastEarly(GenericAbility ability, GameObject caster)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        GlobalAudioManager.Instance.StopGameDataEvents(ability.AudioEventList.CastingAudioEvents, caster);
    }

    public void PlayActivate(GenericAbility ability, GameObject caster, GameObject target)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        // The casting loop stops and the caster's activate sound plays before the target sound.
        PlayCasterActivate(ability, caster);

        GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.ActivateTargetAudioEvents, target);
    }

    /// <summary>
    /// The same as the GameObject overload, except the target sound plays at a world position
    /// rather than on an object.
    /// </summary>
    public void PlayActivate(GenericAbility ability, GameObject caster, Vector3 target)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        PlayCasterActivate(ability, caster);

        GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.ActivateTargetAudioEvents, target);
    }

    /// <summary>
    /// Has no null checks of its own, so it depends on each caller having already checked the
    /// ability and its AudioEventList.
    /// </summary>
    private void PlayCasterActivate(GenericAbility ability, GameObject caster)
    {
        GlobalAudioManager.Instance.StopGameDataEvents(ability.AudioEventList.CastingAudioEvents, caster);

        GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.ActivateCasterAudioEvents, caster);
    }

    private void PlayLoopingActivate(GenericAbility ability, GameObject target)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.ActiveAudioEvents, target);
    }

    /// <summary>
    /// Plays the deactivate sound before it stops the active loop on the same target, and skips
    /// both when GlobalAudioManager.Instance fails the check.
    /// </summary>
    private void PlayDeactivate(GenericAbility ability, GameObject target)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        if (GlobalAudioManager.Instance)
        {
            GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.DeactivateAudioEvents, target);
            GlobalAudioManager.Instance.StopGameDataEvents(ability.AudioEventList.ActiveAudioEvents, target);
        }
    }

    public void PlayImpact(GenericAbility ability, Vector3 target)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.ImpactAudioEvents, target);
    }

    public void PlayHit(GenericAbility ability, GameObject target)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.HitAudioEvents, target);
    }

    public void PlayPulse(GenericAbility ability, Vector3 target)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.PulseAudioEvents, target);
    }

    /// <summary>
    /// Takes the data type rather than a live ability and plays with a null target, so the sound is
    /// not tied to any object.
    /// </summary>
    public void PlayScriptedInteractionSelect(GenericAbilityGameData ability)
    {
        if (ability == null || DataObject.IsNullOrEmpty(ability.AudioEventList))
            return;

        // If the scripted-interaction list is null or empty, the activate-target list plays
        // instead.
        if (ability.AudioEventList.ScriptedInteractionAudioEvents != null && ability.AudioEventList.ScriptedInteractionAudioEvents.Length > 0)
            GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.ScriptedInteractionAudioEvents, null);
        else
            GlobalAudioManager.Instance.PlayGameDataEvents(ability.AudioEventList.ActivateTargetAudioEvents, null);
    }

    /// <summary>
    /// Toggles and beams share the looping path, so ActiveAudioEvents start on the caster and stop
    /// in the matching deactivate.
    /// </summary>
    public void PlayToggleActivate(GenericAbility ability, GameObject caster)
    {
        PlayLoopingActivate(ability, caster);
    }

    public void PlayToggleDeactivate(GenericAbility ability, GameObject caster)
    {
        PlayDeactivate(ability, caster);
    }

    public void PlayBeamActivate(GenericAbility ability, GameObject caster)
    {
        PlayLoopingActivate(ability, caster);
    }

    public void PlayBeamDeactivate(GenericAbility ability, GameObject caster)
    {
        PlayDeactivate(ability, caster);
    }

    public void PlayProjectileActivate(Projectile projectile)
    {
        if (projectile == null || projectile.AbilityOrigin == null || DataObject.IsNullOrEmpty(projectile.AbilityOrigin.AudioEventList))
            return;

        // When ApplyToSingleProjectile is set, only the projectile with Index 0 sounds: of three
        // projectiles with indices 0, 1 and 2, only index 0 plays.
        if (projectile.AbilityOrigin.AudioEventList.ApplyToSingleProjectile)
        {
            if (projectile.Index != 0)
                return;
        }

        PlayLoopingActivate(projectile.AbilityOrigin, projectile.gameObject);
    }

    public void PlayProjectileBounce(Projectile projectile)
    {
        if (projectile == null || projectile.AbilityOrigin == null || DataObject.IsNullOrEmpty(projectile.AbilityOrigin.AudioEventList))
            return;

        if (projectile.AbilityOrigin.AudioEventList.ApplyToSingleProjectile)
        {
            if (projectile.Index != 0)
                return;
        }

        // Bounce sounds play at the projectile's position at the moment of the call and are not
        // attached to the object.
        GlobalAudioManager.Instance.PlayGameDataEvents(projectile.AbilityOrigin.AudioEventList.BounceAudioEvents, projectile.transform.position);
    }

    public void PlayProjectileDeactivate(Projectile projectile)
    {
        if (projectile == null || projectile.AbilityOrigin == null || DataObject.IsNullOrEmpty(projectile.AbilityOrigin.AudioEventList))
            return;

        if (projectile.AbilityOrigin.AudioEventList.ApplyToSingleProjectile)
        {
            if (projectile.Index != 0)
                return;
        }

        PlayDeactivate(projectile.AbilityOrigin, projectile.gameObject);
    }

    /// <summary>
    /// Passes the name and value straight to GlobalAudioManager.SetParameter, scoped to the caster.
    /// </summary>
    public void SetRTPCValue(string name, float value, GameObject caster)
    {
        GlobalAudioManager.Instance.SetParameter(name, value, caster);
    }

    /// <summary>
    /// Stops the active loop without playing any deactivate events, unlike PlayDeactivate.
    /// </summary>
    public void StopLoopingEvents(GenericAbility ability, GameObject target)
    {
        if (GlobalAudioManager.Instance != null)
        {
            GlobalAudioManager.Instance.StopGameDataEvents(ability.AudioEventList.ActiveAudioEvents, target);
        }
    }
}
