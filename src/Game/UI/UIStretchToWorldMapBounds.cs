/*
 * Positions and scales this object so it covers WorldMapController's Bounds, scaled by
 * ScaleMultiplier and shifted by Offset. Values are converted into the UIRoot's space by dividing
 * by the root's scale.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Stretches a parent UIWidget to cover the map bounds gathered in the WorldMapController
	/// </summary>
	[ExecuteInEditMode]
	public class UIStretchToWorldMapBounds : UILayoutComponent
	{
		/// <summary>
		///If unchecked, adjusts the Y scale. Otherwise, adjusts the Z scale.
		/// </summary>
		public bool UseZ;

		/// <summary>
		/// Offset from center to adjust object placement.
		/// </summary>
		public Vector2 Offset;

		/// <summary>
		/// Adjust how big you want your background to be compared to the map.
		/// </summary>
		public float ScaleMultiplier = 1.0f;

		private UIRoot m_root;

		public override void Reposition()
		{
			// The UIRoot is looked up once and cached. Without a UIRoot ancestor, Reposition does
			// nothing.
			if (m_root == null)
			{
				m_root = GetComponentInParent<UIRoot>();
			}

			if (m_root != null)
			{
				// Position is always divided by the root scale, but width and height are divided
				// only when a UIWidget is present. Example: center x 200 with root scale 0.5 gives
				// local x 400 plus Offset.x.
				bool usingUIWidgets = GetComponent<UIWidget>();

				// Send the bounds to the N1 Widget for map location.
				transform.localPosition = new Vector3((SingletonBehavior<WorldMapController>.Instance.Bounds.center.x / m_root.transform.localScale.x) + Offset.x,
					(SingletonBehavior<WorldMapController>.Instance.Bounds.center.y / m_root.transform.localScale.y) + Offset.y,
					transform.localPosition.z);

				float width =  SingletonBehavior<WorldMapController>.Instance.Bounds.width * ScaleMultiplier;
				if (usingUIWidgets)
				{
					width = width / m_root.transform.localScale.x;
				}

				float height = SingletonBehavior<WorldMapController>.Instance.Bounds.height * ScaleMultiplier;
				if (usingUIWidgets)
				{
					height = height / m_root.transform.localScale.y;
				}

				// When UseZ is false the scale is (width, height, 1), and when it is true it is
				// (width, 1, height).
				transform.localScale = new Vector3(width, !UseZ ? height : 1, !UseZ ? 1 : height);
			}
		}
	}
}
