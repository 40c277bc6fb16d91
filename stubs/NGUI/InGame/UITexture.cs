/*
 * UI toolkit texture: a widget that draws a whole texture with its own material.
 */
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] private Texture m_texture;
	[SerializeField] private Material m_material;

	public Texture mainTexture
	{
		get { return m_texture != null ? m_texture : (m_material != null ? m_material.mainTexture : null); }
		set { m_texture = value; }
	}

	public override Material material
	{
		get { return m_material; }
		set { m_material = value; }
	}

	/// Takes the texture's pixel size.
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null) transform.localScale = new Vector3(tex.width, tex.height, 1f);
		base.MakePixelPerfect();
	}
}
