/*
 * Picks colours for a character from the colour lists of its subrace (skin, hair, eyes...), such
 * as a random one for a new character.
 */
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	public static class UIColorPairSelector
	{
		/// A random colour of the subrace's list for the kind; white when the list is empty.
		public static Color GetRandomColor(CharacterColorType type, SubraceGameData subrace)
		{
			IEnumerable<Color> list = ColorListManager.GetColorList(type, subrace);
			List<Color> colors = list != null ? list.ToList() : new List<Color>();
			return colors.Count > 0 ? colors[Random.Range(0, colors.Count)] : Color.white;
		}
	}
}
