/*
 * Publishes per-frame global shader state for the camera it sits on, and owns scene-wide switches
 * that turn off lights, particles, shadows and vegetation. OnyxStart caches the camera, camera
 * control, stream tile manager, day/night renderer, directional light and shadow probe, creates
 * fallback textures and render targets, and subscribes to option changes. Each LateUpdate,
 * DoUpdate resizes the render targets, moves the camera, traces four screen-corner rays to a
 * horizontal plane at the level's top height, and uploads those rays, ambient map offsets and wind
 * zones. OnPreRender then uploads time, pause fade, cursor, shadow map, lighting scales and colour
 * grading, and clears the colour and FDR targets. The static toggles record the GameObject
 * instance IDs of objects they switch off, so switching back on restores only those; a game-state
 * reset forgets the records.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Onyx;
using Game;

/// <summary>
/// Unity callbacks such as OnPreRender and OnDrawGizmos also run in edit mode, which is why
/// ReleaseObject and SetStreamTileManager branch on Application.isPlaying.
/// </summary>
[ExecuteInEditMode]
public class GameRender : BaseRender
{
	/// <summary>
	/// Orders cameras by ascending depth, so a sort puts the lowest-depth camera first; a null or
	/// destroyed camera compares equal to anything.
	/// </summary>
	public class CameraDepthComparer : IComparer<Camera>
	{
		/// <summary>
		/// One shared comparer, created lazily by Instance the first time it is read.
		/// </summary>
		private static CameraDepthComparer s_instance;

		public CameraDepthComparer ()
		{
		}

		public static CameraDepthComparer Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new CameraDepthComparer ();
				}
				return s_instance;
			}
		}

        /// <summary>
        /// Returns 1 when a is deeper, 0 on equal depth and -1 otherwise; for example, depths 2 and
        /// 1 give 1, so the depth-1 camera sorts first.
        /// </summary>
        public int Compare (Camera a, Camera b)
        {
            // Unity's overloaded == also treats a destroyed camera as null here.
            if (a == null || b == null)
            {
                return 0;
            }

            if (a.depth > b.depth)
            {
                return 1;
            }
            else if (a.depth == b.depth)
            {
                return 0;
            }
            return -1;
        }
	}

	/// <summary>
	/// Set in OnyxAwake and OnyxEnable and cleared in OnyxDestroy only if it still points to this
	/// object. ToggleLights reads it without a null check.
	/// </summary>
	public static GameRender Instance = null;

	/// <summary>
	/// When set, SetupCameras leaves the cameras alone, and OnyxStart keeps the stream tile manager
	/// null and skips the SyncCameraOrthoSettings lookup.
	/// </summary>
	public bool m_blockoutMode;

    #region Lighting
    #region Level Dependent

    #region Directional Lighting
    // Directional Lighting
    Vector4 m_cameraFrustumRay00 = Vector4.zero; // bottom-left
    /// <summary>
    /// Each of the four frustum rays holds a near-plane start point in xyz and, in w, the distance
    /// along m_cameraDirection to the high plane. ComputeHighPlaneRays fills them, and
    /// GetFrustumRayForScreenCoords blends them.
    /// </summary>
    Vector4 m_cameraFrustumRay10 = Vector4.zero; // bottom-right
    Vector4 m_cameraFrustumRay01 = Vector4.zero; // top-left
    Vector4 m_cameraFrustumRay11 = Vector4.zero; // top-right

    /// <summary>
    /// Normalised near-to-far direction through the bottom-left pixel, shared by all four rays and
    /// by the debug draws.
    /// </summary>
    Vector3 m_cameraDirection = Vector3.zero;
    Vector3 m_cameraPosition  = Vector3.zero;

    /// <summary>
    /// Read only by the OnDrawGizmos helpers.
    /// </summary>
    public bool debugShowFrustumRays;
    public bool debugShowHighPlaneRays             = true;
    public bool debugShowInterpolatedHighPlaneRay  = true;
    /// <summary>
    /// Fractions of the screen used directly as lerp factors: (0,0) selects Ray00 and (1,1) selects
    /// Ray11.
    /// </summary>
    public Vector2 debugInterpolateScreenCoords    = Vector2.zero;

    /// <summary>
    /// Filled by RefreshRenderer while a renderer's alpha lies strictly between 0 and 1. The entry,
    /// together with the materials it created, is destroyed once alpha leaves that range.
    /// </summary>
    public Dictionary<Renderer, DrawRendererParams> TransparentRenderers = new Dictionary<Renderer, DrawRendererParams>(20);

    /// <summary>
    /// materials and passes are parallel arrays with one element per shared material slot; a null
    /// material marks a slot that has no prepass material.
    /// </summary>
    public struct DrawRendererParams
    {
        public AlphaControl alphaControl;
        public Material[] materials;
        public int[] passes;
    }
    #endregion //Directional Lighting

    #endregion //Level Dependent

    #region Uber Lighting
    // ----------------------------
    [Range(0.0f, 10.0f)]
    public float SpecGlowScale;
    /// <summary>
    /// Kept in 0..1 by OnPreRender, moving 2 units per unscaled second, so a full fade in either
    /// direction takes 0.5 s; it starts at 1, the unpaused value.
    /// </summary>
    private float m_currentVFXFade = 1.0f;
    public float SunShadowCameraOffsetX;
    public float SunShadowCameraOffsetZ;
	// ----------------------------

	[Range(0, 1)]
	public float InteriorShadow = 0.5f;
    #endregion //Uber Lighting

    #region Global Illumination Lighting
    // Global illumination lighting
    [Range(0, 4)]
    public float GIScale_Diffuse = 1.0f;
    /// <summary>
    /// OnPreRender sends the diffuse and specular scales together as x and y of Game_GIScale.
    /// </summary>
    [Range(0, 1)]
    public float GIScale_Specular = 1.0f;
    /// <summary>
    /// The sun, shadow map and cloud debug scales are packed into x, y and z of
    /// Game_DebugShadowScale each frame.
    /// </summary>
    [Range(0, 1)]
    public float DebugShadowScale_Sun = 1.0f;
    [Range(0, 1)]
    public float DebugShadowScale_ShadowMap = 1.0f;
    [Range(0, 1)]
    public float DebugShadowScale_Cloud = 1.0f;
    #endregion //Global Illumination Lighting

	// State
	private int  m_screen_width;
	/// <summary>
	/// Screen size recorded at the last camera-control reset; DoUpdate compares it with the current
	/// screen to decide whether another reset is needed.
	/// </summary>
	private int  m_screen_height;
	/// <summary>
	/// Set on enable and whenever the screen size changes; DoUpdate clears it once it has reset the
	/// camera control.
	/// </summary>
	private bool m_ccNeedsReset = false;

	/// <summary>
	/// Allocated in OnyxAwake; RegisterVisibleStreamTile keeps each GameObject in it at most once.
	/// </summary>
	private ArrayList        m_visibleStreamTileObjectList = null;
	private Camera           m_camera                      = null;
	private CameraControl    m_cameraControl               = null;
	private StreamTileManager m_streamTileManager          = null;
    private DayNightRender m_dayNightRender                = null;
    private SyncCameraOrthoSettings m_syncCameraOrthoSettings = null;
    private Light   m_directionalLight                     = null;
    private ShadowProbe m_directionalShadow                = null;
    private LevelInfo m_levelInfo                          = null;

    /// <summary>
    /// All default textures are created in OnyxStart and released through ReleaseObject in
    /// OnyxDestroy.
    /// </summary>
    private Texture2D m_defaultSpecularGlossTexture = null;
    private Texture2D m_defaultWhiteTexture = null;
    /// <summary>
    /// A 1x1 shadow-map render texture with a 24-bit depth buffer.
    /// </summary>
    private RenderTexture m_defaultShadowTexture    = null;
    public  Texture2D DefaultWhiteTexture           { get { return m_defaultWhiteTexture; } }
    /// <summary>
    /// 16x16x16 LUT that maps each colour to itself; SetDayNightRender binds it when no day/night
    /// controller applies.
    /// </summary>
    private Texture3D m_identityColorGradeLut       = null;
    public Texture3D IdentityColorGradeLut          { get { return m_identityColorGradeLut; } }

    /// <summary>
    /// Sized to the screen and the current multisample count. DoUpdate resizes it,
    /// OnMultiSamplesChanged updates its samples, and OnPreRender makes it current.
    /// </summary>
    private RenderTargets m_renderTargets = null;

    // ------------------------------
    // Hacks to disable stuff for performance

    public static bool DisableLights
    {
        get
        {
            return s_disableLights;
        }
        // The scene-wide scan runs only when the value actually changes, so re-applying options
        // with the same value costs nothing; the other Disable setters work the same way.
        set
        {
            if (s_disableLights != value)
            {
                s_disableLights = value;
                ToggleLights();
            }
        }
    }
    private static bool s_disableLights = false;

    public static bool DisableParticles
    {
        get
        {
            return s_disableParticles;
        }
        set
        {
            if (s_disableParticles != value)
            {
                s_disableParticles = value;
                ToggleParticles();
            }
        }
    }
    private static bool s_disableParticles = false;

    public static bool DisableShadows
    {
        get
        {
            return s_disableShadows;
        }
        set
        {
            if (s_disableShadows != value)
            {
                s_disableShadows = value;
                ToggleShadows();
            }
        }
    }
    private static bool s_disableShadows = false;
    
    public static bool DisableVegetation
    {
        get
        {
            return s_disableVegetation;
        }
        set
        {
            if (s_disableVegetation != value)
            {
                s_disableVegetation = value;
                ToggleVegetation();
            }
        }
    }
    private static bool s_disableVegetation = false;


    /// <summary>
    /// Changing this flag sets the hair shader's maximum LOD through UpdateHairTransparencyLOD
    /// instead of scanning the scene.
    /// </summary>
    public static bool DisableHairTransparencyInGameView
    {
        get
        {
            return s_disableHairTransparencyInGameView;
        }
        set
        {
            if (s_disableHairTransparencyInGameView != value)
            {
                s_disableHairTransparencyInGameView = value;
                UpdateHairTransparencyLOD(true);
            }
        }
    }
    private static bool s_disableHairTransparencyInGameView = false;


    /// <summary>
    /// Unlike the Disable flags, changing this only stores the value; no scan or shader change
    /// follows here. OcclusionQualityHigh below works the same way.
    /// </summary>
    public static bool OceanMaskQualityHigh 
    {
        get { return s_oceanMaskQualityHigh;  }
        set
        {
            if (s_oceanMaskQualityHigh != value)
            {
                s_oceanMaskQualityHigh = value; 
            }
        }
    }
    private static bool s_oceanMaskQualityHigh = false;


    public static bool OcclusionQualityHigh 
    {
        get { return s_occlusionQualityHigh;  }
        set
        {
            if (s_occlusionQualityHigh != value)
            {
                s_occlusionQualityHigh = value;
            }
        }
    }
    private static bool s_occlusionQualityHigh = false;

    /// <summary>
    /// GameObject instance IDs of the lights ToggleLights switched off; only these are switched
    /// back on.
    /// </summary>
    private static HashSet<int> s_disabledLights = new HashSet<int>();

    private static HashSet<int> s_disabledParticles = new HashSet<int>();

    /// <summary>
    /// IDs of the renderers whose shadow settings ToggleShadows overwrote, paired with
    /// s_disabledShadowSettings, which keeps the values to restore.
    /// </summary>
    private static HashSet<int> s_disabledShadows = new HashSet<int>();

    /// <summary>
    /// The three renderer settings that ToggleShadows overwrites and later restores.
    /// </summary>
    private struct ShadowSettings
    {
        public UnityEngine.Rendering.LightProbeUsage lightProbeUsage;
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode;
        public bool receiveShadows;
    }

    /// <summary>
    /// Keyed by GameObject instance ID, like the other disabled sets.
    /// </summary>
    private static Dictionary<int, ShadowSettings> s_disabledShadowSettings = new Dictionary<int, ShadowSettings>();

    private static HashSet<int> s_disabledVegetation = new HashSet<int>();

    /// <summary>
    /// Name of the most recently loaded scene, set by OnLevelLoaded. OptimizeVegetation only
    /// touches renderers whose scene has this name.
    /// </summary>
    private static string s_disableSceneName = string.Empty;

    /// <summary>
    /// The reset handler is subscribed once, when the type is first used, and stays subscribed
    /// whether or not an instance exists.
    /// </summary>
    static GameRender()
    {
        GameState.OnReset.Subscribe(OnGameStateReset);
    }

    /// <summary>
    /// Re-resolves the same shader property IDs when play starts, so the cached IDs are set before
    /// the per-frame code uses them.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void StaticInit()
    {
        s_Game_CameraDirection       = Shader.PropertyToID("Game_CameraDirection");
        s_Game_HighPlaneRay00        = Shader.PropertyToID("Game_HighPlaneRay00");
        s_Game_HighPlaneRay10        = Shader.PropertyToID("Game_HighPlaneRay10");
        s_Game_HighPlaneRay01        = Shader.PropertyToID("Game_HighPlaneRay01");
        s_Game_HighPlaneRay11        = Shader.PropertyToID("Game_HighPlaneRay11");
        s_Game_FrustumCorner00       = Shader.PropertyToID("Game_FrustumCorner00");
        s_Game_FrustumAxisX          = Shader.PropertyToID("Game_FrustumAxisX");
        s_Game_FrustumAxisY          = Shader.PropertyToID("Game_FrustumAxisY");
        s_Game_PlaneScaleBias        = Shader.PropertyToID("Game_PlaneScaleBias");
        s_Game_ScreenPixelSize       = Shader.PropertyToID("Game_ScreenPixelSize");
    
        s_MainTex                    = Shader.PropertyToID("_MainTex");
        s_Cull                       = Shader.PropertyToID("_Cull");
        s_AlphaRef                   = Shader.PropertyToID("_AlphaRef");
        s_Alpha                      = Shader.PropertyToID("_Alpha");
    
        s_Game_Time                  = Shader.PropertyToID("Game_Time");
        s_Game_FadeFX                = Shader.PropertyToID("Game_FadeFX");
        s_Game_CursorPos             = Shader.PropertyToID("Game_CursorPos");
        s_Game_LevelShadow           = Shader.PropertyToID("Game_LevelShadow");
        s_Game_LevelShadowMVP        = Shader.PropertyToID("Game_LevelShadowMVP");
        s_Game_GIScale               = Shader.PropertyToID("Game_GIScale");
        s_Game_DebugShadowScale      = Shader.PropertyToID("Game_DebugShadowScale");
        s_Game_SpecGlowScale         = Shader.PropertyToID("Game_SpecGlowScale");
        s_Game_InteriorShadow        = Shader.PropertyToID("Game_InteriorShadow");
        s_Game_AmbientShadowMapOffsets = Shader.PropertyToID("Game_AmbientShadowMapOffsets");
        s_Game_GlobalMapOffsets      = Shader.PropertyToID("Game_GlobalMapOffsets");
        s_Game_DayNight_Parameters   = Shader.PropertyToID("Game_DayNight_Parameters");
        s_Game_DayNight_TintColor    = Shader.PropertyToID("Game_DayNight_TintColor");
        s_Game_DayNight_ColorLut0    = Shader.PropertyToID("Game_DayNight_ColorLut0");
        s_Game_DayNight_ColorLut1    = Shader.PropertyToID("Game_DayNight_ColorLut1");

        s_Game_WindZone_Direction    = Shader.PropertyToID("Game_WindZone_Direction");
        s_Game_WindZone_Params1      = Shader.PropertyToID("Game_WindZone_Params1");
        s_Game_WindZone_Params2      = Shader.PropertyToID("Game_WindZone_Params2");
    }
    #region Shader Property IDs
    /// <summary>
    /// Caching the IDs avoids a string lookup each time a global is set every frame.
    /// </summary>
    static int s_Game_CameraDirection    = Shader.PropertyToID("Game_CameraDirection");
    static int s_Game_HighPlaneRay00     = Shader.PropertyToID("Game_HighPlaneRay00");
    static int s_Game_HighPlaneRay10     = Shader.PropertyToID("Game_HighPlaneRay10");
    static int s_Game_HighPlaneRay01     = Shader.PropertyToID("Game_HighPlaneRay01");
    static int s_Game_HighPlaneRay11     = Shader.PropertyToID("Game_HighPlaneRay11");
    static int s_Game_FrustumCorner00    = Shader.PropertyToID("Game_FrustumCorner00");
    static int s_Game_FrustumAxisX       = Shader.PropertyToID("Game_FrustumAxisX");
    static int s_Game_FrustumAxisY       = Shader.PropertyToID("Game_FrustumAxisY");
    static int s_Game_PlaneScaleBias     = Shader.PropertyToID("Game_PlaneScaleBias");
    static int s_Game_ScreenPixelSize    = Shader.PropertyToID("Game_ScreenPixelSize");
                                         
    static int s_MainTex                 = Shader.PropertyToID("_MainTex");
    static int s_Cull                    = Shader.PropertyToID("_Cull");
    static int s_AlphaRef                = Shader.PropertyToID("_AlphaRef");
    static int s_Alpha                   = Shader.PropertyToID("_Alpha");
                                         
    static int s_Game_Time               = Shader.PropertyToID("Game_Time");
    static int s_Game_FadeFX             = Shader.PropertyToID("Game_FadeFX");
    static int s_Game_CursorPos          = Shader.PropertyToID("Game_CursorPos");
    static int s_Game_LevelShadow        = Shader.PropertyToID("Game_LevelShadow");
    static int s_Game_LevelShadowMVP     = Shader.PropertyToID("Game_LevelShadowMVP");
    static int s_Game_GIScale            = Shader.PropertyToID("Game_GIScale");
    static int s_Game_DebugShadowScale   = Shader.PropertyToID("Game_DebugShadowScale");
    static int s_Game_SpecGlowScale      = Shader.PropertyToID("Game_SpecGlowScale");
    static int s_Game_InteriorShadow     = Shader.PropertyToID("Game_InteriorShadow");
    static int s_Game_AmbientShadowMapOffsets = Shader.PropertyToID("Game_AmbientShadowMapOffsets");
    static int s_Game_GlobalMapOffsets        = Shader.PropertyToID("Game_GlobalMapOffsets");
    static int s_Game_DayNight_Parameters = Shader.PropertyToID("Game_DayNight_Parameters");
    static int s_Game_DayNight_TintColor  = Shader.PropertyToID("Game_DayNight_TintColor");
    static int s_Game_DayNight_ColorLut0  = Shader.PropertyToID("Game_DayNight_ColorLut0");
    static int s_Game_DayNight_ColorLut1  = Shader.PropertyToID("Game_DayNight_ColorLut1");

    static int s_Game_WindZone_Direction = Shader.PropertyToID("Game_WindZone_Direction");
    static int s_Game_WindZone_Params1 = Shader.PropertyToID("Game_WindZone_Params1");
    static int s_Game_WindZone_Params2 = Shader.PropertyToID("Game_WindZone_Params2");

    /// <summary>
    /// Reused every frame: UpdateWindUniforms overwrites all MAX_WIND_ZONES entries before each
    /// upload. When it returns early, the values last uploaded stay in the global shader state.
    /// </summary>
    static Vector4[] Game_WindZone_Direction = new Vector4[MAX_WIND_ZONES];
    static Vector4[] Game_WindZone_Params1 = new Vector4[MAX_WIND_ZONES];
    static Vector4[] Game_WindZone_Params2 = new Vector4[MAX_WIND_ZONES];
    
    /// <summary>
    /// Length of the shader wind arrays. Zones past the fourth in sorted order are not uploaded.
    /// </summary>
    const int MAX_WIND_ZONES = 4;
    /// <summary>
    /// Scratch list cleared and refilled on each UpdateWindUniforms call, so no per-frame list is
    /// allocated.
    /// </summary>
    static List<WindZone> s_windZones = new List<WindZone>();
    #endregion //Shader Property IDs



    /// <summary>
    /// Always returns false, so RegisterVisibleStreamTile never allocates the list itself and
    /// relies on the one created in OnyxAwake.
    /// </summary>
    public static bool IsEditorNotPlayer()
    {
        return false;
    }

	public DayNightRender GetDayNightRender()
	{
		return m_dayNightRender;
    }

	public StreamTileManager GetStreamTileManager()
	{
		return m_streamTileManager;
	}

	public SyncCameraOrthoSettings GetSyncCameraOrthoSettings()
	{
		return m_syncCameraOrthoSettings;
	}


    /// <summary>
    /// Blends bilinearly: first along x on the bottom pair (00 to 10) and the top pair (01 to 11),
    /// then along y between the two. For example, x = 0.5 and y = 1 gives the midpoint of Ray01 and
    /// Ray11, the top centre. w is blended too, giving a linear estimate of the distance to the
    /// plane.
    /// </summary>
    public Vector4 GetFrustumRayForScreenCoords(float x, float y)
    {
        // interpolate each of the rays for each of the frustum rays
        Vector4 left   = Vector4.Lerp(m_cameraFrustumRay00, m_cameraFrustumRay10, x);
        Vector4 right  = Vector4.Lerp(m_cameraFrustumRay01, m_cameraFrustumRay11, x);
        Vector4 result = Vector4.Lerp(left, right, y);
        
        return result;
    }

    public Texture2D GetDefaultSpecularGlossTexture() { return m_defaultSpecularGlossTexture; }
    
    public Vector3 GetCameraDirection() { return m_cameraDirection; }
    public Vector3 GetCameraPosition() { return m_cameraPosition; }

    /// <summary>
    /// Register a GameObject that has the OnBecameVisible or OnBecameInvisible messages (e.g. StreamTile) so it can be called in Editor mode.
    /// </summary>
    public void RegisterVisibleStreamTile(GameObject game_obj)
    {
        // This branch never runs because IsEditorNotPlayer is false, so the list must already
        // exist from OnyxAwake.
        if (IsEditorNotPlayer() && m_visibleStreamTileObjectList == null)
        {
            m_visibleStreamTileObjectList = new ArrayList();
        }

        // Only add if not already in the list.
        bool  gameObjectAlreadyInList = false;

        // Linear scan with Unity equality, so registering n tiles costs O(n) per call.
        foreach (GameObject gameObject in m_visibleStreamTileObjectList)
        {
            if (gameObject == game_obj)
            {
                gameObjectAlreadyInList = true;
                break;
            }
        }

        if (!gameObjectAlreadyInList)
        {
            m_visibleStreamTileObjectList.Add(game_obj);
        }
    }

    /// <summary>
    /// Removes the first matching entry; passing an object that is not in the list, or calling
    /// before the list exists, does nothing.
    /// </summary>
    public void UnregisterVisibleStreamTile(GameObject game_obj)
    {
        if (m_visibleStreamTileObjectList != null)
        {
            m_visibleStreamTileObjectList.Remove(game_obj);
        }
    }

    /// <summary>
    /// Subscribes OnLevelLoaded so every loaded level re-applies the static toggles; OnyxDestroy
    /// removes the subscription.
    /// </summary>
    protected override void OnyxAwake ()
    {
        base.OnyxAwake ();

        Instance = this;
        m_visibleStreamTileObjectList = new ArrayList();

        GameState.OnLevelLoaded.Subscribe(OnLevelLoaded);
    }

    /// <summary>
    /// Forces a camera-control reset on the next DoUpdate and fetches the components again, since
    /// the object may have been disabled while they changed.
    /// </summary>
    protected override void OnyxEnable ()
    {
        base.OnyxEnable ();

        Instance      = this;
        
        m_ccNeedsReset = true;
        m_camera       = GetComponent<Camera>();
        m_cameraControl = GetComponent<CameraControl>();
        
        m_streamTileManager = StreamTileManager.Instance;
        if (!m_streamTileManager)
        {
            SetStreamTileManager();
        }
    }

    /// <summary>
    /// In play mode it searches the root container this object sits under, including inactive
    /// children. In edit mode it requires exactly one StreamTileManager in the loaded scenes;
    /// otherwise it sets null and logs an error unless the world map is active.
    /// </summary>
    public void SetStreamTileManager() 
    {
        if (Application.isPlaying)
        {
            m_streamTileManager = RootObjectContainer.GetParentRootObjectContainer(this.gameObject).GetComponentInChildren<StreamTileManager>(true);
        }
        else
        {
            var streamTileManagers = ResourceManager.FindObjectsOfType<StreamTileManager>();
            if (streamTileManagers.Length != 1)
            {
                if (WorldMapGlobal.Instance == null || !WorldMapGlobal.Instance.IsWorldMapActive)
                {
                    Debug.LogError ("GameRender::Start() - Should be exactly one StreamTileManager in scene");
                }
                
                m_streamTileManager = null;
                
            }
            else
            {
                m_streamTileManager = streamTileManagers[0];
            }
        }
    }

    /// <summary>
    /// Removes the option handlers added in OnyxStart before releasing the render targets and
    /// textures, so no handler can touch a disposed target.
    /// </summary>
    protected override void OnyxDestroy()
    {
        GameState.Option.OnMultiSamplesChanged -= OnMultiSamplesChanged;
        GameState.Option.OptionsReloaded -= OnOptionsReloaded;
        if (Instance == this)
        {
            Instance = null;
        }

        if (m_renderTargets != null)
        {
            m_renderTargets.Dispose();
            m_renderTargets = null;
        }

        ReleaseObject(m_defaultShadowTexture);
        ReleaseObject(m_defaultSpecularGlossTexture);
        ReleaseObject(m_defaultWhiteTexture);
        ReleaseObject(m_identityColorGradeLut);

        GameState.OnLevelLoaded.UnsubscribeSafe(OnLevelLoaded);
        
        base.OnyxDestroy();
    }

	/// <summary>
	/// Runs in a fixed order: cameras are synced, then the fallback textures and render targets are
	/// created. The multisample handler is subscribed only after the render targets exist, because
	/// it dereferences them. The scene objects are looked up next, and finally the current options
	/// are applied.
	/// </summary>
	protected override void OnyxStart()
	{
        base.OnyxStart();

        //
        // Cache the camera.  Should be set by Unity or by the OnEnable.
        //
        m_camera                    = GetComponent<Camera>();
		
		// Returns early in blockout mode; otherwise it needs CameraControl.Instance to exist.
		SetupCameras();

		// Black ambient means Unity's built-in ambient term adds nothing to what the shaders
		// receive.
		RenderSettings.ambientLight = Color.black;
        // 1x1 transparent black texture, returned by GetDefaultSpecularGlossTexture.
        m_defaultSpecularGlossTexture   = CreateDefaultTexture(new Color(0,0,0,0));

        m_defaultWhiteTexture           = CreateDefaultTexture(Color.white); 
        m_identityColorGradeLut         = CreateIdentityColorGradeLut();
        m_defaultShadowTexture          = new RenderTexture(1, 1, 24, RenderTextureFormat.Shadowmap);
        m_defaultShadowTexture.name     = "Default Shadow RT";
        
        // Starts at the current screen size; DoUpdate keeps it in step with the screen afterwards.
        m_renderTargets = new RenderTargets(new Vector2i(Screen.width, Screen.height), GameState.Option.MultiSamples);

        // Safe to subscribe now that m_renderTargets exists.
        GameState.Option.OnMultiSamplesChanged += OnMultiSamplesChanged;

		FindLevelInfo ();

		m_cameraControl = GetComponent<CameraControl>();

		// Blockout mode leaves m_syncCameraOrthoSettings untouched, as well as the stream tile
		// manager null.
		if ( m_blockoutMode )
		{
			m_streamTileManager = null;
        }
        else
        {
            m_streamTileManager = StreamTileManager.Instance;
            if (!m_streamTileManager)
            {
                SetStreamTileManager();
            }
            
            // Exactly one SyncCameraOrthoSettings must exist; any other count gives null, logged
            // as an error unless the world map is active.
            var syncCameraOrthoSettings = ResourceManager.FindObjectsOfType<SyncCameraOrthoSettings>();
            if( syncCameraOrthoSettings.Length != 1 )
            {
                if (WorldMapGlobal.Instance == null || !WorldMapGlobal.Instance.IsWorldMapActive)
                {
                    Debug.LogError ("GameRender::Start() - Should be exactly one SyncCameraOrthoSettings in scene");
                }
                
                m_syncCameraOrthoSettings = null;
                
            }
            else
            {
                m_syncCameraOrthoSettings = syncCameraOrthoSettings[0];
            }
        }    
        
        // Zero DayNightRenders is valid and gives null; with more than one, an error is logged and
        // none is used. OnPreRender then falls back to the identity grading.
        m_dayNightRender = null;
        var dayNightRenderArray = ResourceManager.FindObjectsOfType<DayNightRender>();
        if (dayNightRenderArray.Length > 1)
        {
            Debug.LogError("GameRender::Start() - Should be no more than one DayNightRender in scene");
            m_dayNightRender = null;
        }
        else if (dayNightRenderArray.Length == 1)
        {
            m_dayNightRender = dayNightRenderArray[0];
        }

        #region Directional Lighting

        // Searched only once, because FindSceneDirectionalLight can add components or create a new
        // light GameObject.
        if(null == m_directionalLight)
        {
            m_directionalLight = FindSceneDirectionalLight();
        }

        if(null == m_directionalShadow)
        {
            m_directionalShadow = FindSceneDirectionalShadow();
        }
        #endregion //Directional Lighting

        // The handler is called once right away, so the current options take effect without
        // waiting for a reload.
        GameState.Option.OptionsReloaded += OnOptionsReloaded;
        OnOptionsReloaded(GameState.Option);

    }

    /// <summary>
    /// Depends on OnyxStart having created m_renderTargets before subscribing.
    /// </summary>
    void OnMultiSamplesChanged(int multiSamples)
    {
        m_renderTargets.Samples = multiSamples;
    }

    /// <summary>
    /// Options hold "feature on", so each Disable flag is the negation. Particles and shadows are
    /// not driven from options here.
    /// </summary>
    private void OnOptionsReloaded(GameMode options)
    {
        DisableLights = !options.GetOption( GameOption.BoolOption.LIGHTS );
        DisableHairTransparencyInGameView = !options.GetOption( GameOption.BoolOption.HAIR_TRANSPARENCY );
        DisableVegetation = !options.GetOption( GameOption.BoolOption.VEGETATION );
    }

    /// <summary>
    /// Running in LateUpdate means the frame's Update callbacks have finished before the camera and
    /// shader values are computed.
    /// </summary>
    protected override void OnyxLateUpdate()
    {
        base.OnyxLateUpdate ();

        DoUpdate(true);
    }

    /// <summary>
    /// The flag lets callers refresh the shader globals without moving the camera. Nothing runs
    /// without a camera; without a LevelInfo, only the frustum-ray globals are skipped.
    /// </summary>
    public void DoUpdate(bool updateCameraControl)
    {
        if(m_camera == null)
        {
            return;
        }

        LevelInfo levelInfo = FindLevelInfo ();

        Vector2i screenSize = new Vector2i(Screen.width, Screen.height);
        // The size is assigned only when it differs, while Update runs every frame.
        if (m_renderTargets != null)
        {
            if (m_renderTargets.Size != screenSize)
            {
                m_renderTargets.Size = screenSize;
            }
            m_renderTargets.Update();
        }

        int screen_width  = Screen.width;
        int screen_height = Screen.height;

        //
        // If we don't have a camera control then we could be near the edges like always.
        // If the camera control needs to be reset or if our screen dimensions changed,
        // reset the camera control to positioon ourselves at the top-left corner.
        //
        if ( m_ccNeedsReset && m_cameraControl )
        {
            m_cameraControl.ResetAtEdges();
            m_ccNeedsReset = false;
            m_screen_width   = screen_width;
            m_screen_height  = screen_height;
        }
        
        // A resize is acted on one frame late. If the width goes from 1920 to 1280, the reset
        // above is skipped this frame, this check sets the flag, and the next frame resets the
        // camera control and records 1280. Without a camera control the flag stays set.
        if ( screen_width != m_screen_width || screen_height != m_screen_height )
        {
            m_ccNeedsReset = true;
        }

        // The camera is moved before the rays are traced, so the rays match this frame's view.
        if(updateCameraControl && m_cameraControl != null)
        {
            m_cameraControl.UpdateCamera ();
        }

        #region Directional Lighting
        //
        // Compute the pos and dir for the camera frustum as used by the shaders
        //
        if (levelInfo != null)
        {
            // Must run first: it fills m_cameraDirection and the four rays used below.
            ComputeHighPlaneRays (levelInfo);

            // The reciprocal of the y direction goes into w so shaders can multiply instead of
            // divide; for example, y = -0.5 gives w = -2.
            float cameraDirY = (1.0f / m_cameraDirection.y);

            Vector4 cameraDirection = new Vector4(m_cameraDirection.x, m_cameraDirection.y, m_cameraDirection.z, cameraDirY);
            ResourceManager.SetGlobalShaderVector (s_Game_CameraDirection, cameraDirection);

            ResourceManager.SetGlobalShaderVector (s_Game_HighPlaneRay00, m_cameraFrustumRay00);
            ResourceManager.SetGlobalShaderVector (s_Game_HighPlaneRay10, m_cameraFrustumRay10);
            ResourceManager.SetGlobalShaderVector (s_Game_HighPlaneRay01, m_cameraFrustumRay01);
            ResourceManager.SetGlobalShaderVector (s_Game_HighPlaneRay11, m_cameraFrustumRay11);

            // Frustum Low Edge Rays
            Vector3 frustumCorner00 = m_camera.ScreenToWorldPoint (new Vector3 (0.0f, 0.0f, 0));
            Vector3 frustumCorner10 = m_camera.ScreenToWorldPoint (new Vector3 (m_camera.pixelWidth, 0.0f, 0));
            Vector3 frustumCorner01 = m_camera.ScreenToWorldPoint (new Vector3 (0.0f, m_camera.pixelHeight, 0));
            // The corners are taken at screen depth 0. Corner00 + u·axisX + v·axisY, with u and v
            // in 0..1, reaches any point of that screen rectangle.
            Vector3 frustumAxisX    = frustumCorner10 - frustumCorner00;
            Vector3 frustumAxisY    = frustumCorner01 - frustumCorner00;

            ResourceManager.SetGlobalShaderVector (s_Game_FrustumCorner00, frustumCorner00);
            ResourceManager.SetGlobalShaderVector (s_Game_FrustumAxisX, frustumAxisX);
            ResourceManager.SetGlobalShaderVector (s_Game_FrustumAxisY, frustumAxisY);

            // Height span times -1/dir.y gives the distance along the view direction that covers
            // the level's height range. With max 10, min 0 and dir.y = -0.5, w = -2 and the scale
            // is 10·2 = 20, sent as (-20, 20).
            float heightRangeScale = (levelInfo.m_HeightRange_Max - levelInfo.m_HeightRange_Min) * -cameraDirection.w;
            ResourceManager.SetGlobalShaderVector (s_Game_PlaneScaleBias, new Vector2(-heightRangeScale, heightRangeScale) );
        }
        #endregion //Directional Lighting

        #region Uber Shader
        // Size of one pixel in 0..1 screen units; for example, a 1920-pixel width gives x =
        // 1/1920.
        Vector4 screenTexelSize = new Vector4(1.0f / m_camera.pixelWidth, 1.0f / m_camera.pixelHeight, 0.0f, 0.0f);
        ResourceManager.SetGlobalShaderVector(s_Game_ScreenPixelSize, screenTexelSize);
        #endregion

        // The stream tile manager updates after this frame's camera move.
        if ( m_streamTileManager )
        {
            m_streamTileManager.HandleUpdate();
        }


        // Both use camera state from this frame, so they run after the camera update.
        UpdateAmbientMapValues();
        UpdateWindUniforms();
    }
    
    /// <summary>
    /// Sorts by descending WindZoneMode value, so spherical zones (1) come before directional zones
    /// (0); spherical zones are further ordered by descending radius, so radius 10 comes before
    /// radius 5.
    /// </summary>
    private static int CompareWindZone(WindZone l, WindZone r)
    {
        /* sort order
         * point, radius descending
         * point
         * directional
         */

        if (l.mode < r.mode) { return 1; }
        if (l.mode > r.mode) { return -1; }

        // Directional zones, and spherical zones of equal radius, compare equal and keep no
        // defined order between them.
        switch (l.mode)
        {
            case WindZoneMode.Spherical:
                if (l.radius < r.radius) { return 1; }
                if (l.radius > r.radius) { return -1; }
                break;

            case WindZoneMode.Directional:
                //directional, no sorting needed
                break;
        };

        return 0;
    }

    /// <summary>
    /// Gathers the live zones and sorts them, fills up to four slots and pads the rest, then
    /// uploads three vector arrays. Without a WeatherManager or any active zone, nothing is
    /// uploaded.
    /// </summary>
    private void UpdateWindUniforms()
    {
        if (WeatherManager.Instance == null) { return; }

        // Destroyed zones and zones whose GameObject is inactive in the hierarchy are filtered out
        // before sorting.
        s_windZones.Clear();
        var wzs = WeatherManager.Instance.Wind.WindZones;
        for (int i = 0; i < wzs.Count; ++i)
        {
            var wz = wzs[i];
            if (!wz) { continue;  }
            if (!wz.gameObject.activeInHierarchy){ continue; }
            s_windZones.Add(wz);
        }
        if (s_windZones.Count == 0) { return; }

        s_windZones.Sort(CompareWindZone);

        int iz = 0;
        for (; iz < MAX_WIND_ZONES && iz < s_windZones.Count; ++iz)
        { 
            var wz = s_windZones[iz];
            if (!wz)
            {
                //should not have been added if using this...
                Game_WindZone_Direction[iz] = new Vector4(0, 0, -1, 0); //identity
                Game_WindZone_Params1[iz] = new Vector4(1, 0, 0, 0); //identity
                Game_WindZone_Params2[iz] = new Vector4(0, 0, 0, 0); //identity
            }
            else
            {
                // w tells the shader how to read xyz: 0 means xyz is the negated forward
                // direction, 1 means it is a world position.
                if (wz.mode == WindZoneMode.Directional)
                {
                    Vector3 dir = -wz.transform.TransformDirection(Vector3.forward);
                    Game_WindZone_Direction[iz] = new Vector4(dir.x, dir.y, dir.z, 0); //directional
                }
                else
                {
                    Vector3 pos = wz.transform.position;
                    Game_WindZone_Direction[iz] = new Vector4(pos.x, pos.y, pos.z, 1); //spherical
                }

                // x holds the radius squared (radius 5 gives 25); y and z hold main strength and
                // turbulence.
                Game_WindZone_Params1[iz] = new Vector4(wz.radius * wz.radius, wz.windMain, wz.windTurbulence, 0);
                //pi * t -> mapping from frequency (rad/s) to angular velocity  (rad)
                Game_WindZone_Params2[iz] = new Vector4(wz.windPulseMagnitude * 0.333f, wz.windPulseFrequency * Mathf.PI * Time.timeSinceLevelLoad, 0, 0);
            }
        }

        // Unused slots get identity values, so stale zones from earlier frames are not uploaded.
        for (; iz < MAX_WIND_ZONES; ++iz)
        {
            Game_WindZone_Direction[iz] = new Vector4(0, 0, -1, 0); //identity
            Game_WindZone_Params1[iz] = new Vector4(1, 0, 0, 0); //identity
            Game_WindZone_Params2[iz] = new Vector4(0, 0, 0, 0); //identity
        }

        // Always uploads the full arrays of MAX_WIND_ZONES entries.
        ResourceManager.SetGlobalShaderVectorArray(s_Game_WindZone_Direction, Game_WindZone_Direction);
        ResourceManager.SetGlobalShaderVectorArray(s_Game_WindZone_Params1, Game_WindZone_Params1);
        ResourceManager.SetGlobalShaderVectorArray(s_Game_WindZone_Params2, Game_WindZone_Params2);
    }

	/// <summary>
	/// Expresses the main camera's near-plane rectangle as UV offsets inside the camera control's
	/// near-plane bounds. Returns early when there is no camera control.
	/// </summary>
	public void UpdateAmbientMapValues()
	{
		// Uses the global main camera rather than m_camera.
		Camera camera = OnyxMainCamera.MainCamera;
		if (m_cameraControl == null)
		{
			return;
		}

		// compute the ambient shadow map dimensions
		// at the near plane we can directly use these for the computation
		Vector3 worldNearBL 	= camera.ScreenToWorldPoint( new Vector3(0.0f, 0.0f, camera.nearClipPlane ) );
		Vector3 worldNearBR 	= camera.ScreenToWorldPoint( new Vector3(camera.pixelWidth, 0.0f, camera.nearClipPlane ) );
		Vector3 worldNearTL 	= camera.ScreenToWorldPoint( new Vector3(0.0f, camera.pixelHeight, camera.nearClipPlane ) );

		// World-space bottom and left edges of the main camera's near rectangle.
		Vector3 camNear_X		= worldNearBR - worldNearBL;
		Vector3 camNear_Y		= worldNearTL - worldNearBL;

		// Need this for the computation
		float  camNearWidth;
		camNearWidth 	= m_cameraControl.CamNearWorldBoundsX.magnitude;

		float  camNearHeight;
		camNearHeight  	= m_cameraControl.CamNearWorldBoundsY.magnitude;

		Vector3 normalizedX		= m_cameraControl.CamNearWorldBoundsX;
		Vector3 normalizedY		= m_cameraControl.CamNearWorldBoundsY;

		normalizedX.Normalize();
		normalizedY.Normalize();

		// U projects the bottom-left corner onto the bounds' X axis, and V projects the top-left
		// corner onto the bounds' Y axis, each divided by the bounds' length. For example, a
		// corner 25 units along a 100-unit X axis gives U = 0.25.
		float shadowU			= Vector3.Dot( normalizedX, worldNearBL - m_cameraControl.CamNearWorldBoundsOrigin ) / camNearWidth; 
		float shadowV			= Vector3.Dot( normalizedY, worldNearBL - m_cameraControl.CamNearWorldBoundsOrigin + camNear_Y ) / camNearHeight; 
		// Size of the camera's near rectangle as a fraction of the bounds; a 50-unit edge in
		// 100-unit bounds gives 0.5.
		float shadowWidthU		= camNear_X.magnitude                     / camNearWidth; 
		float shadowHeightV		= camNear_Y.magnitude                     / camNearHeight; 

		// The ambient offsets start at the top edge with a negative height, so v runs downward.
		// The global offsets start at the bottom edge (V minus height) with a positive height.
		ResourceManager.SetGlobalShaderVector( s_Game_AmbientShadowMapOffsets, new Vector4( shadowU, shadowV, shadowWidthU, -shadowHeightV ) );
		ResourceManager.SetGlobalShaderVector( s_Game_GlobalMapOffsets, new Vector4( shadowU, shadowV - shadowHeightV, shadowWidthU, shadowHeightV ) );
	}

    /// <summary>
    /// Checks direct children only and returns the first exact name match, or null if none matches.
    /// </summary>
    private GameObject FindChildWithName(GameObject parentGO, string childName)
    {

        foreach(Transform childTransform in parentGO.transform)
        {
            if(childName == childTransform.name)
            {
                return childTransform.gameObject;
            }
        }

        return null;
    }
    #region Directional Lighting
    /// <summary>
    /// Starts at the near-plane point under the given pixel and follows the shared
    /// m_cameraDirection. The Raycast result is not checked, so w holds Unity's reported distance:
    /// 0 for a ray parallel to the plane, negative when the plane lies behind the start.
    /// </summary>
    private Vector4 ComputeHighPlaneRay(float x, float y, Plane highPlane)
    {
        Vector3 start     = m_camera.ScreenToWorldPoint (new Vector3(x, y, m_camera.nearClipPlane));

        Ray highPlaneRay    = new Ray(start, m_cameraDirection);
        float rayLength     = 0.0f;
        
        highPlane.Raycast(highPlaneRay, out rayLength);

        Vector4 result      = new Vector4(start.x, start.y, start.z, rayLength);

        return result;
    }

    /// <summary>
    /// Returns early without a camera. The direction comes from the bottom-left pixel's near and
    /// far points, and all four rays reuse it. The plane faces up at the level's maximum height.
    /// </summary>
    private void ComputeHighPlaneRays(LevelInfo levelInfo)
    {
        if(m_camera == null)
        {
            return;
        }

        // Near and far points of the same pixel define the direction.
        Vector3 camSrcPos = m_camera.ScreenToWorldPoint (new Vector3(0.0f, 0.0f, m_camera.nearClipPlane));
        Vector3 camDstPos = m_camera.ScreenToWorldPoint (new Vector3(0.0f, 0.0f, m_camera.farClipPlane));
        
        // Cache the camera direction
        m_cameraDirection = camDstPos - camSrcPos;
        m_cameraDirection.Normalize ();
        
        m_cameraPosition = camSrcPos;
        
        m_cameraPosition = m_camera.transform.position;
                                     
        // Horizontal plane at y = m_HeightRange_Max.
        Vector3 highPlaneNormal = new Vector3(0.0f, 1.0f, 0);
        Plane highPlane = new Plane(highPlaneNormal, new Vector3(0.0f, levelInfo.m_HeightRange_Max, 0.0f));

        // The camera's own pixel rect is used, so the corners follow a viewport smaller than the
        // screen.
        float width             = m_camera.pixelRect.width;
        float height            = m_camera.pixelRect.height;

        m_cameraFrustumRay00    = ComputeHighPlaneRay(0.0f, 0.0f, highPlane);
        m_cameraFrustumRay10    = ComputeHighPlaneRay(width, 0.0f, highPlane);
        m_cameraFrustumRay01    = ComputeHighPlaneRay(0.0f, height, highPlane);
        m_cameraFrustumRay11    = ComputeHighPlaneRay(width, height, highPlane);
    }
    #endregion //Directional Lighting

    /// <summary>
    /// Queries LevelInfo.Instance on every call until it returns non-null, then keeps that
    /// reference.
    /// </summary>
    private LevelInfo FindLevelInfo()
    {
        if (m_levelInfo == null)
        {
            m_levelInfo = LevelInfo.Instance;
        }
        return m_levelInfo;
    }

    #region Directional Lighting
    /// <summary>
    /// Returns the first probe, in FindObjectsOfType order, that has a depth texture and a
    /// directional Light on the same GameObject; whether the light is enabled is not checked.
    /// Returns null when no probe qualifies.
    /// </summary>
    public static ShadowProbe FindSceneDirectionalShadow()
    {
        foreach(ShadowProbe shadowProbe in ResourceManager.FindObjectsOfType<ShadowProbe>())
        {
            if(shadowProbe.DepthTex == null)
            {
                continue;
            }
            
            Light lightComp = shadowProbe.GetComponent<Light>();
            if(lightComp == null)
            {
                continue;
            }

            if(lightComp.type != LightType.Directional)
            {
                continue;
            }

            return shadowProbe;
        }

        return null;
    }


    /// <summary>
    /// Tries each source in order and returns the first match: an enabled directional Light on a
    /// ShadowProbe, then the Light next to a DirectionalLight marked Main, then any directional
    /// Light, which is tagged Main. If none of these is found, it creates a new one.
    /// </summary>
    public static Light FindSceneDirectionalLight()
    {
        var shadowProbes = ResourceManager.FindObjectsOfType<ShadowProbe>();
        if (shadowProbes.Length > 0)
        {
            foreach (ShadowProbe probe in shadowProbes)
            {
                Light lightComp = probe.GetComponent<Light>();
                if (lightComp == null) {  continue; }
                if (lightComp.type != LightType.Directional) { continue; }

                if (lightComp.enabled)
                {
                    return lightComp;
                }
            }
        }


        
        // The Light of the first DirectionalLight marked Main is returned even if that GameObject
        // has no Light.
        var dirLights = ResourceManager.FindObjectsOfType<DirectionalLight>();
        foreach(var dirLight in dirLights)
	    {
            if (dirLight.LightType == DirectionalLight.DirectionLightType.Main)
            {
                return dirLight.GetComponent<Light>();
            }
	    }
	    
	    // Enabled state is not checked in this fallback.
	    var dirLightArray = ResourceManager.FindObjectsOfType<Light>();
        foreach(Light dirLightComp in dirLightArray)
	    {
            if(dirLightComp.type == LightType.Directional)
            {
                // Tagging this light Main lets a later call find it in the DirectionalLight search
                // above.
                DirectionalLight dirLight   = ResourceManager.AddComponent<DirectionalLight>(dirLightComp.gameObject);
                dirLight.LightType          = DirectionalLight.DirectionLightType.Main;

                return dirLightComp;
            }
	    }

        // Make a default dir light
        Debug.LogWarning("GameRender::FindSceneDirectionalLight - Could not find a directional light, creating a default one.");

        // The created light keeps Unity's default Light settings apart from its type.
        GameObject    lightGameObject   = ResourceManager.CreateEmptyGameObject("DirectionLight");
        Light         light             = ResourceManager.AddComponent<Light>(lightGameObject);
        DirectionalLight directionLight = ResourceManager.AddComponent<DirectionalLight>(lightGameObject);

        light.type                      = LightType.Directional;
        directionLight.LightType        = DirectionalLight.DirectionLightType.Main;

        return light;
    }
    #endregion //Directional Lighting
    #region Misc
    /// <summary>
    /// 1x1 ARGB32 texture without mipmaps; Apply uploads the pixel to the GPU.
    /// </summary>
    private Texture2D CreateDefaultTexture(Color color)
    {
        Texture2D result = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        result.name = "DefaultTexture " + color.ToString();
        result.SetPixel(0, 0, color);
        result.Apply();
        return result;
    }

    /// <summary>
    /// Unity's null check also skips objects that are already destroyed.
    /// </summary>
    private static void ReleaseObject(UnityEngine.Object obj)
    {
        if (obj == null)
        {
            return;
        }
        // Destroy is deferred and only allowed in play mode; in edit mode the object must be
        // removed with DestroyImmediate.
        if (Application.isPlaying)
        {
            Destroy(obj);
        }
        else
        {
            DestroyImmediate(obj);
        }
    }

    /// <summary>
    /// Builds a 16x16x16 LUT, 4096 entries, in which red follows x, green follows y and blue
    /// follows z.
    /// </summary>
    public static Texture3D CreateIdentityColorGradeLut()
    {
        int lutSize = 16;

        Color[] colors = new Color[lutSize * lutSize* lutSize];
        // 1/15, so index 0 maps to 0.0 and index 15 maps to 1.0; index 3 gives 0.2.
        float lutScale = 1.0f / (1.0f * lutSize - 1.0f);
        for (int i = 0; i < lutSize; i++)
        {
            for (int j = 0; j < lutSize; j++)
            {
                for (int k = 0; k < lutSize; k++)
                {
                    // Index i + 16j + 256k is the x-fastest order that Texture3D.SetPixels
                    // expects.
                    colors[i + (j* lutSize)+ (k * lutSize * lutSize)] = new Color(i * 1.0f * lutScale,
                                                                                  j * 1.0f * lutScale,
                                                                                  k * 1.0f * lutScale,
                                                                                  1.0f);
                }
            }
        }

        Texture3D texture3d = new Texture3D(lutSize, lutSize, lutSize, TextureFormat.ARGB32, false);
        texture3d.name = "IdentityColorGradeLut";
        texture3d.SetPixels(colors);
        texture3d.Apply();

        return texture3d;
    }

	/// <summary>
	/// Uses the day/night controller when one is given and the level is not interior lighting;
	/// otherwise it binds the identity grading. Called from OnPreRender every frame, and the
	/// fallback needs the LUT that OnyxStart creates.
	/// </summary>
	public void SetDayNightRender(DayNightRender dayNightRender)
    {
		// set defaults to globals if ( no time of day controller )
		if( dayNightRender != null && (LevelInfo.Instance == null || LevelInfo.Instance.m_lighting != LevelInfo.Lighting.Interior) )
		{
            // update to time of day controllers
            dayNightRender.SetGlobalShaderProperties();

            // The light's colour comes from the controller, and its intensity is fixed at 1.
            if (m_directionalLight != null)
            {
                m_directionalLight.color = dayNightRender.CurrentLightColor;
                m_directionalLight.intensity = 1.0f;
            }
        }
        else
        {
            // Clamp keeps samples at the LUT edges from wrapping to the opposite side.
            int identityLutSize = m_identityColorGradeLut.width;
            m_identityColorGradeLut.wrapMode = TextureWrapMode.Clamp;

            // Scale and offset map 0..1 onto texel centres. For the 16-entry LUT these are 15/16 =
            // 0.9375 and 0.5/16 = 0.03125, so input 0 samples at 0.03125 and input 1 at 0.96875.
            Vector4 Game_DayNight_Parameters = new Vector4((identityLutSize - 1.0f) / (1.0f * identityLutSize), 0.5f / identityLutSize, 0, 0);
            ResourceManager.SetGlobalShaderVector(s_Game_DayNight_Parameters, Game_DayNight_Parameters);        
            ResourceManager.SetGlobalShaderColor( s_Game_DayNight_TintColor, Color.white );
            ResourceManager.SetGlobalShaderTexture(s_Game_DayNight_ColorLut0, m_identityColorGradeLut );
            ResourceManager.SetGlobalShaderTexture(s_Game_DayNight_ColorLut1, m_identityColorGradeLut );
        }
    }


    #endregion


    /// <summary>
    /// For alpha strictly between 0 and 1, it builds prepass materials once per renderer and then
    /// sets _Alpha on them on every call. Any other alpha, including exactly 0 or 1, destroys the
    /// cached materials and removes the entry.
    /// </summary>
    public void RefreshRenderer(Renderer renderer, float alpha, AlphaControl alphaControl)
    {
        // For example, alpha 0.5 creates or updates the entry, and a later call with 1.0 removes
        // it.
        if (0f < alpha && alpha < 1f)
        {
            DrawRendererParams rendererData;
            // alphaControl and the materials are captured only on the first call for a renderer;
            // later material changes on the renderer are not picked up until its entry is removed.
            if (!TransparentRenderers.TryGetValue(renderer, out rendererData))
            {
                rendererData = new DrawRendererParams();

                rendererData.alphaControl = alphaControl;

                rendererData.materials = new Material[renderer.sharedMaterials.Length];
                rendererData.passes = new int[renderer.sharedMaterials.Length];

                for (int i = 0; i < rendererData.materials.Length; i++)
                {
                    var mat = renderer.sharedMaterials[i];

                    if (mat == null)
                    {
                        rendererData.passes[i] = 0;
                        rendererData.materials[i] = null;
                        continue;
                    }

                    // Looks up only this shader's RenderType tag, without fallbacks; an untagged
                    // material returns an empty string and lands in the final else.
                    var renderTag = mat.GetTag("RenderType", false, string.Empty);

                    // Each recognised tag creates a new prepass material and copies the source
                    // properties that pass needs; the pass index selects the shader pass: 0 Fade,
                    // 1 Transparent, 2 HairFade, 3 Ghost.
                    if (renderTag == "Fade")
                    {
                        rendererData.passes[i] = 0;
                        rendererData.materials[i] = new Material(Game.ResourceManager.LoadShader("Game/Internal/TransparentPrePass"));
                        rendererData.materials[i].SetTexture(s_MainTex, mat.GetTexture(s_MainTex));
                        rendererData.materials[i].SetFloat(s_Cull, mat.GetFloat(s_Cull));
                        rendererData.materials[i].SetFloat (s_AlphaRef, mat.GetFloat (s_AlphaRef));
                    }
                    else if (renderTag == "Transparent")
                    {
                        // _Cull is copied only if the source has it, unlike the Fade branch, which
                        // reads it unconditionally.
                        rendererData.passes[i] = 1;
                        rendererData.materials[i] = new Material(Game.ResourceManager.LoadShader("Game/Internal/TransparentPrePass"));
                        rendererData.materials[i].SetTexture(s_MainTex, mat.GetTexture(s_MainTex));
                        if (mat.HasProperty(s_Cull))
                        {
                            rendererData.materials[i].SetFloat(s_Cull, mat.GetFloat(s_Cull));
                        }
                    }
                    else if (renderTag == "HairFade")
                    {
                        rendererData.passes[i] = 2;
                        rendererData.materials[i] = new Material(Game.ResourceManager.LoadShader("Game/Internal/TransparentPrePass"));
                        rendererData.materials[i].SetTexture(s_MainTex, mat.GetTexture(s_MainTex));
                    }
                    else if (renderTag == "Ghost")
                    {
                        rendererData.passes[i] = 3;
                        rendererData.materials[i] = new Material(Game.ResourceManager.LoadShader("Game/Internal/TransparentPrePass"));
                        rendererData.materials[i].SetTexture(s_MainTex, mat.GetTexture(s_MainTex));
                        rendererData.materials[i].SetFloat(s_Alpha, mat.GetFloat(s_Alpha));
                    }
                    else
                    {
                        // Unrecognised tags get no prepass material and are skipped by the alpha
                        // loop below.
                        rendererData.passes[i] = 0;
                        rendererData.materials[i] = null;
                    }
                }

                TransparentRenderers.Add(renderer, rendererData);
            }

            // Runs for both new and cached entries, so each call pushes the current alpha.
            var materialList = rendererData.materials;

            int materialCount = materialList.Length;
            for (int i = 0; i < materialCount; i++)
            {
                if (materialList[i] != null)
                {
                    materialList[i].SetFloat(s_Alpha, alpha);
                }
            }
        }
        else
        {
            // Removing a renderer that has no entry does nothing.
            DrawRendererParams removedData;
            if (TransparentRenderers.TryGetValue(renderer, out removedData) && removedData.materials != null)
            {
                for (int i = 0; i < removedData.materials.Length; i++)
                {
                    ReleaseObject(removedData.materials[i]);
                }
            }
            TransparentRenderers.Remove(renderer);
        }
    }

    /// <summary>
    /// Called by Unity before this camera renders. Sets the current render targets, advances the
    /// pause fade, and uploads the frame's time, cursor, shadow, lighting and grading globals.
    /// </summary>
    void OnPreRender()
	{
        // Makes this camera's targets the ones that RenderTargets.Current returns while it
        // renders.
        RenderTargets.Current = this.m_renderTargets;

        // Uses unscaled time, so the fade still moves when the time scale is 0. At 60 fps each
        // frame changes it by about 0.033, so it takes about 30 frames.
        if (GameState.Paused)
        {
            m_currentVFXFade -= 2.0f * TimeController.UnscaledDeltaTime;
        }
        else
        {
            m_currentVFXFade += 2.0f * TimeController.UnscaledDeltaTime;
        }
        // The clamp stops the fade from accumulating past 0 or 1 during long pauses.
        m_currentVFXFade = Mathf.Clamp01(m_currentVFXFade);

        float time = Time.timeSinceLevelLoad;
        // Packs t/20, t, 2t and 3t; t = 40 gives (2, 40, 80, 120).
        Shader.SetGlobalVector( s_Game_Time, new Vector4( time / 20.0f, time, time * 2.0f, time * 3.0f  ) );
        // A fade of 1 yields 1 and a fade of 0 yields FXPauseOpacity, with a smooth curve in
        // between.
        Shader.SetGlobalVector( s_Game_FadeFX, new Vector4( Mathf.SmoothStep(GameState.Option.FXPauseOpacity, 1.0f, m_currentVFXFade), 0, 0, 0 ) );

        Vector4 cursorPos       = new Vector4( Input.mousePosition.x, Input.mousePosition.y, 0, 0 );
        Shader.SetGlobalVector( s_Game_CursorPos, cursorPos );

        #region Uber Shader Lighting
        // Without a shadow probe, a blank map is bound with a zero-scale matrix that sends every
        // position to the origin.
        if(m_directionalShadow != null)
        {
            ResourceManager.SetGlobalShaderTexture(s_Game_LevelShadow, m_directionalShadow.DepthTarget);
            ResourceManager.SetGlobalShaderMatrix(s_Game_LevelShadowMVP, m_directionalShadow.DepthMVP);
        }
        else
        {
            ResourceManager.SetGlobalShaderTexture(s_Game_LevelShadow, BlankShadowMap);
            ResourceManager.SetGlobalShaderMatrix(s_Game_LevelShadowMVP, Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.zero));
        }

        #region Clear fdr
        // Clear full depth range map
        if (m_renderTargets != null)
        {
            // The colour map clears colour to transparent black and depth to 1; the FDR map clears
            // only its colour, to (0,0,0,1), and keeps its depth.
            RenderTexture.active = this.m_renderTargets.ColorMap;
            GL.Clear(true, true, new Color(0.0f, 0.0f, 0.0f, 0.0f), 1.0f);

            RenderTexture.active = this.m_renderTargets.FDRMap;
            GL.Clear(false, true, new Color(0.0f, 0.0f, 0.0f, 1.0f));
        }

        #endregion //Clear fdr

        // The inspector values are uploaded every frame, so edits take effect right away.
        Vector4 IndirectLightingScales = new Vector4(GIScale_Diffuse, GIScale_Specular, 0, 0);
        Vector4 DebugShadowScales = new Vector4(DebugShadowScale_Sun, DebugShadowScale_ShadowMap, DebugShadowScale_Cloud, 0);
        ResourceManager.SetGlobalShaderVector(s_Game_GIScale, IndirectLightingScales);
        ResourceManager.SetGlobalShaderVector(s_Game_DebugShadowScale, DebugShadowScales);

        Shader.SetGlobalVector(s_Game_SpecGlowScale, new Vector4(SpecGlowScale, 0, 0, 0));

        // Sends the value and its complement; 0.2 gives (0.2, 0.8).
        Shader.SetGlobalVector(s_Game_InteriorShadow, new Vector4(InteriorShadow, 1.0f - InteriorShadow, 0, 0));
        #endregion //Uber Shader Lighting

        #region Day/Night Tint
        // Unity's bool conversion is false for a destroyed DayNightRender, so the default branch
        // covers that case too.
        if (m_dayNightRender)
    	{
        	SetDayNightRender(m_dayNightRender);
		}
		else
		{
        	SetDayNightRender( null ); // set to defaults
		}
		#endregion

	}

    /// <summary>
    /// Called by Unity when scene-view gizmos are drawn; each debug helper checks its own flag.
    /// </summary>
    private void OnDrawGizmos()
    {
        DrawBackgroundQuadGizmo ();
        DebugDrawFrustumRays ();
        DebugDrawHighPlaneRays ();
        DebugDrawInterpolatdHighPlaneRay ();
    }

    /// <summary>
    /// Outlines the LevelInfo background quad in blue, from its origin along the X and Y axes
    /// scaled by width and height.
    /// </summary>
    private void DrawBackgroundQuadGizmo ()
    {
        LevelInfo levelInfo = FindLevelInfo ();
        if (levelInfo == null)
        {
            return;
        }

        Gizmos.color = Color.blue;
        
        Vector3 quadOrigin                  = levelInfo.m_backgroundQuadOrigin;
        Vector3 quadBackgroundAxisXWorld    = quadOrigin + levelInfo.m_backgroundQuadAxisX * levelInfo.m_backgroundQuadWidth;
        Vector3 quadBackgroundAxisXYWorld   = quadBackgroundAxisXWorld + levelInfo.m_backgroundQuadAxisY * levelInfo.m_backgroundQuadHeight;
        Vector3 quadBackgroundAxisYWorld    = quadOrigin + levelInfo.m_backgroundQuadAxisY * levelInfo.m_backgroundQuadHeight;
        
        Gizmos.DrawLine(quadOrigin, quadBackgroundAxisXWorld);
        Gizmos.DrawLine(quadBackgroundAxisXWorld, quadBackgroundAxisXYWorld);
        Gizmos.DrawLine(quadBackgroundAxisXYWorld, quadBackgroundAxisYWorld);
        Gizmos.DrawLine(quadBackgroundAxisYWorld, quadOrigin);
    }

    /// <summary>
    /// Draws from the stored start point for w units along the shared camera direction;
    /// Debug.DrawLine draws for a single frame.
    /// </summary>
    private void DebugDrawHighPlaneRay(Vector4 highPlaneRay, Color drawColor )
    {
        Vector3 start   = new Vector3(highPlaneRay.x, highPlaneRay.y, highPlaneRay.z);
        // w is the distance to the high plane computed by ComputeHighPlaneRay, so the line ends on
        // that plane.
        Vector3 end     = start + highPlaneRay.w * m_cameraDirection;
        
        Debug.DrawLine(start, end, drawColor);
    }

    private void DebugDrawHighPlaneRays()
    {
        if (debugShowHighPlaneRays)
        {
            DebugDrawHighPlaneRay(m_cameraFrustumRay00, Color.blue);
            DebugDrawHighPlaneRay(m_cameraFrustumRay10, Color.blue);
            DebugDrawHighPlaneRay(m_cameraFrustumRay01, Color.blue);
            DebugDrawHighPlaneRay(m_cameraFrustumRay11, Color.blue);
        }
    }
    
    /// <summary>
    /// Shows in magenta the ray that GetFrustumRayForScreenCoords gives for
    /// debugInterpolateScreenCoords.
    /// </summary>
    private void DebugDrawInterpolatdHighPlaneRay()
    {
        if (debugShowInterpolatedHighPlaneRay)
        {
            Vector4 frustumRay = GetFrustumRayForScreenCoords(debugInterpolateScreenCoords.x, debugInterpolateScreenCoords.y);
            DebugDrawHighPlaneRay(frustumRay, Color.magenta);
        }        
    }
    #region Debugging
    /// <summary>
    /// Draws the near-to-far segment under a pixel in green, for comparison with the high-plane
    /// rays.
    /// </summary>
    private void DebugDrawFrustumRays(float x, float y)
    {
        Vector3 frustumRayStart = new Vector3(x, y, m_camera.nearClipPlane);
        Vector3 frustumRayEnd   = new Vector3(x, y, m_camera.farClipPlane);
        
        Vector3 start = m_camera.ScreenToWorldPoint(frustumRayStart);
        Vector3 end   = m_camera.ScreenToWorldPoint(frustumRayEnd);
        
        Debug.DrawLine(start, end, Color.green);
    }
    
    /// <summary>
    /// The pixel-rect corners are drawn in the order bottom-left, bottom-right, top-right,
    /// top-left.
    /// </summary>
    private void DebugDrawFrustumRays()
    {
        if (debugShowFrustumRays)
        {
            float width = m_camera.pixelRect.width;
            float height = m_camera.pixelRect.height;
            
            DebugDrawFrustumRays(0, 0);
            DebugDrawFrustumRays(width, 0);
            DebugDrawFrustumRays(width, height);
            DebugDrawFrustumRays(0, height);
        }
    }
    #endregion;
    #endregion;

	/// <summary>
	/// Outside blockout mode, uses the camera control's sync settings, or any SyncCameraSettings
	/// found in the scene if those are null, and refreshes the cameras.
	/// </summary>
	private void SetupCameras()
    {
		if ( m_blockoutMode )
		{
			return;  // don't mess with the GameObject at all.
		}

        // Requires CameraControl.Instance to be set when not in blockout mode.
        SyncCameraSettings syncCameras = CameraControl.Instance.SyncSettings;
        if (syncCameras == null)
        {
            syncCameras = ResourceManager.FindObjectOfType<SyncCameraSettings>();
        }

		// No null check follows the scene search, so a SyncCameraSettings must exist.
		syncCameras.RefreshCameras();
	}

    /// <summary>
    /// Newly loaded objects do not yet reflect the current disable flags, so each toggle runs
    /// again. The scene name is stored first for OptimizeVegetation.
    /// </summary>
    private void OnLevelLoaded(string sceneName)
    {
        s_disableSceneName = sceneName;

        ToggleLights();
        ToggleParticles();
        ToggleShadows();
        ToggleVegetation();
        UpdateHairTransparencyLOD(true);
    }
    
    #region Static helpers
    /// <summary>
    /// Only the records are cleared: objects still switched off at that point are no longer
    /// tracked, so a later toggle back on leaves them off.
    /// </summary>
    public static void OnGameStateReset(GameState.ResetStyle style)
    {
        s_disabledLights.Clear();
        s_disabledParticles.Clear();
        s_disabledShadows.Clear();
        s_disabledShadowSettings.Clear();
        s_disabledVegetation.Clear();
    }
    
    /// <summary>
    /// Scans every Light in the loaded scenes. Turning off records only lights that were enabled;
    /// turning on restores only recorded lights. The main directional light and lights marked
    /// ForceOn are never touched.
    /// </summary>
    public static void ToggleLights()
    {
        // Skips the scan when there is nothing to turn off or restore.
        if (!s_disableLights && s_disabledLights.Count == 0)
        {
            return;
        }

		// Needs a live GameRender instance.
		var mainLight = GameRender.Instance.m_directionalLight;

        // FindObjectsOfTypeAll also returns inactive objects and assets; the two checks below keep
        // only active objects in a valid scene.
        foreach (Light light in Resources.FindObjectsOfTypeAll(typeof (Light)))
        {
            if (!light.gameObject.activeInHierarchy)
            {
                continue;
            }
            
            // Prefab and asset objects have no valid scene and are skipped.
            if (!light.gameObject.scene.IsValid())
            {
                continue;
            }

			// The main light needs to stay on
			if ( light == mainLight )
			{
				continue;
			}

            var optimization = light.GetComponent<OnyxOptimization>();
            if (optimization != null && optimization.ForceOn)
            {
                continue;
            }
            
            // Keyed by the GameObject's instance ID rather than the component's.
            int instanceId = light.gameObject.GetInstanceID();
            // A light that was already off, or already recorded, is left alone, so restoring never
            // switches on a light that was off before.
            if (s_disableLights)
            {
                if (!light.enabled || s_disabledLights.Contains(instanceId))
                {
                    continue;
                }
                s_disabledLights.Add(instanceId);
                light.enabled = false;
            }
            else
            {
                if (!s_disabledLights.Contains(instanceId))
                {
                    continue;
                }
                light.enabled = true;
                s_disabledLights.Remove(instanceId);
            }
        }
    }
    
    /// <summary>
    /// Turns off emission only, so particles already emitted finish their lifetime. Only systems
    /// that are alive and emitting are recorded.
    /// </summary>
    public static void ToggleParticles()
    {
        if (!s_disableParticles && s_disabledParticles.Count == 0)
        {
            return;
        }
        
        // Same scene filtering as ToggleLights.
        foreach (var particles in Resources.FindObjectsOfTypeAll(typeof (ParticleSystem)))
        {
            var particle = particles as ParticleSystem;

            if (!particle.gameObject.activeInHierarchy)
            {
                continue;
            }
            
            if (!particle.gameObject.scene.IsValid())
            {
                continue;
            }
            
            int instanceId = particle.gameObject.GetInstanceID();
            if (s_disableParticles)
            {
                // Systems that are finished or not emitting are not recorded, so restoring does
                // not start them.
                if (!particle.IsAlive() || !particle.isEmitting || s_disabledParticles.Contains(instanceId))
                {
                    continue;
                }
                s_disabledParticles.Add(instanceId);
                // The emission module is a handle to the system, so setting enabled on this local
                // copy changes the particle system itself.
                var emission = particle.emission;
                emission.enabled = false;
            }
            else
            {
                if (!s_disabledParticles.Contains(instanceId))
                {
                    continue;
                }
                var emission = particle.emission;
                emission.enabled = true;
                s_disabledParticles.Remove(instanceId);
            }
        }
    }
    
    /// <summary>
    /// Records every active renderer in a loaded scene, saving its light-probe usage, shadow
    /// casting and shadow receiving before turning all three off. Restoring writes the saved values
    /// back.
    /// </summary>
    public static void ToggleShadows()
    {
        if (!s_disableShadows && s_disabledShadows.Count == 0)
        {
            return;
        }
        
        foreach (Renderer renderer in Resources.FindObjectsOfTypeAll(typeof(Renderer)))
        {
            if (!renderer.gameObject.activeInHierarchy)
            {
                continue;
            }
            
            if (!renderer.gameObject.scene.IsValid())
            {
                continue;
            }
            
            // The settings dictionary and the ID set share the same GameObject key.
            var instanceId = renderer.gameObject.GetInstanceID();
            if (s_disableShadows)
            {
                if (s_disabledShadows.Contains(instanceId))
                {
                    continue;
                }
                s_disabledShadows.Add(instanceId);
                // The settings are saved before they are overwritten below; restoring depends on
                // them.
                s_disabledShadowSettings[instanceId] = new ShadowSettings
                {
                    lightProbeUsage = renderer.lightProbeUsage,
                    shadowCastingMode = renderer.shadowCastingMode,
                    receiveShadows = renderer.receiveShadows
                };

                // Light probes are turned off together with both shadow directions.
                renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;
            }
            else
            {
                if (!s_disabledShadows.Contains(instanceId))
                {
                    continue;
                }
                ShadowSettings settings;
                // If the ID is recorded but no settings were saved, the ID is still removed and
                // the renderer left as it is.
                if (s_disabledShadowSettings.TryGetValue(instanceId, out settings))
                {
                    renderer.lightProbeUsage = settings.lightProbeUsage;
                    renderer.shadowCastingMode = settings.shadowCastingMode;
                    renderer.receiveShadows = settings.receiveShadows;
                    s_disabledShadowSettings.Remove(instanceId);
                }
                s_disabledShadows.Remove(instanceId);
            }
        }
    }
    
    /// <summary>
    /// Same record-and-restore scheme as ToggleLights, applied by enabling or disabling
    /// MeshRenderers that IsVegetation accepts.
    /// </summary>
    public static void ToggleVegetation()
    {
        if (!s_disableVegetation && s_disabledVegetation.Count == 0)
        {
            return;
        }
        
        foreach (MeshRenderer meshRenderer in Resources.FindObjectsOfTypeAll(typeof(MeshRenderer)))
        {
            if (!meshRenderer.gameObject.activeInHierarchy)
            {
                continue;
            }
            
            if (!meshRenderer.gameObject.scene.IsValid())
            {
                continue;
            }
            
            // Only renderers whose first material uses one of the two vegetation shaders are
            // affected.
            if (!IsVegetation(meshRenderer))
            {
                continue;
            }
            
            int instanceID = meshRenderer.gameObject.GetInstanceID();
            if (s_disableVegetation)
            {
                if (s_disabledVegetation.Contains(instanceID))
                {
                    continue;
                }
                s_disabledVegetation.Add(instanceID);
                meshRenderer.enabled = false;
            }
            else
            {
                if (!s_disabledVegetation.Contains(instanceID))
                {
                    continue;
                }
                meshRenderer.enabled = true;
                s_disabledVegetation.Remove(instanceID);
            }
        }
    }

    /// <summary>
    /// Runs whenever called, with no flag check. Applies to every vegetation renderer in the last
    /// loaded scene, including inactive ones, and nothing here undoes the change.
    /// </summary>
    public static void OptimizeVegetation()
    {
        foreach (MeshRenderer meshRenderer in Resources.FindObjectsOfTypeAll(typeof(MeshRenderer)))
        {
            var scene = meshRenderer.gameObject.scene;
            // Matches by scene name against the name stored by OnLevelLoaded.
            if (scene.name != s_disableSceneName)
            {
                continue;
            }
            
            if (!IsVegetation(meshRenderer))
            {
                continue;
            }

            // Stops the renderer from writing per-object motion vectors.
            meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

            Animator animator = meshRenderer.gameObject.GetComponentInParent<Animator>();
            if (animator != null)
            {
                // With CullUpdateTransforms, the parent animator stops updating transforms while
                // it is not visible.
                animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            }
        }
    }

    /// <summary>
    /// Checks only sharedMaterial, the first material slot, and matches shader names by substring.
    /// A null renderer or null material returns false.
    /// </summary>
    private static bool IsVegetation(MeshRenderer meshRenderer)
    {
        if (meshRenderer != null)
        {
            // Materials in later slots are ignored.
            var material = meshRenderer.sharedMaterial;
            if (material != null)
            {
                if (material.shader.name.Contains("VegetationTrunk3D") ||
                    material.shader.name.Contains("VegetationCanopy3D"))
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Every shown caller passes true, so the disable flag alone decides the LOD.
    /// </summary>
    public static void UpdateHairTransparencyLOD(bool IsGameView)
    {
        Shader shader = ResourceManager.LoadShader("Game/Internal/HairTransparent");
        // Subshaders whose LOD is above the limit are skipped, so 0 excludes every hair subshader
        // above LOD 0, and 500 allows those up to 500.
        shader.maximumLOD = IsGameView && s_disableHairTransparencyInGameView ? 0 : 500;
    }
    #endregion
}
