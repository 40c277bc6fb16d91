/*
 * Moves the player's marker along a city map route and carries out the arrival. SetRoute begins a
 * world-time jump and the blackout. Each update then turns the world time that passed into
 * distance along the route, draws the path and moves the marker. If the route halts partway, the
 * road and fraction reached are saved and the mover stops. If it reaches the end, a short wait and
 * a fade to black lead to TransitionOnEndFade, which loads the destination map or returns to
 * space.
 */
using System;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.UI
{
    public class UICityMapMover : OnyxBehavior
    {
        /// <summary>
        /// Distance covered along the current route, or along the current road when the mover is
        /// placed on one. The CurrentLocation setter keeps it in step.
        /// </summary>
        private float m_travelProgress = 0.0f;
        private UICityMapRoad m_lastPath = null;

        private float m_postArrivalTransitionTimer = 0.0f;

        /// <summary>
        /// If set, the mover will travel paths instantly.
        /// </summary>
        [Tooltip("If set, the mover will travel paths instantly.")]
        public bool DebugInstantTravel = false;

        public UICityMapPathRoute Route { get; private set; }

        /// <summary>
        /// Real seconds between reaching the route's end and starting the fade.
        /// </summary>
        private const float PostArrivalWaitTime = 0.50f;

        private bool m_isMoving = false;
        public bool IsMoving
        {
            get
            {
                return m_isMoving;
            }
            private set
            {
                // The event fires only on an actual change, so repeated sets do not notify
                // listeners again.
                if (m_isMoving != value)
                {
                    m_isMoving = value;
                    this.OnIsMovingChanged.Trigger(this, m_isMoving);
                }
            }
        }

        public OnyxEvent<UICityMapMover, bool> OnIsMovingChanged = new OnyxEvent<UICityMapMover, bool>();

        private ICityMapLocation m_currentLocation;
        public ICityMapLocation CurrentLocation
        {
            get
            {
                return m_currentLocation;
            }
            private set
            {
                // Setting a road location restores the road and the distance along it. Any other
                // location resets both.
                UICityMapRoadLocation roadLoc = value as UICityMapRoadLocation;

                m_currentLocation = value;

                if (roadLoc != null)
                {
                    this.m_lastPath = roadLoc.Road;
                    this.m_travelProgress = roadLoc.Distance;
                }
                else
                {
                    this.m_lastPath = null;
                    this.m_travelProgress = 0.0f;
                }
            }
        }

        private UICityMapManager m_owner;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_owner = this.GetComponentInParent<UICityMapManager>();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (IsMoving)
            {
                // Post-arrival phase: it counts down unscaled time, then ends the time jump, fades
                // to black with TransitionOnEndFade subscribed, and turns IsMoving off.
                if (this.m_postArrivalTransitionTimer > 0.0f)
                {
                    this.m_postArrivalTransitionTimer -= Time.unscaledDeltaTime;

                    if (this.m_postArrivalTransitionTimer <= 0.0f)
                    {
                        WorldTime.Instance.EndIncrementalTimeJump(WorldTimeJumpType.Travel);

                        FadeManager.Instance.OnFadeEnded += TransitionOnEndFade;
                        FadeManager.Instance.FadeToBlackForTransition(AudioFadeMode.Fx);
                        IsMoving = false;
                    }
                }
                else if (Route != null)
                {
                    float previousProgress = m_travelProgress;
                    // DefaultTravelSpeed is in pixels per hour, so world seconds are divided by
                    // 3600. At a speed of 300 and a 60-second world frame, the mover advances 5.
                    float distanceThisFrame = m_owner.DefaultTravelSpeed * WorldTime.Instance.FrameWorldTime.TotalSeconds / 3600.0f;

                    float nextProgress = previousProgress + distanceThisFrame;

                    if (DebugInstantTravel)
                    {
                        // Instant travel jumps straight to the route's full length.
                        nextProgress = Route.Length;
                    }

                    //ADVANCE ALONG THE PATH!
                    bool arrived = !Route.ProceedTo(m_travelProgress, ref nextProgress, ref m_lastPath);
                    m_travelProgress = nextProgress;



                    //Distance traveled...
                    Vector3 localPosition = Route.Render(
                        m_owner.PathRenderer,
                        m_travelProgress
                    );

                    // Render draws the path covered so far and returns the point reached; only its
                    // x and y move the marker.
                    transform.localPosition = new Vector3(
                        localPosition.x,
                        localPosition.y,
                        transform.localPosition.z);


                    if (arrived)
                    {
                        float temp;

                        // Turns route distance into distance along the road, where temp is the
                        // route distance at which the current link begins. If the last map point
                        // passed is the road's B end, the distance is measured from B and flipped.
                        // A link that starts on a road location adds that starting offset.
                        // Example: with the link starting at 100, progress 150 and a road of 200,
                        // the result is 50, flipped to 150, and saved as 0.75.
                        UICityMapLink routeFromData = Route.GetPathAtDistance(m_travelProgress, out temp);

                        float distAlongRoad = m_travelProgress - temp;

                        if (Route.GetLastMapPoint(m_travelProgress) == routeFromData.Road.B)
                        {
                            distAlongRoad = routeFromData.Road.Distance - distAlongRoad;
                        }

                        if (routeFromData.From is UICityMapRoadLocation)
                        {
                            distAlongRoad += ((UICityMapRoadLocation)routeFromData.From).Distance;
                        }

                        // UICityMapManager.Restart reads this road and fraction to put the mover
                        // back where it halted.
                        WorldMapGlobal.Instance.PlayerLastCityMapRoad = routeFromData.Road.UniqueID;
                        WorldMapGlobal.Instance.PlayerLastCityMapRoadLocation = distAlongRoad / routeFromData.Road.Distance;

                        WorldTime.Instance.EndIncrementalTimeJump(WorldTimeJumpType.Travel);

                        // Clearing the route stops the mover where it halted, without the wait or
                        // the fade.
                        this.ClearRoute();
                    }
                    else if (m_travelProgress >= Route.Length)
                    {
                        // Reaching the end clears the saved road, so the next Restart places the
                        // mover by map. IsMoving stays true until the wait runs out.
                        WorldMapGlobal.Instance.PlayerLastCityMapRoad = Guid.Empty;
                        WorldMapGlobal.Instance.PlayerLastCityMapRoadLocation = 0.0f;

                        this.m_postArrivalTransitionTimer = UICityMapMover.PostArrivalWaitTime;
                        this.m_lastPath = null;
                        GlobalAudioManager.Instance.PlayEvent("ui_city_map_arrive", this.gameObject);
                    }
                }
            }
        }

        private void TransitionOnEndFade()
        {
            // One-shot handler: it unsubscribes first, so later fades do not call it again.
            FadeManager.Instance.OnFadeEnded -= TransitionOnEndFade;

            UICityMapMapPoint mapPoint = this.Route.End as UICityMapMapPoint;

            // A route that does not end on a map point cannot change level, so the screen is faded
            // back in and nothing else happens.
            if (mapPoint == null)
            {
                UIDebug.LogOnScreenWarning("Tried to transition to an ICityMapLocation that wasn't a UICityMapMapPoint.", UIDebug.Department.Programming, 10f);

                FadeManager.Instance.FadeFromBlack(FadeManager.FadeType.AreaTransition, 0.75f, AudioFadeMode.Fx);
                return;
            }
            if (mapPoint.StartPoint.IsEmpty)
            {
                UIDebug.LogOnScreenWarning("City Map point '" + mapPoint.name + "' doesn't have a start point configured.", mapPoint, UIDebug.Department.Design, 10.0f);
            }

            if (mapPoint.StartPoint.Point == StartPoint.PointLocation.ReferenceByName)
            {
                // The player's start point is set by name or by location kind, matching how the
                // map point's start point is configured.
                GameState.PlayerCharacter.SetStartPoint(mapPoint.StartPoint.Name, mapPoint);
            }
            else
            {
                GameState.PlayerCharacter.SetStartPoint(mapPoint.StartPoint.Point, mapPoint);
            }


            // The map is captured before ClearRoute discards the route it came from.
            MapGameData attachedMap = mapPoint.AttachedMap.Data;

            this.ClearRoute();
            
            // Ending at the world map's minimap entry returns to space. If the space scene is
            // loaded, the player respawns and the screen fades in; otherwise the free world map
            // opens. Any other map is loaded as a new level.
            if (attachedMap == WorldMap.Instance.GetWorldMapGameData(false).Data)
            {
                bool spaceMapIsLoaded = SceneLoadManager.Instance.IsSceneLoaded(
                                WorldMap.Instance.GetWorldMapGameData().Data);

                
                if (spaceMapIsLoaded)
                {
                    WorldMapController.Instance.Player.Respawn();
                    Onyx.SingletonBehavior<FadeManager>.Instance.FadeFromBlack(FadeManager.FadeType.AreaTransition, 0.75f, AudioFadeMode.Fx);
                    
                    this.m_owner.HideWindow(false);
                }
                else
                {
                    WorldMap.Instance.ShowFreeWorldMap(true);
                }
            }
            else
            {
                //have to load the new map.
                GameState.LoadedGame = false;
                GameState.ChangeLevel(attachedMap);
            }
        }

        public void ClearRoute()
        {
            this.Route = null;
            this.IsMoving = false;
        }

        public void SetRoute(GameDateTime startTime, UICityMapPathRoute route)
        {
            this.gameObject.SetActive(true);

            // Clearing first sets IsMoving to false, so the later assignment fires
            // OnIsMovingChanged with true.
            this.ClearRoute();
            
            this.Route = route;

            m_travelProgress = 0.0f;

            IsMoving = true;
            GlobalAudioManager.Instance.PlayEvent("ui_city_map_depart", this.gameObject);

            // The time jump begun here is ended in OnyxUpdate, either on halting or after the
            // arrival wait. The blackout is stopped by the manager's Hide.
            WorldTime.Instance.BeginIncrementalTimeJump();

            UIWindowManager.Instance.StartBlackoutBackground();
        }

        public void SetCurrentPoint(ICityMapLocation point)
        {
            this.gameObject.SetActive(true);

            this.CurrentLocation = point;
            // Only x and y come from the location; the marker keeps its own z.
            this.transform.localPosition = new Vector3(
                point.GetLocalPosition().x,
                point.GetLocalPosition().y,
                this.transform.localPosition.z);

            IsMoving = false;
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
