namespace Game
{
  using UnityEngine;
  using Onyx;

  /// <summary>
  /// Handles Wwise Audio events for Arena Combat
  /// </summary>
  public class ArenaAudioManager : CombatEventListener
  {
    #region fields
    /// <summary>
    /// The WWISE Audio Event name for the friendly remaining health value set
    /// Set from within a designer inspector in unity project
    /// </summary>
    [Tooltip("The WWISE Audio Event name for the friendly remaining percentage value")]
    public string RTPCArenaFriendlyHealthRemaining;

    /// <summary>
    /// The WWISE Audio Event name for the hostile remaining  health value set
    /// Set from within a designer inspector in unity project
    /// </summary>
    [Tooltip("The WWISE Audio Event name for the hostile remaining  percentage value")]
    public string RTPCArenaHostileRemaining;

    private float currentTimer = 0.0f;
    private float maxPollTimer = 3.0f;  
#endregion

    public override void ExecuteSecript(ScriptEvent.ScriptEvents evnt)
    {
      base.ExecuteSecript(evnt);

      switch (evnt)
      {
        case ScriptEvent.ScriptEvents.OnEncounterStartCombat:
        case ScriptEvent.ScriptEvents.OnFriendlyDeath:
        case ScriptEvent.ScriptEvents.OnHostileDeath:
          SetRTPCValues();
          break;
      }
    }

    protected override void OnyxUpdate()
    {
      base.OnyxUpdate();

      if (currentTimer > maxPollTimer)
      {
        SetFriendlyRTPCValues();
        currentTimer = 0;
      }
      else
      {
        currentTimer += Time.deltaTime;
      }                   
    }

    private void SetRTPCValues()
    {
      SetFriendlyRTPCValues();

      if (SingletonBehavior<GlobalAudioManager>.Instance != null
        && !string.IsNullOrEmpty(this.RTPCArenaHostileRemaining))
      {
        SingletonBehavior<GlobalAudioManager>.Instance.SetParameter(this.RTPCArenaHostileRemaining, Mathf.RoundToInt(GameState.HostileRemainingPercentage*100));
      }
    }

    protected void SetFriendlyRTPCValues()
    {
      if (SingletonBehavior<GlobalAudioManager>.Instance != null
        && !string.IsNullOrEmpty(this.RTPCArenaFriendlyHealthRemaining))
      {
        SingletonBehavior<GlobalAudioManager>.Instance.SetParameter(this.RTPCArenaFriendlyHealthRemaining, Mathf.RoundToInt(GameState.FriendlyHealthRemainingPercentage*100));
      }
    }
  }
}
