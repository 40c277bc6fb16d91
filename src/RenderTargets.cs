/*
 * Owns a set of screen-sized render textures (a color target with depth, an FDR target, and the
 * ZMap, NMap and TMap textures) and keeps them at a requested size and sample count. One instance
 * at a time is published through the static Current, whose setter binds ZMap, NMap and TMap as
 * global shader textures under IDs looked up at load. Callers set Size or Samples and then call
 * Update, which rebuilds on a mismatch and otherwise recreates lost textures. Dispose releases all
 * five textures.
 */
using System;
using UnityEngine;
using Onyx;



public class RenderTargets : IDisposable
{
    /// <summary>
    /// Shader property IDs, -1 until StaticInit fills them at load.
    /// </summary>
    static int s_ZMapId = -1;
    static int s_NMapId = -1;
    static int s_TMapId = -1;

    /// <summary>
    /// Shared by all instances; the first constructed instance claims it if nothing holds it yet.
    /// </summary>
    static RenderTargets m_current;
    RenderTexture m_renderTexture;
    RenderTexture m_FDRTexture;
    RenderTexture m_ZMap;
    RenderTexture m_NMap;
    RenderTexture m_TMap;
    
    Vector2i m_size;
    bool disposedValue;
    int m_renderSamples = 1;

    public RenderTargets(Vector2i size, int samples)
    {
        m_size = size;
        m_renderSamples = samples;

        // Only the first instance becomes Current by itself; others must be assigned explicitly.
        if( m_current == null ) {
            Current = this;
        }

        Create();
    }

    public static RenderTargets Current
    {
        get
        {
            return m_current;
        }
        set
        {
            m_current = value;

            // Assigning null only clears the reference and leaves the previously bound global
            // textures in place.
            if(m_current != null)
            {
                Shader.SetGlobalTexture( s_ZMapId, m_current.m_ZMap );
                Shader.SetGlobalTexture( s_NMapId, m_current.m_NMap );
                Shader.SetGlobalTexture( s_TMapId, m_current.m_TMap );

            }


        }
    }

    public RenderTexture ColorMap
    {
        get
        {
            return m_renderTexture;
        }
    }

        public RenderTexture FDRMap
        {
            get
            {
                return m_FDRTexture;
            }
        }

    public RenderTexture ZMap
    {
        get
        {
            return m_ZMap;
        }
    }

    public RenderTexture NMap
    {
        get
        {
            return m_NMap;
        }
    }

    public RenderTexture TMap
    {
        get
        {
            return m_TMap;
        }
    }
    
    /// <summary>
    /// Setting Samples or Size only records the request; the textures change at the next Update.
    /// </summary>
    public int Samples
    {
        get
        {
            return m_renderSamples;
        }
        set
        {
            m_renderSamples = value;
        }
    }

    public Vector2i Size
    {
        get
        {
            return m_size;
        }
        set
        {
            m_size = value;
        }
    }

   
    [RuntimeInitializeOnLoadMethod]
    static void StaticInit()
    {
        s_ZMapId = Shader.PropertyToID("_ZMap");
        s_NMapId = Shader.PropertyToID("_NMap");
        s_TMapId = Shader.PropertyToID("_TMap");
        
    }

    

    public void Update()
    {
        // Only the color texture is compared, as Create rebuilds all five textures together.
        if(m_renderTexture.width != m_size.x || 
            m_renderTexture.height != m_size.y ||
            m_renderTexture.antiAliasing != m_renderSamples)
        {
            Create();
        }
        else
        {
            Validate();
        }
    }


    /// <summary>
    /// Each texture is destroyed and replaced in turn; only the color target gets a 24-bit depth
    /// buffer.
    /// </summary>
    void Create()
    {
        if( m_renderTexture ) {
            Game.ResourceManager.DestroyTexture( m_renderTexture );
        }
        
        m_renderTexture = new RenderTexture(m_size.x, m_size.y, 24, RenderTextureFormat.ARGB32);
        m_renderTexture.name = "GameRenderTexture";
        m_renderTexture.antiAliasing = m_renderSamples;
        if (!m_renderTexture.Create())
        {
            Debug.Log("m_renderTexture.Create() failed");
        }

        if( m_FDRTexture ) {
            Game.ResourceManager.DestroyTexture( m_FDRTexture );
        }

        m_FDRTexture = new RenderTexture (m_size.x, m_size.y, 0, RenderTextureFormat.ARGB32);
        m_FDRTexture.name = "GameFdrTexture";
        m_FDRTexture.antiAliasing = m_renderSamples;
        if (!m_FDRTexture.Create())
        {
            Debug.Log("m_renderTexture.Create() failed");
        }
        
        if( m_ZMap ) {
            Game.ResourceManager.DestroyTexture( m_ZMap );
        }
        
        
        m_ZMap = new RenderTexture( m_size.x, m_size.y, 0, RenderTextureFormat.RFloat );
        m_ZMap.name = "ZMap";
        m_ZMap.antiAliasing = m_renderSamples;
        m_ZMap.Create();
        
        if( m_NMap ) {
            Game.ResourceManager.DestroyTexture( m_NMap );
        }
        
        
        m_NMap = new RenderTexture( m_size.x, m_size.y, 0, RenderTextureFormat.ARGB32 );
        m_NMap.name = "NMap";
        m_NMap.antiAliasing = m_renderSamples;
        m_NMap.Create();

        // The far clip plane is written into the ZMap's red channel, or 0 without a main camera;
        // RFloat keeps values above 1, so a far plane of 1000 stays 1000. The active target is
        // saved and restored so the caller's render target is unchanged.
        RenderTexture oldRT = RenderTexture.active;
        RenderTexture.active = m_ZMap;
        Camera mainCamera = OnyxMainCamera.MainCamera;
        GL.Clear(false, true, new Color(mainCamera ? mainCamera.farClipPlane : 0.0f, 0.0f, 0, 0.0f));
        RenderTexture.active = oldRT;


        if( m_TMap ) {
            Game.ResourceManager.DestroyTexture( m_TMap );
        }
        
        
        m_TMap = new RenderTexture( m_size.x, m_size.y, 0, RenderTextureFormat.RHalf );
        m_TMap.name = "TMap";
        m_TMap.Create();



    }

    /// <summary>
    /// Render textures can lose their hardware resource while the object survives, e.g. on device
    /// loss; IsCreated detects that and Create rebuilds it at the existing settings.
    /// </summary>
    void Validate()
    {
        if (!m_renderTexture.IsCreated())
        {
            Debug.Log("m_renderTexture.Create()");
            if (!m_renderTexture.Create())
            {
                Debug.Log("m_renderTexture.Create() failed");
            }
        }

        if (m_FDRTexture != null && !m_FDRTexture.IsCreated())
        {
            Debug.Log("m_FDRTexture.Create()");
            if (!m_FDRTexture.Create())
            {
                Debug.Log("m_renderTexture.Create() failed");
            }
        }


        if( m_ZMap != null && !m_ZMap.IsCreated() ) {
            m_ZMap.Create();
        }


        if( m_NMap != null && !m_NMap.IsCreated() ) {
            m_NMap.Create();
        }

        if( m_TMap != null && !m_TMap.IsCreated() ) {
            m_TMap.Create();
        }


    }

    /// <summary>
    /// Unbinds the texture if it is the active target before destroying it, and takes the immediate
    /// path outside Play mode; a null or already destroyed texture is skipped.
    /// </summary>
    void DestroyRenderTexture( RenderTexture renderTexture )
    {
        if( renderTexture )
        {
            if(RenderTexture.active == renderTexture)
            {
                RenderTexture.active = null;
            }

            if(Application.isPlaying)
            {
                Game.ResourceManager.DestroyTexture( renderTexture );
            }
            else
            {
                Game.ResourceManager.DestroyTextureImmediate( renderTexture, false );
            }

        }
    }



    #region IDisposable Support

    protected virtual void Dispose(bool disposing)
    {
        // disposedValue turns repeated Dispose calls into no-ops.
        if (!disposedValue)
        {
            if (disposing)
            {
            }

            // Clears the static slot directly rather than through the setter, so the global shader
            // textures are not rebound.
            if(m_current == this)
            {
                m_current = null;
            }

            DestroyRenderTexture( m_renderTexture );
            DestroyRenderTexture( m_FDRTexture );
            DestroyRenderTexture( m_ZMap );
            DestroyRenderTexture( m_NMap );
            DestroyRenderTexture( m_TMap );

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
