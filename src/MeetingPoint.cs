/*
 * Manages a group of waypoints as one gathering spot: it hands out the first free waypoint, and
 * each frame it turns every waypoint toward the average position of the occupied ones and passes a
 * single talking flag among the occupants, with random talk and silence lengths. Awake strips null
 * entries so later loops can index Waypoints without checks, and it tags the waypoints as meeting
 * waypoints. While enabled and marked as weather cover, the component sits in the shared
 * Waypoint.ActiveWeatherCoverWaypoints list. Talk state lives in the two talker indices and the
 * timer and duration pairs, and only SetTalker resets them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A MeetingPoint is used to set up a general area where a group of people are spread out.
/// It holds a list of Waypoints that can have animation and orientation behaviours.
/// </summary>
public class MeetingPoint : MonoBehaviour, IWaypoint
{
    [Tooltip("Whether this waypoint should be used for fleeing weather conditions.")]
    public bool WeatherCover;
    /// <summary>
    /// The timers count up by frame time and are compared with durations drawn in SetTalker;
    /// m_silenceDuration starts at zero, so a first talker is picked on the first frame that has
    /// two occupants.
    /// </summary>
    private float m_talkTimer = 0.0f;
    private float m_talkDuration = 0.0f;
    private float m_silenceTimer = 0.0f;
    private float m_silenceDuration = 0.0f;
    public int TodoTalkAnimationType = 0;

    public Waypoint[] Waypoints;
    public bool FaceEachOther = true;
    /// <summary>
    /// Index into Waypoints of the current talker, or -1 during silence; m_lastTalkerIndex holds
    /// the previous value so the next pick can skip the person who just spoke.
    /// </summary>
    private int m_talkerIndex = -1;
    private int m_lastTalkerIndex = -1;
    public bool TalkToEachOther = true;
    /// <summary>
    /// Durations are in seconds; the float Random.Range used in SetTalker can return either bound.
    /// </summary>
    public float MinTalkDuration = 10.0f;
    public float MaxTalkDuration = 12.0f;
    public float MinSilenceDuration = 0.3f;
    public float MaxSilenceDuration = 0.6f;


    /// <summary>
    /// The townie schedule manager uses this value to compare against other waypoints when choosing where to go.
    /// Higher values increase the chance of selecting this waypoint.
    /// </summary>
    [Tooltip("Weight to give this waypoint when Townie Schedule Manager is choosing between waypoints.")]
    public float TownieWeight = 1;

    /// <summary>
    /// IWaypoint implementation
    /// </summary>
    public float TownieScheduleWeight
    {
        get { return TownieWeight; }
    }

    /// <summary>
    /// IWaypoint implementation
    /// </summary>
    public bool UseForWeatherCover
    {
        get { return WeatherCover; }
    }

    /// <summary>
    /// Returns the first waypoint within the meeting point that isn't reserved or occupied.
    /// </summary>
    public Waypoint GetWaypoint()
    {
        // Scans in array order, so earlier entries fill first; returns null when the array is
        // empty or every waypoint is reserved or occupied.
        if (Waypoints == null)
            return null;

        for (int i = 0; i < Waypoints.Length; ++i)
        {
            if (!Waypoints[i].IsReservedOrOccupied)
                return Waypoints[i];
        }
        return null;
    }

    /// <summary>
    /// Returns true as soon as any one waypoint is reserved or occupied, including when all of them
    /// are.
    /// </summary>
    public bool IsPartiallyOccupied()
    {
        if ( Waypoints == null)
            return false;

        for ( int i = 0; i < Waypoints.Length; ++i )
        {
            if ( Waypoints[i].IsReservedOrOccupied )
                return true;
        }

        return false;
    }

    void Awake()
    {
        if (Waypoints == null)
        {
            return;
        }

        // Nulls are removed once here so that Update, PickRandomTalker and SetTalker can use
        // entries without checks; the filtered copy is only built when a null is actually found.
        bool bFoundMissingWaypoint = false;

        // check if there are empty entries in the array
        for (int i = 0; i < Waypoints.Length; ++i)
        {
            if (Waypoints[i] == null)
            {
                bFoundMissingWaypoint = true;
                break;
            }
        }

        // filter out null entries from array
        if (bFoundMissingWaypoint)
        {
            List<Waypoint> rFilteredList = new List<Waypoint>();

            for (int i = 0; i < Waypoints.Length; ++i)
            {
                if (Waypoints[i] != null)
                    rFilteredList.Add(Waypoints[i]);
            }

            Waypoints = rFilteredList.ToArray();
        }
        
        // update waypoint animations to reflect orientation & talk animations

        if (FaceEachOther || TalkToEachOther)
        {
            for (int j = 0; j < Waypoints.Length; ++j)
            {
                Waypoints[j].InteractionType = Waypoint.WaypointInteractionType.Meeting;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        if (Waypoints == null)
            return;

        // check if waypoints are part of a patrol
        bool bWaypointChainDetected = false;
        // A waypoint with NextWaypoint set only raises a 15-second on-screen warning; the meeting
        // point still runs as normal.
        for (int i = 0; i < Waypoints.Length; i++)
        {
            if (Waypoints[i].NextWaypoint != null)
                bWaypointChainDetected = true;
        }

        if (bWaypointChainDetected)
            Game.UIDebug.LogOnScreenWarning("\"" + name + "\" (MeetingPoint) contains waypoints that are part of a patrol (have \"Next Waypoint\" set)!",
                this, Game.UIDebug.Department.Design, 15.0f);
    }

    void OnEnable()
    {
        // The Contains check prevents a second registration if OnEnable runs again while this
        // component is already in the shared list.
        if (UseForWeatherCover && !Waypoint.ActiveWeatherCoverWaypoints.Contains(this))
            Waypoint.ActiveWeatherCoverWaypoints.Add(this);
    }

    void OnDisable()
    {
        if (UseForWeatherCover)
            Waypoint.ActiveWeatherCoverWaypoints.Remove(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (Waypoints == null || (!FaceEachOther && !TalkToEachOther))
            return;

        // gather current center
        int nOccupiedCount = 0;
        Vector3 v3Center = Vector3.zero;
        // Only occupied waypoints feed the count and the center; waypoints that are reserved but
        // empty are left out.
        for (int i = 0; i < Waypoints.Length; i++ )
            if (Waypoints[i].IsOccupied)
            {
                nOccupiedCount++;
                v3Center += Waypoints[i].gameObject.transform.position;
            }

        // update waypoint facing axes?
        
        if (FaceEachOther)
        {
            // Every waypoint, occupied or not, is turned to the fixed diagonal, about (-0.707, 0,
            // 0.707).
            if (nOccupiedCount == 1) // if there is a single person, just make them face a particular direction (-x, +z)
            {
                for (int j = 0; j < Waypoints.Length; ++j)
                {
                    Waypoints[j].transform.forward = (new Vector3(-1.0f, 0.0f, 1.0f)).normalized;
                }
            }

            if (nOccupiedCount > 1)
            {
                // Example: occupants at (0,0,0) and (4,0,0) give a center of (2,0,0), so the first
                // faces +x and the second faces -x; unoccupied waypoints also turn toward this
                // center.
                v3Center /= nOccupiedCount;
                
                // set orientations toward center
                for (int k = 0; k < Waypoints.Length; ++k)
                {
                    Waypoints[k].gameObject.transform.forward = Onyx.Math.ToVector3(Onyx.Math.Subtract2D(v3Center, Waypoints[k].gameObject.transform.position).normalized);
                }
            }
        }
        
        // update 'who is talking' logic

        if (TalkToEachOther)
        {
            // With one occupant or none, any talker is cleared; SetTalker does nothing when no one
            // is talking, so the silence timer is not reset every frame.
            if (nOccupiedCount <= 1)
            {
                SetTalker(-1);
            }

            if (nOccupiedCount >= 2)
            {
                if (m_talkerIndex == -1)
                {
                    // no-one is talking
                    m_silenceTimer += Time.deltaTime;
                    // Once the silence has lasted its drawn duration, a new talker is chosen from
                    // the occupants.
                    if (m_silenceTimer >= m_silenceDuration)
                        PickRandomTalker(nOccupiedCount);
                }
                else
                {
                    // someone is talking
                    m_talkTimer += Time.deltaTime;
                    // A talk ends when its duration runs out or when the talker's waypoint is
                    // vacated, and either case starts a new silence.
                    if (m_talkTimer >= m_talkDuration)
                        SetTalker(-1);
                    else if (!Waypoints[m_talkerIndex].IsOccupied)
                        SetTalker(-1);
                }
            }
        }
    }

    /// <summary>
    /// Picks the randIndex-th occupied waypoint in array order and skips the previous talker. It is
    /// only called while no one is talking, so the decrement below does not apply at that call.
    /// Example: with occupants at indices 0, 2 and 3 and last talker 2, randIndex 0 selects index 0
    /// and randIndex 1 selects index 3.
    /// </summary>
    private void PickRandomTalker(int occupiedCount)
    {
        int validCount = occupiedCount;
        if (m_talkerIndex != -1 && Waypoints[m_talkerIndex].IsOccupied)
            validCount--;

        int randIndex = UnityEngine.Random.Range(0, validCount);
        int index = 0;

        for (int i = 0; i < Waypoints.Length; ++i)
        {
            if (Waypoints[i].IsOccupied && i != m_lastTalkerIndex)
            {
                if (index == randIndex)
                {
                    SetTalker(i);
                    return;
                }
                index++;
            }
        }
    }

    /// <summary>
    /// Moves the talking flag from the old waypoint to the new one, then starts a fresh talk period
    /// for a valid index or a silence period for -1; calling it again with the current index
    /// changes nothing.
    /// </summary>
    private void SetTalker(int talkerIndex)
    {
        if (m_talkerIndex != talkerIndex)
        {
            // old talker goes back to ambient animations
            if (m_talkerIndex >= 0 && m_talkerIndex < Waypoints.Length)
                Waypoints[m_talkerIndex].IsTalking = false;

            // After a talk ends, this holds the finished talker so the next pick skips them; that
            // pick then sets it back to -1.
            m_lastTalkerIndex = m_talkerIndex;
            m_talkerIndex = talkerIndex;

            // new talker starts talking
            if (m_talkerIndex >= 0 && m_talkerIndex < Waypoints.Length)
            {
                Waypoints[m_talkerIndex].IsTalking = true;
                m_talkTimer = 0.0f;
                m_talkDuration = UnityEngine.Random.Range(MinTalkDuration, MaxTalkDuration);
            }
            else
            {
                m_silenceTimer = 0.0f;
                m_silenceDuration = UnityEngine.Random.Range(MinSilenceDuration, MaxSilenceDuration);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        if ( Waypoints == null )
            return;

        // Null entries are checked here because gizmos can be drawn before Awake has filtered the
        // array, for example in the editor.
        for (int i = 0; i < Waypoints.Length; i++)
            if (Waypoints[i] != null)
                DrawLinkGizmo(Waypoints[i]);
    }

    void DrawLinkGizmo(Waypoint waypoint)
    {
        // A white line links the meeting point to each waypoint, and a green cube sized by the
        // waypoint's local scale marks its position.
        Gizmos.color = Color.white;
        Gizmos.DrawLine(this.gameObject.transform.position, waypoint.transform.position);

        Gizmos.color = Color.green;
        Gizmos.DrawCube(waypoint.transform.position, waypoint.transform.localScale);
    }
}
