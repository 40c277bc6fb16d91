/*
 * Renders the paperdoll shadow map from the light's point of view into the shared
 * LightShadowCamera texture. Each LateUpdate fits an orthographic camera around
 * Paperdoll.RenderBounds along the light direction. OnPreCull fetches the target texture.
 * OnPreRender then publishes the shadow matrix and texture to shaders and clears depth.
 * OnPostRender detaches the target, so the texture must be found again every frame.
 */
using UnityEngine;

public class PaperdollShadowPass
    : MonoBehaviour
{
    public GameObject Light;
    private new Camera camera;
    private Shader  shadow_sh;
    private Light   light;
    private BoundingSphere focus;
    private new RenderTexture texture;

    void Start()
    {
		camera = GetComponent< Camera >();
        camera.clearFlags = CameraClearFlags.Nothing;
        shadow_sh = Game.ResourceManager.LoadShader("Game/Internal/ShadowPass");
        // Every object is drawn with the shadow shader's subshader that matches its RenderType
        // tag.
        if (shadow_sh)
            camera.SetReplacementShader(shadow_sh, "RenderType");
        else
            Debug.LogError("can't find shader");

        light = null;
        if (Light != null)
        {
            light = Light.GetComponent< Light >();
        }
    }

    void LateUpdate()
    {
        if (light == null || camera == null)
        {
            return;
        }

        Bounds bounds = Paperdoll.RenderBounds;

        focus = new BoundingSphere(bounds.center,
            Mathf.Max(Mathf.Max(bounds.size.x, bounds.size.y), bounds.size.z));                

        Vector3 dir = light.gameObject.transform.TransformDirection(Vector3.forward);
        // The camera backs off one radius against the light direction so that the focus sphere
        // lies in front of it.
        camera.transform.position = focus.position - dir * focus.radius;
        // For a near-vertical light, LookAt's up vector would be almost parallel to the view
        // direction, so world right is used instead.
        Vector3 up = (Mathf.Abs(Vector3.Dot(dir, Vector3.up)) > 0.98f) ? Vector3.right : Vector3.up;
        camera.transform.LookAt(focus.position, up );

        camera.orthographicSize = focus.radius;
        camera.aspect = 1.0f;
        camera.farClipPlane = focus.radius * 2.0f * 25.0f;
    }

    void OnValidate() 
	{
		if(Light != null)
		{
			light = Light.GetComponent< Light >();
		}
	}

    void OnPreCull()
    {
        if(Onyx.SingletonBehavior<LightShadowCamera>.Instance != null)
        {
            texture = Onyx.SingletonBehavior<LightShadowCamera>.Instance.Texture;
            if(texture != null)
            {
                // The viewport starts one pixel in from the left and bottom edges of the texture.
                camera.pixelRect = new Rect(1, 1, texture.width - 1, texture.height - 1);
            }
        }
    }

    void OnPreRender()
    {
        if(light == null || texture == null)
            return;

        // The bias maps clip space from -1..1 to 0..1, so shaders can use the result directly as
        // shadow texture coordinates and depth.
        Matrix4x4 biasmtx = Matrix4x4.TRS(
            new Vector3(0.5f, 0.5f, 0.5f),
            Quaternion.identity,   
            new Vector3(0.5f, 0.5f, 0.5f));

        Matrix4x4 clipmtx = biasmtx * camera.projectionMatrix * camera.worldToCameraMatrix;
        Game.ResourceManager.SetGlobalShaderMatrix("Game_LightShadowMVP", clipmtx);
        Game.ResourceManager.SetGlobalShaderTexture("Game_LightShadow", texture);

        RenderTexture.active = texture;
        GL.Clear(true, false, Color.black, 1.0f);
        camera.targetTexture = texture;
    }

    void OnPostRender()
    {
        camera.targetTexture = null;
        // Dropping the reference makes the next OnPreRender return early unless OnPreCull finds
        // the texture again.
        texture = null;
    }
}
