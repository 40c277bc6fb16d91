using UnityEngine;
using Game;
using Game.GameData;

/// <summary>
/// This class manages the dynamic state of game's background music tracks. Whereas the Culture Manager
/// determines the music tracks yb throwing the pertinent switches to select the music tracks, the Dynamic Music
/// Manager can modify the behavior of those tracks by setting various RTPC and Music Transition Rules using switches
/// </summary>
public class DynamicMusicManager
{ 
    #region Member Variables

    //-------------------------

	//Music tracks

	/// <summary>
	/// A callback object that will be triggered for each of our music tracks to transition between states
	/// </summary>
	private uint m_musicEventCallbackTypes;
	private AkCallbackManager.EventCallback m_musicEventCallback;

	/// <summary>
	/// A manager for the Ambient track, which can be changed by throwing music state switches
	/// </summary>
	private DynamicAmbientMusicManager m_ambientMusicManager = new DynamicAmbientMusicManager();
	
	/// <summary>
	/// A manager for the Combat track, which can be changed by throwing music state switches
	/// </summary>
	private DynamicCombatMusicManager m_combatMusicManager = new DynamicCombatMusicManager();
    #endregion

    #region Properties

    //-------------------------
	public uint MusicEventCallbackTypes
	{
		get { return m_musicEventCallbackTypes; }
	}
	
	public AkCallbackManager.EventCallback MusicEventCallback
	{
		get { return m_musicEventCallback; }
	}

	/// <summary>
	/// A manager for the Ambient track, which can be changed by throwing music state switches
	/// </summary>
	public DynamicAmbientMusicManager AmbientMusic
	{
		get { return m_ambientMusicManager; }
	}

	/// <summary>
	/// A manager for the Combat track, which can be changed by throwing music state switches
	/// </summary>
	public DynamicCombatMusicManager CombatMusic
	{
		get { return m_combatMusicManager; }
	}

	#endregion

	#region Initialization: Default Values

    //-------------------------
    public void InitializeDefaultValues( GameObject musicAudioEmitter )
    {
    	m_ambientMusicManager.InitializeDefaultValues( musicAudioEmitter );
    	m_combatMusicManager.InitializeDefaultValues( musicAudioEmitter );

    	m_musicEventCallbackTypes = 	(uint)( AkCallbackType.AK_MusicSyncUserCue ) | 
    									(uint)( AkCallbackType.AK_MusicSyncBeat ) | 
    									(uint)( AkCallbackType.AK_MusicSyncBar ) | 
    									(uint)( AkCallbackType.AK_MusicSyncGrid );
    	m_musicEventCallback = HandleMusicEventCallback;
    }

    //-------------------------
    public void Reset()
    {
    	m_ambientMusicManager.Reset();
    	m_combatMusicManager.Reset();
    }
    #endregion
    #region Interface

    //-------------------------
    public void Update( bool isAmbientTrackActive, DynamicAmbientMusicGameData ambientTrack, DynamicAmbientMusicStateItem ambientConditionalizedStates,
    					bool isCombatTrackActive, DynamicCombatMusicGameData combatTrack, DynamicCombatMusicStateItem combatConditionalizedStates )
    {
    	//Determine what state our Ambient track should be in, and change it if necessary
    	m_ambientMusicManager.UpdateConditionalizedStates( ambientConditionalizedStates );
    	m_ambientMusicManager.Update( isAmbientTrackActive, ambientTrack );

    	//Determine what state our Combat track should be in, and change it if necessary
    	m_combatMusicManager.UpdateConditionalizedState( combatConditionalizedStates );
    	m_combatMusicManager.Update( isCombatTrackActive, combatTrack );
    }

    #endregion

    #region Private: Callbacks

    //-------------------------    
	private void HandleMusicEventCallback( object cookie, AkCallbackType type, object info )
	{
		if ( ( type & (AkCallbackType)m_musicEventCallbackTypes ) == 0)
			return;

		AkCallbackManager.AkMusicSyncCallbackInfo callbackInfo = null;
		if ( type == AkCallbackType.AK_MusicSyncUserCue )
		{
			callbackInfo = (AkCallbackManager.AkMusicSyncCallbackInfo)info;
			if ( callbackInfo == null )
			{
				UIDebug.LogOnScreenWarning( "WWise made a user cue callback without any callback info", UIDebug.Department.Programming, 10f );
				return;
			}
		}

		m_ambientMusicManager.HandleMusicEventCallback( type, callbackInfo );
		m_combatMusicManager.HandleMusicEventCallback( type, callbackInfo );
	}

	#endregion

}
