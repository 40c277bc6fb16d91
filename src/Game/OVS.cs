/*
 * Drives an object's visual state machine from game data, where each state bundles effects, mesh
 * toggles, materials, audio and animator triggers. Enabling picks a starting state, which is
 * applied either at once or by OnyxUpdate after loading finishes. Later states come from
 * transitions chosen when damage, death, day/night, script or NotifyEvent events arrive, and
 * animation events spawn or clear effects and toggle meshes. A non-instant transition first cleans
 * up the outgoing state's looping effects and audio, while instant states play on top of the
 * current one. The current state name is saved as a GUID, possibly replaced by its unload state,
 * and resolved back after loading.
 */
using UnityEngine;
using System.Collections.Generic;
using Onyx;
using Game;
using Game.GameData;
using System.IO;
using System;
using System.Text;
using Newtonsoft.Json;

namespace Game
{
/// <summary>
/// The attribute declares the two script events this component raises: OnOVSTransition after a
/// non-instant state change and OnOVSAnimationComplete from an animation event.
/// </summary>
[System.Serializable]
[ScriptEventType(ScriptEvent.ScriptEvents.OnOVSTransition, ScriptEvent.ScriptEvents.OnOVSAnimationComplete)]
public class OVS
    : OnyxBehavior,
        IPersistentData,
        IPersistentDataJson
{
    #region Statics
    /// <summary>
    /// Scratch list shared by every instance and reused by ToggleMeshVisibility to gather renderers
    /// without allocating; it is cleared before and after each use so no renderer references
    /// linger.
    /// </summary>
    static List<Renderer> s_renderers = new List<Renderer>();

    /// <summary>
    /// Holds the value that crosses save and load: PreSave writes the chosen state GUID here, Save
    /// and LoadVersion1 move it through the stream, and PostLoad resolves it back into
    /// m_currentState.
    /// </summary>
    [System.Serializable]
    private class PersistentData
    {
        [System.NonSerialized]
        public System.Guid CurrentStateGuid = new System.Guid("00000000-0000-0000-0000-000000000000");
    }
    #endregion

    #region Data Members
    [HideInInspector]
    public Game.GameData.OVSGameDataReference OVSData;
    public Game.GameData.VisualStateNameGameDataReference InitialState;

    [System.NonSerialized]
    int m_loadVersion = 0;

    Health m_health;
    Animator m_anim;
    AlphaControl m_alphaControl;
    GenericAppearance m_appearance;
    /// <summary>
    /// Name of the state currently in effect; TriggerState leaves it unchanged, and CleanupState
    /// relies on it to find which looping audio to stop.
    /// </summary>
    GameData.VisualStateNameGameData m_currentState;
    /// <summary>
    /// Looping effects not tied to an animation event, ended by the next CleanupState on transition
    /// or disable.
    /// </summary>
    List<GameObject> m_loopingEffects = new List<GameObject>();
    /// <summary>
    /// Looping effects spawned by animation events, keyed by AnimEventID so a later clear event or
    /// ClearVFX can end the matching one.
    /// </summary>
    Dictionary<int, GameObject> m_animEventEffects = new Dictionary<int, GameObject>();
    /// <summary>
    /// Damage from the current OnDamaged event, readable by transition conditions through
    /// CheckDamageType and CheckDamageKeyword until ProcessEvent clears it.
    /// </summary>
    DamageInfo m_lastDamageInfo;
    /// <summary>
    /// OnyxEnable sets m_initialState and clears this flag; OnyxUpdate applies that state while the
    /// flag is false and the game is not loading, and InitializeToState sets the flag again.
    /// </summary>
    bool m_initialized;
    GameData.VisualState m_initialState;

    [HideInInspector]
    PersistentData m_persistentOVS = new PersistentData();

    // SAVE VERSION = 1
    public const int SaveVersion = 1;
    #endregion

    #region Type ID
    public static readonly System.Guid TypeID = new System.Guid( "e7f564cc-d418-422d-98f5-a83697ddc9d2" );

    public virtual System.Guid GetTypeID()
    {
        return TypeID;
    }
    #endregion

    #region Saving/Loading
    public virtual int GetSaveVersion()
    {
        return OVS.SaveVersion;
    }

    public System.Guid CurrentStateGuid
    {
        get
        {
            return m_persistentOVS.CurrentStateGuid;
        }
        set
        {
            m_persistentOVS.CurrentStateGuid = value;
        }
    }

    public virtual bool ShouldSave()
    {
        return true;
    }
    /// <summary>
    /// Writes only the state GUID, so PreSave must already have refreshed it from m_currentState.
    /// </summary>
    public virtual void Save( BinaryWriter writer )
    {
        PersistentUtils.WriteGuid( writer, m_persistentOVS.CurrentStateGuid );
    }

    public virtual void SaveJson( StringBuilder writer )
    {
        PersistentUtils.WriteJsonGuid( writer,
                                   "CurrentStateGuid",
                                   m_persistentOVS.CurrentStateGuid );
    }

    /// <summary>
    /// Registers with SaveLoadManager before reading; version 1 reads a single GUID and any other
    /// version throws.
    /// </summary>
    public virtual void Load( BinaryReader reader, int version )
    {
        m_loadVersion = version;

        SaveLoadManager.RegisterIPersistentDataObjectLoaded( this,
                                                             version );

        switch ( m_loadVersion )
        {

            case 1:
            {
                LoadVersion1( reader );
                break;
            }

            default:
            {
                throw new System.Exception( "Invalid version number " + version + " passed into OVS." );
            }
        }
    }

    public virtual void LoadJson( JsonTextReader jsonReader )
    {
        SaveLoadManager.RegisterIPersistentDataObjectLoaded( this,
                                                             1 );
    }

    private void LoadVersion1( BinaryReader reader )
    {
        m_persistentOVS.CurrentStateGuid = PersistentUtils.ReadGuid( reader );
    }

    #endregion

    #region Data Methods
    public GameData.VisualStateNameGameData CurrentStateName
    {
        get { return m_currentState; }
    }
    #endregion

    #region Component Methods
    public override void CacheComponents()
    {
        m_health = GetComponent<Health>();
        m_anim = GetComponent<Animator>();
        m_alphaControl = GetComponent<AlphaControl>();
        m_appearance = GetComponent<GenericAppearance>();
    }
    #endregion

    #region Event Hookups
    /// <summary>
    /// Before activation, adds an AlphaControl through GetOrAddComponent when none was cached,
    /// loads the sound bank that OnyxDestroy unloads, and requests the effects prefab for every
    /// named effect of every state, discarding the result.
    /// </summary>
    protected override void Preactivate()
    {
        base.Preactivate();

        if ( m_alphaControl == null )
        {
            m_alphaControl = ResourceManager.GetOrAddComponent<AlphaControl>( gameObject );
        }

        if ( !OVSData.IsNullOrEmpty() )
        {
            if ( !OVSData.AudioEventList.IsNullOrEmpty() )
            {
                GlobalAudioManager.Instance.LoadBank( OVSData.AudioEventList.SoundBank,
                                                      true );
            }

            for ( int i = 0; i < OVSData.States.Length; ++i )
            {
                for ( int j = 0; j < OVSData.States[ i ].VisualEffects.Length; ++j )
                {
                    GameData.VisualStateVisualEffect visual = OVSData.States[ i ].VisualEffects[ j ];

                    if ( !string.IsNullOrEmpty( visual.VisualEffect ) )
                    {
                        ResourceManager.GetEffectsPrefab( visual.VisualEffect, OVSData.Data );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Subscribes to damage, death and day/night events, then picks the starting state: a
    /// non-instant state whose initialize conditions hold, applied at once; else the prior current
    /// state; else a non-instant InitialState, both of which OnyxUpdate applies later.
    /// </summary>
    protected override void OnyxEnable()
    {
        base.OnyxEnable();

        if ( m_health )
        {
            m_health.OnDamaged += OnDamaged;
            m_health.OnDeath += OnDeath;
        }

        if ( WorldTime.Instance )
        {
            WorldTime.Instance.OnDayNightChange += OnDayNightChange;
        }

        // See if any non-instant states should enable based on conditions
        for ( int i = 0; i < OVSData.States.Length; ++i )
        {
            GameData.VisualState state = OVSData.States[ i ];

            // States are tried in array order and the first non-instant one with a non-empty
            // condition set that evaluates true wins; returning skips the prior and initial state
            // choices below.
            if ( !state.Instant
                 && state.StateName.InitializeConditions != null
                 && state.StateName.InitializeConditions.Components.Count > 0
                 && ScriptManager.EvaluateExpression( state.StateName.InitializeConditions,
                                                      gameObject ) )
            {
                InitializeToState( state );
                return;
            }
        }

        // If we have a prior state to get to always prefer that by reinitializing to that state
        if ( m_currentState != null )
        {
            // A current state kept from an earlier enable or restored by PostLoad takes priority
            // over InitialState; unlike InitialState, it is not checked for Instant.
            GameData.VisualState state = this.GetState( m_currentState );
            if ( state != null )
            {
                m_initialState = state;
                m_initialized = false;
            }
        }
        // Okay, we don't have a prior state, so use the assigned initial state
        else if ( !InitialState.IsNullOrEmpty() )
        {
            GameData.VisualState state = this.GetState( InitialState.Data );
            if ( state != null
                 && !state.Instant )
            {
                m_initialState = state;
                m_initialized = false;
            }
        }
        else
        {
            // There is no initial OVS state, uhoh
            UIDebug.LogOnScreenWarning( "OVS '" + name + "' does not have an initial OVS state.", this, UIDebug.Department.Design, 10.0f );
        }

        // We may have deactivated the object's animator earlier and need to like rebind bones to opeate again
        if ( m_anim )
        {
            m_anim.Rebind();
        }
    }

    /// <summary>
    /// Unsubscribes the handlers added in OnyxEnable and ends the current state's looping effects
    /// and audio; m_currentState is kept, so the next enable reinitializes to it.
    /// </summary>
    protected override void OnyxDisable()
    {
        base.OnyxDisable();

        if ( m_health )
        {
            m_health.OnDamaged -= OnDamaged;
            m_health.OnDeath -= OnDeath;
        }

        if ( WorldTime.Instance )
        {
            WorldTime.Instance.OnDayNightChange -= OnDayNightChange;
        }

        CleanupState();
    }
    /// <summary>
    /// Unloads the sound bank that Preactivate loaded, when an audio manager instance is still
    /// present.
    /// </summary>
    protected override void OnyxDestroy()
    {
        base.OnyxDestroy();

        if ( GlobalAudioManager.Instance != null
             && !OVSData.IsNullOrEmpty()
             && !OVSData.AudioEventList.IsNullOrEmpty() )
        {
            GlobalAudioManager.Instance.UnloadBank( OVSData.AudioEventList.SoundBank );
        }
    }

    /// <summary>
    /// Applies the pending initial state once the game is not loading; InitializeToState returns on
    /// a null state without setting m_initialized, so with no state chosen this call repeats each
    /// update.
    /// </summary>
    protected override void OnyxUpdate()
    {
        base.OnyxUpdate();

        if ( !m_initialized && !GameState.IsLoading )
        {
            InitializeToState( m_initialState );
        }
    }
    #endregion

    #region OVS Control Methods
    /// <summary>
    /// Linear search of OVSData.States for the entry whose StateName equals the given name; returns
    /// null on no match, and also warns on screen when the OVS has no data.
    /// </summary>
    public GameData.VisualState GetState( GameData.VisualStateNameGameData stateName )
    {
        if ( OVSData.IsNullOrEmpty() )
        {
            UIDebug.LogOnScreenWarning( "OVS '" + name + "' has no OVS Data.", this, UIDebug.Department.Design, 10.0f );
            return null;
        }

        for ( int i = 0; i < OVSData.States.Length; ++i )
        {
            GameData.VisualState state = OVSData.States[ i ];

            if ( state.StateName == stateName )
            {
                return state;
            }
        }

        return null;
    }

    /// <summary>
    /// Acts only when the target has a different name from the current state; entering the same
    /// state again does nothing.
    /// </summary>
    void TransitionState( GameData.VisualState state )
    {
        if ( m_currentState != state.StateName )
        {
            // Cleanup must run before m_currentState changes because it stops the looping audio
            // matched to the outgoing state name.
            CleanupState();

            m_currentState = state.StateName;

            ProcessState( state );

            var scriptEvent = GetComponent<ScriptEvent>();
            if ( scriptEvent )
            {
                // Fired after the new state is applied, so scripts handling OnOVSTransition
                // already see the updated CurrentStateName.
                scriptEvent.ExecuteScript( ScriptEvent.ScriptEvents.OnOVSTransition );
            }
        }
    }

    /// <summary>
    /// Plays an instant state's contents on top of the current state, without cleanup and without
    /// changing m_currentState; its looping OnStart effects join m_loopingEffects and end at the
    /// next CleanupState.
    /// </summary>
    void TriggerState( GameData.VisualState state )
    {
        ProcessState( state );
    }

    /// <summary>
    /// Applies a state's OnStart contents in a fixed order: effects, mesh toggles, materials, every
    /// audio entry whose StateName matches, then each animation's transition trigger.
    /// </summary>
    void ProcessState( GameData.VisualState state )
    {
        if ( state == null )
        {
            return;
        }

        // Visual Effects
        for ( int i = 0; i < state.VisualEffects.Length; ++i )
        {
            GameData.VisualStateVisualEffect visual = state.VisualEffects[ i ];

            SpawnVFX( visual, GameData.VisualStateEffectEvent.OnStart );
        }

        // Mesh offs and ons
        for ( int i = 0; i < state.Meshes.Length; ++i )
        {
            ToggleMeshVisibility( state.Meshes[ i ], GameData.VisualStateEffectEvent.OnStart );
        }

        // Set visual state materials
        if ( m_appearance )
        {
            m_appearance.SetVisualStateMaterials( state.StateName );
        }

        // Play Audio
        if ( !OVSData.AudioEventList.IsNullOrEmpty() )
        {
            for ( int i = 0; i < OVSData.AudioEventList.States.Length; ++i )
            {
                GameData.VisualStateAudio audio = OVSData.AudioEventList.States[ i ];

                if ( audio.StateName == state.StateName )
                {
                    PlayAudio( audio );
                }
            }
        }

        // Apply transition animation triggers
        if ( m_anim )
        {
            for ( int i = 0; i < state.Animations.Count; ++i )
            {
                m_anim.SetTrigger( state.Animations[ i ].Trigger );
            }
        }
    }

    /// <summary>
    /// Like ProcessState, but it restores a state rather than entering it: only looping effects and
    /// looping audio start, and each animation uses its InitialTrigger instead of its Trigger when
    /// one is set.
    /// </summary>
    void InitializeToState( GameData.VisualState state )
    {
        if ( state == null )
        {
            return;
        }

        m_currentState = state.StateName;

        // Visual Effects
        for ( int i = 0; i < state.VisualEffects.Length; ++i )
        {
            GameData.VisualStateVisualEffect visual = state.VisualEffects[ i ];

            SpawnVFX( visual, GameData.VisualStateEffectEvent.OnStart, true );
        }

        // Mesh off and ons
        for ( int i = 0; i < state.Meshes.Length; ++i )
        {
            ToggleMeshVisibility( state.Meshes[ i ], GameData.VisualStateEffectEvent.OnStart );
        }

        // Set visual state materials
        if ( m_appearance )
        {
            m_appearance.SetVisualStateMaterials( state.StateName );
        }

        // Play Audio
        if ( !OVSData.AudioEventList.IsNullOrEmpty() )
        {
            for ( int i = 0; i < OVSData.AudioEventList.States.Length; ++i )
            {
                GameData.VisualStateAudio audio = OVSData.AudioEventList.States[ i ];

                if ( audio.StateName == state.StateName )
                {
                    PlayAudio( audio, true );
                }
            }
        }

        if ( m_anim )
        {
            for ( int i = 0; i < state.Animations.Count; ++i )
            {
                // If an initial trigger exists use that
                if ( !string.IsNullOrEmpty( state.Animations[ i ].InitialTrigger ) )
                {
                    m_anim.SetTrigger( state.Animations[ i ].InitialTrigger );
                }
                // Otherwise just use the transition trigger
                else
                {
                    m_anim.SetTrigger( state.Animations[ i ].Trigger );
                }
            }
        }

        // Set last so OnyxUpdate stops retrying; the null return above leaves it false.
        m_initialized = true;
    }

    /// <summary>
    /// Ends tracked looping effects immediately with zero delay, skipping any already destroyed,
    /// empties both collections, and stops the looping audio of m_currentState.
    /// </summary>
    void CleanupState()
    {
        foreach ( var effect in m_animEventEffects.Values )
        {
            if ( effect != null )
            {
                GameUtilities.EndVisualEffect( effect, 0.0f );
            }
        }
        m_animEventEffects.Clear();

        for ( int i = 0; i < m_loopingEffects.Count; ++i )
        {
            if ( m_loopingEffects[ i ] != null )
            {
                GameUtilities.EndVisualEffect( m_loopingEffects[ i ], 0.0f );
            }
        }
        m_loopingEffects.Clear();

        if ( !OVSData.AudioEventList.IsNullOrEmpty() )
        {
            for ( int i = 0; i < OVSData.AudioEventList.States.Length; ++i )
            {
                GameData.VisualStateAudio audio = OVSData.AudioEventList.States[ i ];

                if ( audio.StateName == m_currentState )
                {
                    StopAudio( audio );
                }
            }
        }
    }

    /// <summary>
    /// Resolves the current state, then walks its Transitions in order and takes the first target
    /// whose Event matches and whose conditions pass. An instant target is triggered, and any other
    /// becomes the new current state. Damage data is cleared at the end whether or not a transition
    /// ran.
    /// </summary>
    void ProcessEvent( GameData.OVSEvent eventType )
    {
        GameData.VisualState state = this.GetState( m_currentState );

        if ( state == null )
        {
            return;
        }

        for ( int i = 0; i < state.Transitions.Count; ++i )
        {
            GameData.VisualState transition = this.GetState( state.Transitions[ i ] );

            // Transition names with no matching state in this OVS are skipped.
            if ( transition == null )
            {
                continue;
            }

            if ( transition.Event == eventType
                 && EvaluateConditions( transition ) )
            {
                if ( transition.Instant )
                {
                    TriggerState( transition );
                }
                else
                {
                    TransitionState( transition );
                }
                break;
            }
        }

        // Clear event data
        ClearEventData();
    }

    /// <summary>
    /// A state with no condition expression always passes.
    /// </summary>
    bool EvaluateConditions( GameData.VisualState state )
    {
        return state.Conditions == null
               || ScriptManager.EvaluateExpression( state.Conditions,
                                                    this.gameObject );
    }

    // Make sure this is called on all exit points easiest is ProcessEvent
    void ClearEventData()
    {
        m_lastDamageInfo = null;
    }

    /// <summary>
    /// Does nothing unless the effect's Event matches eventType. Looping effects are tracked so
    /// they can be ended later, while one-shot effects fire only when loopOnly is false, so
    /// InitializeToState restores loops without replaying one-shots.
    /// </summary>
    public void SpawnVFX( GameData.VisualStateVisualEffect visualEffect,
                          GameData.VisualStateEffectEvent eventType,
                          bool loopOnly = false )
    {
        if ( visualEffect != null
             && visualEffect.Event == eventType )
        {
            if ( visualEffect.Loop )
            {
                // Loops are cleaned up on transitions
                GameObject effect = GameUtilities.FireLoopingEffect( visualEffect.VisualEffect,
                                    visualEffect.AttachPoint,
                                    visualEffect.AttachMode,
                                    null,
                                    transform.position,
                                    1.0f,
                                    transform.rotation,
                                    this.gameObject,
                                    null,
                                    visualEffect.MeshType );

                // Example: an OnAnimEvent loop with AnimEventID 2 is stored under key 2, and
                // AnimEventClearOVSVFX with intParameter 2 ends it.
                if ( visualEffect.Event == GameData.VisualStateEffectEvent.OnAnimEvent )
                {
                    // A second spawn at an occupied ID ends the earlier effect first, since
                    // Dictionary.Add would throw on a duplicate key.
                    if ( m_animEventEffects.ContainsKey( visualEffect.AnimEventID ) )
                    {
                        Debug.LogError( "OVS '" + name + "': did not receive ClearVFX(ID=" + visualEffect.AnimEventID + ") but now spawning another VFX at that ID." );
                        ClearVFX( visualEffect.AnimEventID );
                    }

                    m_animEventEffects.Add( visualEffect.AnimEventID, effect );
                }
                else
                {
                    m_loopingEffects.Add( effect );
                }
            }
            else if ( !loopOnly )
            {
                GameUtilities.FireVisualEffect( visualEffect.VisualEffect,
                                                visualEffect.AttachPoint,
                                                visualEffect.AttachMode,
                                                null,
                                                transform.position,
                                                1.0f,
                                                transform.rotation,
                                                this.gameObject,
                                                null,
                                                visualEffect.MeshType,
                                                false );
            }

            // Visual effects can be mesh-dependent so we need to refresh the alpha control
            if ( m_alphaControl )
            {
                m_alphaControl.Refresh();
            }
        }
    }

    /// <summary>
    /// Ends the effect stored under the ID if it still exists and removes the entry; an unknown ID
    /// does nothing.
    /// </summary>
    public void ClearVFX( int animEventID )
    {
        GameObject effect = null;
        if ( m_animEventEffects.TryGetValue( animEventID, out effect ) )
        {
            if ( effect != null )
            {
                GameUtilities.EndVisualEffect( effect, 0.0f );
            }
            m_animEventEffects.Remove( animEventID );
        }
    }

    /// <summary>
    /// When the mesh state's Event matches, finds every renderer on this object or its children
    /// whose GameObject name equals MeshName and shows or hides it, so renderers sharing a name all
    /// change together.
    /// </summary>
    public void ToggleMeshVisibility( GameData.VisualStateMeshState meshState,
                                      GameData.VisualStateEffectEvent eventType )
    {
        if ( meshState != null
             && meshState.Event == eventType )
        {
            s_renderers.Clear();
            GetComponentsInChildren<Renderer>( s_renderers );
            for ( int j = 0; j < s_renderers.Count; ++j )
            {
                Renderer renderer = s_renderers[ j ];
                if ( renderer.name == meshState.MeshName )
                {
                    if ( m_alphaControl )
                    {
                        if ( meshState.Visible )
                        {
                            m_alphaControl.ShowMesh( renderer );
                        }
                        else
                        {
                            m_alphaControl.HideMesh( renderer );
                        }
                    }
                    else
                    {
                        // Without an AlphaControl the renderer is switched directly, except that
                        // renderers on the in-game UI layer keep their current enabled value.
                        bool isUI = renderer.gameObject.layer == LayerUtility.InGameUILayerIndex;
                        if ( !isUI )
                        {
                            renderer.enabled = meshState.Visible;
                        }
                    }
                }
            }
            s_renderers.Clear();
        }
    }

    /// <summary>
    /// Plays each audio event with its delay on this object; with loopOnly set, only looping events
    /// play, which InitializeToState uses to restore ongoing sounds.
    /// </summary>
    public void PlayAudio( GameData.VisualStateAudio stateAudio,
                           bool loopOnly = false )
    {
        for ( int i = 0; i < stateAudio.Events.Length; ++i )
        {
            GameData.VisualStateAudioEvent audio = stateAudio.Events[ i ];
            if ( !loopOnly
                 || audio.Looping )
            {
                GlobalAudioManager.Instance.PlayEvent( audio.AudioEvent, audio.Delay, false, this.gameObject );
            }
        }
    }

    /// <summary>
    /// Stops only looping events, fading each over its FadeTime; one-shot events are left to
    /// finish.
    /// </summary>
    public void StopAudio( GameData.VisualStateAudio stateAudio )
    {
        for ( int i = 0; i < stateAudio.Events.Length; ++i )
        {
            GameData.VisualStateAudioEvent audio = stateAudio.Events[ i ];

            if ( audio.Looping )
            {
                GlobalAudioManager.Instance.StopEvent( audio.AudioEvent, audio.FadeTime, this.gameObject );
            }
        }
    }
    #endregion

    #region OVS Event Methods
    /// <summary>
    /// The damage is stored before processing so transition conditions can inspect it, and
    /// ProcessEvent clears it afterwards.
    /// </summary>
    void OnDamaged( GameObject myObject, CombatEventArgs args )
    {
        m_lastDamageInfo = args.Damage;

        ProcessEvent( GameData.OVSEvent.OnDamaged );
    }

    void OnDeath( GameObject myObject, CombatEventArgs args )
    {
        ProcessEvent( GameData.OVSEvent.OnDestroyed );
    }

    /// <summary>
    /// A true value maps to OnDawn and false maps to OnDusk.
    /// </summary>
    void OnDayNightChange( bool dayTime )
    {
        if ( dayTime )
        {
            ProcessEvent( GameData.OVSEvent.OnDawn );
        }
        else
        {
            ProcessEvent( GameData.OVSEvent.OnDusk );
        }
    }

    /// <summary>
    /// Goes straight to the named state, bypassing the current state's transition list, event
    /// matching and conditions; unknown names are ignored.
    /// </summary>
    public void OnScriptedTransition( GameData.VisualStateNameGameData stateName )
    {
        GameData.VisualState state = this.GetState( stateName );

        if ( state == null )
        {
            return;
        }

        if ( state.Instant )
        {
            TriggerState( state );
        }
        else
        {
            TransitionState( state );
        }
    }

    /// <summary>
    /// Lets other code raise an OVS event, which goes through the same transition matching as
    /// damage and day/night events.
    /// </summary>
    public void NotifyEvent( GameData.OVSEvent ovsEvent )
    {
        ProcessEvent( ovsEvent );
    }
    #endregion

    #region Script Methods
    /// <summary>
    /// Meant for transition conditions; outside an OnDamaged event m_lastDamageInfo is null, so
    /// both checks return false.
    /// </summary>
    public bool CheckDamageType( GameData.DamageType damageType )
    {
        return m_lastDamageInfo != null
               && m_lastDamageInfo.DamageType == damageType;
    }

    public bool CheckDamageKeyword( GameData.KeywordGameData keyword )
    {
        return m_lastDamageInfo != null
               && m_lastDamageInfo.Attack != null
               && m_lastDamageInfo.Attack.HasKeyword( keyword );
    }
    #endregion


    #region Animation Events
    /// <summary>
    /// Spawns the current state's effects whose AnimEventID equals the event's intParameter and
    /// whose Event is OnAnimEvent; nothing happens if the current state does not resolve.
    /// </summary>
    public void AnimEventOVSVFX( AnimationEvent animEvent )
    {
        GameData.VisualState state = this.GetState( m_currentState );

        if ( state == null )
        {
            return;
        }

        // Visual Effects
        for ( int i = 0; i < state.VisualEffects.Length; ++i )
        {
            GameData.VisualStateVisualEffect visual = state.VisualEffects[ i ];

            if ( visual.AnimEventID == animEvent.intParameter )
            {
                SpawnVFX( visual, GameData.VisualStateEffectEvent.OnAnimEvent );
            }
        }
    }

    /// <summary>
    /// Ends the tracked effect for the event's intParameter, but only while the current state
    /// resolves.
    /// </summary>
    public void AnimEventClearOVSVFX( AnimationEvent animEvent )
    {
        GameData.VisualState state = this.GetState( m_currentState );

        if ( state == null )
        {
            return;
        }

        ClearVFX( animEvent.intParameter );
    }

    /// <summary>
    /// Applies the current state's mesh states whose AnimEventID equals the event's intParameter
    /// and whose Event is OnAnimEvent.
    /// </summary>
    public void AnimEventToggleMesh( AnimationEvent animEvent )
    {
        GameData.VisualState state = this.GetState( m_currentState );

        if ( state == null )
        {
            return;
        }

        // Mesh off and ons
        for ( int i = 0; i < state.Meshes.Length; ++i )
        {
            GameData.VisualStateMeshState meshState = state.Meshes[ i ];

            if ( meshState.AnimEventID == animEvent.intParameter )
            {
                ToggleMeshVisibility( meshState, GameData.VisualStateEffectEvent.OnAnimEvent );
            }
        }
    }

    /// <summary>
    /// Forwards the animation event to the ScriptEvent component when one is present.
    /// </summary>
    public void AnimEventOVSAnimationComplete( AnimationEvent animEvent )
    {
        var scriptEvent = GetComponent<ScriptEvent>();
        if ( scriptEvent )
        {
            scriptEvent.ExecuteScript( ScriptEvent.ScriptEvents.OnOVSAnimationComplete );
        }
    }
    #endregion

    #region Pre/Post Save Operations
    /// <summary>
    /// Chooses the GUID to save: the current state's UnloadState when that name resolves to a state
    /// in this OVS, otherwise the current state's own ID; with no current state, the GUID keeps its
    /// previous value.
    /// </summary>
    public void PreSave()
    {
        GameData.VisualState state = this.GetState( this.m_currentState );
        if ( state != null
             && this.GetState( state.UnloadState ) != null )
        {
            CurrentStateGuid = state.UnloadState.ID;
        }
        else if ( m_currentState != null )
        {
            CurrentStateGuid = this.m_currentState.ID;
        }
    }

    /// <summary>
    /// Looks up the saved GUID as a state name; when OnyxEnable runs with it set, it is treated as
    /// the prior state and reinitialized.
    /// </summary>
    public void PostLoad()
    {
        this.m_currentState = ResourceManager.GetGameDataObject<GameData.VisualStateNameGameData>( CurrentStateGuid );
    }
    #endregion
}
}
