/*
 * Plays, stops and scopes the sounds of status effects on the object they target. Every public
 * method first resolves that object through GetStatusEffectTarget and returns when none is found.
 * PlayActivate loads the effect's own sound bank on the target before starting its activate and
 * looping active events. Trigger on and off start and stop the triggering events. PlayDeactivate
 * stops both the active and triggering events and then unloads the bank after the effect's delay.
 */
using UnityEngine;
using Onyx;
using Game;
using Game.GameData;

public class StatusEffectAudioManager
{
    #region Member Variables

	private StatusEffectsAudioComponent m_defaultData
	{
		get { return GameAudioManager.Instance.settingsData.StatusEffectsAudioComponent; }
	}
	
	public static StatusEffectAudioManager Instance
    {
        get; private set;
    }
    #endregion

	#region Constructor

	//-------------------------
	public StatusEffectAudioManager()
	{
		Instance = this;
	}

    //-------------------------
	public void PreloadDefaultData( AudioSoundBank globalSoundBank )
	{
		// Loads the bank shared by all status effects once, so effects without a bank of their own
		// still have events to play.
		if ( globalSoundBank == null || m_defaultData == null )
			return;
		globalSoundBank.LoadBank( m_defaultData.SharedStatusEffectSoundBank );
    }
    #endregion

    #region Public: Status Effect Events

    //-------------------------
    public void PlayActivate( StatusEffectInstance statusEffect )
    {
    	GameObject gameObject = GetStatusEffectTarget( statusEffect );
    	if ( gameObject == null )
			return;
			
		// The bank is loaded on the target's own AudioSoundBank before any event plays, so the
		// effect's events are ready when they start.
		if ( string.IsNullOrEmpty( statusEffect.AudioEventList.SoundBank ) == false )
		{
			AudioSoundBank localSoundBank = gameObject.GetComponent<AudioSoundBank>();
    		localSoundBank.LoadBank( statusEffect.AudioEventList.SoundBank );
		}
    	
    	SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents( statusEffect.AudioEventList.ActivateAudioEvents, gameObject );
    	// The active events start here and keep going until PlayDeactivate stops them.
    	SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents( statusEffect.AudioEventList.ActiveAudioEvents, gameObject );
    }

    //-------------------------
    public void PlayProc( StatusEffectInstance statusEffect )
    {
    	GameObject gameObject = GetStatusEffectTarget( statusEffect );
    	if ( gameObject == null )
			return;
			
    	SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents( statusEffect.AudioEventList.ProcAudioEvents, gameObject );
    }

	//-------------------------
    public void PlayTriggerOn( StatusEffectInstance statusEffect )
    {
    	GameObject gameObject = GetStatusEffectTarget( statusEffect );
    	if ( gameObject == null )
			return;
			
    	SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents( statusEffect.AudioEventList.TriggerOnAudioEvents, gameObject );
    	
    	// Triggering events start on trigger on and are stopped by PlayTriggerOff or
    	// PlayDeactivate.
    	SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents( statusEffect.AudioEventList.TriggeringAudioEvents, gameObject );
    }

	//-------------------------
    public void PlayTriggerOff( StatusEffectInstance statusEffect )
    {
    	GameObject gameObject = GetStatusEffectTarget( statusEffect );
    	if ( gameObject == null )
			return;
			
    	SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents( statusEffect.AudioEventList.TriggerOffAudioEvents, gameObject );
    	
    	SingletonBehavior<GlobalAudioManager>.Instance.StopGameDataEvents( statusEffect.AudioEventList.TriggeringAudioEvents, gameObject );
    }

	//-------------------------
    public void PlayDeactivate( StatusEffectInstance statusEffect )
    {
    	GameObject gameObject = GetStatusEffectTarget( statusEffect );
    	if ( gameObject == null )
			return;
			
    	SingletonBehavior<GlobalAudioManager>.Instance.PlayGameDataEvents( statusEffect.AudioEventList.DeactivateAudioEvents, gameObject );
    	
    	// Active events started in PlayActivate are stopped here, together with any triggering
    	// events still running, so nothing outlives the effect.
    	SingletonBehavior<GlobalAudioManager>.Instance.StopGameDataEvents( statusEffect.AudioEventList.ActiveAudioEvents, gameObject );
    	
    	SingletonBehavior<GlobalAudioManager>.Instance.StopGameDataEvents( statusEffect.AudioEventList.TriggeringAudioEvents, gameObject );

		if ( string.IsNullOrEmpty( statusEffect.AudioEventList.SoundBank ) == false )
		{
			AudioSoundBank localSoundBank = gameObject.GetComponent<AudioSoundBank>();
	    	// The unload waits for the effect's UnloadBankDelay, which leaves time for the
	    	// deactivate events that just started.
	    	localSoundBank.UnloadBank( statusEffect.AudioEventList.SoundBank, statusEffect.AudioEventList.UnloadBankDelay );
		}
    }

    #endregion
    #region Private: Helper Functions

    //-------------------------
    private GameObject GetStatusEffectTarget( StatusEffectInstance statusEffect )
    {
    	// A missing effect or an empty audio event list yields null, which makes every public
    	// method return without playing anything.
    	if ( statusEffect == null || DataObject.IsNullOrEmpty( statusEffect.AudioEventList ) )
    		return null;
		
    	return statusEffect.Target.GetStatusEffectTargetGameObject();
    }
    #endregion
}
