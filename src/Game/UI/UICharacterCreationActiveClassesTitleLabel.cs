/*
 * Shows the active class count of the selected creation character against the game's maximum,
 * joined by a forward slash and placed after a title string. A missing selection counts as 0
 * classes.
 */
using TMPro;
using Game.GameData;

namespace Game.UI
{
	[UnityEngine.RequireComponent( typeof(TextMeshPro) )]
	public class UICharacterCreationActiveClassesTitleLabel : UIParentSelectorListener< CharacterCreationCharacter >
	{
		protected override void NotifySelectionChanged( CharacterCreationCharacter selection )
		{
			base.NotifySelectionChanged( selection );
			if( m_label == null )
			{
				m_label = GetComponent< TextMeshPro >();
			}

			int classCount = selection != null ? selection.GetClassCount() : 0;
			string value = classCount + StringUtil.FORWARD_SLASH +CharacterProgressionGameData.Instance.MaxClasses.ToStringLocal();

			m_label.text = GuiStringTable.GetText( 2906 ) + GuiStringTable.Format( 1731, value );
		}

		private TextMeshPro m_label;
	}
}
