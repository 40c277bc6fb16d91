/*
 * Drives a world map ship token commanded by a captain. It saves the token's last target and
 * tethering flag, and it places the token's water or land visual root to match its transit mode.
 * It limits the navmesh agent to that mode's area layers, and it fires the captain's encounter
 * when asked. On start it sets the ship type, spawns, checks the captain's activation conditionals
 * and snaps the token onto the navmesh; these conditionals can deactivate the token or move it
 * away from the player. Encounter() only raises a flag, and the next update starts the encounter.
 * Each instance joins the static AllWorldMapNPCs list on awake and leaves it on destroy.
 */
#pragma warning disable
namespace Game
{
    using Game.GameData;
    using Game.UI;
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using UnityEngine;
    using UnityEngine.AI;

    [Serializable]
    public class WorldMapNPC : WorldMapActor, IPersistentData, IPersistentDataJson, IAbilityTooltipContent, IDisplayName, IIcon
    {
        /// <summary>
        /// Load accepts only this version and throws for any other, so raising this value needs a
        /// matching case and LoadVersionN method.
        /// </summary>
        public const int SaveVersion = 1;

        /// <summary>
        /// Records the version passed to the last binary Load. It is not serialized, so it is zero
        /// on any instance that was never loaded.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion = 0;

        /// <summary>
        /// Backing record for the saved fields. LastTarget and IsTethering read and write through
        /// it, and Save, SaveJson and LoadVersion1 all use it.
        /// </summary>
        [HideInInspector]
        private PersistentData m_persistentWorldMapNPC = new PersistentData();

        [Tooltip("Reference to the captain that should be commanding this token.")]
        public ShipCaptainGameDataReference ShipCaptain;

        [Tooltip("Reference to the encounter that should fire when within trigger distance of the player.")]
        [SerializeField]
        private WorldMapEncounterGameDataReference m_encounter = new WorldMapEncounterGameDataReference();

        [Tooltip("Reference to the encounter that should fire instead when player has dlc")]
        [SerializeField]
        private WorldMapEncounterGameDataReference m_encounterOverride = new WorldMapEncounterGameDataReference();

        /// <summary>
        /// Exposed only through GetMerchantType.
        /// </summary>
        [SerializeField]
        private WorldMapNPC.MerchantType m_MerchantType;

        /// <summary>
        /// Read by DelayedAgentEnable on every spawn: an idle token keeps its AI controller off and
        /// turns its navmesh agent on only briefly.
        /// </summary>
        [Tooltip("If enabled, the AI will not search for targets, or tell this ship to move anywhere.")]
        [SerializeField]
        private bool m_idle;

        public static readonly Guid TypeID = new Guid("3a0cf095-0e2d-4ac9-9a42-34fca9a40548");

        private Mover m_mover;
        private WorldMapAIController m_shipController;
        private UIMultiSpriteImageButton m_button;
        /// <summary>
        /// Set by Encounter and cleared at the start of the next OnyxUpdate. This defers the
        /// encounter to the update loop.
        /// </summary>
        private bool m_shouldEncounter;
        /// <summary>
        /// Latch so the captain sprite is marked as seen only once, the first time the token is in
        /// revealed fog.
        /// </summary>
        private bool m_beenSeen;
        /// <summary>
        /// Number of child colliders the cursor is currently inside. Hover starts when the count
        /// goes from 0 to 1 and stops when it returns to 0, so moving between overlapping child
        /// colliders does not flicker the tooltip.
        /// </summary>
        private int m_mouseOverCounter;
        public DatabaseString OverrideDisplayName = new DatabaseString();
        /// <summary>
        /// Starts as Sailing; the CurrentTransitMode setter raises OnTransitModeChanged only when
        /// the value actually changes.
        /// </summary>
        private WorldMapTransitMode m_currentTransitMode = WorldMapTransitMode.Sailing;
        public readonly OnyxEvent<WorldMapTransitMode> OnTransitModeChanged = new OnyxEvent<WorldMapTransitMode>();
        /// <summary>
        /// Static registry of live tokens, filled in OnyxAwake and emptied in OnyxDestroy.
        /// </summary>
        public static List<WorldMapNPC> AllWorldMapNPCs = new List<WorldMapNPC>();

        public virtual Guid GetTypeID()
        {
            return TypeID;
        }
        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }
        public Guid LastTarget
        {
            get
            {
                return this.m_persistentWorldMapNPC.LastTarget;
            }
            set
            {
                this.m_persistentWorldMapNPC.LastTarget = value;
            }
        }
        public bool IsTethering
        {
            get
            {
                return this.m_persistentWorldMapNPC.IsTethering;
            }
            set
            {
                this.m_persistentWorldMapNPC.IsTethering = value;
            }
        }
        public virtual void PreSave()
        {
        }
        public virtual void PostLoad()
        {
        }
        public virtual bool ShouldSave()
        {
            return true;
        }
        /// <summary>
        /// Field order here (guid, then bool) must match LoadVersion1 exactly, or later reads will
        /// be misaligned.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteGuid(writer, this.m_persistentWorldMapNPC.LastTarget);
            PersistentUtils.WriteBool(writer, this.m_persistentWorldMapNPC.IsTethering);
        }
        /// <summary>
        /// Writes two named JSON fields separated by a comma; the caller supplies any surrounding
        /// braces.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonGuid(writer, "LastTarget", this.m_persistentWorldMapNPC.LastTarget);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "IsTethering", this.m_persistentWorldMapNPC.IsTethering);
        }
        public virtual void Load(BinaryReader reader, int version)
        {
            this.m_loadVersion = version;
            // Registration happens before the version switch, so the object is registered even
            // when an unknown version then throws.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);            // All loads more complex than just reading out values should be done in the PostLoad call-in
            switch (this.m_loadVersion)
            {
                case 1:
                    this.LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into WorldMapNPC.");
            }
        }
        /// <summary>
        /// Only registers the object with the current SaveVersion; no fields are read from
        /// jsonReader.
        /// </summary>
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }
        private void LoadVersion1(BinaryReader reader)
        {
            this.m_persistentWorldMapNPC.LastTarget = PersistentUtils.ReadGuid(reader);
            this.m_persistentWorldMapNPC.IsTethering = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Assigned in TriggerEncounter just before FireEncounter runs, so the encounter code can
        /// find which token started it.
        /// </summary>
        public static WorldMapNPC EncounterNPC { get; set; }
        public static GameTimeInterval ElapsedTime { get; set; }
        public static WorldTimeJumpType ElapsedTimeType { get; set; }

        public ShipAppearance Appearance
        {
            get { return m_shipAppearance; }
        }

        public WorldMapTransitMode CurrentTransitMode
        {
            get
            {
                return m_currentTransitMode;
            }

            set
            {
                // Assigning the current mode again raises no event.
                if (m_currentTransitMode != value)
                {
                    m_currentTransitMode = value;
                    OnTransitModeChanged.Trigger(CurrentTransitMode);
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                // False when there is no fog-of-war singleton, as well as when the token's
                // position is still fogged.
                return SingletonBehavior<WorldMapFogOfWar>.Instance != null && SingletonBehavior<WorldMapFogOfWar>.Instance.IsFogRevealed(transform.position);
            }
        }

        /// <summary>
        /// Acts only when the AI controller is enabled and has a scripted use object. It first
        /// follows the waypoint chain from the start's next waypoint, and it moves to the first
        /// waypoint farther than the captain's perception distance from the player. If it returns
        /// to the start or reaches the end of the chain without finding one, it pushes the token
        /// straight away from the player instead.
        /// </summary>
        public void TeleportNPCBack()
        {
            if (m_shipController != null && m_shipController.ScriptedUseObject != null && m_shipController.enabled)
            {
                // Stays zero without a captain. Then nearly every waypoint passes the distance
                // test, and the push fallback moves by zero.
                float perceptionDistance = 0f;
                if (!DataReference.IsNullOrEmpty(ShipCaptain))
                {
                    perceptionDistance = this.ShipCaptain.Data.PerceptionDistance;
                }

                Waypoint start = m_shipController.ScriptedUseObject.GetComponent<Waypoint>();
                Waypoint wp = start.NextWaypoint;
                if (wp != null)
                {
                    // Stops when the chain cycles back to the start waypoint. An open chain ends
                    // through the null check below.
                    while (wp != start)
                    {
                        // Find a waypoint that is far enough outside of the perception distance
                        if (this.IsPointFarEnoughFromPlayer(perceptionDistance, wp.transform.position))
                        {
                            this.transform.position = wp.transform.position;
                            // The AI is reinitialized so it does not keep steering toward its old
                            // pre-teleport goal.
                            this.m_shipController.ReInitializeDefaultBehavior();
                            return;
                        }
                        if (wp.NextWaypoint == null)
                        {
                            break;
                        }
                        wp = wp.NextWaypoint;
                    }
                }

                // Example: token at (10,0,0), player at (0,0,0), perception 50. The direction is
                // (1,0,0) and the target is (60,0,0), which is then snapped to the navmesh within
                // 50 units. If sampling fails, the token stays where it is.
                Vector3 originalPoint = this.transform.position;
                Vector3 currentPos = WorldMapPlayer.Instance.transform.position;
                Vector3 direction = originalPoint - currentPos;
                direction.Normalize();

                Vector3 newTargetPosition = originalPoint + (direction * perceptionDistance);
                NavMeshHit hit;
                if (NavMeshUtility.SamplePosition(newTargetPosition, out hit, perceptionDistance, m_mover))
                {
                    transform.position = hit.position;
                }
            }
        }

        /// <summary>
        /// Create a bool that determines if the input position is outside the input perception distance of the player's position
        /// </summary>
        private bool IsPointFarEnoughFromPlayer(float perceptionDistance, Vector3 position)
        {
            // Uses a strict greater-than, so a point exactly at the perception distance counts as
            // near. With no player instance, every point counts as far.
            return WorldMapPlayer.Instance == null ||
                   Onyx.Math.Distance2D(WorldMapPlayer.Instance.transform.position, position) > perceptionDistance;
        }

        /// <summary>
        /// Besides caching components, copies the captain's mover settings into this token's Mover.
        /// This needs the Mover component to be present whenever a captain is set.
        /// </summary>
        public override void CacheComponents()
        {
            base.CacheComponents();
            m_button = GetComponent<UIMultiSpriteImageButton>();
            m_shipController = GetComponent<WorldMapAIController>();
            m_mover = GetComponent<Mover>();
            if (!DataReference.IsNullOrEmpty(ShipCaptain))
            {
                m_mover.MoverData.Assign(ShipCaptain.Data.MoverReference);
            }
        }

        /// <summary>
        /// Adds itself to the registry without duplicates. It also subscribes so that activation
        /// conditionals are rechecked whenever a scripted interaction window closes. Time jumps are
        /// followed only if WorldTime already exists at awake.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            if (AllWorldMapNPCs == null)
            {
                AllWorldMapNPCs = new List<WorldMapNPC>();
            }
            if (!AllWorldMapNPCs.Contains(this))
            {
                AllWorldMapNPCs.Add(this);
            }
            UIScriptedInteractionManager.Instance.OnWindowHidden += OnScriptedInteractionHidden;
            if (SingletonBehavior<WorldTime>.Instance != null)
            {
                SingletonBehavior<WorldTime>.Instance.OnTimeJump.Subscribe(OnTimeJump);
            }
        }

        /// <summary>
        /// Only the window-hidden handler is removed here. The time-jump subscription and the
        /// registry entry stay until OnyxDestroy.
        /// </summary>
        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            if (UIScriptedInteractionManager.Instance != null)
            {
                UIScriptedInteractionManager.Instance.OnWindowHidden -= OnScriptedInteractionHidden;
            }
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            // The this != null test uses Unity's overloaded equality for destroyed objects.
            if (AllWorldMapNPCs != null && this != null)
            {
                AllWorldMapNPCs.Remove(this);
            }
            if (SingletonBehavior<WorldTime>.Instance != null)
            {
                SingletonBehavior<WorldTime>.Instance.OnTimeJump.Unsubscribe(OnTimeJump);
            }
        }


        /// <summary>
        /// The order matters. The ship type is set first. Spawn then parents the visual root and
        /// starts the agent coroutine. The conditional check may deactivate the whole object or
        /// teleport it. The final navmesh snap therefore uses the possibly teleported position.
        /// </summary>
        protected override void OnyxStart()
        {
            base.OnyxStart();
            SetShipType(ShipCaptain.Ship);
            Spawn();

            CheckActivationConditionals();

            NavMeshHit hit;
            if (NavMeshUtility.SamplePosition(transform.position, out hit, 20f, m_mover))
            {
                // Moving more than one unit to reach the navmesh is logged as misplacement;
                // smaller corrections are applied silently.
                if (Vector3.Distance(this.transform.position, hit.position) > 1f)
                {
                    Debug.LogWarning("WorldMapNPC '" + this.name + "' was in an invalid position and was moved.", this);
                }
                this.transform.position = hit.position;
            }

            // Subscribe to child root mouse callbacks
            foreach (Collider bc in GetComponentsInChildren<Collider>(true))
            {
                UnityMouseListener listener = ResourceManager.GetOrAddComponent<UnityMouseListener>(bc.gameObject);
                listener.OnMouseUpAsButtonEvent += OnChildMouseUpAsButton;
                listener.OnMouseEnterEvent += OnChildMouseEnter;
                listener.OnMouseExitEvent += OnChildMouseExit;
            }
        }


        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            // The encounter is started from the update loop one frame after Encounter() is called.
            // The early return skips the fog and mask work for that frame.
            if (m_shouldEncounter)
            {
                m_shouldEncounter = false;
                this.TriggerEncounter();
                return;
            }

            if (!m_beenSeen && m_shipController != null && m_shipController.IsFogVisible)
            {
                var wmFog = SingletonBehavior<WorldMapFogOfWar>.Instance;
                if (wmFog != null && wmFog.IsFogRevealed(transform.position))
                {
                    m_beenSeen = true;
                    // The captain sprite is identified by the icon path's file name without its
                    // extension.
                    GameState.PlayerCharacter.MarkCaptainSpriteSeen(Path.GetFileNameWithoutExtension(ShipCaptain.Data.PointOfInterestIcon));
                }
            }

            // Reapplied every frame so the agent's area mask always follows the current transit
            // mode.
            SetAgentAreaMask();
        }

        public WorldMapNPC.MerchantType GetMerchantType()
        {
            return m_MerchantType;
        }

        /// <summary>
        /// Does nothing if either visual root is already active, so repeated calls do not respawn.
        /// Otherwise both roots are first detached to this object's parent with their world pose
        /// kept. Then the token spawns in place in Sailing mode, which reparents the water root.
        /// </summary>
        public void Spawn()
        {
            if ((LandVisualChild != null && LandVisualChild.activeInHierarchy) || (WaterVisualChild != null && WaterVisualChild.activeInHierarchy))
            {
                return;
            }

            if (LandVisualChild != null)
            {
                LandVisualChild.transform.SetParent(transform.parent, true);
            }
            if (WaterVisualChild)
            {
                WaterVisualChild.transform.SetParent(transform.parent, true);
            }

            Spawn(transform.position, transform.rotation, WorldMapTransitMode.Sailing);
        }

        public void Encounter()
        {
            m_shouldEncounter = true;
            // The combat tutorial is triggered immediately, while the encounter itself waits for
            // the next update.
            TutorialManager.STriggerTutorialsOfType(TutorialEventType.ShipToShipCombat);
        }

        // The override, where one is set, fires instead once the player has an expansion.
        private WorldMapEncounterGameDataReference ActiveEncounter
        {
            get { return GameUtilities.HasAnyLAX() && !DataReference.IsNullOrEmpty(m_encounterOverride) ? m_encounterOverride : m_encounter; }
        }

        private void TriggerEncounter()
        {
            // With no active encounter, nothing fires and EncounterNPC keeps its previous value.
            if (!DataReference.IsNullOrEmpty(ActiveEncounter))
            {
                EncounterNPC = this;
                SingletonBehavior<WorldMapGlobal>.Instance.FireEncounter(this.ActiveEncounter.Data);
            }
        }

        private void OnScriptedInteractionHidden(UIHudWindow window)
        {
            this.CheckActivationConditionals();
        }

        /// <summary>
        /// If the captain's conditionals fail, the whole GameObject is deactivated. Otherwise, a
        /// hostile token within perception range is teleported away, but only when the captain
        /// reference's PerceptionDistance is under 200. A token with no captain is left unchanged.
        /// </summary>
        private void CheckActivationConditionals()
        {
            if (!DataReference.IsNullOrEmpty(ShipCaptain))
            {
                if (!ScriptManager.EvaluateExpression(ShipCaptain.Data.Conditionals))
                {
                    gameObject.SetActive(false);
                    return;
                }
                else if (this.InPlayerProximity())
                {
                    if (this.IsHostileTowardsPlayer() || this.IsForcedToTeleportBack())
                    {
                        if (ShipCaptain.PerceptionDistance < 200f)
                            this.TeleportNPCBack();
                    }
                }
            }
        }

        private bool IsForcedToTeleportBack()
        {
            // Always false, so only hostility can trigger the teleport in
            // CheckActivationConditionals.
            return false;
        }

        private void OnTimeJump(GameTimeInterval interval, WorldTimeJumpType jumpType)
        {
            // Time jumps caused by travel are ignored. Every other jump type advances the mover by
            // the skipped interval.
            if (jumpType != WorldTimeJumpType.Travel && m_mover != null)
            {
                m_mover.OnTimeJump(interval);
            }
        }

        public void ChangeTransitMode(WorldMapInteractionPoint from, WorldMapStartPoint to)
        {
            // Respawns at the destination start point, taking its position, rotation and transit
            // mode.
            Spawn(to);
        }

        public void Spawn(WorldMapStartPoint startPoint)
        {
            Spawn(startPoint.transform.position, startPoint.transform.rotation, startPoint.Mode);
        }

        /// <summary>
        /// Turns both visual roots on. It plays the land root's alpha tween with a different
        /// argument for sailing than for other modes. It parents the active mode's root under this
        /// token at zero local offset and detaches the other root, keeping its world pose. Then it
        /// applies mode, area mask and rotation and restarts the agent sequence. The token's own
        /// position is not moved here.
        /// </summary>
        public void Spawn(Vector3 position, Quaternion rotation, WorldMapTransitMode mode)
        {
            if (WaterVisualChild)
            {
                WaterVisualChild.SetActive(true);
            }

            if (LandVisualChild)
            {
                LandVisualChild.SetActive(true);
                // Requires a TweenAlpha somewhere under the land root, including inactive
                // children.
                LandVisualChild.GetComponentInChildren<TweenAlpha>(true).Play(mode != WorldMapTransitMode.Sailing);
            }

            GameObject transitModeRoot = GetTransitModeRoot(mode);
            if (transitModeRoot != null)
            {
                transitModeRoot.transform.SetParent(transform, true);
                transitModeRoot.transform.localPosition = Vector3.zero;
                transitModeRoot.transform.localRotation = Quaternion.identity;
            }

            GameObject oppositeRoot = GetOppositeTransitModeRoot(mode);
            if (oppositeRoot != null)
            {
                oppositeRoot.transform.SetParent(transform.parent, true);
            }

            CurrentTransitMode = mode;
            SetAgentAreaMask();
            transform.rotation = rotation;
            StartCoroutine(DelayedAgentEnable());
        }

        /// <summary>
        /// True when the token is at or within the captain's perception distance. Without a captain
        /// the distance is zero, so only an exact overlap counts. With no player instance this is
        /// always false.
        /// </summary>
        public bool InPlayerProximity()
        {
            float perceptionDistance = 0f;
            if (!DataReference.IsNullOrEmpty(ShipCaptain))
            {
                perceptionDistance = this.ShipCaptain.Data.PerceptionDistance;
            }
            return ((this.IsPointFarEnoughFromPlayer(perceptionDistance, this.transform.position) == false) ? true : false);
        }

        /// <summary>
        /// Captain overrides are checked first, then faction sets. In each list only the first
        /// entry matching this captain (or its faction) is evaluated. If its conditionals pass, the
        /// token is hostile; if not, the search of that list stops and the next list is tried. No
        /// manager, no captain or no match means not hostile.
        /// </summary>
        public bool IsHostileTowardsPlayer()
        {
            if (ShipHostilityManager.Instance != null && !DataReference.IsNullOrEmpty(ShipCaptain))
            {
                ShipHostilityCaptainOverride[] captainOverride = ShipHostilityManager.Instance.CaptainOverrides;
                ShipHostilityFactionSet[] factionSet = ShipHostilityManager.Instance.FactionHostilitySets;

                if (captainOverride != null && captainOverride.Length > 0)
                {
                    for (int i = 0; i < captainOverride.Length; i++)
                    {
                        if (captainOverride[i].CaptainReference.Equals(ShipCaptain.Data))
                        {
                            if (ScriptManager.EvaluateExpression(captainOverride[i].HostilityConditionals))
                            {
                                return true;
                            }
                            break;
                        }
                    }
                }
                if (factionSet != null && factionSet.Length > 0)
                {
                    for (int i = 0; i < factionSet.Length; i++)
                    {
                        if (factionSet[i].FactionReference.Equals(ShipCaptain.Faction))
                        {
                            if (ScriptManager.EvaluateExpression(factionSet[i].HostilityConditionals))
                            {
                                return true;
                            }
                            break;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sailing maps to the water root, and every other mode maps to the land root.
        /// </summary>
        private GameObject GetTransitModeRoot(WorldMapTransitMode mode)
        {
            switch (mode)
            {
                case WorldMapTransitMode.Sailing:
                    return WaterVisualChild;
            }
            return LandVisualChild;
        }

        /// <summary>
        /// Returns the root that GetTransitModeRoot does not return for the same mode.
        /// </summary>
        private GameObject GetOppositeTransitModeRoot(WorldMapTransitMode mode)
        {
            switch (mode)
            {
                case WorldMapTransitMode.Sailing:
                    return LandVisualChild;
            }
            return WaterVisualChild;
        }

        /// <summary>
        /// Runs once per spawn so the agent can settle at the new spot without the AI moving it. An
        /// idle token gets one frame with everything off, then three frames with the agent on for
        /// route calculation, then the agent goes off for good. A non-idle token only pauses its AI
        /// controller for one frame.
        /// </summary>
        private IEnumerator DelayedAgentEnable()
        {
            if (this.m_idle)
            {
                m_shipController.enabled = false;
                m_agent.enabled = false;
                yield return null;

                // Turn off AI on 1st update, turn on agent and en-route calculation on 2nd update
                m_shipController.enabled = false;
                m_agent.enabled = true;

                // Wait for pathing to complete
                for (int i = 0; i <= 2; i++)
                {
                    yield return null;
                }

                // Turn agent back off
                m_agent.enabled = false;
            }
            else
            {
                // Turn off AI on 1st update, update position (next Update()), and turn back on afterwards (default)
                m_shipController.enabled = false;
                yield return null;
                m_shipController.enabled = true;
            }
        }

        public void SetAgentAreaMask()
        {
            m_agent.areaMask = this.GetValidLayersMask(this.CurrentTransitMode);
        }

        /// <summary>
        /// Layer indices are set up by InitLayers before use. Example: if Water, DeepWater and
        /// DeepWater2 were layers 3, 4 and 5, sailing gives 8 | 16 | 32 = 56. Walking gives only
        /// the land bit, and any other mode throws.
        /// </summary>
        public int GetValidLayersMask(WorldMapTransitMode mode)
        {
            WorldMapController.InitLayers();
            switch (mode)
            {
                case WorldMapTransitMode.Sailing:
                    int mask = (1 << WorldMapController.WorldMapWater);
                    if (this.CanTravelInDeepWater)
                    {
                        mask |= (1 << WorldMapController.WorldMapDeepWater | 1 << WorldMapController.WorldMapDeepWater2);
                    }
                    return mask;
                case WorldMapTransitMode.Walking:
                    return (1 << WorldMapController.WorldMapLand);
            }
            throw new ArgumentOutOfRangeException("mode");
        }

        private void OnChildMouseUpAsButton(GameObject sender)
        {
            // We check for enabled here as well, because we can't stop subscribing to child mice
            if (m_button.enabled)
            {
                GameInput.HandleAllClicks();

                if (CurrentTransitMode == WorldMapPlayer.Instance.CurrentTransitMode)
                {
                    WorldMapPlayer.Instance.NavigateTo(this);
                }
            }
        }
        private void OnChildMouseEnter(GameObject sender)
        {
            // Hover starts only on the first entry and only while the button is enabled. The
            // counter still changes when the button is disabled, so it stays balanced.
            if (m_mouseOverCounter == 0 && m_button.enabled)
            {
                StartHover(sender);
            }
            ++m_mouseOverCounter;
        }
        private void StartHover(GameObject sender)
        {
            // This message has no DontRequireReceiver option, unlike StopHover, so the sender is
            // expected to handle OnHover.
            sender.SendMessage("OnHover", true);
            GameCursor.GenericUnderCursor = gameObject;
        }
        private void OnChildMouseExit(GameObject sender)
        {
            --m_mouseOverCounter;
            if (m_mouseOverCounter == 0 && m_button.enabled)
            {
                StopHover(sender);
            }
        }
        private void StopHover(GameObject sender)
        {
            sender.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
            // The cursor target is cleared only if it still points at this token, so a newer hover
            // target elsewhere is not erased.
            if (GameCursor.GenericUnderCursor == this.gameObject)
            {
                GameCursor.GenericUnderCursor = null;
            }
        }
        /// <summary>
        /// Receives the OnHover messages and shows or hides this token's tooltip.
        /// </summary>
        public void OnHover(bool over)
        {
            if (over)
            {
                UIWorldMapNPCTooltip.GlobalShow(this);
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        /// <summary>
        /// The override name wins when valid. Otherwise the captain prefab is loaded to read its
        /// character display name. A fixed fallback text is used if no prefab or stats are found.
        /// </summary>
        public string GetPOIDisplayString()
        {
            if (this.OverrideDisplayName.IsValidString)
            {
                return this.OverrideDisplayName.GetText();
            }
            else
            {
                string name = "No captain or override string";
                if (!string.IsNullOrEmpty(ShipCaptain.Data.CaptainPrefab))
                {
                    GameObject captainPrefab = ResourceManager.LoadAsset(ShipCaptain.Data.CaptainPrefab, AssetBundleHint.Characters) as GameObject;
                    if (captainPrefab != null)
                    {
                        CharacterStats stats = captainPrefab.GetComponent<CharacterStats>();
                        if (stats != null)
                        {
                            name = stats.CharacterStatsData.GetDisplayName();
                        }
                    }
                }
                return name;
            }
        }

        public string GetDifficultyText()
        {
            string returnStr = string.Empty;

            // Returns an empty string when there is no active encounter; the difficulty comes from
            // the active encounter's level string.
            if (ActiveEncounter != null && !DataObject.IsNullOrEmpty(ActiveEncounter.Data))
            {
                returnStr += ActiveEncounter.Data.GetEncounterLevelString();
            }

            return returnStr;
        }

        public string GetFactionText()
        {
            string returnStr = string.Empty;
            if (IsHostileTowardsPlayer())
            {
                // Hostile tokens get a tinted aggressive icon tag ahead of the faction name.
                SpriteKey aggressiveIcon = new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "Aggressive_L");
                returnStr += TextTagging.CreateTintedSpriteTag(aggressiveIcon.SpriteName) + " ";
            }

            returnStr += this.ShipCaptain.Data.Faction.GetDisplayName();
            return returnStr;
        }

        public string GetShipText()
        {
            string returnStr = string.Empty;
            if (!DataReference.IsNullOrEmpty(ShipCaptain) && !DataObject.IsNullOrEmpty(ShipCaptain.Data))
                returnStr += ShipCaptain.Data.Ship.GetShipName() + " (" + ShipCaptain.Data.Ship.GetShipTypeName() + ")";
            return returnStr;
        }

        public string GetFlagIconSmall()
        {
            string returnStr = string.Empty;
            if (!DataReference.IsNullOrEmpty(ShipCaptain) && !DataObject.IsNullOrEmpty(ShipCaptain.Data) &&
              !DataObject.IsNullOrEmpty(ShipCaptain.Data.Faction))
                returnStr = ShipCaptain.Data.Faction.FlagIconSmall;
            return returnStr;
        }

        /// <summary>
        /// Same prefab lookup as GetPOIDisplayString. When the captain has a trait with a valid
        /// icon, that icon is added as a sprite tag after the name.
        /// </summary>
        public string GetName(Gender gender)
        {
            string name = "Could not find Captain name";
            GameObject captainPrefab = ResourceManager.LoadAsset(ShipCaptain.Data.CaptainPrefab, AssetBundleHint.Characters) as GameObject;
            if (captainPrefab != null)
            {
                CharacterStats stats = captainPrefab.GetComponent<CharacterStats>();
                if (stats != null)
                {
                    name = stats.CharacterStatsData.GetDisplayName();
                    if (!DataObject.IsNullOrEmpty(ShipCaptain.Data.Trait))
                    {
                        ShipCrewTraitGameData trait = GetCaptainTrait(ShipCaptain.Data);
                        SpriteKey captainSprite = trait.GetCaptainSpriteIcon();
                        if (captainSprite.IsValid)
                            name += " " + TextTagging.CreateSpriteTag(captainSprite.SpriteName);
                    }
                }
            }
            return name;
        }

        public ShipCrewTraitGameData GetCaptainTrait(ShipCaptainGameData captainData)
        {
            // The rank is shifted by the challenge modifier before lookup; for example, trait rank
            // 2 with modifier 1 looks up index 3.
            return ShipCrewTraitGameData.GetRankByIndex(captainData.Trait.Rank + GodChallengeGameData.GetShipRankModifier());
        }

        /// <summary>
        /// Produces "[aggressive icon] Faction Difficulty" on the first line and "ShipName
        /// (ShipType)" on the second.
        /// </summary>
        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            string returnStr = string.Empty;
            if (IsHostileTowardsPlayer())
            {
                SpriteKey aggressiveIcon = new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "Aggressive_L");
                returnStr += TextTagging.CreateTintedSpriteTag(aggressiveIcon.SpriteName) + " ";
            }

            returnStr += this.ShipCaptain.Data.Faction.GetDisplayName() + " ";
            returnStr += GetDifficultyText();

            returnStr += "\n" + this.ShipCaptain.Data.Ship.GetShipName() + " (" + this.ShipCaptain.Data.Ship.GetShipTypeName() + ")";

            return returnStr;
        }

        /// <summary>
        /// Uses the faction's small flag file name, without extension, as a key in the ship atlas;
        /// returns SpriteKey.Empty when captain or faction is missing.
        /// </summary>
        public SpriteKey GetSpriteIcon()
        {
            if (!DataReference.IsNullOrEmpty(ShipCaptain) && !DataObject.IsNullOrEmpty(ShipCaptain.Data.Faction))
                return new SpriteKey(AtlasType.Ship, Path.GetFileNameWithoutExtension(ShipCaptain.Data.Faction.FlagIconSmall));
            return SpriteKey.Empty;
        }

        public bool CanTravelInDeepWater
        {
            get
            {
                // Always true, so sailing masks always include both deep water layers.
                return true;
            }
        }

        /// <summary>
        /// Fields are NonSerialized, so Unity does not store them with the scene; only Save and
        /// Load carry them.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public Guid LastTarget = new Guid("00000000-0000-0000-0000-000000000000");
            [NonSerialized]
            public bool IsTethering;
        }

        public enum MerchantType
        {
            None,
            Merchant,
            Slaver
        }
    }
}
