/*
 * UI toolkit sprite: a widget that shows one named sprite of an atlas, drawn simple, sliced, tiled
 * or filled (a fill amount with a direction, optionally inverted). Changing the sprite name raises
 * OnSpriteChanged with the new name.
 */
using Onyx;
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

	[SerializeField] private UIAtlas m_atlas;
	[SerializeField] private string m_spriteName;
	[SerializeField] private float m_fillAmount = 1f;

	public Type type = Type.Simple;
	public FillDirection fillDirection = FillDirection.Radial360;
	public bool invert;

	public OnyxEvent<UISprite, string> OnSpriteChanged = new OnyxEvent<UISprite, string>();

	public UIAtlas atlas
	{
		get { return m_atlas; }
		set { m_atlas = value; }
	}

	public string spriteName
	{
		get { return m_spriteName; }
		set
		{
			if (m_spriteName == value) return;
			m_spriteName = value;
			OnSpriteChanged.Trigger(this, value);
		}
	}

	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}

	public override Material material
	{
		get { return m_atlas != null ? m_atlas.spriteMaterial : null; }
		set { if (m_atlas != null) m_atlas.spriteMaterial = value; }
	}

	public UIAtlas.Sprite GetAtlasSprite() { return m_atlas != null ? m_atlas.GetSprite(m_spriteName) : null; }

	/// Simple and filled sprites take the pixel size of their atlas rectangle.
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sprite = GetAtlasSprite();
		if (sprite != null && (type == Type.Simple || type == Type.Filled))
		{
			float pixelSize = m_atlas.pixelSize;
			transform.localScale = new Vector3(Mathf.Round(sprite.outer.width * pixelSize), Mathf.Round(sprite.outer.height * pixelSize), 1f);
		}
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}
