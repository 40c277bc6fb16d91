/*
 * Before the camera renders, copies the current colour map into FDRMap, exposes that copy and the
 * colour map's size to shaders, and redirects rendering into the colour map.
 */
using UnityEngine;
using Game;

public class PostProcessPass : MonoBehaviour
{
	private new Camera camera;
	
	private int m_ColorMap = -1;
	private int m_ColorMap_ST = -1;

	void Start()
	{
		camera = GetComponent< Camera >();
		m_ColorMap = Shader.PropertyToID("_ColorMap");
		m_ColorMap_ST = Shader.PropertyToID("_ColorMap_ST");
	}

	void OnPreRender()
	{
		Graphics.Blit(RenderTargets.Current.ColorMap, RenderTargets.Current.FDRMap);
		ResourceManager.SetGlobalShaderTexture(m_ColorMap, RenderTargets.Current.FDRMap);
		
		RenderTexture map = RenderTargets.Current.ColorMap;
		// Packs the width, the height and their reciprocals; for example, a width of 1920 also
		// supplies 1/1920.
		Vector4 v = new Vector4(map.width, map.height, 1.0f/map.width, 1.0f/map.height);
		ResourceManager.SetGlobalShaderVector(m_ColorMap_ST, v);
		
		camera.targetTexture = RenderTargets.Current.ColorMap;
	}
	
	void OnPostRender()
	{
		// Clears the target so it is assigned afresh in the next OnPreRender.
		camera.targetTexture = null;
	}
}
