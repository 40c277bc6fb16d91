/*
 * Fires random world map encounters based on game time spent inside a trigger volume. An encounter
 * is only armed while the player's transit mode matches. Once armed, it picks a due time a random
 * number of hours ahead. When world time reaches that time, it chooses a weighted encounter from
 * its own list plus any overlapping multi-zone encounters, fires it, and plans again. Both random
 * draws are seeded from the transform and this trigger's hit count, which is kept in
 * WorldMapGlobal and keyed by m_guid. Time jumps other than travel push the due time back.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
/// <summary>
/// Similar to a RandomEncounterTrigger, but tied to event time rather than wall time.
/// </summary>
public class WorldMapEncounterTrigger : global::Onyx.OnyxBehavior
{
    //////////////////////////////////////////////////////////////////
    // Public Members
    //////////////////////////////////////////////////////////////////

    [Tooltip("The minimum time spent in this trigger before an encounter will fire (in world hours).")]
    public float                   MinTimeToEncounter = 1.0f;
    [Tooltip("The maximum time spent in this trigger before which an encounter will fire (in world hours).")]
    public float                   MaxTimeToEncounter = 2.0f;
    [Tooltip("This trigger will only be used when the character is in the specified transit mode (any mode for None).")]
    public WorldMapTransitMode     TransitMode        = WorldMapTransitMode.Sailing;
    [Tooltip("List of encounters that can be chosen in this volume.")]
    public RandomEncounterData[]   Encounters;

    /// <summary>
    /// Made in OnyxValidate when empty and serialized. It keys this trigger's hit count in
    /// WorldMapGlobal.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private Guid                   m_guid;
    
    protected override void OnyxEnable()
    {
        base.OnyxEnable();
        
        WorldTime.Instance.OnTimeJump.Subscribe(OnTimeJump);
    }
    
    protected override void OnyxDisable()
    {
        base.OnyxDisable();

        if (WorldTime.Instance != null)
        {
            WorldTime.Instance.OnTimeJump.Unsubscribe(OnTimeJump);
        }
    }
    
    protected override void OnyxValidate()
    {
        base.OnyxValidate();

        if (m_guid == Guid.Empty)
        {
            m_guid = Guid.NewGuid();
        }
    }
    
    /// <summary>
    /// Works in two stages. m_playerInTrigger is set by physics events. The armed flag is set on
    /// the first frame with a matching mode, and that is when a fresh due time is planned. Leaving
    /// the mode or losing the controller disarms it, so coming back plans a new time.
    /// </summary>
    protected override void OnyxUpdate()
    {
        base.OnyxUpdate();

        if (m_playerInTrigger)
        {
            if (m_playerInTriggerAndValidTransitMode)
            {
                if (WorldMapController.Instance == null || WorldMapController.Instance.Player == null)
                {
                    m_playerInTriggerAndValidTransitMode = false;
                    return;
                }
                // A TransitMode of None accepts every mode. Any other value must match exactly.
                if (TransitMode != WorldMapTransitMode.None && WorldMapController.Instance.Player.CurrentTransitMode != TransitMode)
                {
                    m_playerInTriggerAndValidTransitMode = false;
                    return;
                }
                if (WorldTime.Instance.CurrentTime >= m_nextEncounterTime)
                {
                    FireNextEncounter();
                }
            }
            else
            {
                if (WorldMapController.Instance == null || WorldMapController.Instance.Player == null)
                    return;
                if (TransitMode == WorldMapTransitMode.None || WorldMapController.Instance.Player.CurrentTransitMode == TransitMode)
                {
                    m_playerInTriggerAndValidTransitMode = true;
                    PlanNextEncounter();
                }
            }
        }
    }
    
    /// <summary>
    /// Only the world map player's own object counts. Other colliders are ignored.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject == WorldMapController.Instance.Player.gameObject)
        {
            m_playerInTrigger = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject == WorldMapController.Instance.Player.gameObject)
        {
            m_playerInTrigger = false;
            m_playerInTriggerAndValidTransitMode = false;
        }
    }

    /// <summary>
    /// Adds the interval to the planned time, so the encounter comes that much later in game time.
    /// </summary>
    public void DelayTriggerTime(GameTimeInterval time)
    {
        m_nextEncounterTime = m_nextEncounterTime + time;
    }

    /// <summary>
    /// The hours are turned into game seconds and cut down to an int. For example, Min 1 and Max 2
    /// drawing 1.5 with 60 seconds per minute and 60 minutes per hour gives 1.5 × 60 × 60 = 5400
    /// seconds from now.
    /// </summary>
    private void PlanNextEncounter()
    {
        int projectedCount = WorldMapGlobal.Instance.GetTriggerHitCount(m_guid);
        // The salt changes only when the hit count changes. If no encounter fires, the next plan
        // draws the same offset.
        int seedSalt = TransformUtils.GetGenericRandomSeed(transform) + projectedCount * 31;
        OEIRandom.Seed(seedSalt);
        try
        {
            float randomTime = OEIRandom.RangeInclusive(MinTimeToEncounter, MaxTimeToEncounter);
            m_nextEncounterTime = new GameDateTime(WorldTime.Instance.CurrentTime) + new GameTimeInterval((int)(randomTime * WorldTime.Instance.SecondsPerMinute * WorldTime.Instance.MinutesPerHour));
        }
        finally
        {
            // Paired with Seed in finally, so the seeding is undone even if the draw throws.
            OEIRandom.PopSeed();
        }
    }

    /// <summary>
    /// Gathers only valid entries: its own list first, then valid multi-zone encounters for this
    /// zone. It uses the same seed formula as PlanNextEncounter.
    /// </summary>
    private WorldMapEncounterGameData GetNextEncounter()
    {
        var possibleEncounters = new System.Collections.Generic.List<RandomEncounterData>();
        for (int i = 0; i < Encounters.Length; ++i)
        {
            if (Encounters[i].IsValid())
            {
                possibleEncounters.Add(Encounters[i]);
            }
        }

        var overlappingEncounters = MultiZoneEncounterManager.Instance.GetMultizoneEncountersForZone(this);
        foreach (var overlappingEncounter in overlappingEncounters)
        {
            if (overlappingEncounter.IsValid())
            {
                possibleEncounters.Add(overlappingEncounter);
            }
        }

        int projectedCount = WorldMapGlobal.Instance.GetTriggerHitCount(m_guid);
        int seedSalt = TransformUtils.GetGenericRandomSeed(transform) + projectedCount * 31;
        OEIRandom.Seed(seedSalt);
        try
        {
            var chosenEncounter = OEIRandom.WeightedElement(possibleEncounters, encounter => encounter.Weight);
            // A null pick from WeightedElement ends as a null result, and FireNextEncounter treats
            // that as nothing to fire.
            if (chosenEncounter != null)
            {
                return chosenEncounter.GameData.Data;
            }

            return null;
        }
        finally
        {
            OEIRandom.PopSeed();
        }
    }

    /// <summary>
    /// Travel jumps do not delay the encounter, so travel time counts toward it. Every other jump
    /// type adds its interval.
    /// </summary>
    private void OnTimeJump(GameTimeInterval time, WorldTimeJumpType jumpType)
    {
        if (jumpType != WorldTimeJumpType.Travel)
        {
            DelayTriggerTime(time);
        }
    }

    /// <summary>
    /// A new time is planned whether or not an encounter fired, so the trigger keeps rearming while
    /// the player stays inside.
    /// </summary>
    private void FireNextEncounter()
    {
        WorldMapEncounterGameData encounterData = GetNextEncounter();
        if(!DataObject.IsNullOrEmpty(encounterData))
        {
            FireEncounter(encounterData);
        }

        PlanNextEncounter();
    }
    
    private void FireEncounter(WorldMapEncounterGameData encounterData)
    {
        // The count goes up before firing, so the next plan and pick use a new seed.
        WorldMapGlobal.Instance.IncrementTriggerHitCount(m_guid);
        WorldMapGlobal.Instance.FireEncounter(encounterData);
    }

    private bool                   m_playerInTrigger;
    private bool                   m_playerInTriggerAndValidTransitMode;
    /// <summary>
    /// Compared with WorldTime's current time each frame while armed.
    /// </summary>
    private GameDateTime           m_nextEncounterTime;
}
}
