/*
 * Bakes each serialized gradient into one row of a 256-pixel-wide texture and publishes that
 * texture to all shaders as _GradientMap. Start and OnValidate rebuild the texture from Rows. A
 * new texture is made only when there is none or the row count changed; otherwise its pixels are
 * rewritten in place. OnValidate also sets the static Instance and caches the row names that
 * GetUIStrings returns.
 */
using UnityEngine;

[System.Serializable] public class GradientEntry
{
    public string Name;
    public Gradient Gradient;
}

[ExecuteInEditMode]
public class GradientMap : MonoBehaviour {
    public static GradientMap Instance;
    public GradientEntry[] Rows;

    Texture2D m_tex;
    const int k_gradientTexWidth = 256;

    string[] m_names;

    public string[] GetUIStrings()
    {
        return m_names;
    }

    void Start() {
        UpdateTex();
    }
    
	void Awake () {
	}

    void OnDestroy() {
        ReleaseTex();
    }

    private void ReleaseTex() {
        if (m_tex == null)
            return;
        if (Application.isPlaying)
            Destroy(m_tex);
        else
            DestroyImmediate(m_tex);
        m_tex = null;
    }

	void OnValidate () {
        Instance = this;
        if (Rows != null && Rows.Length > 0) {
            UpdateTex();
        }

        // Reallocates the name cache only when its length no longer matches Rows.
        if (m_names == null || m_names.Length != Rows.Length)
            m_names = new string[Rows.Length];

        for (int i = 0; i < Rows.Length; i++)
            m_names[i] = Rows[i].Name;
    }

    void UpdateTex() {
        if (Rows == null || Rows.Length == 0)
            return;

        if (m_tex == null || m_tex.height != Rows.Length) {
            ReleaseTex();
            m_tex = new Texture2D(k_gradientTexWidth, Rows.Length, TextureFormat.ARGB32, false, false);
            m_tex.name = "Gradient Map";
            m_tex.filterMode = FilterMode.Bilinear;
            m_tex.anisoLevel = 0;
            m_tex.wrapMode = TextureWrapMode.Clamp;

            Shader.SetGlobalTexture("_GradientMap", m_tex);
        }

        Color[] row = new Color[k_gradientTexWidth];

        for (int rowIndex = 0; rowIndex < Rows.Length; rowIndex++) {

            for (int x = 0; x < k_gradientTexWidth; x++) {
                // Samples at evenly spaced times from 0 to 1 inclusive: dividing by 255 maps x=0
                // to 0, x=255 to 1, and x=51 to 0.2.
                row[x] = Rows[rowIndex].Gradient.Evaluate(x / (float)(k_gradientTexWidth - 1));
            }

            m_tex.SetPixels(0, rowIndex, k_gradientTexWidth, 1, row);
        }

        m_tex.Apply();
    }
}
