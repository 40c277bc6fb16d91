using UnityEngine;
using Onyx;
using Game;
using Game.GameData;

/// <summary>
/// A manager for a Music Track (i.e. the Ambient or Combat track), that controls what state that music track
/// is in. Each music track, can be activated or deactivated, and it also determines what data should be passed
/// into that music track through RTPC, and when and how transitions should occur into that state
/// </summary>
public abstract class DynamicMusicSubManager<T, U> where T : class, IDynamicMusicState where U : GameDataObject
{
    #region Member Variables

    //-------------------------
	/// <summary>
	/// The game object who is playing our music tracks, used as the emitter passed into the Global and Culture
	/// managers when throwing RTPC or playing events
	/// </summary>
	private GameObject m_musicAudioEmitter;

	/// <summary>
	/// The transition rules, that specify when and how one dynamic state transitions to another
	/// </summary>
	private DynamicMusicTransition m_transition;

	/// <summary>
	/// The controls for custom transitions, which require both a counter and a goal to control how many
	/// aguments (i.e. beats, bars, grids, or cues) must happen before triggering the transition
	/// </summary>
	private int m_transitionCounter;
	private int m_transitionCounterGoal;
	
	/// <summary>
	/// The dynamic states of our track, which are used to determine which Gameplay or UI elements should modify
	/// those states
	/// </summary>
	private T m_currentState;
	private T m_nextState;
	
	/// <summary>
	/// The dynamic game data that determines what exactly is currently playing on this track, used in determining
	/// how RTPC is set, when the track is transitioned, and so on
	/// </summary>
	protected U m_track;
	
	/// <summary>
	/// Whether or not this Music track is currently enabled, since tracks can be disabled during certain cutscenes
	/// or events when this track isn't needed, freeing up those voices 
	/// </summary>
	private bool m_isTrackActive;
    #endregion
    #region Abstract

	/// <summary>
	/// The subclasses can have different dynamic conditionals that they must update
	/// </summary>
	protected abstract void Update();

	/// <summary>
	/// Depending upon specific conditions that the subclass looks at, it will return a different goal state
	/// </summary>
	protected abstract T GetGoalState();

	/// <summary>
	/// Each Music track subclass will have different logic as to what type of transition will blend between
	/// any two music states in order to create a believable, flowing musical experience.
	/// </summary> 
	protected abstract DynamicMusicTransition GetTransition( T currentState, T nextState );

	/// <summary>
	/// Each Music track subclass will have different RTPC that will be thrown for each dynamic music state,
	/// establishing a different experience for that music state
	/// </summary>
	protected abstract RTPCValueSet GetRTPCValueSet( T currentState );

	/// <summary>
	/// To aid debugging, each subclass has exposed a unique name for the track it's managing
	/// </summary>
	protected abstract string GetDebugName();
    #endregion
    #region Default Functions

    //-------------------------
    protected DynamicMusicSubManager() {}
    

    //-------------------------
	public void InitializeDefaultValues( GameObject musicAudioEmitter )
	{
		Reset();
		m_musicAudioEmitter = musicAudioEmitter;
	}
	

	//-------------------------
	public virtual void Reset()
	{
		m_currentState = null;
		m_nextState = null;
		m_transition = null;
		m_transitionCounter = 0;
		m_transitionCounterGoal = 0;

		m_track = null;
		m_isTrackActive = false;
	}

    #endregion
    #region Interface: Update

    /// <summary>
    /// Each Dynamic Music track (e.g. Ambient or Combat) has a different associated GameDataObject, that can
    /// provide the necessary RTPC for different states.  Each child instance of DynamicMusicSubManager is
    /// responsible for doing the work to determine which InMemoryGameDataObject is appropriate for the given
    /// topic, area, level, and so on, and passing that into the update for the DynamicMusicSubManager
    /// </summary>
	//-------------------------
	public void Update( bool isActive, U track )
	{
		Update();
		
		T conditionalizedState = GetGoalState();		
		
		bool wasTrackActive = m_isTrackActive;
		U previousTrack = m_track;
		
		m_isTrackActive = isActive;
		m_track = track;
		
		if ( m_nextState == null || !m_nextState.Equals( conditionalizedState ) )
			InitializeTransition( conditionalizedState );

		if ( m_isTrackActive != wasTrackActive )
		{
			if ( m_isTrackActive )
			{
				if ( m_track != null )
				{
					if ( m_track == previousTrack )
					{
						TransitionImmediately(false);
					}
					else
					{
						TransitionImmediately(true);
					}
				}
				else
					CancelTransition();
			}
			else
				CancelTransition();
		}
		else if ( m_track != previousTrack )
		{
			if ( m_track != null )
				TransitionImmediately(true);
			else
				CancelTransition();
		}
	}
   

	//-------------------------
	private void CancelTransition()
	{
		m_transition = null;
		m_transitionCounter = 0;
		m_transitionCounterGoal = 0;
	}
    #endregion
    #region Private: States

	//-------------------------
	private void InitializeTransition( T state )
	{
		m_nextState = (T)state.CreateCopy();
		m_transition = null;
		m_transitionCounter = 0;
		m_transitionCounterGoal = 0;


		//If the current state hasn't been initialized yet, then simply go ahead and set us to the new state
		if ( m_currentState == null )
			TransitionImmediately(true);
		

		//If we're already in the goal state, we can't perform a transition, so exit out now
		if ( m_currentState.Equals( m_nextState ) || m_track == null || !m_isTrackActive )
			return;

		m_transition = GetTransition( m_currentState, m_nextState );


		//If no transition is specified between the two states, then this must play immediately
		if ( m_transition == null )
		{
			TransitionImmediately(false);
			return;
		}
		
		
		//If this is a damn instantaneous transition, then don't bother queuing it up
		if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.Immediate )
			TransitionImmediately(false);

		//If this is a "custom" transition, pull the # out of the custom transition field that this transition should
		//wait for before actually being triggered.
		else if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextBeatCustom ||
				  m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextBarCustom ||
				  m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextGridCustom )
		{
			if ( !int.TryParse( m_transition.TransitionTimingParameter, out m_transitionCounterGoal ) )
			{
				m_transitionCounterGoal = 0;
				UIDebug.LogOnScreenWarning( "Attempting to perform dynamic music transition with custom timing (" + m_transition.TransitionTiming.ToString() + ") but an incorrectly formated transition parameter (" + m_transition.TransitionTimingParameter + ")", UIDebug.Department.Design, 10f );
			}
		}
	}
		
	
	//-------------------------
	private void TransitionImmediately( bool isInstant )
	{
		m_currentState = m_nextState;

		if ( m_transition != null && !isInstant )
			GlobalAudioManager.Instance.PlayEvent( m_transition.TransitionAudioEvent, m_musicAudioEmitter );
		
		RTPCValueSet rtpcValueSet = GetRTPCValueSet( m_currentState );
		if ( rtpcValueSet != null )
			SetRTPCValueSet( rtpcValueSet, isInstant );		
			
		m_transition = null;
	}
	
	
	//-------------------------
	private void SetRTPCValueSet( RTPCValueSet rtpcValueSet, bool isInstant )
	{
		if ( rtpcValueSet.RTPCValues == null || rtpcValueSet.RTPCValues.Length == 0 )
			return;
		
		for ( int i = 0; i < rtpcValueSet.RTPCValues.Length; i++ )
		{
			RTPCValue rtpcValue = rtpcValueSet.RTPCValues[i];
			
			if ( isInstant )
				GlobalAudioManager.Instance.SetParameterInstant( rtpcValue.Name, rtpcValue.Value );
			else
				GlobalAudioManager.Instance.SetParameter( rtpcValue.Name, rtpcValue.Value );
		}
	}
    #endregion
    #region Interface: Callbacks
    
	//-------------------------
	public void HandleMusicEventCallback( AkCallbackType type, AkCallbackManager.AkMusicSyncCallbackInfo callbackInfo )
	{
		if ( m_transition == null )
			return;
		
		bool hasCustomCallbackPassed = false;
		bool hasQueuedCallbackPassed = false;
		
		switch ( type )
		{
			case AkCallbackType.AK_MusicSyncBeat:
				if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextBeat )					
					hasQueuedCallbackPassed = true;
				
				else if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextBeatCustom )
					hasCustomCallbackPassed = true;
				break;
			
			case AkCallbackType.AK_MusicSyncBar:
				if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextBar )					
					hasQueuedCallbackPassed = true;
				
				else if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextBarCustom )
					hasCustomCallbackPassed = true;				
				break;
			
			case AkCallbackType.AK_MusicSyncGrid:
				if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextGrid )					
					hasQueuedCallbackPassed = true;
				
				else if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextGridCustom )
					hasCustomCallbackPassed = true;				
				break;
			
			case AkCallbackType.AK_MusicSyncUserCue:
				if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextCue )
				{
					//The "Next Cue" is always associated with the stop callback, since that is the last cue to occur
					//during the current dynamic music loop, before entering the next, new loop.  So if the info is null,
					//we will know that it is the stop event.
					if ( string.IsNullOrEmpty( callbackInfo.pszUserCueName ) )
						hasQueuedCallbackPassed = true;
				}
				else if ( m_transition.TransitionTiming == DynamicMusicTransitionTiming.NextCueCustom )
				{
					if ( StringUtility.EqualOrdinal(m_transition.TransitionTimingParameter, callbackInfo.pszUserCueName, true) )
						hasQueuedCallbackPassed = true;
				}
				break;
		}
		
		if ( hasCustomCallbackPassed )
		{
			m_transitionCounter++;
			if ( m_transitionCounter >= m_transitionCounterGoal )
				hasQueuedCallbackPassed = true;
		}
		
		if ( hasQueuedCallbackPassed )
			TransitionImmediately(false);
	}
    #endregion
    #region Debug Interface: Debug Info

    //-------------------------
    public virtual string GetDebugInfo()
    {
    	string output = string.Empty;

    	output += "Track - " + ( m_track != null ? m_track.DebugName : "None" ) + " (" + ( !m_isTrackActive ? "Inactive" : "Active" ) + ")\n";
    	output += "Current State - " + ( m_currentState != null ? m_currentState.ToString() : "None" ) + "\n";
		output += "Next State - " + ( m_nextState != null && !m_nextState.Equals( m_currentState ) ? m_nextState.ToString() : "None" ) + "\n";
    	output += "Transition - " + ( m_transition != null ? m_transition.TransitionTiming.ToString() + ( m_transitionCounterGoal <= 0 ? string.Empty : ", " + m_transitionCounter.ToString() + " / " + m_transitionCounterGoal.ToString() ) + ( m_transition.TransitionTiming != DynamicMusicTransitionTiming.NextCueCustom ? string.Empty : ", " + m_transition.TransitionTimingParameter ) : "None" ) + "\n";

   		return output;
   }
    #endregion
}
