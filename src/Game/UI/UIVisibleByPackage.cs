/*
 * Shows or hides this object's widget and panel every frame, through alpha, depending on whether
 * the active product package shares any flag with Packages. Invert reverses the result.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	/**
	 * Enables or disables a Widget based on the currently running product package
	 */
	public class UIVisibleByPackage : MonoBehaviour
	{
		[EnumFlags]
		public ProductPackage Packages;

		public bool Invert;

		private UIWidget m_Widget;
		private UIPanel m_Panel;

		void Start()
		{
			m_Widget = GetComponent<UIWidget>();
			m_Panel = GetComponent<UIPanel>();
		}

		void Update()
		{
			// Example with Invert false: any shared flag makes the AND non-None, so the comparison
			// is false and false == false gives visible. No overlap gives hidden, and Invert true
			// flips both cases.
			bool IsSelected = Invert == (ProductPackage.None == (ProductConfiguration.ActivePackage & Packages));

			if (m_Widget)
			{
				m_Widget.alpha = IsSelected ? 1f : 0f;
			}

			if (m_Panel)
			{
				m_Panel.alpha = IsSelected ? 1f : 0f;
			}
		}
	}
}
