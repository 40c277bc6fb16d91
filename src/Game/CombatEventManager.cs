/*
 * Relays combat events to listeners. Combat start and end come from GameState. Downed, death, gib
 * and spell-cast calls come from other code, and each is mapped to a friendly or hostile
 * ScriptEvents value by the object's faction. The enable and disable overrides subscribe and
 * unsubscribe the start and end handlers, so encounter events are relayed only while this object
 * is enabled. Every broadcast first calls ExecuteSecript on each registered CombatEventListener in
 * registration order, then triggers OnCombatEvent with the event and its source object.
 */
namespace Game
{
  using UnityEngine;
  using Onyx;
  using Game;
  using System.Collections.Generic;

  /// <summary>
  /// A useful script event hook for handling various common EoCA combat-related events
  /// </summary>
  public class CombatEventManager : SingletonBehavior<CombatEventManager>
  {
    #region fields
    /// <summary>
    /// This combat event will fire whenever the CombatEventManager global singleton broadcasts an EoCA combat message
    /// </summary>
    public OnyxEvent<ScriptEvent.ScriptEvents, GameObject> OnCombatEvent =
      new OnyxEvent<ScriptEvent.ScriptEvents, GameObject>();
    #endregion

    #region private ivars
    /// <summary>
    /// Listeners are added and removed by RegisterListener and UnregisterListener. Add does not
    /// check for duplicates, so a listener added twice is called twice per broadcast until it is
    /// removed twice.
    /// </summary>
    private List<CombatEventListener> listeners = new List<CombatEventListener>();
    #endregion

    #region OnyxBehavior overrides
    protected override void OnyxEnable()
    {
      base.OnyxEnable();

      GameState.OnCombatStart.Subscribe(OnCombatStart);
      GameState.OnCombatEnd.Subscribe(OnCombatEnd);
    }
    protected override void OnyxDisable()
    {
      base.OnyxDisable();

      GameState.OnCombatStart.UnsubscribeSafe(OnCombatStart);
      GameState.OnCombatEnd.UnsubscribeSafe(OnCombatEnd);
    }

    #endregion

    /// <summary>
    /// Register a specific combat event listener to receive our visceral combat event messages
    /// </summary>
    public void RegisterListener(CombatEventListener listener)
    {
      this.listeners.Add(listener);
    }

    /// <summary>
    /// Unregister a specific combat event listener
    /// </summary>
    public void UnregisterListener(CombatEventListener listener)
    {
      this.listeners.Remove(listener);
    }

    /// <summary>
    /// Transmits a combat event message to any combat event listeners that have registered with this singleton
    /// </summary>
    private void BroadcastEvent(ScriptEvent.ScriptEvents evnt, GameObject source)
    {
      // Iterating over a copy lets a listener register or unregister during its callback without
      // invalidating the enumeration. Such changes take effect from the next broadcast.
      foreach (var listener in this.listeners.ToArray())
      {
        if (listener != null)
        {
          listener.ExecuteSecript(evnt);
        }        
      }

      this.OnCombatEvent.Trigger(evnt, source);
    }

    public void OnCharacterDowned(GameObject victim)
    {
      var vFaction = ComponentUtils.GetComponent<Faction>(victim);

      // Objects without a Faction broadcast nothing.
      if (vFaction != null)
      {
        // Only the Hostile relationship counts as hostile, and every other value is reported as
        // friendly. A downed hostile raises the same OnHostileDeath event as a death, so listeners
        // cannot tell the two apart.
        if (vFaction.GetRelationshipToPlayer() == GameData.Relationship.Hostile)
        {
          BroadcastEvent(ScriptEvent.ScriptEvents.OnHostileDeath, victim);
        }
        else
        {
          BroadcastEvent(ScriptEvent.ScriptEvents.OnFriendlyKnockout, victim);
        }
      }
    }

    public void OnCharacterDeath(GameObject victim)
    {
      var vFaction = ComponentUtils.GetComponent<Faction>(victim);

      if (vFaction != null)
      {
        if (vFaction.GetRelationshipToPlayer() == GameData.Relationship.Hostile)
        {
          BroadcastEvent(ScriptEvent.ScriptEvents.OnHostileDeath, victim);
        }
        else
        {
          BroadcastEvent(ScriptEvent.ScriptEvents.OnFriendlyDeath, victim);
        }
      }
    }

    public void OnCharacterGibbed(GameObject victim)
    {
      var vFaction = ComponentUtils.GetComponent<Faction>(victim);

      if (vFaction != null)
      {
        if (vFaction.GetRelationshipToPlayer() == GameData.Relationship.Hostile)
        {
          BroadcastEvent(ScriptEvent.ScriptEvents.OnHostileGibbed, victim);
        }
        else
        {
          BroadcastEvent(ScriptEvent.ScriptEvents.OnFriendlyGibbed, victim);
        }
      }
    }

    public void OnSpellCast(GameObject caster)
    {
      var vFaction = ComponentUtils.GetComponent<Faction>(caster);

      if (vFaction != null)
      {
        if (vFaction.GetRelationshipToPlayer() == GameData.Relationship.Hostile)
        {
          BroadcastEvent(ScriptEvent.ScriptEvents.OnHostileSpellCast, caster);
        }
        else
        {
          BroadcastEvent(ScriptEvent.ScriptEvents.OnFriendlySpellCast, caster);
        }
      }
    }

    #region private ivars
    private void OnCombatStart()
    {
      // Encounter events have no source object, so OnCombatEvent subscribers receive null.
      BroadcastEvent(ScriptEvent.ScriptEvents.OnEncounterStartCombat, null);
    }

    private void OnCombatEnd()
    {
      BroadcastEvent(ScriptEvent.ScriptEvents.OnEncounterEnd, null);
    }
    #endregion
  } // class CombatEventManager
} // namespace game
