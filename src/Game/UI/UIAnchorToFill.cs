/*
 * Keeps a UIAnchor's pixel offset pinned to the moving edge of a filled sprite's fill, so an
 * attached widget follows a bar as it fills. While enabled, it registers the anchor as depending
 * on this component's position, and this component as depending on the sprite's size and position.
 * Reposition then rewrites one axis of the anchor offset from the fill amount and the sprite's
 * scale. Only the anchor sides listed for each fill direction and invert setting are adjusted.
 */
using UnityEngine;

namespace Game.UI
{
	/// Anchors/aligns this widget to the edge of the fill of a filled sprite.
	/// This class references the fill amount to update its position.
	[RequireComponent(typeof(UIAnchor))]
	public class UIAnchorToFill : UILayoutComponent
	{
		/// <summary>
		/// Optional. When it is unset or not a Filled sprite, Reposition does nothing.
		/// </summary>
		[SerializeField] private UISprite SpriteTarget;
		
		private UIAnchor m_anchor;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_anchor = GetComponent<UIAnchor>();
		}
		
		protected override void OnyxEnable()
		{
			IUILayoutExtender.RegisterDependent(this, m_anchor, DependencyType.Position);
			if(SpriteTarget)
			{
				IUILayoutExtender.RegisterDependent(SpriteTarget, this, UILayoutData.DependencySizeAndPosition);
			}
			
			base.OnyxEnable();
		}
		
		protected override void OnyxDisable()
		{
			// Removes exactly the dependencies added in OnyxEnable, with the same arguments, so
			// enable and disable stay paired.
			IUILayoutExtender.UnregisterDependent(this, m_anchor, DependencyType.Position);
			if(SpriteTarget)
			{
				IUILayoutExtender.UnregisterDependent(SpriteTarget, this, UILayoutData.DependencySizeAndPosition);
			}

			base.OnyxDisable();
		}

		public override void Reposition()
		{
			if(!m_anchor || !SpriteTarget || SpriteTarget.type != UISprite.Type.Filled) { return; }
			
			// The offset is the unfilled share, 1 - fillAmount, times the sprite's local scale.
			// For example, fillAmount 0.75 and scale x 200 give 50, so a left-side anchor gets x =
			// -50 and keeps its y offset.
			if(SpriteTarget.fillDirection == UISprite.FillDirection.Horizontal)
			{
				if(SpriteTarget.invert)
				{
					// Anchor sides not named in a branch leave PixelOffset unchanged.
					if(m_anchor.AnchorSide == UIAnchor.Side.Right ||
						m_anchor.AnchorSide == UIAnchor.Side.TopRight ||
						m_anchor.AnchorSide == UIAnchor.Side.BottomRight)
					{
						m_anchor.PixelOffset = new Vector2((1 - SpriteTarget.fillAmount) * SpriteTarget.transform.localScale.x, m_anchor.PixelOffset.y);
					}
				}
				else if(m_anchor.AnchorSide == UIAnchor.Side.Left ||
					m_anchor.AnchorSide == UIAnchor.Side.TopLeft ||
					m_anchor.AnchorSide == UIAnchor.Side.BottomLeft)
				{
					m_anchor.PixelOffset = new Vector2(-(1 - SpriteTarget.fillAmount) * SpriteTarget.transform.localScale.x, m_anchor.PixelOffset.y);
				}
			}
			else if(SpriteTarget.fillDirection == UISprite.FillDirection.Vertical)
			{
				if(SpriteTarget.invert)
				{
					if(m_anchor.AnchorSide == UIAnchor.Side.Bottom ||
						m_anchor.AnchorSide == UIAnchor.Side.BottomLeft ||
						m_anchor.AnchorSide == UIAnchor.Side.BottomRight)
					{
						m_anchor.PixelOffset = new Vector2(m_anchor.PixelOffset.x, (1 - SpriteTarget.fillAmount) * SpriteTarget.transform.localScale.y);
					}
				}
				else if(m_anchor.AnchorSide == UIAnchor.Side.Top ||
					m_anchor.AnchorSide == UIAnchor.Side.TopLeft ||
					m_anchor.AnchorSide == UIAnchor.Side.TopRight)
				{
					// Same rule on y. For example, fill 0.5 with scale y 80 gives a top-side
					// anchor y = -40 and keeps its x offset.
					m_anchor.PixelOffset = new Vector2(m_anchor.PixelOffset.x, -(1 - SpriteTarget.fillAmount) * SpriteTarget.transform.localScale.y);
				}
			}
		}
		
		/// <summary>
		/// Whatever flags arrive, only position is passed on to dependents.
		/// </summary>
		public override DependencyTypeFlags GetOutgoingFlags(DependencyTypeFlags incomingTypes)
		{
			return DependencyTypeFlags.Position;
		}
	}
}
