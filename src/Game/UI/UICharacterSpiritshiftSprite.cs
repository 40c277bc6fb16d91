/*
 * Holds a sprite, taken from the children when none is assigned, and an object that is switched
 * off every time the selected character changes.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[ExecuteInEditMode]
	public class UICharacterSpiritshiftSprite : UIParentSelectorListener<CharacterStats>
	{
		/// <summary>
		/// Serialized so it can be set in the editor; OnyxAwake fills it only when it is left
		/// empty.
		/// </summary>
		[SerializeField]
		private	UISprite			m_sprite;
		[SerializeField]
		private GameObject			m_disableIfNone;

		[SerializeField]
		private bool				m_useCircleClippedIcon;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			if(m_sprite == null)
			{
				m_sprite = GetComponentInChildren<UISprite>();
			}
		}

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			base.NotifySelectionChanged(selection);
			m_disableIfNone.SetActive(false);
		}
	}
}
