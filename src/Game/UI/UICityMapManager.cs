/*
 * Runs a city map window. When shown, it places a mover marker at the player's current map or
 * saved road position. It turns embark-button clicks into routes found by the pathfinding manager,
 * asks the player to confirm each trip and then hands the route to the mover. While the mover
 * travels, the update loop advances world time and shows the route's end; otherwise it shows
 * whichever point is hovered. A static cache of the city maps in the scene backs the lookups by
 * city, road and map. Closing is refused while moving or while MustTravelBeforeClosingMap is set.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UICityMapManager : UIHudWindow, ISelectAnObject<CityGameData>, Onyx.IMonoBehaviour
    {
        /// <summary>
        /// The city this map should be used for.
        /// </summary>
        [Tooltip("The city this map should be used for.")]
        public CityGameDataReference City = new CityGameDataReference();

        public UICityMapSubmapBox SubmapBox;

        public UICityMapPathfindingManager PathfindingMan;

        /// <summary>
        /// Button for opening the city map store, if any.
        /// </summary>
        [Tooltip("Button for opening the city map store, if any.")]
        public UIMultiSpriteImageButton SupplyButton;

        /// <summary>
        /// Default city map travel speed (pixels/hour)
        /// </summary>
        [Tooltip("Default city map travel speed (pixels/hour)")]
        public float DefaultTravelSpeed = 300f;

        public const float WhenMovingWorldHoursPerSecond = 0.5f;

        public LineRenderer PathRenderer;
        public UICityMapMover Mover;
        /// <summary>
        /// Route found by the latest TravelTo call. OnCloseTravelDialog starts whatever route is
        /// stored here when the player accepts.
        /// </summary>
        private UICityMapPathRoute m_currentRoute = null;
        public GameObject DestinationMarker;
        /// <summary>
        /// While true, a non-forced Hide is refused, so the player has to travel before leaving the
        /// map. Unsuspended sets it; ShowMapForCity and an accepted trip clear it.
        /// </summary>
        public bool MustTravelBeforeClosingMap { get; set; }

        public MapGameData PreviewDestination
        {
            get
            {
                return m_previewDestination;
            }
            set
            {
                m_previewDestination = value;

                if (!DataObject.IsNullOrEmpty(m_previewDestination))
                {
                    // Setting a destination finds a path from the mover's location. The hovered
                    // point becomes the path's end only when the path is complete, so an
                    // unreachable map hides the marker instead of pointing at a partial route's
                    // end.
                    UICityMapPathRoute path = PathfindingMan.FindPath(Mover.CurrentLocation, m_previewDestination);
                    if (path == null || !path.Complete)
                    {
                        CurrentHoveredTriggerReachablePoint = null;
                    }
                    else
                    {
                        CurrentHoveredTriggerReachablePoint = path.End;
                    }
                }
                else
                {
                    CurrentHoveredTriggerReachablePoint = null;
                }
            }
        }
        
        /// <summary>
        /// Location the destination marker shows while the mover is idle. It is set through
        /// PreviewDestination and by embark button hover.
        /// </summary>
        public ICityMapLocation CurrentHoveredTriggerReachablePoint { get; private set; }

        private MapGameData m_previewDestination = null;

        public CityGameData SelectedObject
        {
            get { return City.Data; }
        }

        OnyxEvent ISelectAnObject<CityGameData>.OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        /// <summary>
        /// Filled once by FindCityMaps and reused until ResetGameState clears it. s_cityZoneDatas
        /// is not cleared there and keeps its first load.
        /// </summary>
        private static UICityMapManager[] s_cityMaps;
        private static List<CityMapZoneGameData> s_cityZoneDatas;
        public static bool IsCityMapShowing;

        private static void FindCityMaps()
        {
            if (s_cityMaps == null)
            {
                // The search runs only while the cache is null, so maps created after the first
                // call are not found until ResetGameState forces a new search.
                s_cityMaps = UnityEngine.Object.FindObjectsOfType<UICityMapManager>();
            }
        }

        public static void ResetGameState()
        {
            s_cityMaps = null;
        }

        public static UIHudWindow GetMapWindowForCity(CityGameData city)
        {
            FindCityMaps();

            // Linear search by city, where the first map whose City matches wins. When none
            // matches, a design warning is shown and null is returned.
            for (int j = 0; j < s_cityMaps.Length; j++)
            {
                if (s_cityMaps[j].City.Data == city)
                {
                    return s_cityMaps[j];
                }
            }

            UIDebug.LogOnScreenWarning("Could not find a city map for city '" + city.DebugName + "'.", UIDebug.Department.Design, 10f);

            return null;
        }

        public static void ShowMapForCity(CityGameData city)
        {
            var window = GetMapWindowForCity(city);
            if (window != null)
            {
                var cityMapWindow = window as UICityMapManager;
                // Opening a map this way never forces travel, even if an earlier scripted
                // interaction had set the flag.
                cityMapWindow.MustTravelBeforeClosingMap = false;

                window.ShowWindow();
            }
        }

        public static void HideMaps()
        {
            FindCityMaps();

            for (int j = 0; j < s_cityMaps.Length; j++)
            {
                s_cityMaps[j].HideWindow(false);
            }
        }

        public static CityGameData GetCityForRoad(Guid instanceId)
        {
            FindCityMaps();

            for (int j = 0; j < s_cityMaps.Length; j++)
            {
                // A road belongs to the first city map whose pathfinding manager knows its
                // instance ID. CityGameData.Empty means no map has it.
                if (s_cityMaps[j].PathfindingMan.GetPathByInstanceID(instanceId) != null)
                {
                    return s_cityMaps[j].City.Data;
                }
            }

            return CityGameData.Empty;
        }

        /// <summary>
        /// Find the city that is linked to the given map
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static CityGameData GetCityForMap(MapGameData map)
        {
            if (DataObject.IsNullOrEmpty(map))
            {
                return CityGameData.Empty;
            }
            else
            {
                if (s_cityZoneDatas == null)
                {
                    s_cityZoneDatas = new List<CityMapZoneGameData>();
                    // Zone data is loaded on first use and cached. Later calls only scan the
                    // cached list and return the city of the first zone that contains the map.
                    ResourceManager.GetGameDataObjects<CityMapZoneGameData>(s_cityZoneDatas);
                }

                for (int i = 0; i < s_cityZoneDatas.Count; ++i)
                {
                    if (s_cityZoneDatas[i].GetMapsInZone().Contains(map))
                    {
                        return s_cityZoneDatas[i].City;
                    }
                }

                return CityGameData.Empty;
            }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // Passing true includes inactive buttons, so embark buttons that are hidden at wake
            // time are still wired for click and hover.
            UIEmbarkButton[] embarkButtons = this.GetComponentsInChildren<UIEmbarkButton>(true);

            foreach (UIEmbarkButton button in embarkButtons)
            {
                UIEventListener.Get(button).onClick += this.OnEmbark;
                UIEventListener.Get(button).onHover += this.OnEmbarkHover;
            }

            //if we have a 'supply' button, give it an on-click event handler!
            if (SupplyButton != null)
            {
                UIEventListener.Get(SupplyButton).onClick += this.OnSupplyStore;
            }


            // The marker starts hidden and the travel requirement starts cleared until Show or
            // Unsuspended sets up a session.
            HideDestination();

            MustTravelBeforeClosingMap = false;

        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();



            if (SupplyButton != null)
            {
                // The supply button stops responding while the mover travels but keeps its enabled
                // look.
                SupplyButton.SetEnabled(!this.Mover.IsMoving);
                SupplyButton.SetAppearEnabled(true);
            }

            if (this.Mover.IsMoving)
            {
                // Adds 1800 world seconds per real second, which is half an hour of world time for
                // each second of unscaled time. A 0.1 s frame advances 180 world seconds.
                WorldTime.Instance.AdvanceTimeBySeconds((60.0f * 30.0f) * Time.unscaledDeltaTime);

                // Marker priority is the active route's end while moving, then a hovered reachable
                // point, otherwise hidden.
                ShowDestination(this.Mover.Route.End);
            }
            else if (CurrentHoveredTriggerReachablePoint != null)
            {
                ShowDestination(CurrentHoveredTriggerReachablePoint);
            }
            else
            {
                HideDestination();
            }

        }

        /// <summary>
        /// Supplies things
        /// </summary>
        /// <param name="sender"></param>
        private void OnSupplyStore(GameObject sender)
        {
            if (Mover.IsMoving)
            {
                return;
            }

            // Each script runs in turn. A script exception is logged on screen with its inner
            // exception, and the loop goes on with the next script.
            foreach (var script in City.OnSupplyButton.Scripts)
            {
                try
                {
                    ScriptManager.ExecuteScript(script, Onyx.ExceptionMode.RethrowExceptFinal);
                }
                catch (Onyx.ScriptException ex)
                {
                    UIDebug.LogOnScreenWarning("Failed to execute script '" + script.Data.FullName + "' on CityGameData '" + City.Data.DebugName + "' OnSupply. See the following exception.", this, UIDebug.Department.Design, 10f);
                    UIDebug.LogOnScreenException(ex.InnerException, this, UIDebug.Department.Design, 10f);
                }
            }
        }

        private void OnEmbark(GameObject sender)
        {
            // Only clicks from objects carrying a UIEmbarkButton start travel.
            var embarkButton = sender.GetComponent<UIEmbarkButton>();
            if (embarkButton)
            {
                this.TravelTo(embarkButton.DestinationPoint);
            }
        }

        private void OnEmbarkHover(GameObject sender, bool over)
        {

            var embarkButton = sender.GetComponent<UIEmbarkButton>();

            if (embarkButton)
            {
                // Entering a button sets the hovered point. Leaving clears it only if it still
                // points at this button's destination, so leaving one button after entering
                // another does not wipe the newer hover.
                if (over)
                {
                    CurrentHoveredTriggerReachablePoint = embarkButton.DestinationPoint;
                }
                else if (CurrentHoveredTriggerReachablePoint as OnyxBehavior == embarkButton.DestinationPoint)
                {
                    CurrentHoveredTriggerReachablePoint = null;
                }
            }
        }

        protected override void Show()
        {
            base.Show();

            IsCityMapShowing = true;

            Restart();

            try
            {
                if (SupplyButton)
                {
                    // The supply button is active only when the city's conditional expression
                    // evaluates true. If evaluation throws, a warning is logged and the button
                    // keeps its previous active state.
                    SupplyButton.gameObject.SetActive(ScriptManager.EvaluateExpression(City.OnSupplyButton.Conditional, Onyx.ExceptionMode.RethrowExceptFinal));
                }
            }
            catch (Onyx.ScriptException ex)
            {
                UIDebug.LogOnScreenWarning("Failed to execute conditionals on CityGameData '" + City.Data.DebugName + "' OnSupply. See the following exception.", this, UIDebug.Department.Design, 10f);
                UIDebug.LogOnScreenException(ex.InnerException, this, UIDebug.Department.Design, 10f);
            }
        }

        protected override void Unsuspended(UIHudWindow source)
        {
            base.Unsuspended(source);

            if (source is UIScriptedInteractionManager)
            {
                // Coming back from a scripted interaction locks the map open until the player
                // travels. It also re-places the mover, because the current map may have changed,
                // and blacks out the background at once.
                MustTravelBeforeClosingMap = true;

                // Probably, teleported to another map
                Restart();
                UIWindowManager.Instance.ImmediateBlackoutBackground();
            }
        }

        /// <summary>
        /// Restart the travel pointer to sit at the current playing map.
        /// </summary>
        private void Restart()
        {
            // The saved road position is used only when no map point matches the current map. The
            // stored value is a fraction of the road, so a fraction of 0.25 on a road of distance
            // 200 puts the mover 50 along it.
            if (!this.PlaceMoverAtCurrentMap() && WorldMapGlobal.Instance.PlayerLastCityMapRoad != Guid.Empty)
            {
                UICityMapRoad road = this.PathfindingMan.GetPathByInstanceID(WorldMapGlobal.Instance.PlayerLastCityMapRoad);
                if (road == null)
                {
                    UIDebug.LogOnScreenWarning("Failed to find road with unique ID " + WorldMapGlobal.Instance.PlayerLastCityMapRoad + ". Spawning the City Map mover at best-guess location.", UIDebug.Department.Programming, 10f);
                    // When the saved road ID is unknown, placement by map is tried again as a
                    // fallback.
                    this.PlaceMoverAtCurrentMap();
                }
                else
                {
                    this.Mover.SetCurrentPoint(new UICityMapRoadLocation(road, (road.Distance * WorldMapGlobal.Instance.PlayerLastCityMapRoadLocation)));
                }
            }

            // Clears any route line left on the path renderer from an earlier trip.
            PathRenderer.positionCount = 0;

        }

        private bool PlaceMoverAtCurrentMap()
        {
            //Move the mover marker to the last known position
            UICityMapMapPoint lastPoint = this.PathfindingMan.MapPointsManager.GetPointForMap(GameState.Instance.CurrentMap, GameState.PlayerCharacter.StartPoint);
            // GetPointForMap prefers a point matching both the current map and the player's start
            // point. With no point at all, the mover is hidden and false tells Restart to try the
            // saved road.
            if (lastPoint)
            {
                this.Mover.SetCurrentPoint(lastPoint);
                return true;
            }

            this.HideLocation();
            return false;
        }

        protected override bool Hide(bool forced)
        {
            // Non-forced hides are refused while travelling or while travel is required. Forced
            // hides skip both checks and stop the background blackout.
            if (!forced && this.Mover.IsMoving)
            {
                return false;
            }

            if (!forced && MustTravelBeforeClosingMap)
            {
                return false;
            }

            IsCityMapShowing = false;

            UIWindowManager.Instance.StopBlackoutBackground();

            return base.Hide(forced);
        }

        public void ShowDestination(MapGameData map)
        {
            // Does nothing when the map has no point on this city map.
            UICityMapMapPoint mapPoint = this.PathfindingMan.MapPointsManager.GetPointForMap(map);
            
            if (mapPoint)
            {
                this.ShowDestination(mapPoint);
            }
        }

        public void ShowDestination(ICityMapLocation mapPoint)
        {
            DestinationMarker.SetActive(true);
            // Only x and y come from the location; the marker keeps its own z.
            DestinationMarker.transform.localPosition = new Vector3(
                mapPoint.GetLocalPosition().x,
                mapPoint.GetLocalPosition().y,
                DestinationMarker.transform.localPosition.z);
        }



        public void HideDestination()
        {
            DestinationMarker.SetActive(false);
        }

        public void HideLocation()
        {
            this.Mover.Hide();
        }

        public void TravelTo(UICityMapMapPoint mapPoint)
        {
            //Travel to exact position on the map
            TravelTo(mapPoint, mapPoint.AttachedMap.Data);
        }

        public void TravelTo(MapGameData mapData)
        {
            //Travel to any position on the map.
            TravelTo(null, mapData);
        }

        private void TravelTo(UICityMapMapPoint mapPoint, MapGameData mapData)
        {
            // Travel requests are ignored while a trip is running or while the world map forbids
            // travel.
            if (Mover.IsMoving)
            {
                return;
            }

            if (!WorldMapGlobal.Instance.AllowTravel)
            {
                return;
            }

            var currentMap = this.Mover.CurrentLocation as UICityMapMapPoint;

            // sameMapPoint is true when no point was given or the point differs from the mover's
            // current one. sameMap is true when no map was given, the mover is not on a map point,
            // or it sits on a different map. Travel goes ahead when either holds, so clicking the
            // point the mover already stands on does nothing.
            bool sameMapPoint = (mapPoint == null || mapPoint != currentMap);
            bool sameMap = DataObject.IsNullOrEmpty(mapData) || currentMap == null || currentMap.AttachedMap.ID != mapData.ID;

            if (sameMapPoint || sameMap)
            {
                if (mapPoint != null)
                {
                    m_currentRoute = this.PathfindingMan.FindPath(this.Mover.CurrentLocation, mapPoint);
                    // A route to an exact point also replaces mapData with that point's map, which
                    // names the destination in the dialogs.
                    mapData = mapPoint.AttachedMap.Data;
                }
                else
                {
                    m_currentRoute = this.PathfindingMan.FindPath(this.Mover.CurrentLocation, mapData);
                }

                // A route whose start equals its end needs no travel.
                if (m_currentRoute.Start == m_currentRoute.End)
                {
                    return;
                }

                if (m_currentRoute.Complete)
                {
                    // Both ends are compared against the world map's minimap data, the version
                    // GetPointForMap redirects world-space requests to. These flags pick the
                    // dialog string and whose name titles it.
                    bool endsInSpace = m_currentRoute.End is UICityMapMapPoint && ((UICityMapMapPoint)m_currentRoute.End).AttachedMap.Data == WorldMap.Instance.GetWorldMapGameData(false).Data;
                    bool startsInSpace = m_currentRoute.Start is UICityMapMapPoint && ((UICityMapMapPoint)m_currentRoute.Start).AttachedMap.Data == WorldMap.Instance.GetWorldMapGameData(false).Data;

                    // A complete route of zero length starts at once, without a confirmation
                    // dialog.
                    if (m_currentRoute.Length == 0)
                    {
                        //the route is zero length.
                        this.Mover.SetRoute(WorldTime.Instance.CurrentTime, m_currentRoute);
                    }
                    else 
                    {
                        // The dialog is titled with the player ship's name when the trip ends in
                        // space, and with the destination map's name otherwise.
                        string channelName = endsInSpace ? ShipManager.Instance.GetPlayerShipName() : mapData.GetDisplayName();

                        // The string is picked by whether the trip ends in space, starts in space,
                        // or neither. It is given the travel time at DefaultTravelSpeed in
                        // minutes, the current map's name and the title name.
                        var message = GuiStringTable.Format(
                            endsInSpace ? 
                            3178 : startsInSpace ? 
                            3179 : 263,
                            m_currentRoute.GetTravelTime(this.DefaultTravelSpeed).ToStringObfuscate(TimeUnit.Minutes),
                            GameState.Instance.CurrentMap.GetDisplayName(),
                            channelName);

                        var msg = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.AcceptCancel, channelName, message);
                        // The route starts only if the player accepts, in OnCloseTravelDialog.
                        msg.OnDialogEnd += OnCloseTravelDialog;
                    }
                }
                else
                {
                    // An incomplete route means the destination cannot be reached from here. The
                    // player gets an Ok box naming the destination and the current map, and no
                    // travel starts.
                    UIWindowManager.ShowMessageBox(
                        UIMessageBox.ButtonStyle.Ok,
                        mapData.GetDisplayName(),
                        GuiStringTable.Format(271, mapData.GetDisplayName(), GameState.Instance.CurrentMap.GetDisplayName())
                    );
                }


            }
        }

        private void OnCloseTravelDialog(UIMessageBox.Result result, UIMessageBox owner)
        {
            // Accepting clears the travel requirement and starts the stored route at the current
            // world time. Any other result leaves the mover and the flag unchanged.
            if (result == UIMessageBox.Result.Affirmative)
            {
                
                this.MustTravelBeforeClosingMap = false;

                this.Mover.SetRoute(WorldTime.Instance.CurrentTime, m_currentRoute);
            }
        }

        #region IMonoBehaviour Implementation

        /// <summary>
        /// The explicit IMonoBehaviour members forward straight to the Unity base properties.
        /// </summary>
        bool IMonoBehaviour.enabled
        {
            get
            {
                return base.enabled;
            }

            set
            {
                base.enabled = value;
            }
        }

        string IMonoBehaviour.name
        {
            get
            {
                return base.name;
            }

            set
            {
                base.name = value;
            }
        }

        GameObject IMonoBehaviour.gameObject
        {
            get
            {
                return base.gameObject;
            }
        }

        Transform IMonoBehaviour.transform
        {
            get
            {
                return base.transform;
            }
        }
        #endregion
    }
}
