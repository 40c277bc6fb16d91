/*
 * Shows the selected ship's captain trait icon on the attached sprite at pixel-perfect size. With
 * no selection it hides the sprite through alpha 0 rather than disabling it.
 */
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Sets the attached sprite to display the captain trait for the parent ShipConfiguration.")]
	[RequireComponent(typeof(UISprite))]
	public class UIShipCaptainTraitGetter : UIParentSelectorListener<ShipConfiguration>
	{
		private UISprite m_sprite;
		
		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			m_sprite = GetComponent<UISprite>();
		}

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);
			
			if (selection != null)
			{
				// Alpha is restored here because an earlier null selection may have set it to 0.
				m_sprite.alpha = 1;
				selection.GetCaptainTrait().GetCaptainSpriteIcon().CopyDataToSprite(m_sprite);
				m_sprite.MakePixelPerfect();
			}
			else
			{
				m_sprite.alpha = 0;
			}
		}
	}
}
