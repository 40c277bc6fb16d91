/*
 * Data holder for a row background: its sizing and pointer widgets.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIAbilityBarRowBg : MonoBehaviour
	{
		public UIWidget Sizer;
		public UIWidget Pointer;
	}
}
