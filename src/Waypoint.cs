/*
 * Marks a point an NPC walks to, and chains such points into patrol routes through NextWaypoint.
 * Each enabled waypoint registers itself in static lists (all waypoints, flee points and weather
 * cover) that other systems read, and leaves them on disable. Reserve and Occupy track claims on
 * the point, and Occupy also fires the OnArrive script event. The conversation properties turn
 * inspector settings into maintain and face decisions, and GetWeatherCoverWaypoint picks the
 * nearest free cover point.
 */
using System.Collections.Generic;
using Game;
using Game.GameData;
using UnityEngine;

[Game.ScriptEventType( Game.ScriptEvent.ScriptEvents.OnArrive, Game.ScriptEvent.ScriptEvents.OnAnimEvent1, Game.ScriptEvent.ScriptEvents.OnAnimEvent2, Game.ScriptEvent.ScriptEvents.OnAnimEvent3 )]
[AddComponentMenu("Toolbox/Waypoint")]
public class Waypoint : MonoBehaviour, IWaypoint
{
    public Waypoint NextWaypoint;
    [Range(0.0F, 120.0F)]
    public float PauseTime;
    public AmbientAnimationGameDataReference AmbientAnimation;
    [Tooltip("Characters at this waypoint will continue playing the ambient animation during dialogue.")]
    public AmbientUseForConversationMode AmbientUseForConversation;
    [Tooltip("Indicates how an NPC interacts with the waypoint when the NPC reaches the waypoint.")]
    public WaypointInteractionType InteractionType;
    public MovementType MoveType;
    [Tooltip("Whether an NPC will orient to face the same direction as the waypoint when using it.")]
    public bool OrientOnArrival = true;
    [Tooltip("Whether an NPC will match their position to the waypoint when arriving.")]
    public bool SnapToPosition;
    [Tooltip("Weight to give this waypoint when Townie Schedule Manager is choosing between waypoints.")]
    public float TownieWeight = 1.0F;
    [Tooltip("Whether this waypoint should be used for fleeing weather conditions.")]
    public bool WeatherCover;
    [Tooltip("Have the object deactivate, destroy, or do nothing after it fades out.")]
    public Game.AlphaControl.FadeOutBehavior OnFadeOut;
    [Tooltip("If playing an animation, the mesh skeleton will move to this transform.")]
    public Transform MeshPoint;


    /// <summary>
    /// Shared registries filled in OnEnable and emptied in OnDisable, so they hold only enabled
    /// waypoints.
    /// </summary>
    private static List<Waypoint> s_activeWaypoints = new List<Waypoint>();
    private static List<Waypoint> s_activeFleeWaypoints = new List<Waypoint>();
    private static List<IWaypoint> s_activeWeatherCoverWaypoints = new List<IWaypoint>();

    public bool ShouldMaintainAmbientForConversation
    {
        get
        {
            // The explicit Maintain modes give true and the Break modes false;
            // UseAmbientAnimationSetting defers to the ambient animation's two Maintain settings.
            return AmbientUseForConversation == AmbientUseForConversationMode.MaintainAmbientAndFace ||
                    AmbientUseForConversation == AmbientUseForConversationMode.MaintainAmbientAndDontFace ||
                    ( AmbientUseForConversation == AmbientUseForConversationMode.UseAmbientAnimationSetting &&
                      ( AmbientAnimation.AnimationConversationSetting == AmbientAnimationConversationSetting.MaintainAndDontFace ||
                        AmbientAnimation.AnimationConversationSetting == AmbientAnimationConversationSetting.MaintainAndFace ) );
        }
    }
    public bool ShouldFaceUserForConversation
    {
        get
        {
            // The two AndFace modes give true and the two DontFace modes false; in
            // UseAmbientAnimationSetting mode the answer comes from the ambient animation's
            // conversation setting.
            return AmbientUseForConversation == AmbientUseForConversationMode.MaintainAmbientAndFace ||
                    AmbientUseForConversation == AmbientUseForConversationMode.BreakAmbientAndFace ||
                    ( AmbientUseForConversation == AmbientUseForConversationMode.UseAmbientAnimationSetting &&
                      ( AmbientAnimation.AnimationConversationSetting == AmbientAnimationConversationSetting.MaintainAndFace ||
                        AmbientAnimation.AnimationConversationSetting == AmbientAnimationConversationSetting.BreakAndFace ) );
        }
    }

    private bool m_isReserved;

    private bool m_isOccupied;

    private bool m_isTalking;

    private ScriptEvent m_scriptEvent;

    /// <summary>
    /// Caches the optional ScriptEvent that Occupy fires; it stays null when none is attached.
    /// </summary>
    private void Awake()
    {
        m_scriptEvent = GetComponent<ScriptEvent>();
    }

    /// <summary>
    /// Reserved and occupied are separate flags, set and cleared independently; either one excludes
    /// the point from GetWeatherCoverWaypoint.
    /// </summary>
    public bool IsReservedOrOccupied { get { return m_isReserved || m_isOccupied; } }
    public bool IsOccupied { get { return m_isOccupied; } }
    [HideInInspector]
    public bool IsTalking
    {
        get { return m_isTalking; }
        set { m_isTalking = value; }
    }

    /// <summary>
    /// True when there is no ambient animation, the pause is zero and a next waypoint exists, so
    /// the point only passes the NPC along.
    /// </summary>
    public bool IsInstantNavPoint { get { return AmbientAnimation.IsEmpty() && (PauseTime == 0f) && NextWaypoint != null; } }
    public static List<Waypoint> ActiveWaypoints { get { return s_activeWaypoints; } }
    public static List<Waypoint> ActiveFleeWaypoints { get { return s_activeFleeWaypoints; } }
    public static List<IWaypoint> ActiveWeatherCoverWaypoints { get { return s_activeWeatherCoverWaypoints; } }
    
    /// <summary>
    /// The Contains checks keep each list free of duplicates.
    /// </summary>
    private void OnEnable()
    {
        if (!s_activeWaypoints.Contains(this))
            s_activeWaypoints.Add(this);
        if (InteractionType == WaypointInteractionType.Flee && !s_activeFleeWaypoints.Contains(this))
            s_activeFleeWaypoints.Add(this);
        if (UseForWeatherCover && !s_activeWeatherCoverWaypoints.Contains(this))
            s_activeWeatherCoverWaypoints.Add(this);
    }
    /// <summary>
    /// List.Remove does nothing for a list the waypoint was never added to.
    /// </summary>
    private void OnDisable()
    {
        s_activeWaypoints.Remove(this);
        if (InteractionType == WaypointInteractionType.Flee)
            s_activeFleeWaypoints.Remove(this);
        if (UseForWeatherCover)
            s_activeWeatherCoverWaypoints.Remove(this);
    }
    private void OnDestroy()
    {
        ComponentUtils.NullOutObjectReferences(this);
    }

    /// <summary>
    /// Scratch list shared by the gizmo drawing and DoesPatrolContain; each clears it before use,
    /// so neither may call the other mid-walk.
    /// </summary>
    static List<Waypoint> s_cycleDetection = new List<Waypoint>();
    /// <summary>
    /// Draws the patrol from this waypoint onward, labelling stops n+1, n+2 and so on and blending
    /// from blue to green over three steps. The start point is not put in the visited list, so on a
    /// loop A to B to A the walk labels B n+1 and A n+2, draws the A to B line again, then stops at
    /// the already visited B.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Waypoint prev = this;
        Waypoint next = NextWaypoint;
        if (next != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(prev.transform.position, 0.2f);
        }

        int steps = 0;
        s_cycleDetection.Clear();
        while (next != null)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawLine(prev.transform.position, next.transform.position);

            // The edge into a revisited waypoint is still drawn before stopping, which closes the
            // loop on screen.
            if (s_cycleDetection.Contains(next))
            {
                break;
            }
            steps++;
            Gizmos.color = Color.Lerp(Color.blue, Color.green, steps / 3f);
            Gizmos.DrawWireSphere(next.transform.position, 0.2f);
            Game.GUIHelper.GizmoDrawTextShadowed( next.transform.position + new Vector3(0, -0.3f, 0), "n+" + steps, Color.black );

            prev = next;
            next = next.NextWaypoint;
            s_cycleDetection.Add(prev);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward);
    }

    public void Reserve()
    {
        m_isReserved = true;
    }

    public void ClearReservation()
    {
        m_isReserved = false;
    }

    /// <summary>
    /// Sets the flag first, then runs the OnArrive script if a ScriptEvent is attached.
    /// </summary>
    public void Occupy()
    {
        m_isOccupied = true;
        if (m_scriptEvent)
        {
            m_scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnArrive);
        }
    }

    public void ClearOccupied()
    {
        m_isOccupied = false;
    }

    /// <summary>
    /// Follows NextWaypoint links starting from the next stop, and stops at a revisit so a looping
    /// route ends. This waypoint counts only when the route comes back to it: on A to B to A,
    /// A.DoesPatrolContain(A) is true, while a lone A gives false.
    /// </summary>
    public bool DoesPatrolContain(Waypoint waypoint)
    {
        Waypoint current = this.NextWaypoint;
        s_cycleDetection.Clear();

        while (current != null)
        {
            if (s_cycleDetection.Contains(current))
            {
                break;
            }

            if (waypoint == current)
            {
                return true;
            }

            s_cycleDetection.Add(current);
            current = current.NextWaypoint;
        }

        return false;
    }

    public enum AmbientUseForConversationMode
    {
        UseAmbientAnimationSetting,
        MaintainAmbientAndFace,
        MaintainAmbientAndDontFace,
        BreakAmbientAndFace,
        BreakAmbientAndDontFace
    }

    public enum WaypointInteractionType
    {
        PlayAnimation,
        FadeIn,
        FadeOut,
        Abduction,
        Flee,
        Meeting
    }

    public enum MovementType
    {
        Walk,
        Run,
        Stealth
    }

    public float TownieScheduleWeight { get { return TownieWeight; } }
    public bool UseForWeatherCover { get { return WeatherCover; } }
    public Waypoint GetWaypoint() { return this; }

    /// <summary>
    /// Always false for a single waypoint.
    /// </summary>
    public bool IsPartiallyOccupied()
    {
        return false;
    }

    /// <summary>
    /// Scans the enabled weather-cover points and returns the list entry nearest in 2D to position.
    /// It skips entries that yield no Waypoint, points that are reserved or occupied, and points
    /// farther than the AI SeekCoverMaxDistance setting. Ties keep the earlier entry, because only
    /// a strictly smaller distance replaces it. Returns null when nothing qualifies.
    /// </summary>
    public static IWaypoint GetWeatherCoverWaypoint(Vector3 position)
    {
        var coverWaypoints = ActiveWeatherCoverWaypoints;
        if (coverWaypoints.Count == 0) return null;

        float closestSqrt = float.MaxValue;
        IWaypoint closestInRange = null;
        for (int dex = 0; dex < coverWaypoints.Count; ++dex)
        {
            Waypoint wp = coverWaypoints[dex].GetWaypoint();
            if (wp == null)
                continue;
            if (wp.IsReservedOrOccupied)
                continue;

            var distSqr = Onyx.Math.Distance2D(wp.transform.position, position);
            if (distSqr > Game.GameData.GlobalGameSettingsGameData.Instance.AISettings.SeekCoverMaxDistance)
                continue;
            
            if (distSqr < closestSqrt)
            {
                closestSqrt = distSqr;
                closestInRange = coverWaypoints[dex];
            }
        }

        return closestInRange;
    }
}
