/*
 * Drives the player's marker on the world map: each frame it reads move input, turns clicks into a
 * destination, moves toward it, detects arrival and hands off to the target. A destination can be
 * a plain point, an NPC or a usable icon's nearest interaction point. Movement uses a
 * NavMeshAgent, or direct stepping when UseNavMesh is off. The land and water visual roots are
 * swapped by transit mode, and the agent's area mask and speed follow that mode. Distance traveled
 * is turned into game time, and a static instance lets other code reach the player.
 */
using UnityEngine;
using UnityEngine.AI;
using Onyx;
using Game.GameData;
using Game.UI;

namespace Game
{
    /// <summary>
    /// Implements IDisplayName by returning the active ship's name while sailing and the player
    /// character's object name otherwise.
    /// </summary>
    public class WorldMapPlayer : WorldMapActor, IDisplayName
    {
        /// <summary>
        /// Fired by the Instance getter and FindInstance when their search finds a player;
        /// OnyxAwake and OnyxEnable set s_instance directly and do not fire it.
        /// </summary>
        public static readonly OnyxEvent<WorldMapPlayer> OnInstanceFound = new OnyxEvent<WorldMapPlayer>();

        /// <summary>
        /// Player instance. This is set on Awake, and unset on destroy (if it's the instance)
        /// </summary>
        protected static WorldMapPlayer s_instance;

        /// <summary>
        /// Fetched in OnyxAwake; when the component is absent, Guid returns Guid.Empty.
        /// </summary>
        private InstanceID m_instanceID;

        /// <summary>
        /// The setter acts only on a real change: it refreshes the ship's offscreen pointer from
        /// the old and new modes before storing the new one, then fires OnTransitModeChanged.
        /// Assigning the current value changes nothing and fires no event.
        /// </summary>
        public WorldMapTransitMode CurrentTransitMode
        {
            get
            {
                return m_currentTransitMode;
            }
            set
            {
                if (m_currentTransitMode != value)
                {
                    RefreshOffscreenPointer(m_currentTransitMode, value);
                    m_currentTransitMode = value;
                    OnTransitModeChanged.Trigger(CurrentTransitMode);
                }
            }
        }

        /// <summary>
        /// Triggered from the CurrentTransitMode setter with the new mode, after
        /// m_currentTransitMode has been updated.
        /// </summary>
        public readonly OnyxEvent<WorldMapTransitMode> OnTransitModeChanged = new OnyxEvent<WorldMapTransitMode>();

        /// <summary>
        /// Set true by both SetDestination overloads and false by ClearDestination; OnyxUpdate runs
        /// arrival checks and direct stepping only while it is true.
        /// </summary>
        public bool HasDestination { get; private set; }

        // this should _really_ be unnecessary
        private bool m_firstUpdate = true;

        /// <summary>
        /// Lazy lookup, done only while s_instance is null and no search has been made yet. It
        /// first searches the loaded scenes, then the local scene's root container, including
        /// inactive children. Once s_lookedForInstance is true, a null instance is returned without
        /// searching again; FindInstance forces a new search.
        /// </summary>
        public static WorldMapPlayer Instance
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                if (s_instance == null && s_lookedForInstance == false)
                {
                    s_instance = ResourceManager.FindObjectOfType<WorldMapPlayer>();
                    if (!s_instance)
                    {
                        RootObjectContainer container = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene);
                        if (container)
                        {
                            s_instance = container.GetComponentInChildren<WorldMapPlayer>(true);
                        }
                    }
                    if (s_instance)
                    {
                        OnInstanceFound.Trigger(s_instance);
                    }
                }

                // Set even when s_instance was already assigned, so any later null result skips
                // the search.
                s_lookedForInstance = true;

                return s_instance;
            }
        }
        /// <summary>
        /// Nothing in this class resets it to false.
        /// </summary>
        private static bool s_lookedForInstance = false;

        /// <summary>
        /// Runs the same two-step search as the Instance getter without checking or setting
        /// s_lookedForInstance. It overwrites s_instance even with null when nothing is found.
        /// </summary>
        public static void FindInstance()
        {
            s_instance = ResourceManager.FindObjectOfType<WorldMapPlayer>();
            if (!s_instance)
            {
                RootObjectContainer container = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene);
                if (container)
                {
                    s_instance = container.GetComponentInChildren<WorldMapPlayer>(true);
                }
            }
            if (s_instance)
            {
                OnInstanceFound.Trigger(s_instance);
            }
        }

        /// <summary>
        /// Returns Guid.Empty when no InstanceID component was found on Awake.
        /// </summary>
        public System.Guid Guid
        {
            get
            {
                if (m_instanceID != null)
                {
                    return m_instanceID.Guid;
                }
                else
                {
                    return System.Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Claims the static instance and allocates m_tempPath, which NavigateTo(WorldMapUsable)
        /// reuses when costing interaction points.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            s_instance = this;
            m_tempPath = new NavMeshPath();
            m_instanceID = this.GetComponent<InstanceID>();
        }

        /// <summary>
        /// s_instance is cleared only if it still points here, so destroying an extra player does
        /// not drop the live one.
        /// </summary>
        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        /// <summary>
        /// Registers the player's offscreen pointer, anchored to the player character, which must
        /// exist here because its gameObject is read. The ship pointer is added only while walking,
        /// when the ship is parked elsewhere. It subscribes to ship changes and re-arms
        /// m_firstUpdate so the next update applies the active ship.
        /// </summary>
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // We don't always have exactly one WorldMapPlayer in the scene, but we often have 0, so be sure to reset it properly when we're going to be creating one.
            s_instance = this;

            UIOffscreenObjectManager.AddPointer(UIOffscreenObjectManager.Style.WorldMapPlayer, this.gameObject, GameState.PlayerCharacter.gameObject);
            if(CurrentTransitMode == WorldMapTransitMode.Walking)
            {
                UIOffscreenObjectManager.AddPointer(UIOffscreenObjectManager.Style.WorldMapShip, WaterVisualChild);
            }

            ShipManager.OnActiveShipChanged.Subscribe(OnActiveShipChanged);

            m_firstUpdate = true;
        }

        /// <summary>
        /// The dummy object shares the player's parent and serves as the offscreen pointer target
        /// for plain-location destinations. Respawn then places the player, and the camera snaps to
        /// it with zero focus time.
        /// </summary>
        protected override void OnyxStart()
        {
            base.OnyxStart();
            m_destinationDummyObject = new GameObject("WorldMapDestinationDummy");
            m_destinationDummyObject.transform.SetParent(transform.parent, false);

            // there doesn't seem to be an easy/good way to order Awake()s between scenes, so... We'll just make this a double Awake for now.
            Respawn();

            CameraControl.Instance.FocusOnObject(this.gameObject, 0);
            CameraControl.Instance.UpdateCamera();
        }

        /// <summary>
        /// Undoes OnyxEnable: it removes pointers and unsubscribes from ship and color events. If
        /// the player was traveling, it plays the early-end sound. It then stores the player state
        /// in the world map global and drops the destination pointer.
        /// </summary>
        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            UIOffscreenObjectManager.RemovePointer(gameObject);
			
			Onyx.OnyxEventUtility.UnsubscribeSafe<System.Action<ShipGameData>>(ShipManager.OnActiveShipChanged, OnActiveShipChanged);

            if (m_subscribedShipConfig != null)
            {
                m_subscribedShipConfig.OnColorChanged.Unsubscribe(OnShipColorChanged);
                m_subscribedShipConfig = null;
            }

            if (HasDestination)
            {
                UIAudioManager.Instance.PlayWorldMapPathingEndEarly(CurrentTransitMode);
                m_isPlayingAudio = false;
            }

            if (WorldMapGlobal.Instance)
            {
                WorldMapGlobal.Instance.UpdateStoredPlayerState();
            }

            if (m_isPointingToDestination)
            {
                UIOffscreenObjectManager.RemovePointer(m_isPointingToDestination);
                m_isPointingToDestination = null;
            }
        }

        /// <summary>
        /// Order per frame: apply ship once, refresh agent mask and speed, read input and possibly
        /// retarget, handle cancel, test arrival and step directly if needed, update rotation, time
        /// and area stage, then Arrive last so the frame's other work sees the old target.
        /// </summary>
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            // The ship is applied on the first update after each enable rather than inside
            // OnyxEnable; the flag is re-armed every time OnyxEnable runs.
            if(m_firstUpdate)
            {
                OnActiveShipChanged(ShipManager.Instance.ActiveShipType);
                m_firstUpdate = false;
            }

			if (GameState.PlayerCharacter != null) {
				GameState.PlayerCharacter.UpdateCursor();
			}

            // Both are refreshed every frame, so a transit-mode change or a toggle of
            // BlockPlayerInput takes effect on the next update.
            SetAgentAreaMask();
            SetAgentSpeed();

            bool moveControlActive = false;

            // if we still want to move toward destination
            bool doCursorManagement = false;

            bool startMove = false;
            // With AllowTravel off, no input is read, and moveControlActive, doCursorManagement
            // and startMove all stay false.
            if (WorldMapGlobal.Instance.AllowTravel)
            {
                // While the camera follows, holding any move control counts as active, pressing
                // one starts the pathing sound once, and releasing one sets startMove.
                if (SmartCamera.Instance.IsFollowActive)
                {
                    moveControlActive = GameInput.GetControl(MappedControl.MOVE) ||
                                        GameInput.GetControl(MappedControl.FOLLOW_CURSOR_MOVE) ||
                                        GameInput.GetControl(MappedControl.ROTATE_FORMATION);

                    if (GameInput.GetControlDown(MappedControl.MOVE, true) ||
                        GameInput.GetControlDown(MappedControl.FOLLOW_CURSOR_MOVE, true) ||
                        GameInput.GetControlDown(MappedControl.ROTATE_FORMATION, true))
                    {
                        if (!m_isPlayingAudio)
                        {
                            UIAudioManager.Instance.PlayWorldMapPathingBegin(CurrentTransitMode);
                            m_isPlayingAudio = true;
                        }
                    }

                    // This hacky nonsense is a/the way to disable OnExploration_Enter() when talking to NPCs with a destination
                    moveControlActive &= GameInput.IsKeyUpAvailable(KeyCode.Mouse0);

                    // startMove is true only on the frame a move control is released; it later
                    // decides whether the destination nugget is shown.
                    startMove = GameInput.GetControlUp(MappedControl.MOVE, true) || 
                                GameInput.GetControlUp(MappedControl.FOLLOW_CURSOR_MOVE, true) ||
                                GameInput.GetControlUp(MappedControl.ROTATE_FORMATION, true);
                }
                else
                {
                    // Without camera follow, only a release counts as active. doCursorManagement
                    // is set in advance, which skips the direction-cursor code below. startMove is
                    // true on every frame in this branch.
                    moveControlActive = GameInput.GetControlUp(MappedControl.MOVE, true) ||
                                        GameInput.GetControlUp(MappedControl.FOLLOW_CURSOR_MOVE, true) ||
                                        GameInput.GetControlUp(MappedControl.ROTATE_FORMATION, true);

                    // We're in an NPC follow scenario, just grab the mouse up positions and move towards it.
                    doCursorManagement = true;

                    startMove = true;
                }

                // Modify the cursor while moving
                if (moveControlActive)
                {
                    // A target is accepted only when a complete agent path to the cursor exists
                    // and the fog of war is revealed at the cursor's world position.
                    if (CanReachMousePosition() && WorldMapFogOfWar.Instance.IsFogRevealed(GameInput.WorldMousePosition))
                    {
                        // NavigateTo clears the previous destination first, so holding a move
                        // control re-targets to the cursor on every frame.
                        bool success = NavigateTo(GameInput.WorldMousePosition);
                        if (success)
                        {
                            if (doCursorManagement && !m_isPlayingAudio)
                            {
                                UIAudioManager.Instance.PlayWorldMapPathingBegin(CurrentTransitMode);
                                m_isPlayingAudio = true;
                            }
                            

                            if (!doCursorManagement)
                            {
                                // modify the cursor in the manner
                                // based on world direction
                                Camera camera = OnyxMainCamera.MainCamera;
                                // Angle, in radians within -π..π, of the screen-space vector from
                                // the player to the cursor, with 0 pointing right and π/2 pointing
                                // up the screen.
                                float angle = Mathf.Atan2(camera.WorldToScreenPoint(GameInput.WorldMousePosition).y - camera.WorldToScreenPoint(transform.position).y,
                                                          camera.WorldToScreenPoint(GameInput.WorldMousePosition).x - camera.WorldToScreenPoint(transform.position).x);
                                // Splits the circle into sixteen 22.5° sectors centered on
                                // multiples of π/8. For the cursor straight right, angle 0 gives
                                // ceil(-0.5) = 0. For straight up, π/2 gives ceil(3.5) = 4. offSet
                                // ranges over -8..8.
                                int offSet = Mathf.CeilToInt((angle - Mathf.PI / 16) / (Mathf.PI / 8));
                                // (-offSet + 20) % 16 is always 0..15 because -offSet + 20 lies in
                                // 12..28. Straight right gives Direction_Right + 4, straight up
                                // gives Direction_Right + 0, and both ±π give Direction_Right +
                                // 12.
                                GameCursor.DesiredCursor = GameCursor.CursorType.Direction_Right + ((-offSet + 16 + 4) % 16);
                                // Marking cursor management done also makes the nugget hide below
                                // while a control is held without a release.
                                doCursorManagement = true;
                            }
                        }
                    }
                }
            }

            // Right click to cancel travel.
            if (GameInput.GetControlUp(MappedControl.CANCEL_ACTION, true))
            {
                // Cancel is checked even when travel is not allowed, and it always hides the
                // destination nugget.
                ClearDestination();
                UIWorldMapPlayerDestinationNugget.Show(false);
            }

            // Arrival is only recorded here; Arrive runs near the end of the update.
            bool hasReachedTarget = false;
            if (HasDestination)
            {
                // No matter what we're moving towards, we want to know if we're close enough.
                float distanceSq = float.MaxValue;

                // Targets are tested in priority order: a usable icon, then an NPC, then a plain
                // location.
                if (m_targetIcon != null)
                {
                    if (m_targetInteractionPoint != null)
                    {
                        NavMeshHit hit; // not used

                        // First condition in case we teleport such that we're past an interaction point? Maybe?
                        if ( UseNavMesh == false || NavMesh.Raycast(transform.position, m_targetInteractionPoint.transform.position, out hit, m_agent.areaMask) == false )
                        {
                            // Uses XZ distance only. It is checked only when stepping directly or
                            // when NavMesh.Raycast on the agent's area mask hits no edge between
                            // player and point, so being within radius through a mesh border does
                            // not count.
                            float dx = m_targetInteractionPoint.transform.position.x - transform.position.x;
                            float dz = m_targetInteractionPoint.transform.position.z - transform.position.z;
                            distanceSq = dx * dx + dz * dz;
                            // m_ipArrivalRadius is 0.5, so arrival means an XZ distance squared of
                            // at most 0.25.
                            if (distanceSq <= m_ipArrivalRadius * m_ipArrivalRadius)
                            {
                                hasReachedTarget = true;
                            }
                        }
                    }
                    else
                    {
                        // With no interaction point chosen, full 3D distance to the icon is
                        // compared against the icon's use radius for the current transit mode.
                        distanceSq = (m_targetIcon.transform.position - transform.position).sqrMagnitude;
                        float radius = m_targetIcon.GetUseRadius(CurrentTransitMode);
                        if (distanceSq <= radius * radius)
                        {
                            hasReachedTarget = true;
                        }
                    }
                }
                else if (m_target != null)
                {
                    // NPCs default to a 0.5 trigger distance; an NPC with a ship captain uses the
                    // captain data's TriggerDistance instead.
                    float triggerDistance = 0.5f;
                    if (!m_target.ShipCaptain.IsNullOrEmpty())
                    {
                        triggerDistance = m_target.ShipCaptain.Data.TriggerDistance;
                    }

                    // If the NPC is out of range and has drifted in XZ from the stored
                    // m_targetLocation, SetDestination(m_target) runs again, refreshing
                    // m_targetLocation and the agent's destination.
                    distanceSq = (m_target.transform.position - transform.position).sqrMagnitude;
                    if (distanceSq <= (triggerDistance * triggerDistance))
                    {
                        hasReachedTarget = true;
                    }
                    else if (Math.Distance2DSquared(m_target.transform.position, m_targetLocation) > float.Epsilon)
                    {
                        // the NPC moved
                        SetDestination(m_target);
                    }
                }
                else
                {
                    // Plain locations use 3D distance against the same 0.5 radius as interaction
                    // points.
                    distanceSq = (m_targetLocation - transform.position).sqrMagnitude;
                    if (distanceSq <= m_ipArrivalRadius * m_ipArrivalRadius)
                    {
                        hasReachedTarget = true;
                    }
                }

                // Direct stepping without the nav mesh. An NPC target's live position replaces
                // m_targetLocation each frame, and the player moves in XZ at m_agent.speed.
                if (!UseNavMesh)
                {
                    // HACK?
                    if (m_target != null)
                    {
                        m_targetLocation = m_target.transform.position;
                    }

                    // Mathf.Sign gives 1 for zero, so each axis of normalBefore is either 1 or -1.
                    Vector3 directionBefore = new Vector3(m_targetLocation.x - transform.position.x, 0, m_targetLocation.z - transform.position.z);
                    Vector3 normalBefore = new Vector3(Mathf.Sign(directionBefore.x), 0, Mathf.Sign(directionBefore.z));

                    // move towards our destination
                    transform.position += directionBefore.normalized * m_agent.speed * Time.deltaTime;

                    // If either axis sign flips, the step overshot the target. For example, a
                    // target at x = 10, a player at x = 9.8 and a step of 0.5 reach x = 10.3,
                    // where the sign goes from +1 to -1, so the player is snapped onto the target.
                    Vector3 directionAfter = new Vector3(Mathf.Sign(m_targetLocation.x - transform.position.x), 0, Mathf.Sign(m_targetLocation.z - transform.position.z));
                    if (directionAfter != normalBefore)
                    {
                        // if we crossed the target position this frame, set our location to exactly the desired location
                        transform.position = m_targetLocation;
                    }
                }

                // On a release frame the nugget is shown at the target. While a control is held
                // and the direction cursor is in use, it is hidden.
                if (startMove)
                {
                    UIWorldMapPlayerDestinationNugget.Show(true, m_targetLocation, startMove);
                }
                else if (doCursorManagement)
                {
                    UIWorldMapPlayerDestinationNugget.Show(false);
                }

            }
            else
            {
                // No destination, so no nugget.
                UIWorldMapPlayerDestinationNugget.Show(false);
            }

            // keep the character rotation 2D
            transform.localRotation = Quaternion.AngleAxis(transform.localRotation.eulerAngles.y, Vector3.up);

            //NOTE: Using isStopped rather than hasPath to check when we're moving rather than can move. We should move first? 
            // We'll include us reaching that used to occur when hasPath went to false while we stopped, which works well, actually.
            if (!m_agent.isStopped)
            {
                // Game time advances only while the agent is not stopped, which covers travel and
                // the frame a stop is issued.
                UpdateTimeByMovement(true);
            }
            else
            {
                // While stopped, the shared NPC elapsed-time values are reset to an empty travel
                // interval.
                WorldMapNPC.ElapsedTime = GameTimeInterval.Empty;
                WorldMapNPC.ElapsedTimeType = WorldTimeJumpType.Travel;
            }

            // The area map stage grows as needed to include the player's current position, every
            // frame.
            WorldMapGameData wmd = WorldMapController.Instance.WorldMapData.Data;
            WorldMapGlobal.Instance.IncreaseAreaMapStageToInclude(wmd, transform.position);

            // Debug mode only. It picks the first of the first three stage bounds that contains
            // the player's XZ position, defaulting to 0. It calls the decrease method once per
            // frame while the stored stage is higher, and raises it straight to the new stage when
            // lower.
            if (m_debugAntiStaging)
            {
                int newStage = 0;
                for (int iStage = 0; iStage < 3; iStage++)
                {
                    Rect stage = WorldMapController.Instance.WorldMapData.Data.AreaMapStages[iStage].Bounds;
                    if (stage.Contains(new Vector2(transform.position.x, transform.position.z)))
                    {
                        newStage = iStage;
                        break;
                    }
                }

                if (newStage < WorldMapGlobal.Instance.GetAreaMapStage(wmd))
                {
                    WorldMapGlobal.Instance.DEBUG_DescreaseAreaMapStage(wmd);
                }
                else if (newStage > WorldMapGlobal.Instance.GetAreaMapStage(wmd))
                {
                    WorldMapGlobal.Instance.IncreaseAreaMapStage(wmd, newStage);
                }
            }

            // The nugget is hidden before Arrive, which clears the destination and may start an
            // encounter or a use.
            if (hasReachedTarget)
            {
                UIWorldMapPlayerDestinationNugget.Show(false);
                Arrive();
            }

            // Cheat shortcut: Shift+T teleports to the cursor's pick position without advancing
            // time, and only with cheats enabled.
            if (GameState.Instance && GameState.Instance.CheatsEnabled && GameInput.GetKeyDown(KeyCode.T) && GameInput.GetShiftkey())
            {
                TeleportTo(GameCursor.WorldPickPosition, false);
            }
        }

        /// <summary>
        /// Moves the color subscription from the old ship configuration to the active ship's.
        /// GetPlayerShip may return null, in which case SetShip receives null and no colors are
        /// applied. On a non-null configuration the four colors are pushed at once, so the visuals
        /// match before any change event fires.
        /// </summary>
        private void OnActiveShipChanged(ShipGameData activeShipType)
        {
            if (m_subscribedShipConfig != null)
            {
                m_subscribedShipConfig.OnColorChanged.Unsubscribe(OnShipColorChanged);
            }

            m_subscribedShipConfig = ShipManager.Instance.GetPlayerShip(activeShipType);
            SetShip(m_subscribedShipConfig);

            if (m_subscribedShipConfig != null)
            {
                m_subscribedShipConfig.OnColorChanged.Subscribe(OnShipColorChanged);
                OnShipColorChanged(ShipColorType.Hull, m_subscribedShipConfig.HullColor);
                OnShipColorChanged(ShipColorType.SailsMajor, m_subscribedShipConfig.SailMajorColor);
                OnShipColorChanged(ShipColorType.SailsMinor, m_subscribedShipConfig.SailMinorColor);
                OnShipColorChanged(ShipColorType.ShipName, m_subscribedShipConfig.ShipNameColor);
            }
        }

        /// <summary>
        /// Toggles the debug stage tracking that OnyxUpdate checks each frame.
        /// </summary>
        public void DebugAntiStaging()
        {
            m_debugAntiStaging = !m_debugAntiStaging;
        }

        /// <summary>
        /// Update the time passage relative to our position in the world, representing the world moving, causing timers to expire.
        /// Then, check for encounters.
        /// </summary>
        private void UpdateTimeByMovement(bool advanceEncounters)
        {
            // update time and check for encounters
            // realtim movement speed is kinda slow to watch
            float traveledDistance = (transform.position - m_lastPosition).magnitude;

            // Converts distance into game seconds at the player's per-hour speed, 3600 × distance
            // / speed. For example, 0.01 units at speed 5 adds 7.2 s.
            m_timeAdvanceBuffer += (float)(3600f * traveledDistance / GetPlayerSpeed());
            // Only whole seconds are advanced: 7.2 s gives a 7 s jump, and the 0.2 s remainder
            // stays in the buffer for later frames.
            GameTimeInterval deltaTime = GameTimeInterval.FromSeconds(Mathf.FloorToInt(m_timeAdvanceBuffer));
            m_timeAdvanceBuffer -= (float)(deltaTime.TotalSeconds);
            // Travel jumps pass advanceEncounters through; teleports use the Teleport jump type.
            WorldTime.Instance.AdvanceTime(deltaTime, advanceEncounters ? WorldTimeJumpType.Travel : WorldTimeJumpType.Teleport, advanceEncounters == false);

            // Updating the reference point means the next call measures only the movement made
            // after this one.
            m_lastPosition = transform.position;

            // Everything below runs only on calls where the player actually moved.
            if (traveledDistance > 0)
            {
                // While not fading in or out
                if (FadeManager.Instance.IsFadeActive() == false &&
                    // And we aren't walking, so not in port
                    CurrentTransitMode == WorldMapTransitMode.Sailing)
                {
                    // THEN we're sailing
                    ShipCrewManager.Instance.SetDockedState(ShipDockedState.Sailing);
                }

                // The timer grows only on frames with movement, so analytics reports about once
                // per second of moving time.
                m_movementTrackTime += Time.deltaTime;

                if (m_movementTrackTime > 1.0f)
                {
                    m_movementTrackTime = 0.0f;
                    if (AnalyticsManager.Instance != null)
                    {
                        AnalyticsManager.Instance.WorldMapMovement(transform.position, CurrentTransitMode);
                    }
                }
            }
        }
        #region Spawning / Transit Mode
        /// <summary>
        /// Both visual roots are first detached to their stored world positions and angles; Spawn
        /// then re-attaches the one for the chosen mode. With no start point found, the player is
        /// spawned at the stored position, angle and transit mode.
        /// </summary>
        public void Respawn()
        {
            // disconnect the world map visual roots, and set their last transforms
            DisconnectTransitModeChild(LandVisualChild, WorldMapGlobal.Instance.PlayerLastLocation, WorldMapGlobal.Instance.PlayerLastAngle);
            DisconnectTransitModeChild(WaterVisualChild, WorldMapGlobal.Instance.PlayerShipLastLocation, WorldMapGlobal.Instance.PlayerShipLastAngle);

            WorldMapStartPoint bestStartPoint = FindStartPoint();
            if (bestStartPoint != null)
            {
                Spawn(bestStartPoint);
            }
            else
            {
                Spawn(WorldMapGlobal.Instance.GetPlayerCurrentPosition(), Quaternion.AngleAxis(WorldMapGlobal.Instance.GetPlayerCurrentAngle(), Vector3.up), WorldMapGlobal.Instance.PlayerLastTransitMode);
            }
        }

        /// <summary>
        /// The child is reparented while keeping its world pose, then placed at the stored pose.
        /// Its PointOfInterest is re-enabled so the left-behind visual can be interacted with
        /// again.
        /// </summary>
        private void DisconnectTransitModeChild(GameObject child, Vector3 position, float angle)
        {
            child.transform.SetParent(transform.parent, true);
            child.transform.position = position;
            child.transform.rotation = Quaternion.AngleAxis(angle, Vector3.up);
            PointOfInterest poi = child.GetComponent<PointOfInterest>();
            if(poi)
            {
                poi.enabled = true;
            }
        }

        /// <summary>
        /// Find the best start point to spawn at.
        /// </summary>
        /// <remarks>
        /// The best start point is based on:
        /// * Tag (Element.StartPoint.Point)
        /// * If tag is found, the scene we last traveled to in walking mode (PlayerCharacterGameData.TransitionLastScene)
        /// * If point specific name is specified by StartPoints.Name
        /// * If Tag/LastScene combo isn't valid, LastScene only.
        /// * If LastScene is MapType.Unknown, return null.
        /// </remarks>
        private WorldMapStartPoint FindStartPoint()
        {
            // Returns null when there is no player character, which makes Respawn fall back to the
            // stored position.
            WorldMapStartPoint[] startPoints = ResourceManager.FindObjectsOfType<WorldMapStartPoint>();
            if (GameState.PlayerCharacter == null)
            {
                return null;
            }

            WorldMapTransitMode startTransitMode = GameState.PlayerCharacter.StartTransitMode;
            // A pending StartTransitMode picks, among points of that mode, the one nearest by
            // squared distance to the player's stored position. The request is reset to None even
            // when no point is found, and null is then returned.
            if (startTransitMode != WorldMapTransitMode.None)
            {
                // If we're going to a specific transit mode when spawning, use the start point of that transit mode closest to the current player location.
                // This prevents the occasion where we would start in a completely different area than the player is already is.
                Vector3 playerLocation = WorldMapGlobal.Instance.GetPlayerCurrentPosition();

                WorldMapStartPoint closestPoint = null;
                float closestDistance = float.PositiveInfinity;

                for (int i = 0; i < startPoints.Length; ++i)
                {
                    if (startPoints[i].Mode == startTransitMode)
                    {
                        float distance = (startPoints[i].transform.position - playerLocation).sqrMagnitude;
                        if (distance < closestDistance)
                        {
                            closestPoint = startPoints[i];
                            closestDistance = distance;
                        }
                    }
                }

                if (closestPoint == null)
                {
                    Debug.LogError("Could not find any start points for transit mode '" + startTransitMode, this);
                }

                GameState.PlayerCharacter.StartTransitMode = WorldMapTransitMode.None;

                return closestPoint;
            }
            else
            {
                // Without a transit-mode request, matching is tried in order: by object name when
                // the point is ReferenceByName, then by tag plus linked scene, then by linked
                // scene alone, else null. A failed name match still falls through to the
                // scene-only search.
                StartPointID startPointID = GameState.PlayerCharacter.StartPoint;
                // If we specified a startpoint in a FROM_TRANSITION trigger, spawn by the specific point name.
                if (startPointID.Point == StartPoint.PointLocation.ReferenceByName)
                {
                    for (int i = 0; i < startPoints.Length; i++)
                    {
                        if (startPoints[i].name == GameState.PlayerCharacter.StartPoint.Name)
                        {
                            return startPoints[i];
                        }
                    }
                }
                else if (GameState.PlayerCharacter.TransitionLastScene != MapType.None)
                {
                    for (int i = 0; i < startPoints.Length; i++)
                    {
                        if (startPoints[i].Tag == GameState.PlayerCharacter.StartPoint.Point &&
                            startPoints[i].LinkedScene.MapType == GameState.PlayerCharacter.TransitionLastScene)
                        {
                            return startPoints[i];
                        }
                    }
                }

                // If the stored scene is having problems (for example, could be coming from the scenic world route),
                // then use the player's last known scene (where they clicked, basically)
                if (GameState.PlayerCharacter.TransitionLastScene != MapType.None)
                {
                    for (int i = 0; i < startPoints.Length; i++)
                    {
                        if (startPoints[i].LinkedScene.MapType == GameState.PlayerCharacter.TransitionLastScene)
                        {
                            return startPoints[i];
                        }
                    }
                }

                // if not found, we don't have a spawn point to work with. The caller should try to find a spawn with its last world map position.
                return null;
            }
        }

        /// <summary>
        /// Sailing uses the active ship's overland speed, multiplied by the shallow-water factor
        /// when the shallow water area of the nav mesh lies within 1 unit of the player's XZ
        /// position at height 0. Walking uses the base walk speed. Any other mode, including None,
        /// throws.
        /// </summary>
        private float GetPlayerSpeed()
        {
            switch (CurrentTransitMode)
            {
            case WorldMapTransitMode.Sailing:

                AdjustedValue speed = ShipManager.Instance.GetActivePlayerShip().GetOverlandMapSpeed();

                NavMeshHit hit;
                if (NavMesh.SamplePosition(new Vector3(transform.position.x, 0, transform.position.z), out hit, 1.0f, 1 << WorldMapController.WorldMapWater))
                {
                    speed.Multiply(GlobalGameSettingsGameData.Instance.ShallowWaterSpeedMultiplier);
                }
                return (float)speed;
            case WorldMapTransitMode.Walking:
                return GlobalGameSettingsGameData.Instance.BaseWalkSpeed;
            default:
                throw new System.ArgumentOutOfRangeException("CurrentTransitMode");
            }            
        }

        /// <summary>
        /// Stores the destination start point and performs the arrival at once; the from point is
        /// not read here.
        /// </summary>
        public void ChangeTransitMode(WorldMapInteractionPoint from, WorldMapStartPoint to)
        {
            m_pendingToPoint = to;
            PerformArrival();
        }
        /// <summary>
        /// Removes itself from the window's hidden event. It then does nothing if no arrival is
        /// pending or the party manager closed with Cancel; otherwise it performs the pending
        /// arrival.
        /// </summary>
        private void OnPartyManagerHidden(UIHudWindow window)
        {
            if (window != null)
            {
                window.OnWindowHidden -= OnPartyManagerHidden;
            }

            if (m_pendingToPoint == null)
            {
                return;
            }

            UIPartyManager partyManager = window as UIPartyManager;
            if (partyManager != null && partyManager.Result == UIMessageBox.Result.Cancel)
            {
                return;
            }

            PerformArrival();
        }

        /// <summary>
        /// m_pendingToPoint must be set. It is cleared afterwards, so a later call to
        /// OnPartyManagerHidden returns early.
        /// </summary>
        private void PerformArrival()
        {
            Spawn(m_pendingToPoint);
            UIAudioManager.Instance.PlayWorldMapChangeTransitMode(m_pendingToPoint.Mode);
            ShipCrewManager.Instance.UpdateAudioTravelState();
            m_pendingToPoint = null;
        }

        public void Spawn(WorldMapStartPoint startPoint)
        {
            Spawn(startPoint.transform.position, startPoint.transform.rotation, startPoint.Mode);
        }

        /// <summary>
        /// Clears any destination, then activates both visual roots. The land root's alpha tween
        /// plays forward unless the new mode is Sailing.
        /// </summary>
        public void Spawn(Vector3 position, Quaternion rotation, WorldMapTransitMode mode)
        {
            ClearDestination();

            // enable both visual roots, which well need later
            if(WaterVisualChild)
            {
                WaterVisualChild.SetActive(true);
            }
            if(LandVisualChild)
            {
                LandVisualChild.SetActive(true);
                LandVisualChild.GetComponentInChildren<TweenAlpha>(true).Play(mode != WorldMapTransitMode.Sailing);
            }

            GameObject root = GetTransitModeRoot(mode);
            // The root for the new mode is reparented under the player while keeping its world
            // pose, then zeroed so it sits exactly at the player's origin.
            root.transform.SetParent(transform, true);
            root.transform.localPosition = Vector3.zero;
            root.transform.localRotation = Quaternion.identity;

            // Don't interact with yourself!
            PointOfInterest poi = root.GetComponent<PointOfInterest>();
            if (poi)
            {
                poi.enabled = false;
            }

            // the old POI for the root we replaced
            GameObject oldRoot = GetOppositeTransitModeRoot(mode);
            // The other root is detached where it stands and its PointOfInterest is re-enabled,
            // which leaves the ship, or the walker, behind as something to interact with.
            oldRoot.transform.SetParent(transform.parent, true);
            PointOfInterest oldPOI = oldRoot.GetComponent<PointOfInterest>();
            if (oldPOI)
            {
                oldPOI.enabled = true;
            }

            // The mode is set before the mask and speed refresh because both read
            // CurrentTransitMode; the setter also updates the ship's offscreen pointer.
            CurrentTransitMode = mode;
            SetAgentAreaMask();
            SetAgentSpeed();

            // m_lastPosition is set to the spawn position so the jump is not counted as traveled
            // distance in UpdateTimeByMovement.
            m_lastPosition = transform.position = position;
            transform.rotation = rotation;

            if (SmartCamera.Instance != null && !SmartCamera.Instance.IsFollowActive)
            {
                CameraControl.Instance.FocusOnObject(gameObject, 0.0f);
            }

            if(mode == WorldMapTransitMode.Sailing)
            {
                TutorialManager.STriggerTutorialsOfType(TutorialEventType.WorldMapEmbark);
            }

            WorldMapGameData wmd = WorldMapController.Instance.WorldMapData.Data;
            WorldMapGlobal.Instance.IncreaseAreaMapStageToInclude(wmd, transform.position);
            // The agent is disabled now and re-enabled next frame, which places it on the nav mesh
            // at the new position.
            StartCoroutine(DelayedAgentEnable());
        }

        /// <summary>
        /// The ship pointer exists only while walking: it is removed when boarding and added when
        /// disembarking. Transitions involving other modes leave pointers unchanged.
        /// </summary>
        private void RefreshOffscreenPointer(WorldMapTransitMode oldMode, WorldMapTransitMode newMode)
        {
            if(oldMode == WorldMapTransitMode.Walking && newMode == WorldMapTransitMode.Sailing)
            {
                UIOffscreenObjectManager.RemovePointer(WaterVisualChild);
            }
            else if(oldMode == WorldMapTransitMode.Sailing && newMode == WorldMapTransitMode.Walking)
            {
                UIOffscreenObjectManager.AddPointer(UIOffscreenObjectManager.Style.WorldMapShip, WaterVisualChild);
            }
        }

        /// <summary>
        /// Only Sailing maps to the water root; every other mode, None included, maps to land.
        /// </summary>
        private GameObject GetTransitModeRoot(WorldMapTransitMode mode)
        {
            switch(mode)
            {
            case WorldMapTransitMode.Sailing:
                return WaterVisualChild;
            }
            return LandVisualChild;
        }

        /// <summary>
        /// Mirror of GetTransitModeRoot: Sailing gives land and every other mode gives water.
        /// </summary>
        private GameObject GetOppositeTransitModeRoot(WorldMapTransitMode mode)
        {
            switch(mode)
            {
            case WorldMapTransitMode.Sailing:
                return LandVisualChild;
            }
            return WaterVisualChild;
        }

        /// <summary>
        /// Holds the agent disabled for one frame before enabling it again.
        /// </summary>
        private System.Collections.IEnumerator DelayedAgentEnable()
        {
            m_agent.enabled = false;
            yield return null;
            m_agent.enabled = true;
        }
        #endregion

        private void SetAgentSpeed()
        {
            if (GameState.PlayerCharacter != null)
            {
                // Converts per-hour speed into units per real second. For example, speed 4 with 60
                // game seconds per real second gives 4 × 60 / 3600 ≈ 0.067. BlockPlayerInput
                // forces 0.
                m_agent.speed = GameState.PlayerCharacter.BlockPlayerInput ? 0.0f : GetPlayerSpeed() * GlobalGameSettingsGameData.Instance.GameSecondsPerRealSecond / 3600.0f;
            }
        }

        public void SetAgentAreaMask()
        {
            m_agent.areaMask = GetValidLayersMask(CurrentTransitMode, CanTravelInDeepWater);
        }

        /// <summary>
        /// InitLayers runs first so the layer indices are set. Sailing allows shallow water, plus
        /// the two deep-water layers when allowed; Walking allows land only. Other modes throw.
        /// </summary>
        public static int GetValidLayersMask(WorldMapTransitMode mode, bool canTravelInDeepWater)
        {
            WorldMapController.InitLayers();

            switch (mode)
            {
            case WorldMapTransitMode.Sailing:
                int mask = 1 << WorldMapController.WorldMapWater;
                if (canTravelInDeepWater)
                {
                    mask = mask | (1 << WorldMapController.WorldMapDeepWater) | (1 << WorldMapController.WorldMapDeepWater2);
                }
                return mask;
            case WorldMapTransitMode.Walking:
                return 1 << WorldMapController.WorldMapLand;
            }

            throw new System.ArgumentOutOfRangeException("mode");
        }
        
        public bool CanReachMousePosition()
        {
            return CanReachPosition(GameInput.WorldMousePosition);
        }

        /// <summary>
        /// Test if the player's agent can reach the mouse position.
		/// This is true when there is a valid path to the mouse position.
        /// </summary>
		/// 
		/// This has to work when the player is not on screen at all, ie. the camera is waaaay offscreen.
		/// 
        /// <returns><c>true</c>, if the player can reach the mouse, <c>false</c> otherwise.</returns>
        /// <param name="position">The mouse position to test.</param>
        public bool CanReachPosition(Vector3 position)
        {
            if (m_agent.isOnNavMesh == false)
            {
                // shouldn't be possible
                return false;
            }

            Vector3 onMeshPosition;
            // The path target is the cursor projected onto the agent's mesh; the projection fails
            // when the cursor is off the camera or away from the mesh.
            if (GetMousePositionOnWalkMesh(out onMeshPosition) == false)
            {
                // the mouse is off the camera.
                return false;
            }

            // A shared preallocated path is reused, and only a PathComplete result counts, so
            // partial paths that stop short are rejected.
            NavMeshPath path = NavMeshUtility.PreallocatedNavMeshPath;
            return m_agent.CalculatePath(onMeshPosition, path) && path.status == NavMeshPathStatus.PathComplete;
        }

        /// <summary>
        /// <c>true</c> if the mouse is on the walkable mesh, <c>false</c> otherwise.
        /// </summary>
        private bool IsMouseOnWalkMesh()
        {
            Vector3 unused;
            return GetMousePositionOnWalkMesh(out unused);
        }

        /// <summary>
        /// Gets the mouse position clamped to the walk mesh.
        /// </summary>
        /// <returns><c>true</c> if the mouse is on the walkable mesh.</returns>
        private bool GetMousePositionOnWalkMesh(out Vector3 position)
        {
            // Casts a ray through the cursor onto the horizontal plane at height 0, then samples
            // the nav mesh within 0.2 units using the agent's area mask. It fails when there is no
            // camera, the ray misses the plane, or no mesh lies that close.
            position = Vector3.zero;
            Camera camera = OnyxMainCamera.MainCamera;
            if (!camera)
            {
                return false;
            }
            
            Ray cursorRay = camera.ScreenPointToRay(GameInput.MousePosition);

            // lame
            float rayDistance;
            Plane defaultPlane = new Plane(Vector3.up, Vector3.zero);
            if (defaultPlane.Raycast(cursorRay, out rayDistance))
            {
                // find where the acute ray intersects with the plane
                Vector3 planePoint = cursorRay.origin + cursorRay.direction * rayDistance;

                NavMeshHit hit;
                if(NavMeshUtility.SamplePosition(planePoint, out hit, 0.2f, m_agent.areaMask))
                {
                    position = hit.position;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Move the player toward the given world position.
        /// </summary>
        public bool NavigateTo(Vector3 location)
        {
            // PreNavigate has already cleared the old target, so the dummy is moved and pointed at
            // only after the old pointer is gone.
            if (PreNavigate() == true)
            {
                m_isPointingToDestination = m_destinationDummyObject;
                m_destinationDummyObject.transform.position = location;
                UIOffscreenObjectManager.AddPointer(UIOffscreenObjectManager.Style.WorldMapPlayer, m_isPointingToDestination);
                return SetDestination(location);
            }

            return false;
        }

        /// <summary>
        /// Move this to a new WorldMapNPC instance. Called when an NPC is clicked on.
        /// </summary>
        public bool NavigateTo(WorldMapNPC npc)
        {
            // The NPC's own object becomes the offscreen pointer target, and SetDestination
            // follows it as it moves.
            if (PreNavigate() == true)
            {
                m_isPointingToDestination = npc.gameObject;
                UIOffscreenObjectManager.AddPointer(UIOffscreenObjectManager.Style.WorldMapPlayer, m_isPointingToDestination);
                return SetDestination(npc);
            }

            return false;
        }

        /// <summary>
        /// Refuses when travel is not allowed. Otherwise it notifies the camera and clears the
        /// previous destination, so NavigateTo callers start from a clean target.
        /// </summary>
        private bool PreNavigate()
        {
            // you shall pass by default.
            if (WorldMapGlobal.Instance.AllowTravel == false)
            {
                return false;
            }

            if (SmartCamera.Instance)
            {
                SmartCamera.Instance.OnPartyMoveCommand();
            }

            ClearDestination();
            return true;
        }

        /// <summary>
        /// Move player to the specified world map icon. This will attempt to find the closest point
        /// of interaction based on path distance.
        /// </summary>
        /// <returns><c>true</c>, if a path was found and the player is moving to <c>false</c> otherwise.</returns>
        public bool NavigateTo(WorldMapUsable icon)
        {
            // Does its own checks instead of PreNavigate. A travel already in progress gets its
            // early-end sound before the begin sound restarts.
            if (icon == null)
            {
                throw new System.ArgumentNullException("icon");
            }

            // you shall pass by default.
            if (WorldMapGlobal.Instance.AllowTravel == false)
            {
                return false;
            }

            if (SmartCamera.Instance)
            {
                SmartCamera.Instance.OnPartyMoveCommand();
            }

            if (HasDestination && m_isPlayingAudio)
            {
                UIAudioManager.Instance.PlayWorldMapPathingEndEarly(CurrentTransitMode);
                m_isPlayingAudio = false;
            }

            if (!m_isPlayingAudio)
            {
                UIAudioManager.Instance.PlayWorldMapPathingBegin(CurrentTransitMode);
                m_isPlayingAudio = true;
            }

            // Cleared before m_targetIcon is set, because ClearDestination resets m_targetIcon and
            // m_targetInteractionPoint.
            ClearDestination();
            WorldMapInteractionPoint[] points = icon.GetInteractionPoints(CurrentTransitMode);
            float closestDistance = float.MaxValue;
            int closestPoint = -1;
            // Picks the interaction point with the shortest nav-mesh path length, or straight-line
            // distance without the nav mesh. A point whose path calculation fails keeps
            // float.MaxValue, so with the strict < test it never wins.
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i] != null)
                {
                    float distance = float.MaxValue;
                    if (UseNavMesh)
                    {
                        if (m_agent.CalculatePath(points[i].transform.position, m_tempPath))
                        {
                            distance = GetPathLength(m_tempPath);
                        }
                    }
                    else
                    {
                        distance = (points[i].transform.position - transform.position).magnitude;
                    }
                    
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestPoint = i;
                    }                    
                }
            }
            m_targetIcon = icon;

            if (SmartCamera.Instance)
            {
                SmartCamera.Instance.OnPartyMoveCommand();
            }

            // With no usable interaction point, the player heads for the icon's own position, and
            // arrival then uses the icon's use radius.
            if (closestPoint >= 0)
            {
                m_targetInteractionPoint = points[closestPoint];
                m_isPointingToDestination = m_targetInteractionPoint.gameObject;
                UIOffscreenObjectManager.AddPointer(UIOffscreenObjectManager.Style.WorldMapPlayer, m_isPointingToDestination, m_targetIcon.gameObject);
                UIWorldMapPlayerDestinationNugget.Show(true, m_targetInteractionPoint.transform.position, true);
                return SetDestination(m_targetInteractionPoint.transform.position);
            }
            else
            {
                m_targetInteractionPoint = null;
                m_isPointingToDestination = m_targetIcon.gameObject;
                UIOffscreenObjectManager.AddPointer(UIOffscreenObjectManager.Style.WorldMapPlayer, m_isPointingToDestination);
                UIWorldMapPlayerDestinationNugget.Show(true, m_targetIcon.transform.position, true);
                return SetDestination(m_targetIcon.transform.position);
            }
        }

        /// <summary>
        /// Causes the player to move toward the given world position.
        /// </summary>
        private bool SetDestination(Vector3 location)
        {
            if (WorldMapGlobal.Instance.AllowTravel == false)
            {
                return false;
            }

            m_target = null;
            m_targetLocation = location;
            HasDestination = true;

            if (UseNavMesh)
            {
                m_agent.autoRepath = false;
                m_agent.SetDestination(location);
                m_agent.isStopped = false;
            }

            if (SmartCamera.Instance)
            {
                SmartCamera.Instance.OnPartyMoveCommand();
            }

            return true;
        }

        /// <summary>
        /// Move towards a specific NPC.
        /// </summary>
        private bool SetDestination(WorldMapNPC npc)
        {
            if (WorldMapGlobal.Instance.AllowTravel == false)
            {
                return false;
            }

            m_target = npc;
            m_targetLocation = npc.transform.position;
            HasDestination = true;

            if (UseNavMesh)
            {
                // The NPC moves with time; this agent moves with the world; so this agent has to be able to repath.
                m_agent.autoRepath = true;
                m_agent.SetDestination(m_targetLocation);
                m_agent.isStopped = false;
            }

            if (SmartCamera.Instance)
            {
                SmartCamera.Instance.OnPartyMoveCommand();
            }

            return true;
        }

        /// <summary>
        /// Stops the agent and plays the end sound. An icon target is told which interaction point
        /// was reached, which may be null; otherwise an NPC target starts its encounter. The
        /// destination is then cleared.
        /// </summary>
        private void Arrive()
        {
            // Arrived.
            m_agent.isStopped = true;

            UIAudioManager.Instance.PlayWorldMapPathingEnd(CurrentTransitMode);
            m_isPlayingAudio = false;

            if (m_targetIcon)
            {
                m_targetIcon.Arrive(m_targetInteractionPoint);
            }
            else if (m_target)
            {
                m_target.Encounter();
            }
            ClearDestination();
        }

        /// <summary>
        /// Clear the player's path and reset all properties of the current target.
        /// </summary>
        public void ClearDestination()
        {
            // O(N)...
            if (m_isPointingToDestination)
            {
                UIOffscreenObjectManager.RemovePointer(m_isPointingToDestination);
                m_isPointingToDestination = null;
            }
            m_targetIcon = null;
            m_targetInteractionPoint = null;
            HasDestination = false;

            if (UseNavMesh && m_agent.isOnNavMesh)
            {
                m_agent.isStopped = true;
            }
        }

        /// <summary>
        /// The agent is disabled while the transform moves so it does not hold the old position,
        /// then re-enabled on the new spot. With advanceTime, the jump length becomes game time of
        /// the Teleport type without encounter checks; otherwise the new position becomes the time
        /// reference.
        /// </summary>
        public void TeleportTo(Vector3 position, bool advanceTime)
        {
            ClearDestination();
            m_agent.enabled = false;

            transform.position = position;

            if (advanceTime == false)
            {
                m_lastPosition = position;
            }
            else
            {
                UpdateTimeByMovement(false);
            }

            m_agent.enabled = true;

            if(CurrentTransitMode == WorldMapTransitMode.Sailing)
            {
                ShipCrewManager.Instance.SetDockedState(ShipDockedState.Sailing);
            }
        }

        /// <summary>
        /// Sums the straight segments between consecutive corners: corners (0,0,0), (3,0,0),
        /// (3,0,4) give 3 + 4 = 7. Paths with zero or one corner give 0. The corner count is capped
        /// by the shared buffer's length.
        /// </summary>
        private float GetPathLength(NavMeshPath path)
        {
            Vector3[] corners = NavMeshUtility.s_corners;
            int numCorners = path.GetCornersNonAlloc(corners);

            float length = 0.0f;
            for (int iCorner = 1; iCorner < numCorners; ++iCorner)
            {
                length += (corners[iCorner] - corners[iCorner - 1]).magnitude;
            }
            return length;
        }

        /// <summary>
        /// Always true, so the sailing mask always includes both deep-water layers.
        /// </summary>
        public bool CanTravelInDeepWater
        {
            get
            {
                return true;
            }
        }

        #region IDisplayName
        /// <summary>
        /// The gender argument is not consulted.
        /// </summary>
        public string GetName(Gender gender)
        {
            if(CurrentTransitMode == WorldMapTransitMode.Sailing)
            {
                return ShipManager.Instance.GetActivePlayerShip().GetName();
            }
            else
            {
                return GameState.PlayerCharacter.gameObject.Name();
            }
        }
        #endregion

        // Variables

        public bool UseNavMesh = true;

        /// <summary>
        /// Arrival radius for interaction points and plain locations; squared when compared.
        /// </summary>
        private const float m_ipArrivalRadius = 0.5f;

        /// <summary>
        /// Scratch path reused when costing interaction points in NavigateTo(WorldMapUsable).
        /// </summary>
        private NavMeshPath m_tempPath;

        //also called Exploration world map icon
        private WorldMapUsable m_targetIcon;

        /// <summary>
        /// Closest interaction point of m_targetIcon, or null when the icon had none reachable.
        /// </summary>
        private WorldMapInteractionPoint m_targetInteractionPoint;

        //Target location is updated by NPC so we don't have to check target condition every frame!
        private Vector3 m_targetLocation;
        /// <summary>
        /// NPC being followed. Only the SetDestination overloads assign it.
        /// </summary>
        private WorldMapNPC m_target;

        /// <summary>
        /// Starts as Sailing, so OnyxEnable adds no ship pointer before the first Spawn changes the
        /// mode.
        /// </summary>
        private WorldMapTransitMode m_currentTransitMode = WorldMapTransitMode.Sailing;

        /// <summary>
        /// Position used by UpdateTimeByMovement to measure distance since its last call.
        /// </summary>
        private Vector3 m_lastPosition;

        /// <summary>
        /// Fractional game seconds carried between frames so slow movement still adds up to whole
        /// seconds.
        /// </summary>
        private float m_timeAdvanceBuffer;

        /// <summary>
        /// Object whose offscreen pointer marks the current destination: the dummy, an NPC, an
        /// interaction point or an icon. It is removed in ClearDestination and OnyxDisable.
        /// </summary>
        private GameObject m_isPointingToDestination;

        /// <summary>
        /// Toggled by DebugAntiStaging; enables per-frame stage tracking in OnyxUpdate.
        /// </summary>
        bool m_debugAntiStaging = false;

        // Used to unhook for events when the ship color or type changes
        private ShipConfiguration m_subscribedShipConfig;

        /// <summary>
        /// Created in OnyxStart and moved to each plain destination as its pointer target.
        /// </summary>
        private GameObject m_destinationDummyObject;

        /// <summary>
        /// True between a pathing begin sound and its end or early-end sound, which prevents a
        /// second begin sound from overlapping.
        /// </summary>
        private bool m_isPlayingAudio;

        /// <summary>
        /// Seconds of moving time since the last analytics report.
        /// </summary>
        private float m_movementTrackTime = 0;

        /// <summary>
        /// Start point for a pending transit-mode change, consumed and cleared by PerformArrival.
        /// </summary>
        private WorldMapStartPoint m_pendingToPoint;
    }
}
