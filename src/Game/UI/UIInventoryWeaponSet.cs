/*
 * The two weapon slots (primary and secondary) of one of a character's weapon sets, shown in the
 * inventory. Load binds it to the character; LoadWeaponSet shows the set at the index, or empties
 * the slots for none.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIInventoryWeaponSet : OnyxBehavior
	{
		public UIInventoryGridItem PrimarySlot;
		public UIInventoryGridItem SecondarySlot;

		public GameObject Owner { get; private set; }
		public int SetIndex { get; private set; } = -1;

		public void Load(GameObject owner)
		{
			Owner = owner;
		}

		public void LoadWeaponSet(int index, WeaponSet set)
		{
			SetIndex = index;
			if (PrimarySlot) PrimarySlot.SetItem(set != null ? set.PrimaryWeapon : null);
			if (SecondarySlot) SecondarySlot.SetItem(set != null ? set.SecondaryWeapon : null);
		}
	}
}
