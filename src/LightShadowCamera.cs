/*
 * Drives a camera that renders a directional-light shadow map and publishes what shaders need to
 * sample it. Startup reads the shadow-quality option to pick a 4096 or 2048 square size, loads a
 * replacement shadow shader, and gathers the combined bounds of Walkable-tagged renderers. Each
 * LateUpdate fits the light camera around the points where the main camera's corner rays cross a
 * horizontal height band. It also publishes a ground-plane rotation matrix and recreates the
 * texture if the size changed. OnPreRender publishes the light direction, the texture-space shadow
 * matrix and the texture, clears depth and targets the texture; OnPostRender unbinds it.
 */
using UnityEngine;
using Game;
using Onyx;

public class LightShadowCamera : SingletonBehavior<LightShadowCamera>
{
    /// <summary>
    /// Starting value only; OnyxStart and OnOptionsReloaded overwrite it from the
    /// SHADOW_MAPS_HIGH_QUALITY option.
    /// </summary>
    private int m_renderSize = 4096;

    /// <summary>
    /// Sentinel extremes, so the first Walkable bounds replace them; GetFrustumBounds compares
    /// m_wlkMin with this sentinel to tell whether any Walkable object was found.
    /// </summary>
    Vector3 m_wlkMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
    Vector3 m_wlkMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

    Camera m_camera;
    /// <summary>
    /// Static, so all instances share one shadow texture; CreateRenderTexture and OnyxDestroy
    /// release and destroy the previous one.
    /// </summary>
    static RenderTexture m_renderTX;

    Light m_light;
    Shader m_shadowSH;
    Texture2D m_hadamardTX;
    bool m_needsPosition;

    /// <summary>
    /// Scratch arrays reused by GetFrustumBounds on every call instead of allocating new ones each
    /// frame.
    /// </summary>
    Ray[] m_getFrustumBoundsTempRays = new Ray[4];
    Plane[] m_getFrustumBoundsTempPlanes = new Plane[2];

    public RenderTexture Texture
    {
        get { return m_renderTX; }
    }

    int m_Game_ShadowRotationMatrix         = -1;
    int m_Game_ShadowDirection              = -1;
    int m_Game_LightShadowMVP               = -1;
    int m_Game_LightShadow                  = -1;

    protected override void OnyxStart()
    {
        base.OnyxStart();

        m_Game_ShadowRotationMatrix = Shader.PropertyToID("Game_ShadowRotationMatrix");
        m_Game_ShadowDirection      = Shader.PropertyToID("Game_ShadowDirection");
        m_Game_LightShadowMVP       = Shader.PropertyToID("Game_LightShadowMVP");
        m_Game_LightShadow          = Shader.PropertyToID("Game_LightShadow");

        // Unsubscribed in OnyxDestroy; a reload only changes m_renderSize, and the texture itself
        // is rebuilt on the next OnyxLateUpdate.
        GameState.Option.OptionsReloaded += OnOptionsReloaded;

        bool high_quality = GameState.Option.GetOption(GameOption.BoolOption.SHADOW_MAPS_HIGH_QUALITY);

        m_renderSize = high_quality ? 4096 : 2048;

        m_camera = GetComponent<Camera>();
        // The camera never clears on its own; OnPreRender clears depth explicitly with GL.Clear.
        m_camera.clearFlags = CameraClearFlags.Nothing;

        CreateRenderTexture();

        m_shadowSH = ResourceManager.LoadShader("Game/Internal/ShadowPass");
        if (m_shadowSH)
        {
            m_hadamardTX = Resources.Load<Texture2D>("Textures/Hadamard");
            Shader.SetGlobalTexture("_HadamardTex", m_hadamardTX);

            // Each object is drawn with the ShadowPass subshader that matches its RenderType tag;
            // objects with no matching tag are not drawn.
            m_camera.SetReplacementShader(m_shadowSH, "RenderType");
        }

        else
        {
            Debug.LogError("can't find shader");
        }

        m_light = GameRender.FindSceneDirectionalLight();

        // Only for a light whose name contains SPRB does LateUpdate slide the camera along the
        // light's forward axis onto the plane through the light's position.
        m_needsPosition = m_light != null && m_light.name.Contains("SPRB");

        foreach (GameObject wlk in GameObject.FindGameObjectsWithTag("Walkable"))
        {
            Renderer r = wlk.GetComponent<Renderer>();
            var bounds = r.bounds;

            m_wlkMin = Vector3.Min(m_wlkMin, bounds.min);
            // Raises each Walkable top by 5 units, so the height band also covers the space above
            // walkable surfaces.
            m_wlkMax = Vector3.Max(m_wlkMax, bounds.max + new Vector3(0, 5, 0));
        }
    }

    protected override void OnyxDestroy()
    {
        if (m_renderTX != null) {
            if (m_renderTX.IsCreated()) {
                m_renderTX.Release();
            }
            ResourceManager.DestroyTexture(m_renderTX);
        }

        GameState.Option.OptionsReloaded -= OnOptionsReloaded;

        base.OnyxDestroy();
    }

    /// <summary>
    /// Only records the new size; the width check in OnyxLateUpdate recreates the texture on the
    /// next frame.
    /// </summary>
    private void OnOptionsReloaded(GameMode options)
    {
        bool high_quality = GameState.Option.GetOption(GameOption.BoolOption.SHADOW_MAPS_HIGH_QUALITY);

        m_renderSize = high_quality ? 4096 : 2048;
    }

    private void CreateRenderTexture() {

        if (m_renderTX != null) {
            if (m_renderTX.IsCreated()) {
                m_renderTX.Release();
            }
            ResourceManager.DestroyTexture(m_renderTX);
        }

        // A square depth texture with a 24-bit depth buffer; the GPU resource is created on first
        // use or by the Create call in OnyxLateUpdate.
        m_renderTX = new RenderTexture(m_renderSize, m_renderSize, 24, RenderTextureFormat.Shadowmap);
        m_renderTX.name = "ShadowMap";
    }

    protected override void OnyxLateUpdate()
    {
        base.OnyxLateUpdate();

        if (m_light == null || m_camera == null)
            return;

        if (GameRender.DisableShadows)
            return;

        var inverseCamera = OnyxMainCamera.MainCamera;


        // Position the light camera called 
        m_camera.pixelRect = new Rect(1, 1, m_renderSize - 1, m_renderSize - 1);

        // Determine background distance
        LevelInfo levelInfo = LevelInfo.Instance;

        float far;

        Vector2 bkgDimensions = new Vector2(
            levelInfo.m_backgroundQuadWidth,
            levelInfo.m_backgroundQuadHeight);

        // The background quad's diagonal sets the distances: a 30 by 40 quad gives far = 50, so
        // the far plane sits at 100 and the camera is later pulled back 50 units.
        far = bkgDimensions.magnitude;

        m_camera.farClipPlane = far * 2.0f;

        var lightDirection = m_light.gameObject.transform.TransformDirection(Vector3.forward);

        // This placement only yields an orientation looking along the light; its world-to-local
        // matrix lets GetFrustumBounds express corner hits in light space.
        m_camera.transform.position = Vector3.zero - lightDirection;
        m_camera.transform.LookAt(Vector3.zero, Vector3.up);

        var bounds = GetFrustumBounds(inverseCamera, m_camera.transform.worldToLocalMatrix);

        // Moves to the bounds' center in x and y at their nearest depth, then backs off by far
        // against the light direction, so the fitted region lies ahead of the camera.
        m_camera.transform.position = m_camera.transform.localToWorldMatrix.MultiplyPoint(new Vector3(bounds.center.x, bounds.center.y, bounds.min.z)) - lightDirection * far;

        if (m_needsPosition)
        {
            // Determine the distance from the far plane to the camera's frustum.
            var dTarget = Vector3.Dot(m_light.transform.forward, m_light.transform.position);
            var dNear = Vector3.Dot(m_light.transform.forward, m_camera.transform.position);

            // dTarget - dNear is the distance along the light's forward axis from the camera to
            // the plane through the light, so this moves the camera onto that plane.
            m_camera.transform.position += m_light.transform.forward * (dTarget - dNear);
        }

        var size = bounds.size;

        // Half the fitted height and width/height: bounds 40 wide and 20 high give size 10 and
        // aspect 2.
        m_camera.orthographicSize = (float)size.y / 2.0f;
        m_camera.aspect = size.x / size.y;

        // Project main camera forward to the ground plane
        Vector3 oGround = inverseCamera.gameObject.transform.forward;
        oGround.y = 0;
        // If a forward vector points straight up or down, its flattened copy has zero length and
        // Normalize leaves it zero.
        oGround.Normalize();

        Vector3 myGround = m_camera.gameObject.transform.forward;
        myGround.y = 0;
        myGround.Normalize();

        // we can now directly compute a rotation between the ground projection
        // of both the inverseCamera's front and the shadow caster self foward.
        // This way, we don't need the player to look straight down for it to work.

        var rotation = new Quaternion();
        rotation.SetFromToRotation(oGround, -myGround);

        // Gather matrix
        Matrix4x4 worldToShadow = Matrix4x4.identity;
        // A pure rotation with no translation and unit scale; the identity assigned above is
        // replaced.
        worldToShadow = Matrix4x4.TRS(Vector3.zero, rotation, new Vector3(1, 1, 1));

        ResourceManager.SetGlobalShaderMatrix(m_Game_ShadowRotationMatrix, worldToShadow); // Shadow rotate matrix for any shader


        // Comparing width suffices because the texture is square; Create covers a texture that is
        // not yet created or whose GPU resource was lost.
        if ( m_renderTX == null || m_renderTX.width != m_renderSize ) {

            CreateRenderTexture();
        }
        else if ( !m_renderTX.IsCreated() ) {

            m_renderTX.Create();
        }
    }


    private void OnPreRender()
    {
        if (m_light == null || m_camera == null)
            return;

        if (GameRender.DisableShadows)
            return;

        // Prepare shadow matrix and direction

        var L = m_light.gameObject.transform.TransformDirection(Vector3.forward);

        // The negated forward points from surfaces toward the light.
        ResourceManager.SetGlobalShaderVector(m_Game_ShadowDirection, -L);

        // Build our texture coordinate conversion matrix:

        Matrix4x4 textureScaleAndBias = Matrix4x4.TRS(new Vector3(0.5f, 0.5f, 0.5f), Quaternion.identity, new Vector3(0.5f, 0.5f, 0.5f));

        // Rightmost first: world to light view, then to clip space, then scale and bias by 0.5 on
        // each axis, so clip -1 maps to 0 and 1 maps to 1 for shadow-map UVs and depth.
        Matrix4x4 shadowMatrix = textureScaleAndBias * m_camera.projectionMatrix * m_camera.worldToCameraMatrix;

        ResourceManager.SetGlobalShaderMatrix(m_Game_LightShadowMVP, shadowMatrix);
        ResourceManager.SetGlobalShaderTexture(m_Game_LightShadow, m_renderTX);

        // Start render of shadow map

        RenderTexture.active = m_renderTX;
        // Clears depth only, because the Shadowmap texture stores depth and the camera's own clear
        // flags are Nothing.
        GL.Clear(true, false, Color.black);

        m_camera.targetTexture = m_renderTX;

        // The viewport starts at pixel 1, so the bottom row and left column are outside the area
        // the camera draws.
        m_camera.pixelRect = new Rect(1, 1, m_renderSize - 1, m_renderSize - 1);
    }

    void OnPostRender()
    {
        // When shadows are disabled OnPreRender never bound the texture, so there is nothing to
        // unbind.
        if (GameRender.DisableShadows)
            return;

        m_camera.targetTexture = null;
    }

    /// <summary>
    /// Casts rays through the main camera's four screen corners and intersects each with the top
    /// and bottom planes of a height band, collecting the hits in the space given by mtx. The band
    /// widens to include the Walkable bounds when any were found. Rays that miss add nothing, so if
    /// nothing hits, min and max keep their sentinels. The center of the result is then shifted in
    /// x and z by the GameRender offsets.
    /// </summary>
    Bounds GetFrustumBounds(Camera cam, Matrix4x4 mtx) {
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        m_getFrustumBoundsTempRays[0] = cam.ScreenPointToRay(Vector3.zero);
        m_getFrustumBoundsTempRays[1] = cam.ScreenPointToRay(new Vector3(cam.pixelWidth, 0, 0));
        m_getFrustumBoundsTempRays[2] = cam.ScreenPointToRay(new Vector3(0, cam.pixelHeight, 0));
        m_getFrustumBoundsTempRays[3] = cam.ScreenPointToRay(new Vector3(cam.pixelWidth, cam.pixelHeight, 0));

        var levelInfo = LevelInfo.Instance;
        float height_min = levelInfo.m_HeightRange_Min;
        float height_max = levelInfo.m_HeightRange_Max;

        if (m_wlkMin != new Vector3(float.MaxValue, float.MaxValue, float.MaxValue)) {
            height_min = Mathf.Min(height_min, m_wlkMin.y);
            height_max = Mathf.Max(height_max, m_wlkMax.y);
        }

        // Plane(up, -h) is the plane y = h, and Plane(down, h) is also y = h, so these are y =
        // height_max and y = height_min.
        m_getFrustumBoundsTempPlanes[0] = new Plane(Vector3.up, -height_max);
        m_getFrustumBoundsTempPlanes[1] = new Plane(Vector3.down, height_min);

        for (int i = 0; i < m_getFrustumBoundsTempRays.Length; i++) {
            for (int j = 0; j < m_getFrustumBoundsTempPlanes.Length; j++) {
                float t = 0f;
                // Raycast returns false for a ray parallel to the plane or hitting it behind the
                // ray origin, so such corner and plane pairs are dropped.
                if (m_getFrustumBoundsTempPlanes[j].Raycast(m_getFrustumBoundsTempRays[i], out t)) {
                    var px = m_getFrustumBoundsTempRays[i].GetPoint(t);
                    var pwl = mtx.MultiplyPoint(px);

                    min = Vector3.Min(min, pwl);
                    max = Vector3.Max(max, pwl);
                }
            }
        }

        Bounds outBounds = default(Bounds);

        outBounds.SetMinMax(min, max);

        var globalSettings = GameRender.Instance;

        outBounds.center = new Vector3(outBounds.center.x + globalSettings.SunShadowCameraOffsetX, 
            outBounds.center.y, 
            outBounds.center.z + globalSettings.SunShadowCameraOffsetZ);

        return outBounds;
    }
}
