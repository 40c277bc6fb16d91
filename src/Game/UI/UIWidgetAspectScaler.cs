/*
 * Sets localScale to the sprite or texture's native size, or to forced native values, then scales
 * that size while keeping its width/height ratio. Reposition runs on validate, on layout, and
 * whenever an attached UISprite changes its sprite. Only UISprite changes are watched, and texture
 * changes are not.
 */
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Scales the attached sprite while maintaining its aspect ratio.
	/// </summary>
	[ClassTooltip("Scales the attached sprite while maintaining its aspect ratio.")]
	[ExecuteInEditMode]
	public class UIWidgetAspectScaler : UILayoutComponent
	{
		[Tooltip("If set, fixes the width of the sprite.")]
		[SerializeField]
		private int m_width;

		[Tooltip("If set, fixes the height of the sprite.")]
		[SerializeField]
		private int m_height;

		[Tooltip("If set, restricts the maximum size of the sprite on any dimension.")]
		[SerializeField]
		private int m_maxDimension;

		[Tooltip("If set, pretends the native width of the asset is this value.")]
		[SerializeField]
		private int m_forceNativeWidth;

		[Tooltip("If set, pretends the native height of the asset is this value.")]
		[SerializeField]
		private int m_forceNativeHeight;

		private UIWidget m_widget;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			if (m_widget == null)
			{
				m_widget = GetComponent<UIWidget>();
			}

			UISprite sprite = m_widget as UISprite;
			if (sprite)
			{
				// Only a UISprite raises this event, so a UITexture is resized only by layout or
				// validation.
				sprite.OnSpriteChanged.Subscribe(OnSpriteChanged);
			}
		}

		protected override void OnyxDestroy()
		{
			UISprite sprite = (m_widget as UISprite);
			if (sprite)
			{
				sprite.OnSpriteChanged.UnsubscribeSafe(OnSpriteChanged);
			}

			base.OnyxDestroy();
		}

		protected override void OnyxValidate()
		{
			base.OnyxValidate();
			// Reapplies the size whenever inspector values change in the editor.
			Reposition();
		}

		private void OnSpriteChanged(UISprite sender, string sprite)
		{
			Reposition();
		}

		public override void Reposition()
		{
			if (m_widget == null)
			{
				m_widget = GetComponent<UIWidget>();
			}

			UISprite sprite = (m_widget as UISprite);
			UITexture texture = (m_widget as UITexture);

			float spriteWidth;
			// A forced native size takes precedence over the asset's own size.
			if (m_forceNativeWidth != 0)
			{
				spriteWidth = m_forceNativeWidth;
			}
			else if (sprite)
			{
				var atlasSprite = sprite.GetAtlasSprite();
				// A sprite missing from its atlas counts as size 1.
				spriteWidth = (atlasSprite == null) ? 1 : atlasSprite.outer.width;
			}
			else if (texture && texture.mainTexture)
			{
				spriteWidth = texture.mainTexture.width;
			}
			else
			{
				// With neither a sprite nor a texture, Reposition returns and leaves the scale
				// untouched.
				return;
			}

			float spriteHeight;
			if (m_forceNativeHeight != 0)
			{
				spriteHeight = m_forceNativeHeight;
			}
			else if (sprite)
			{
				var atlasSprite = sprite.GetAtlasSprite();
				spriteHeight = (atlasSprite == null) ? 1 : atlasSprite.outer.height;
			}
			else if (texture && texture.mainTexture)
			{
				spriteHeight = texture.mainTexture.height;
			}
			else
			{
				return;
			}

			// Computed before any resizing, so every branch below keeps the native ratio.
			float aspectRatio = spriteWidth / spriteHeight;
			// Only one rule applies, checked in this order: m_maxDimension, then m_width, then
			// m_height. The max rule only shrinks. Example: 400x200 with max 100 gives 100x50.
			// Equal sides go to the height branch.
			if (m_maxDimension > 0)
			{
				if (spriteWidth > spriteHeight)
				{
					if (spriteWidth > m_maxDimension)
					{
						spriteWidth = m_maxDimension;
						spriteHeight = spriteWidth / aspectRatio;
					}
				}
				else
				{
					if (spriteHeight > m_maxDimension)
					{
						spriteHeight = m_maxDimension;
						spriteWidth = spriteHeight * aspectRatio;
					}
				}
			}
			else if (m_width > 0)
			{
				// Example: m_width 64 on a 400x200 source gives 64x32.
				spriteWidth = m_width;
				spriteHeight = spriteWidth / aspectRatio;
			}
			else if (m_height > 0)
			{
				spriteHeight = m_height;
				spriteWidth = spriteHeight * aspectRatio;
			}

			// Writes the scale only when it changes, keeping z.
			if (spriteWidth != transform.localScale.x || spriteHeight != transform.localScale.y)
			{
				transform.localScale = new Vector3(spriteWidth, spriteHeight, transform.localScale.z);
			}
		}
	}
}
