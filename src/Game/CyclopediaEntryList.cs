/*
 * Asset holding the cyclopedia's categories, starting with one empty slot.
 */
using UnityEngine;

namespace Game
{
	public class CyclopediaEntryList : ScriptableObject
	{
		public CyclopediaCategory[] Categories = new CyclopediaCategory[1];
	}
}
