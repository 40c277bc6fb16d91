namespace Game
{
  using UnityEngine;
  using Onyx;
  using Game;

  /// <summary>
  /// Implements the basic script callback interface of all combat event listeners
  /// </summary>
  [ScriptEventType(
    ScriptEvent.ScriptEvents.OnEncounterStartCombat,
    ScriptEvent.ScriptEvents.OnEncounterEnd,
    ScriptEvent.ScriptEvents.OnFriendlyDeath,
    ScriptEvent.ScriptEvents.OnHostileDeath,
    ScriptEvent.ScriptEvents.OnFriendlyGibbed,
    ScriptEvent.ScriptEvents.OnHostileGibbed,
    ScriptEvent.ScriptEvents.OnFriendlySpellCast,
    ScriptEvent.ScriptEvents.OnHostileSpellCast,    
    ScriptEvent.ScriptEvents.OnFriendlyKnockout
    )]
  public class CombatEventListener : OnyxBehavior
  {
    #region private ivar
    private ScriptEvent scriptEvent;
    #endregion

    #region OnyxBehavior overrides

    protected override void OnyxAwake()
    {
      base.OnyxAwake();
      this.scriptEvent = this.GetComponent<ScriptEvent>();
    }

    /// <summary>
    /// This callback occurs when this gameObject's parent is enabled, or 
    /// when this gameObject becomes enabled.
    /// </summary>

    protected override void OnyxEnable()
    {
      base.OnyxEnable();
      if (SingletonBehavior<CombatEventManager>.Instance != null)
      {
        SingletonBehavior<CombatEventManager>.Instance.RegisterListener(this);
      }
    }

    protected override void OnyxDisable()
    {
      base.OnyxDisable();

      if (SingletonBehavior<CombatEventManager>.Instance != null)
      {
        SingletonBehavior<CombatEventManager>.Instance.UnregisterListener(this);
      }
    }
    #endregion

    /// <summary>
    /// The script callback mechanism that, when this class is subscribed via RegisterListener,
    /// receives notifications of combat events.      
    /// </summary>
    public virtual void ExecuteSecript(ScriptEvent.ScriptEvents evnt)
    {
      if (this.scriptEvent != null)
      {
        scriptEvent.ExecuteScript(evnt);
      }
    }
  }
}
