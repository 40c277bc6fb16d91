/*
 * Runs the world map scene while it is active. On enable it resets party and encounter state and
 * hides HUD parts. It also listens for map visibility changes and shows or hides each location
 * icon, spawns the player, and starts revealing fog. Each frame it reveals fog around the player,
 * or around the current map's icon when travel is off. It also discovers and identifies nearby
 * usables by squared distance. Static helpers map nav layers to NavMesh area indices, and a
 * counter of pursuers drives the "pursued" audio state.
 */
using Game.GameData;
using Onyx;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
public class WorldMapController : SingletonBehavior<WorldMapController>
{

    //////////////////////////////////////////////////////////////////
    // Public Members
    //////////////////////////////////////////////////////////////////

    #region Properties

    [ReadOnlyProperty(ReadOnlyPropertyAttribute.Mode.RuntimeOnly)]
    [Tooltip("Maximum bounds of the map. Used to restrict the camera and store fog data.")]
    public Rect Bounds;

    public Texture2D FogRevealMask;

    public WorldMapPlayer Player;
    
    [Tooltip("Reference to the data for this world map.")]
    public WorldMapGameDataReference WorldMapData = new WorldMapGameDataReference();

    #endregion

    #region Unity Lifecycle

    /// <summary>
    /// The order of these steps matters. Party and encounter resets run first, then the HUD is
    /// hidden, then icon visibility is refreshed. The player is spawned after that, and fog is
    /// revealed last so the first frame already shows revealed areas.
    /// </summary>
    protected override void OnyxEnable()
    {
        base.OnyxEnable();

        // Healing is skipped whenever any enabled god challenge matches the health-regeneration
        // restriction predicate.
        if(!GameData.GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.RestrictHealthRegenerationPredicate))
            PartyManager.Instance.HealParty();
        PartyManager.Instance.PartyResetPerEncounter();
        AbilityManager.ResetPerEncounter();
        ItemManager.OnGameStateCombatEnd();
        PartyManager.Instance.RecalculateSpyglassRange();
        
        UpdateShaderBounds();

        InGameHUD.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.Hud, false);
        InGameHUD.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.Tooltips, false);
        InGameHUD.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.Navigation, false);

        if (WorldMapGlobal.Instance)
        {
            WorldMapGlobal.Instance.IsWorldMapActive = true;
        }
        
        // The subscription is made before the loop so that a visibility change made during the
        // refresh is not lost. OnyxDisable removes it with UnsubscribeSafe.
        WorldMap.OnMapVisibilityChanged.Subscribe(OnMapVisibilityChanged);
        foreach (WorldMapSceneIcon icon in WorldMapSceneIcon.Instances)
        {
            if (icon != null)
                UpdateMapVisibility(icon);
        }

        // The player object is only active when travel is allowed. When travel is off, the fog and
        // camera code below works from the current map's icon instead of the player.
        Player.gameObject.SetActive(WorldMapGlobal.Instance.AllowTravel);

        CharacterStatsMutable playerStats = GameState.PlayerCharacter.GetComponent<CharacterStatsMutable>();
        if (playerStats)
        {
            GameState.Instance.CachedPlayerLevel = playerStats.GetMaxLevelCanLevelUpTo();
        }
        
        if (!WorldMapGlobal.Instance.AllowTravel)
        {
            //we're forced to the area map, zoom in the camera to our current location
            var icon = GetIconForMap(GameState.Instance.CurrentMap);
            if (icon != null)
                CameraControl.Instance.FocusOnObject(icon.gameObject, 0f);
        }
        Player.Respawn();

        // This first reveal runs during enable, so fog is cleared before the first OnyxUpdate.
        UpdateFogReveal();
    }

    protected override void OnyxAwake()
    {
        base.OnyxAwake();

        InitLayers();
    }

    /// <summary>
    /// Undoes OnyxEnable: it clears the active flag, drops the visibility subscription and shows
    /// the HUD flags again. HUD access is guarded because the HUD may already be gone at teardown.
    /// </summary>
    protected override void OnyxDisable()
    {
        base.OnyxDisable();
        
        if (WorldMapGlobal.Instance)
        {
            WorldMapGlobal.Instance.IsWorldMapActive = false;
        }
        
        WorldMap.OnMapVisibilityChanged.UnsubscribeSafe(OnMapVisibilityChanged);

        if (InGameHUD.Instance != null)
        {
            InGameHUD.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.Hud, true);
            InGameHUD.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.Tooltips, true);
            InGameHUD.Instance.SetHudEngineFlagVisible(HUDVisibleFlags.Navigation, true);
        }
    }

    protected override void OnyxStart()
    {
        base.OnyxStart();

        InGameHUD.Instance.RefreshVisibility();
    }
    
    protected override void OnyxUpdate()
    {
        base.OnyxUpdate();

        UpdateFogReveal();
    }
    
    /// <summary>
    /// Runs in one of two modes. With travel allowed, it works from the player's position and
    /// transit mode. Otherwise it only reveals a fixed radius around the icon of GameState's
    /// current map, and nothing is discovered or identified.
    /// </summary>
    void UpdateFogReveal()
    {
        if (WorldMapGlobal.Instance.AllowTravel)
        {
            var playerPosition = Player.transform.position;
            // The base fog radius depends on transit mode. Sailing adds the party's sea fog bonus
            // on top.
            float fogRevealRadius = GlobalGameSettingsGameData.Instance.PlayerFogRevealRadius.GetValue(Player.CurrentTransitMode);
            if(Player.CurrentTransitMode == WorldMapTransitMode.Sailing)
                fogRevealRadius += PartyManager.Instance.SeaFogRangeBonus;
            WorldMapFogOfWar.Instance.RevealFog(playerPosition.x, playerPosition.z, fogRevealRadius, FogRevealMask, true);

            float discoveryRadius = GlobalGameSettingsGameData.Instance.DiscoveryRadius.GetValue(Player.CurrentTransitMode);
            float identificationRadius = GlobalGameSettingsGameData.Instance.IdentifyRadius.GetValue(Player.CurrentTransitMode);
            float spyglassRadius = PartyManager.Instance.SpyglassRange;

            // The discovery radius is raised to at least the identification radius. For example,
            // with identify 5 and discovery 3, discovery becomes 5, so there is no discover-only
            // band. With identify 3 and discovery 5, usables 3 to 5 away are discovered and those
            // within 3 are identified.
            discoveryRadius = Mathf.Max(discoveryRadius, identificationRadius);
            // The radii are squared once so they can be compared with Distance2DSquared results
            // without a square root per usable.
            float discoveryRadiusSqr = discoveryRadius * discoveryRadius;
            float identificationRadiusSqr = identificationRadius * identificationRadius;
            float spyglassRadiusSqr = spyglassRadius * spyglassRadius;
            foreach (WorldMapUsable usable in WorldMapUsable.Instances)
            {
                if (usable == null) continue;
                float playerDist = Onyx.Math.Distance2DSquared(playerPosition, usable.transform.position);

                if (playerDist <= identificationRadiusSqr)
                {
                    usable.TryIdentifyFromMap(false);
                }
                else if (playerDist <= discoveryRadiusSqr)
                {
                    usable.TryDiscoverFromMap();
                }

                // This check is separate from the chain above, so while sailing a usable inside
                // spyglass range is also identified with true, even if it was already identified
                // or discovered in this pass.
                if (Player.CurrentTransitMode == WorldMapTransitMode.Sailing && playerDist <= spyglassRadiusSqr)
                    usable.TryIdentifyFromMap(true);
            }
        }
        else
        {
            var icon = GetIconForMap(GameState.Instance.CurrentMap);
            if (icon != null)
            {
                WorldMapFogOfWar.Instance.RevealFog(icon.transform.position.x, icon.transform.position.z, GlobalGameSettingsGameData.Instance.PlayerAtLocationFogRevealRadius, FogRevealMask, true);
            }
        }
    }

    protected override void OnyxDestroy()
    {
        if (InGameHUD.Instance != null)
        {
            InGameHUD.Instance.RefreshVisibility();
        }

        base.OnyxDestroy();
    }

    protected override void OnyxValidate()
    {
        base.OnyxValidate();

        UpdateShaderBounds();
    }

    /// <summary>
    /// Only icons whose location data equals the changed data are refreshed. UpdateMapVisibility
    /// reads the visibility again from WorldMap rather than using newVisibility.
    /// </summary>
    private void OnMapVisibilityChanged(WorldMapLocationGameData mapData, GameData.MapVisibilityType newVisibility)
    {
        foreach (WorldMapSceneIcon instance in WorldMapSceneIcon.Instances)
        {
            if (instance != null && instance.Location.Data == mapData)
            {
                UpdateMapVisibility(instance);
            }
        }
    }

    /// <summary>
    /// Draws Bounds as a rectangle on the XZ plane at y 0. The Rect's y and yMax become world z.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(new Vector3(Bounds.xMin, 0f, Bounds.yMin), new Vector3(Bounds.xMin, 0f, Bounds.yMax));
        Gizmos.DrawLine(new Vector3(Bounds.xMin, 0f, Bounds.yMax), new Vector3(Bounds.xMax, 0f, Bounds.yMax));
        Gizmos.DrawLine(new Vector3(Bounds.xMax, 0f, Bounds.yMax), new Vector3(Bounds.xMax, 0f, Bounds.yMin));
        Gizmos.DrawLine(new Vector3(Bounds.xMax, 0f, Bounds.yMin), new Vector3(Bounds.xMin, 0f, Bounds.yMin));
    }
    
    #endregion

    /// <summary>
    /// Forces every live usable to discovered and skips destroyed entries. IdentifyAllIcons does
    /// the same with ForceIdentify.
    /// </summary>
    public void DiscoverAllIcons()
    {
        foreach (var usable in WorldMapUsable.Instances)
        {
            if (usable != null)
            {
                usable.ForceDiscover();
            }
        }
    }

    public void IdentifyAllIcons()
    {
        foreach (var usable in WorldMapUsable.Instances)
        {
            if (usable != null)
            {
                usable.ForceIdentify();
            }
        }
    }

    #region Private Members

    /// <summary>
    /// Stays 0 until it is resolved. UpdateShaderBounds uses 0 to mean "not yet looked up".
    /// </summary>
    static int s_shaderBoundsIndex;

    [RuntimeInitializeOnLoadMethod]
    static void StaticInit()
    {
        s_shaderBoundsIndex = Shader.PropertyToID("_WorldMapBounds");
    }
    
    /// <summary>
    /// OnyxValidate can call this in the editor, where the runtime load hook may not have run, so
    /// the ID is resolved on demand while it is still 0. The vector packs Bounds as x, y, width,
    /// height.
    /// </summary>
    private void UpdateShaderBounds()
    {
        if(s_shaderBoundsIndex == 0){
            s_shaderBoundsIndex = Shader.PropertyToID("_WorldMapBounds");
        }
        ResourceManager.SetGlobalShaderVector(s_shaderBoundsIndex, new Vector4(Bounds.x, Bounds.y, Bounds.width, Bounds.height));
    }

    /// <summary>
    /// Looks up the location data for the map type, then searches icons by that data.
    /// </summary>
    public WorldMapSceneIcon GetIconForMap(MapType mapType)
    {
        return GetIconForMap(WorldMap.GetMapData(mapType));
    }

    /// <summary>
    /// Returns the first icon in Instances order whose location data equals mapData, or null if
    /// none does.
    /// </summary>
    public WorldMapSceneIcon GetIconForMap(WorldMapLocationGameData mapData)
    {
        foreach (WorldMapSceneIcon icon in WorldMapSceneIcon.Instances)
        {
            if (icon.Location.Data == mapData)
            {
                return icon;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Visibility falls back to Hidden when no WorldMap singleton exists. Icons with null or empty
    /// location data are always treated as Unlocked. A visible icon that is active apart from its
    /// root shows its content, clears fog around itself, and widens the area map stage to include
    /// its position. Any other icon only has its content hidden.
    /// </summary>
    public void UpdateMapVisibility(WorldMapSceneIcon icon)
    {
        var visibility = SingletonBehavior<WorldMap>.Instance ? SingletonBehavior<WorldMap>.Instance.GetVisibility(icon.Location.Data) : GameData.MapVisibilityType.Hidden;
        if (DataObject.IsNullOrEmpty(icon.Location.Data))
            visibility = GameData.MapVisibilityType.Unlocked;

        if (WorldMap.IsVisibleType(visibility) && icon.IsActiveAndEnabledExceptRoot)
        {

            icon.ContentParent.SetActive(true);
            WorldMapFogOfWar.Instance.RevealFog(icon.transform.position.x, icon.transform.position.z, GlobalGameSettingsGameData.Instance.RevealedLocationFogRevealRadius, FogRevealMask, false);
            WorldMapGlobal.Instance.IncreaseAreaMapStageToInclude(this.WorldMapData.Data, icon.transform.position);
        }
        else
        {
            icon.ContentParent.SetActive(false);
        }
    }
    #endregion
    
    #region Nav Layers
    public static int WorldMapWater { get; private set; }
    public static int WorldMapLand { get; private set; }
    public static int NotWalkable { get; private set; }
    public static int WorldMapDeepWater { get; private set; }
    public static int WorldMapDeepWater2 { get; private set; }
    public static int WorldMapMountain { get; private set; }
    private static bool s_layersInitialized = false;

    /// <summary>
    /// Looks up the NavMesh area indices by name once, then caches them in the static properties.
    /// Unity's GetAreaFromName returns -1 for a name that does not exist.
    /// </summary>
    public static void InitLayers()
    {
        if (!s_layersInitialized)
        {
            WorldMapWater = NavMesh.GetAreaFromName("World Map Water");
            WorldMapDeepWater = NavMesh.GetAreaFromName("World Map Deep Water");
            WorldMapDeepWater2 = NavMesh.GetAreaFromName("World Map Deep Water 2");
            WorldMapLand = NavMesh.GetAreaFromName("World Map Land");
            WorldMapMountain = NavMesh.GetAreaFromName("World Map Mountain");
            NotWalkable = NavMesh.GetAreaFromName("World Map No Walk");
            s_layersInitialized = true;
        }
    }
    
    /// <summary>
    /// Calls InitLayers itself, so it works even before any controller has woken. DeepWater picks
    /// its area by depth: 0 gives "World Map Deep Water" and any other depth gives "Deep Water 2".
    /// A layer value with no case throws.
    /// </summary>
    public static int GetNavMeshLayer(WorldMapNavLayer layer, int depth)
    {
        InitLayers();
        switch (layer)
        {
            case WorldMapNavLayer.Land:
                return WorldMapLand;
            case WorldMapNavLayer.Water:
                return WorldMapWater;
            case WorldMapNavLayer.NoWalk:
                return NotWalkable;
            case WorldMapNavLayer.DeepWater:
                return depth == 0 ? WorldMapDeepWater : WorldMapDeepWater2;
            case WorldMapNavLayer.Mountain:
                return WorldMapMountain;
            default:
                throw new NotImplementedException();
        }
    }
    #endregion
    
    private int m_pursuerCount;
        
    /// <summary>
    /// Every call plays the added event and sets the pursued state to active, even when it is
    /// already active.
    /// </summary>
    public void AddPursuer()
    {
        GlobalAudioManager.Instance.PlayEvent("worldmap_pursuer_added", gameObject);
        GlobalAudioManager.Instance.SetState("worldmap_player_pursued", "active");
        ++m_pursuerCount;
    }

    /// <summary>
    /// The state goes back to inactive only when the count drops to zero. For example, two
    /// AddPursuer calls followed by one RemovePursuer leave the count at 1 and the state active.
    /// Removing at zero clamps the count to 0 and logs an error instead of going negative.
    /// </summary>
    public void RemovePursuer()
    {
        if (m_pursuerCount > 0)
        {
            --m_pursuerCount;
            if (m_pursuerCount <= 0 && GlobalAudioManager.Instance != null)
            {
                GlobalAudioManager.Instance.SetState("worldmap_player_pursued", "inactive");
            }
        }
        else
        {
            m_pursuerCount = 0;
            Debug.LogError("Attempted to remove a world map pursuer, but none were known.");
        }
    }
}
}
