/*
 * A place characters walk to on their schedules: a waypoint or a meeting point.
 */

public interface IWaypoint
{
    float TownieScheduleWeight { get; }
    
    bool UseForWeatherCover { get; }
    
    Waypoint GetWaypoint();
    
    bool IsPartiallyOccupied();
}
