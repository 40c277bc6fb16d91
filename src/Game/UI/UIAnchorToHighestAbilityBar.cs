/*
 * Each frame, retargets the attached UIAnchor to the sizer of the highest ability bar row
 * background, or to no container when none is returned.
 */
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UIAnchor))]
	public class UIAnchorToHighestAbilityBar : MonoBehaviour
	{
		private UIAnchor m_anchor;
		
		private void Awake()
		{
			m_anchor = GetComponent<UIAnchor>();
		}
		
		private void Update()
		{
			UIAbilityBarRowBg rowBackground = UIAbilityBar.Instance.GetHighestRowBackground();
			m_anchor.WidgetContainer = rowBackground ? rowBackground.Sizer : null;
		}
	}
}
