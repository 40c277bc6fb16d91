/*
 * At Start, sets the mipmap bias of the MeshRenderer's main texture when that texture is a
 * Texture2D, and otherwise logs an error.
 */
using UnityEngine;

public class TextureSettings : MonoBehaviour
{
	public float mipMapBias = -1.0f;
	
	/// <summary>
	/// Static, so the failure is logged only once across all instances, not once per object.
	/// </summary>
	private static bool m_errorLogged;
	
	void Start()
	{
		bool succeeded = false;
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		if(null != renderer && null != renderer.material)
		{
			Texture2D tex = renderer.material.mainTexture as Texture2D;
			if(null != tex)
			{
				tex.mipMapBias = mipMapBias;
				succeeded = true;
			}
		}

		if(!succeeded && !m_errorLogged)
		{
			Debug.LogError("TextureSettings::Start() - failed to set mipmap bias", gameObject);
			m_errorLogged = true;
		}
	}

}
