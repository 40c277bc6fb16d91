/*
 * Pairs an auto-attack setting with a string-table ID, so that a dropdown can hold the setting and
 * show its localized text.
 */
using Game;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	public struct UICharacterAutoAttackDropdownData
	{
		public AutoAttackType Setting;
		public int StringID;

		public UICharacterAutoAttackDropdownData(AutoAttackType setting, int stringID)
		{
			Setting = setting;
			StringID = stringID;
		}

		public override string ToString()
		{
			return GuiStringTable.GetText(StringID);
		}
	}
}
