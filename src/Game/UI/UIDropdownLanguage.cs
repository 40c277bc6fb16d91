/*
 * Fills the dropdown with every language StringTableManager knows, boxed to objects for the menu's
 * options.
 */
using System.Linq;

namespace Game.UI
{
    using UnityEngine;

    [RequireComponent(typeof(UIDropdownMenu))]
	public class UIDropdownLanguage : MonoBehaviour
	{
        UIDropdownMenu m_Dropdown;
		
        void Awake()
		{
            this.m_Dropdown = base.GetComponent<UIDropdownMenu>();
            this.m_Dropdown.Options = StringTableManager.Languages.Cast<object>().ToArray<object>();
		}
	}
}
