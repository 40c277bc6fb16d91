/*
 * Holds one character's equipped items: an array of non-weapon slots indexed by EquipmentSlot
 * values below PrimaryWeapon, an array of WeaponSet objects that each carry a primary and
 * secondary weapon, a selected-set index, and two prop fields. The selected set supplies the
 * PrimaryWeapon and SecondaryWeapon slots. The lowest-indexed other non-null set supplies
 * PrimaryWeapon2 and SecondaryWeapon2, so slot lookup, set switching and re-equipping all resolve
 * weapons through GetSelectedWeaponSet and GetFirstAlternateWeaponSet. Save and LoadVersion1 write
 * and read one binary layout, and PostLoad then marks each enumerated item as equipped here.
 * Owner, set by SetOwner, is passed to every Equip and UnEquip call, so it has to be assigned
 * before gear is built or moved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using Onyx;
using Game.GameData;
using Object = UnityEngine.Object;

namespace Game
{
    /// <summary>
    /// Serves as a binary and JSON persistent object, as an item container, and as an enumerable of
    /// every equipped item. All saved state sits in the nested PersistentData instance, and the
    /// public properties forward to it.
    /// </summary>
    [Serializable]
    public class EquipmentSet : IPersistentData, IPersistentDataJson, IItemContainer, IEnumerable<Item>
    {
        #region IGameData Members

        /// <summary>
        /// Returned by GetTypeID. The save code below writes such an ID ahead of each child object,
        /// and the loader maps it back to a type with
        /// SaveLoadManager.GetObjectTypeForIPersistentGuid.
        /// </summary>
        public static readonly System.Guid TypeID = new System.Guid("6930fc70-f09a-4e62-b172-7bbf8bf80ef3");

		// Persistent-data Version --
		public const int SaveVersion = 1;
		/// <summary>
		/// Records the version passed to the last Load call so the switch can dispatch on it. It is
		/// not serialized, and a fresh instance holds 0.
		/// </summary>
		[NonSerialized] private int m_loadVersion = 0;

		/// <summary>
		/// Single holder of everything Save writes and LoadVersion1 reads, so replacing this object
		/// replaces the whole persisted state.
		/// </summary>
		[HideInInspector]
		private EquipmentSet.PersistentData m_persistentEquipmentSet = new EquipmentSet.PersistentData();
		/// <summary>
		/// Its fields are marked NonSerialized, so serializers skip them; Save and LoadVersion1
		/// write and read them by hand instead.
		/// </summary>
		[Serializable]
		private class PersistentData
		{
			/// <summary>
			/// Index into WeaponSets. It starts at 0, and any value past the end of the array makes
			/// GetSelectedWeaponSet return null instead of throwing.
			/// </summary>
			[NonSerialized]	public int SelectedWeaponSet;
			/// <summary>
			/// Starts as an empty array rather than null, so the loops over WeaponSets run zero
			/// times before starting gear is created.
			/// </summary>
			[NonSerialized]	public WeaponSet[] WeaponSets = new WeaponSet[0];
			/// <summary>
			/// ValidateArraySize restores this length after a load or an assignment changes it.
			/// GetItemInSlot, EquipItem and UnEquipItem treat any slot whose integer value is below
			/// Slots.Length as an armor slot in this array.
			/// </summary>
			[NonSerialized]	public Equippable[] Slots = new Equippable[(int)GameData.EquipmentSlot.PrimaryWeapon]; // the slots before the weapons, which lie in the weapon sets
		}

		// METHOD
		public virtual System.Guid GetTypeID() { return EquipmentSet.TypeID; }

		// METHOD
		public virtual int GetSaveVersion() { return SaveVersion; }

		// Properties ---
		public int SelectedWeaponSet { get { return m_persistentEquipmentSet.SelectedWeaponSet; } set { m_persistentEquipmentSet.SelectedWeaponSet = value; } }
		/// <summary>
		/// Assigning this setter replaces the array wholesale. InstantiateStartingItems and
		/// CopyItemSet rebuild weapon sets this way rather than editing elements.
		/// </summary>
		public WeaponSet[] WeaponSets { get { return m_persistentEquipmentSet.WeaponSets; } set { m_persistentEquipmentSet.WeaponSets = value; } } 
		/// <summary>
		/// If a different length is assigned here, ValidateArraySize copies the array back to the
		/// length derived from EquipmentSlot.PrimaryWeapon.
		/// </summary>
		public Equippable[] Slots { get { return m_persistentEquipmentSet.Slots; } set { m_persistentEquipmentSet.Slots = value; } }

		// METHOD
		public virtual void PreSave()
		{
		}

		// METHOD
		public virtual bool ShouldSave()
		{
			// The set is always included in a save, even when every slot is empty.
			return true;
		}

		// METHODS --
		public virtual void Save(BinaryWriter writer)
		{
			// Hurtful Auto-Code --
			PersistentUtils.WriteInt(writer, m_persistentEquipmentSet.SelectedWeaponSet);
			{
				// A null array is written as a count of 0. LoadVersion1 then resizes the existing
				// array to length 0, so a null comes back as an empty array.
				if (m_persistentEquipmentSet.WeaponSets == null)
				{
					PersistentUtils.WriteInt(writer, 0);
				}
				else
				{
					// The layout is the count, then for each element a presence bool and, when
					// present, the child's save version, its type Guid and its own payload. For
					// example, two sets with the second null give: 2, true, version, Guid,
					// payload, false.
					PersistentUtils.WriteInt(writer, m_persistentEquipmentSet.WeaponSets.Length);
					for (int i = 0; i < m_persistentEquipmentSet.WeaponSets.Length; i++)
					{
						// A null element is still written as a single false so that later elements
						// keep their indices when loaded.
						if (m_persistentEquipmentSet.WeaponSets[i] == null)
						{
							PersistentUtils.WriteBool(writer, false);
						}
						else
						{
							PersistentUtils.WriteBool(writer, true);
							// The version has to come before the Guid, because LoadVersion1 reads
							// them in that order at the matching position.
							PersistentUtils.WriteInt(writer, m_persistentEquipmentSet.WeaponSets[i].GetSaveVersion());
							PersistentUtils.WriteGuid(writer, m_persistentEquipmentSet.WeaponSets[i].GetTypeID());
							// PreSave runs on each child immediately before its own Save, inside
							// this object's write.
							m_persistentEquipmentSet.WeaponSets[i].PreSave();
							m_persistentEquipmentSet.WeaponSets[i].Save(writer);
						}
					}
				}
			}
			{
				// Armor slots use the same count-flag-version-Guid-payload layout as the weapon
				// sets, written after them.
				if (m_persistentEquipmentSet.Slots == null)
				{
					PersistentUtils.WriteInt(writer, 0);
				}
				else
				{
					PersistentUtils.WriteInt(writer, m_persistentEquipmentSet.Slots.Length);
					for (int i = 0; i < m_persistentEquipmentSet.Slots.Length; i++)
					{
						if (m_persistentEquipmentSet.Slots[i] == null)
						{
							PersistentUtils.WriteBool(writer, false);
						}
						else
						{
							PersistentUtils.WriteBool(writer, true);
							PersistentUtils.WriteInt(writer, m_persistentEquipmentSet.Slots[i].GetSaveVersion());
							PersistentUtils.WriteGuid(writer, m_persistentEquipmentSet.Slots[i].GetTypeID());
							m_persistentEquipmentSet.Slots[i].PreSave();
							m_persistentEquipmentSet.Slots[i].Save(writer);
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes only the selected index and the non-null children, each preceded by a comma and a
		/// Type Guid. No counts, versions or positions of null entries appear in this output.
		/// </summary>
		public virtual void SaveJson(StringBuilder writer)
		{
			// Hurtful Auto-Code --
			PersistentUtils.WriteJsonInt(writer, "SelectedWeaponSet", m_persistentEquipmentSet.SelectedWeaponSet);
			{
				if (m_persistentEquipmentSet.WeaponSets != null)
				{
					for (int i = 0; i < m_persistentEquipmentSet.WeaponSets.Length; i++)
					{
						if (m_persistentEquipmentSet.WeaponSets[i] != null)
						{
							PersistentUtils.WriteJsonComma(writer);
							PersistentUtils.WriteJsonGuid(writer, "Type", m_persistentEquipmentSet.WeaponSets[i].GetTypeID());
							m_persistentEquipmentSet.WeaponSets[i].PreSave();
							m_persistentEquipmentSet.WeaponSets[i].SaveJson(writer);
						}
					}
				}
			}
			{
				if (m_persistentEquipmentSet.Slots != null)
				{
					for (int i = 0; i < m_persistentEquipmentSet.Slots.Length; i++)
					{
						if (m_persistentEquipmentSet.Slots[i] != null)
						{
							PersistentUtils.WriteJsonComma(writer);
							PersistentUtils.WriteJsonGuid(writer, "Type", m_persistentEquipmentSet.Slots[i].GetTypeID());
							m_persistentEquipmentSet.Slots[i].PreSave();
							m_persistentEquipmentSet.Slots[i].SaveJson(writer);
						}
					}
				}
			}
		}

		// METHODS
		public virtual void Load(BinaryReader reader, int version)
		{
			// Version Register --
			m_loadVersion = version;
			// Registers with SaveLoadManager before any bytes are read, and even for versions that
			// the switch then rejects.
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

			// Only version 1 has a reader. Any other value, including 0, reaches the default
			// branch and throws.
			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into EquipmentSet.");
			}
		}

		/// <summary>
		/// Only registers this object as loaded with version 1. It reads nothing from jsonReader,
		/// so the fields keep whatever values they already had.
		/// </summary>
		public virtual void LoadJson(JsonTextReader jsonReader)
		{
			// Version Register --
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}

		/// <summary>
		/// Reads back exactly the layout Save writes, in the same order: the selected index, the
		/// weapon sets, then the armor slots.
		/// </summary>
		private void LoadVersion1(BinaryReader reader)
		{
			// Hurtful Auto-Code --
			m_persistentEquipmentSet.SelectedWeaponSet = PersistentUtils.ReadInt(reader);
			{
				// The stored element count sets the array length before any element is read.
				int iArraySize = PersistentUtils.ReadInt(reader);
				// A null array is allocated at the stored size. Otherwise the existing array is
				// resized on the next line, which keeps the elements at the indices both lengths
				// share.
				if (m_persistentEquipmentSet.WeaponSets == null) { m_persistentEquipmentSet.WeaponSets = new WeaponSet[iArraySize]; }
				// Because the array is resized rather than recreated, an index whose presence flag
				// is false is left untouched and keeps any set already at that position.
				if (m_persistentEquipmentSet.WeaponSets.Length != iArraySize) { System.Array.Resize(ref m_persistentEquipmentSet.WeaponSets, iArraySize); }
				System.Type persistentType;
				bool bPersistentExists;
				int iPersistentVersion;
				for (int i = 0; i < iArraySize; i++)
				{
					// Each element starts with a presence flag. A false flag means nothing else
					// was written for that index.
					bPersistentExists = PersistentUtils.ReadBool(reader);
					if (bPersistentExists == true)
					{
						// The child's own save version is read first and handed to its Load, so
						// the child can pick its own reader.
						iPersistentVersion = PersistentUtils.ReadInt(reader);
						persistentType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
						// The Guid is mapped to a concrete type and instantiated through its
						// public parameterless constructor. The "as" cast yields null for a type
						// that is not a WeaponSet.
						m_persistentEquipmentSet.WeaponSets[i] = System.Activator.CreateInstance(persistentType) as WeaponSet;
						// The child consumes exactly the bytes its Save wrote, which leaves the
						// reader positioned at the next flag.
						m_persistentEquipmentSet.WeaponSets[i].Load(reader, iPersistentVersion);
					}
				}
			}
			{
				// Same scheme as the weapon sets. The stored count replaces the slot length, which
				// ValidateArraySize can later correct.
				int iArraySize = PersistentUtils.ReadInt(reader);
				if (m_persistentEquipmentSet.Slots == null) { m_persistentEquipmentSet.Slots = new Equippable[iArraySize]; }
				if (m_persistentEquipmentSet.Slots.Length != iArraySize) { System.Array.Resize(ref m_persistentEquipmentSet.Slots, iArraySize); }
				System.Type persistentType;
				bool bPersistentExists;
				int iPersistentVersion;
				for (int i = 0; i < iArraySize; i++)
				{
					bPersistentExists = PersistentUtils.ReadBool(reader);
					if (bPersistentExists == true)
					{
						iPersistentVersion = PersistentUtils.ReadInt(reader);
						persistentType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
						m_persistentEquipmentSet.Slots[i] = System.Activator.CreateInstance(persistentType) as Equippable;
						m_persistentEquipmentSet.Slots[i].Load(reader, iPersistentVersion);
					}
				}
			}
		}

		#endregion


		// Blagh.
		public Equippable Head { get { return Slots[(int) GameData.EquipmentSlot.Head]; } }
		/// <summary>
		/// Each of these getters indexes Slots by the enum value, so Slots must be at least that
		/// long; Chest reads the Armor slot.
		/// </summary>
		public Equippable Neck { get { return Slots[(int) GameData.EquipmentSlot.Neck]; } }
		public Equippable Cape { get { return Slots[(int) GameData.EquipmentSlot.Cape]; } }
		public Equippable Chest { get { return Slots[(int) GameData.EquipmentSlot.Armor]; } }
		public Equippable Hands { get { return Slots[(int) GameData.EquipmentSlot.Hands]; } }
		public Equippable RightHandRing { get { return Slots[(int) GameData.EquipmentSlot.RightRing]; } }
		public Equippable LeftHandRing { get { return Slots[(int) GameData.EquipmentSlot.LeftRing]; } }
		public Equippable Feet { get { return Slots[(int) GameData.EquipmentSlot.Feet]; } }
		public Equippable Waist { get { return Slots[(int) GameData.EquipmentSlot.Waist]; } }
		public Equippable GrimoireOrTrinket { get { return Slots[(int) GameData.EquipmentSlot.GrimoireOrTrinket]; } }
		public Equippable Pet { get { return Slots[(int) GameData.EquipmentSlot.Pet]; } }

		/// <summary>
		/// Comes only from the selected weapon set. It is null when SelectedWeaponSet points past
		/// the array or at a null element.
		/// </summary>
		public Equippable PrimaryWeapon
		{
			get
			{
				var weaponSet = GetSelectedWeaponSet();
				if (weaponSet != null)
				{
					return weaponSet.PrimaryWeapon;
				}
				return null;
			}
		}

		/// <summary>
		/// Mirrors PrimaryWeapon for the selected set's secondary weapon.
		/// </summary>
		public Equippable SecondaryWeapon
		{
			get
			{
				var weaponSet = GetSelectedWeaponSet();
				if (weaponSet != null)
				{
					return weaponSet.SecondaryWeapon;
				}
				return null;
			}
		}

		/// <summary>
		/// Props live outside PersistentData, so Save never writes them. They are only reached
		/// through GetItemInSlot, GetSlot, EquipItem and UnEquipItem.
		/// </summary>
		public Equippable PrimaryProp
		{
			get { return m_primaryProp; }
			set { m_primaryProp = value; }
		}

		public Equippable SecondaryProp
		{
			get { return m_secondaryProp; }
			set { m_secondaryProp = value; }
		}

		/// <summary>
		/// Only SetOwner assigns this, and it is null until that call.
		/// </summary>
		public GameObject Owner { get; private set; }

		/// <summary>
		/// Walks the enumerator, which covers the armor slots and the real weapons of every set,
		/// and points each item back at this container as equipped. Props are not enumerated and
		/// are left as they are.
		/// </summary>
		public void PostLoad()
		{
			// Set location of all items in the equipment set to be "Equipped"
			foreach (var item in this)
			{
				item.Location = Item.ItemLocation.Equipped;
				item.StoredInventory = this;
			}
		}

		/// <summary>
		/// Matches by reference. If ws is not in the array nothing happens, and a match is
		/// forwarded to the index overload, which performs the unequip and equip swap.
		/// </summary>
		public void SelectWeaponSet(WeaponSet ws)
		{
			for (int i = 0; i < WeaponSets.Length; ++i) {
				if (WeaponSets[i] == ws) {
					SelectWeaponSet(i);
					return;
				}
			}
		}

		/// <summary>
		/// Iterator for iterating over all the items in the set.
		/// for(var piece in equipmentSet) {
		/// }
		/// </summary>
		public IEnumerator<Item> GetEnumerator()
		{
			// Cape is yielded before Neck, so the enumeration order does not follow the slot enum
			// order.
			if (Head != null) yield return Head;
			if (Cape != null) yield return Cape;
			if (Neck != null) yield return Neck;
			if (Chest != null) yield return Chest;
			if (Hands != null) yield return Hands;
			if (RightHandRing != null) yield return RightHandRing;
			if (LeftHandRing != null) yield return LeftHandRing;
			if (Feet != null) yield return Feet;
			if (Waist != null) yield return Waist;
			if (GrimoireOrTrinket != null) yield return GrimoireOrTrinket;
			if (Pet != null) yield return Pet;

			// Every weapon set is visited, not just the selected one. Weapons are read through
			// RealPrimaryWeapon and RealSecondaryWeapon rather than the PrimaryWeapon and
			// SecondaryWeapon accessors used elsewhere.
			foreach (var weaponSet in WeaponSets)
			{
				if (weaponSet.RealPrimaryWeapon != null)
				{
					yield return weaponSet.RealPrimaryWeapon;
				}
				if (weaponSet.RealSecondaryWeapon != null)
				{
					yield return weaponSet.RealSecondaryWeapon;
				}
			}
		}

		/// <summary>
		/// The non-generic form forwards to the generic iterator so the foreach statements in this
		/// class and elsewhere share one order.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		[Serializable]
		public delegate void WeaponSetChanged(GameObject sender, WeaponSet newSet);

		public const int MaxWeaponSets = 4;

		/// <summary>
		/// Holds a survived copy of the primary weapon when spawning a new weapon on change.
		/// </summary>
		public Equippable PushedPrimaryWeapon
		{
			get { return m_pushedPrimaryWeapon; }
			set { m_pushedPrimaryWeapon = value; }
		}

		/// <summary>
		/// Holds a survived copy of the secondary weapon when spawning a new weapon on chage.
		/// </summary>
		public Equippable PushedSecondaryWeapon
		{
			get { return m_pushedSecondaryWeapon; }
			set { m_pushedSecondaryWeapon = value; }
		}

		/// <summary>
		/// The set is not empty as soon as any armor slot is filled. A weapon set counts as empty
		/// when it is null or its own IsEmpty returns true. Props are not checked.
		/// </summary>
		public bool IsEmpty()
		{
			for (int i = 0; i < Slots.Length; ++i) {
				if (Slots[i] != null) return false;
			}

			for (int i = 0; i < WeaponSets.Length; ++i) {
				if (WeaponSets[i] != null && !WeaponSets[i].IsEmpty()) return false;
			}

			return true;
		}

		public bool IsWieldingTwoHandedWeapon
		{
			// True only when the selected set's primary weapon is permitted in
			// BothPrimaryAndSecondary. The secondary weapon is not examined.
			get { return PrimaryWeapon != null && PrimaryWeapon.PermittedEquipmentSlot == GameData.PermittedEquipmentSlot.BothPrimaryAndSecondary; }
		}

		/// <summary>
		/// A negative index throws. An index past the end returns null, and an in-range index
		/// returns the element, which may itself be null.
		/// </summary>
		public WeaponSet GetWeaponSet(int index)
		{
			if (index < 0) {
				throw new ArgumentOutOfRangeException("index", index, string.Empty);
			}

			if (index < WeaponSets.Length) {
				return WeaponSets[index];
			} else {
				return null;
			}
		}

		public WeaponSet GetSelectedWeaponSet()
		{
			return GetWeaponSet(SelectedWeaponSet);
		}

		/// <summary>
		/// Returns the lowest-indexed non-null set other than the selected one. For example, with
		/// sets 0 and 2 present, set 1 null and set 0 selected, it returns set 2. If
		/// SelectedWeaponSet is out of range, set 0 qualifies first.
		/// </summary>
		public WeaponSet GetFirstAlternateWeaponSet()
		{
			for (var i = 0; i < WeaponSets.Length; ++i) {
				if (i != SelectedWeaponSet && WeaponSets[i] != null) {
					return WeaponSets[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the same scan as GetFirstAlternateWeaponSet but returns the index, with -1 when no
		/// other non-null set exists.
		/// </summary>
		public int GetFirstAlternateWeaponSetIndex()
		{
			for (var i = 0; i < WeaponSets.Length; ++i) {
				if (i != SelectedWeaponSet && WeaponSets[i] != null) {
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns the first melee attack this equipment has. Will check all weapon sets.
		/// </summary>
		/// <returns>The index of the weapon set containing the melee attack or -1 if there wasn't one.</returns>
		public int GetFirstMeleeWeaponSetIndex(out AttackBase meleeAttack)
		{
			// Scans from index 0, including the selected set, and stops at the first set whose
			// GetMeleeAttack is not null.
			for (var i = 0; i < WeaponSets.Length; ++i) {
				var weaponSet = WeaponSets[i];
				if (weaponSet != null) {
					// The out parameter is overwritten at each non-null set visited. It is reset
					// to null below only when no set matched.
					meleeAttack = weaponSet.GetMeleeAttack();

					if (meleeAttack != null) {
						return i;
					}
				}
			}

			meleeAttack = null;
			return -1;
		}

		/// <summary>
		/// Returns the first ranged attack this equipment has. Will check all weapon sets.
		/// </summary>
		/// <returns>The index of the weapon set containing the ranged attack or -1 if there wasn't one.</returns>
		public int GetFirstRangedWeaponSetIndex(out AttackBase rangedAttack)
		{
			// Same scan as the melee search, using GetRangedAttack.
			for (var i = 0; i < WeaponSets.Length; ++i) {
				var weaponSet = WeaponSets[i];
				if (weaponSet != null) {
					rangedAttack = weaponSet.GetRangedAttack();

					if (rangedAttack != null) {
						return i;
					}
				}
			}

			rangedAttack = null;
			return -1;
		}

		/// <summary>
		/// Restores Slots to one entry per slot value below PrimaryWeapon. If Slots is two entries
		/// too long, the last two items are dropped from the array. If it is two too short, the two
		/// new tail entries are null.
		/// </summary>
		public void ValidateArraySize()
		{
			if (Slots.Length != (int)GameData.EquipmentSlot.PrimaryWeapon) {
				var newSlots = new Equippable[(int)GameData.EquipmentSlot.PrimaryWeapon];
				for (int i = 0; i < Mathf.Min(newSlots.Length, Slots.Length); ++i) {
					newSlots[i] = Slots[i];
				}
				Slots = newSlots;
			}
		}

		/// <summary>
		/// Resizes first so that each index cast to EquipmentSlot names a real armor slot. Items
		/// that fail CanUseSlot for their index are reported, destroyed and cleared, and then each
		/// weapon set checks its own slots.
		/// </summary>
		public void ValidateSlots()
		{
			ValidateArraySize();

			for (int i = 0; i < Slots.Length; ++i) {
				// Null slots are skipped. An item is removed only when its own CanUseSlot check
				// rejects the slot matching its index.
				if (Slots[i] != null && !Slots[i].CanUseSlot((GameData.EquipmentSlot)i)) {
					// The warning reads Owner.name, so SetOwner has to have run first, as
					// InstantiateStartingItems ensures. It is shown on screen for ten seconds
					// under the Design department.
					UIDebug.LogOnScreenWarning(
						StringUtility.Format(
							"Item '{1}' assigned to wrong slot {0} on '{2}'. It has been removed.",
							(GameData.EquipmentSlot)i,
							Slots[i].ItemData.DebugName,
							Owner.name
						),
						Owner,
						UIDebug.Department.Design,
						10.0f
					);

					// The item is destroyed before its slot is nulled, so nothing else in this set
					// still refers to it.
					Slots[i].Destroy();
					Slots[i] = null;
				}
			}

			// Null sets are skipped. Each remaining set applies its own slot rules.
			foreach (var set in WeaponSets) {
				if (set != null) {
					set.ValidateSlots();
				}
			}
		}

		/// <summary>
		/// A negative index throws. An index past the end, or the index already selected, returns
		/// without touching any equipment.
		/// </summary>
		public void SelectWeaponSet(int index)
		{
			if (index < 0) {
				throw new ArgumentOutOfRangeException("index", index, string.Empty);
			}

			if (index >= WeaponSets.Length) {
				return;
			}

			if (index == SelectedWeaponSet) {
				return;
			}

			// Both the old current set and the old alternate set have to be captured before
			// SelectedWeaponSet changes, because GetFirstAlternateWeaponSet depends on that index.
			var currentSet = GetSelectedWeaponSet();
			var alternateSet = GetFirstAlternateWeaponSet();

			// The old alternate set's weapons are released from the PrimaryWeapon2 and
			// SecondaryWeapon2 slots first, then the current set's weapons from the main weapon
			// slots.
			if (alternateSet != null) {
				if (alternateSet.PrimaryWeapon != null) {
					alternateSet.PrimaryWeapon.UnEquip(Owner, GameData.EquipmentSlot.PrimaryWeapon2);
				}

				if (alternateSet.SecondaryWeapon != null) {
					alternateSet.SecondaryWeapon.UnEquip(Owner, GameData.EquipmentSlot.SecondaryWeapon2);
				}
			}

			if (currentSet != null) {
				if (currentSet.PrimaryWeapon != null) {
					currentSet.PrimaryWeapon.UnEquip(Owner, GameData.EquipmentSlot.PrimaryWeapon);
				}

				if (currentSet.SecondaryWeapon != null) {
					currentSet.SecondaryWeapon.UnEquip(Owner, GameData.EquipmentSlot.SecondaryWeapon);
				}
			}

			// For example, with sets 0, 1 and 2 present and set 0 selected, the old pair is 0 and
			// alternate 1. Selecting 2 makes set 2 current and set 0 the new alternate.
			SelectedWeaponSet = index;
			var newSet = GetSelectedWeaponSet();
			var newAlternateSet = GetFirstAlternateWeaponSet();

			// Equipping runs in the reverse of the unequip order: the new alternate set's weapons
			// go into the "2" slots before the new current set's weapons take the main slots.
			if (newAlternateSet != null) {
				if (newAlternateSet.PrimaryWeapon != null) {
					newAlternateSet.PrimaryWeapon.Equip(Owner, GameData.EquipmentSlot.PrimaryWeapon2);
				}

				if (newAlternateSet.SecondaryWeapon != null) {
					newAlternateSet.SecondaryWeapon.Equip(Owner, GameData.EquipmentSlot.SecondaryWeapon2);
				}
			}

			if (newSet != null) {
				if (newSet.PrimaryWeapon != null) {
					newSet.PrimaryWeapon.Equip(Owner, GameData.EquipmentSlot.PrimaryWeapon);
				}

				if (newSet.SecondaryWeapon != null) {
					newSet.SecondaryWeapon.Equip(Owner, GameData.EquipmentSlot.SecondaryWeapon);
				}
			}
		}

		/// <summary>
		/// Destroys and nulls every armor item. Weapons are destroyed through each set's DestroyAll
		/// when includeWeapons is true. The WeaponSets array and the props are kept.
		/// </summary>
		public void DestroyAll(bool includeWeapons = true)
		{
			for (int i = 0; i < Slots.Length; ++i) {
				if (Slots[i] != null) {
					Slots[i].Destroy();
					Slots[i] = null;
				}
			}

			if (includeWeapons) {
				DestroyWeapons();
			}
		}

		/// <summary>
		/// Null sets are skipped. Each set empties its own weapons but stays in the array.
		/// </summary>
		private void DestroyWeapons()
		{
			for (int i = 0; i < WeaponSets.Length; ++i) {
				if (WeaponSets[i] != null) {
					WeaponSets[i].DestroyAll();
				}
			}
		}

		/// <summary>
		/// Runs the copy coroutine to completion within a single call, instead of spreading it over
		/// frames.
		/// </summary>
		public void CopySet(EquipmentSet set, GameObject owner, bool includeWeapons)
		{
			var enumerator = CopyItemSet(set, owner, includeWeapons);

			// The empty do-body simply calls MoveNext until the iterator finishes. Each "yield
			// return null" in CopyItemSet becomes one more loop pass.
			do ; while (enumerator.MoveNext());
		}

		/// <summary>
		/// A null argument returns false at once. Otherwise every slot from Head through
		/// SecondaryWeapon is checked by reference through GetItemInSlot, which resolves weapon
		/// slots via the selected set.
		/// </summary>
		public bool IsEquipped(Equippable checkItem)
		{
			if (checkItem == null) {
				return false;
			}

			// Because GetItemInSlot is used, weapon slot values map to the selected set rather
			// than to array entries.
			for (GameData.EquipmentSlot slot = GameData.EquipmentSlot.Head; slot <= GameData.EquipmentSlot.SecondaryWeapon; ++slot) {
				var item = GetItemInSlot(slot);

				if (item == checkItem) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Uses the same slot range as the reference overload, but matches any item for which
		/// IsInstanceOf returns true for the given data.
		/// </summary>
		public bool IsEquipped(GameData.EquippableGameData itemData)
		{
			for (GameData.EquipmentSlot slot = GameData.EquipmentSlot.Head; slot <= GameData.EquipmentSlot.SecondaryWeapon; ++slot) {
				var item = GetItemInSlot(slot);

				if (item != null && item.IsInstanceOf(itemData)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Besides storing the GameObject, this hands the owner's Equipment component to each
		/// weapon set. Every element of WeaponSets is dereferenced here, so none may be null.
		/// </summary>
		public void SetOwner(GameObject owner)
		{
			Owner = owner;

			var equipment = ComponentUtils.GetComponent<Equipment>(Owner);

			for (int i = 0; i < WeaponSets.Length; ++i) {
				WeaponSets[i].Owner = equipment;
			}
		}

		/// <summary>
		/// Builds the starting gear as a coroutine and yields after each slot, so allocation
		/// spreads across frames when it is run by Unity. The order matters: the owner is set
		/// first, then wrongly placed items are removed with a warning, then everything is
		/// destroyed before new items are allocated.
		/// </summary>
		public IEnumerator InstantiateStartingItems(EquipmentSetReferences references, GameData.EquipmentSetComponent setData, GameObject owner, bool includeWeapons)
		{
			SetOwner(owner);
			ValidateSlots();
			DestroyAll(includeWeapons);
            
			// If the owner lacks an Equipment component, the coroutine ends here, after the old
			// items have already been destroyed.
			var equipment = Owner.GetComponent<Equipment>();

			if (equipment == null) {
				yield break;
			}

			// CIRCLET
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.Head, references.HeadReference.Data, (setData != null ? setData.Head : null), references.HeadNoDrop, references.AlternateHeadReference.Data);
			// Each armor slot takes the reference data first and falls back to the set data
			// through AllocateEquippable. Only Head, Cape and Armor pass an alternate reference.
			yield return null;

			// AMULET
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.Neck, references.NeckReference.Data, (setData != null ? setData.Neck : null), references.NeckNoDrop);
			yield return null;

			// CAPE
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.Cape, references.CapeReference.Data, (setData != null ? setData.Cape : null), references.CapeNoDrop, references.AlternateCapeReference.Data);
			yield return null;

			// ARMOR
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.Armor, references.ChestReference.Data, (setData != null ? setData.Chest : null), references.ChestNoDrop, references.AlternateChestReference.Data);
			yield return null;

			// GAUNT
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.Hands, references.HandsReference.Data, (setData != null ? setData.Hands : null), references.HandsNoDrop);
			yield return null;

			// RING? DOES NOT COME IN A PAIR --
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.RightRing, references.RightHandRingReference.Data, (setData != null ? setData.RightHandRing : null), references.RightHandRingNoDrop);
			yield return null;

			// RING? DOES NOT COME IN A PAIR --
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.LeftRing, references.LeftHandRingReference.Data, (setData != null ? setData.LeftHandRing : null), references.LeftHandRingNoDrop);
			yield return null;

			// BOOT
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.Feet, references.FeetReference.Data, (setData != null ? setData.Feet : null), references.FeetNoDrop);
			yield return null;

			// BELT
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.Waist, references.WaistReference.Data, (setData != null ? setData.Waist : null), references.WaistNoDrop);
			yield return null;

			// GRIMOIRE OR TRINKET
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.GrimoireOrTrinket, references.GrimoireReference.Data, (setData != null ? setData.GrimoireOrTrinket : null), references.GrimoireNoDrop);
			yield return null;

			// PET
			InstantiateStartingItem(equipment, GameData.EquipmentSlot.Pet, references.PetReference.Data, (setData != null ? setData.Pet : null), references.PetNoDrop);
			yield return null;

			// Weapon sets are rebuilt only when includeWeapons is true and WeaponSetReferences is
			// not null. Without references, set data alone creates no weapon sets.
			if (includeWeapons) {
				if (references.WeaponSetReferences != null) {
					var weaponSetCount = references.WeaponSetReferences.Length;
					if (setData != null && setData.WeaponSets != null) {
						// The set count is the larger of the two sources. For example, 2
						// references and 3 set-data entries give 3 sets, and set 2 then takes only
						// set data, with the no-drop flags left false.
						weaponSetCount = Mathf.Max(setData.WeaponSets.Length, weaponSetCount);
					}

					// Instantiate a weapon set for each weapon set reference in the array. Then parse in the equipment set weapon sets and add anything that's missing.
					WeaponSets = new WeaponSet[weaponSetCount];

					// SelectedWeaponSet is not changed here, so it keeps its old value against the
					// new array.
					for (int i = 0; i < WeaponSets.Length; ++i) {
						// Every index gets a new WeaponSet bound to the owner's Equipment, even
						// when neither source supplies a weapon, so no element is null afterwards.
						WeaponSets[i] = new WeaponSet(equipment);

						GameData.EquippableGameData primaryWeaponData = null;
						GameData.EquippableGameData secondaryWeaponData = null;
						bool primaryWeaponNoDrop = false;
						bool secondaryWeaponNoDrop = false;
						GameData.EquippableGameData alternativePrimaryWeaponData = null;
						GameData.EquippableGameData alternativeSecondaryWeaponData = null;

						// Reference data exists only for indices inside the references array.
						// Higher indices keep the null and false defaults set above.
						if (i < references.WeaponSetReferences.Length) {
							primaryWeaponData = references.WeaponSetReferences[i].PrimaryWeaponReference.Data;
							secondaryWeaponData = references.WeaponSetReferences[i].SecondaryWeaponReference.Data;
							primaryWeaponNoDrop = references.WeaponSetReferences[i].PrimaryWeaponNoDrop;
							secondaryWeaponNoDrop = references.WeaponSetReferences[i].SecondaryWeaponNoDrop;
							alternativePrimaryWeaponData = references.WeaponSetReferences[i].AlternatePrimaryWeaponReference.Data;
							alternativeSecondaryWeaponData = references.WeaponSetReferences[i].AlternateSecondaryWeaponReference.Data;
						}

						GameData.EquippableGameData setPrimaryWeapon = null;
						GameData.EquippableGameData setSecondaryWeapon = null;

						// Set data is read only when the index falls inside setData.WeaponSets.
						if (setData != null && setData.WeaponSets != null && i < setData.WeaponSets.Length) {
							setPrimaryWeapon = setData.WeaponSets[i].PrimaryWeapon;
							setSecondaryWeapon = setData.WeaponSets[i].SecondaryWeapon;
						}

						// The primary weapon is placed before the secondary, with a yield between
						// them.
						InstantiateStartingWeaponSet(equipment, GameData.EquipmentSlot.PrimaryWeapon, i, primaryWeaponData, setPrimaryWeapon, primaryWeaponNoDrop, alternativePrimaryWeaponData);
						yield return null;

						InstantiateStartingWeaponSet(equipment, GameData.EquipmentSlot.SecondaryWeapon, i, secondaryWeaponData, setSecondaryWeapon, secondaryWeaponNoDrop, alternativeSecondaryWeaponData);
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// Makes this set a copy of another by cloning each item instead of allocating from data.
		/// Unlike InstantiateStartingItems, it does not run ValidateSlots, and it keeps one yield
		/// per slot so it can run as a coroutine or be drained by CopySet.
		/// </summary>
		public IEnumerator CopyItemSet(EquipmentSet set, GameObject owner, bool includeWeapons)
		{
			SetOwner(owner);
			// Old items are destroyed before the clones are equipped. With includeWeapons false,
			// the existing weapons remain.
			DestroyAll(includeWeapons);

			var equipment = Owner.GetComponent<Equipment>();

			if (equipment == null) {
				yield break;
			}

			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.Head, set.Head);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.Neck, set.Neck);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.Cape, set.Cape);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.Armor, set.Chest);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.Hands, set.Hands);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.RightRing, set.RightHandRing);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.LeftRing, set.LeftHandRing);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.Feet, set.Feet);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.Waist, set.Waist);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.GrimoireOrTrinket, set.GrimoireOrTrinket);
			yield return null;
			CopyItemToStartingItems(equipment, GameData.EquipmentSlot.Pet, set.Pet);
			yield return null;

			// Weapons are copied only when includeWeapons is true and the source array is not
			// null. Otherwise the existing WeaponSets array is kept.
			if (includeWeapons) {
				if (set.WeaponSets != null) {
					var weaponSetCount = set.WeaponSets.Length;

					// The selected index is copied directly rather than through SelectWeaponSet,
					// so no unequip or equip swap runs for it.
					SelectedWeaponSet = set.SelectedWeaponSet;
					WeaponSets = new WeaponSet[weaponSetCount];

					for (int i = 0; i < WeaponSets.Length; ++i) {
						// The new array has the source's length, and each entry gets a fresh
						// WeaponSet before its weapons are cloned in.
						WeaponSets[i] = new WeaponSet(equipment);

						Equippable primaryWeapon = null;
						Equippable secondaryWeapon = null;

						if (i < set.WeaponSets.Length) {
							// Each source set is dereferenced, so source elements must not be
							// null.
							primaryWeapon = set.WeaponSets[i].PrimaryWeapon;
							secondaryWeapon = set.WeaponSets[i].SecondaryWeapon;
						}

						CopyWeaponToStartingItems(equipment, GameData.EquipmentSlot.PrimaryWeapon, i, primaryWeapon);
						yield return null;
						CopyWeaponToStartingItems(equipment, GameData.EquipmentSlot.SecondaryWeapon, i, secondaryWeapon);
						yield return null;
					}
				}
			}
		}

		// This may allocate an equippable from the item manager given the data from the reference or from a set if the reference was empty. If so it will return it.
		private void CopyItemToStartingItems(Equipment equipment, GameData.EquipmentSlot slot, Equippable equippableToCopy)
		{
			// Empty source slots are skipped, and the target slot stays empty because DestroyAll
			// already cleared it.
			if (equippableToCopy == null) {
				// Nothing to copy!
				return;
			}

			// Allocate and equip the new item.
			var newItem = equippableToCopy.Clone() as Equippable;
			// If Clone returns something that is not an Equippable, the cast gives null and
			// nothing is equipped.
			if (newItem != null) {
				equipment.EquipDiscard(newItem, slot, EquipFlags.None);
			}
		}

		// This may allocate an equippable from the item manager given the data from the reference or from a set if the reference was empty. If so it will return it.
		private void InstantiateStartingItem(Equipment equipment, GameData.EquipmentSlot slot, GameData.EquippableGameData slotReference, GameData.EquippableGameData setSlotData, bool noDrop, GameData.EquippableGameData alternativeSlotReference = null)
		{
			// Picks the reference or the set data and allocates an item. Nothing is equipped when
			// both are empty.
			var equippable = AllocateEquippable(slotReference, setSlotData, noDrop, alternativeSlotReference);

			if (equippable != null) {
				equipment.EquipDiscard(equippable, slot, EquipFlags.None);
			}
		}

		/// <summary>
		/// The weapon counterpart of CopyItemToStartingItems, which equips the clone into the given
		/// slot of the given weapon set index.
		/// </summary>
		private void CopyWeaponToStartingItems(Equipment equipment, GameData.EquipmentSlot slot, int weaponSetIndex, Equippable equippableToCopy)
		{
			if (equippableToCopy == null) {
				// Nothing to copy!
				return;
			}

			// Allocate and equip the new weapon.
			var newWeapon = equippableToCopy.Clone() as Equippable;
			if (newWeapon != null) {
				equipment.EquipDiscard(newWeapon, slot, weaponSetIndex, EquipFlags.None);
				// Set after EquipDiscard, so the source's sheathed state is the final value on the
				// clone.
				newWeapon.IsSheathed = equippableToCopy.IsSheathed;
			}
		}

		// This may allocate an equippable from the item manager given the data from the reference or from a set if the reference was empty. If so it will return it.
		private Equippable InstantiateStartingWeaponSet(Equipment equipment, GameData.EquipmentSlot slot, int weaponSetIndex, GameData.EquippableGameData slotReference, GameData.EquippableGameData setSlotData, bool noDrop, GameData.EquippableGameData alternativeSlotReference = null)
		{
			// Unlike the armor version, this returns the allocated weapon, or null when neither
			// data source held an item.
			var equippable = AllocateEquippable(slotReference, setSlotData, noDrop, alternativeSlotReference);

			if (equippable != null) {
				equipment.EquipDiscard(equippable, slot, weaponSetIndex, EquipFlags.None);
			}

			return equippable;
		}

		/// <summary>
		/// Instantiates the given item via the item manager. Always takes the reference first. The set data is there just in case the user has placed
		/// something incorrectly. In those cases we should assign the item from the set instead.
		/// </summary>
		private Equippable AllocateEquippable(GameData.EquippableGameData slotReference, GameData.EquippableGameData setSlotData, bool noDrop, GameData.EquippableGameData alternativeSlotReference)
		{
			// There is a potential hack here for user's who've erroneously placed items in the item sets vs the equipment prefab. In this case we should use it.
			GameData.EquippableGameData itemData = null;
			// The reference always takes precedence. For example, an empty reference with a sword
			// in the set data allocates the sword, and a filled reference ignores the set data.
			if (!DataObject.IsNullOrEmpty(slotReference)) {
				itemData = slotReference;
			} else if (!DataObject.IsNullOrEmpty(setSlotData)) {
				itemData = setSlotData;
			}

			Equippable equippable = null;
			if (!DataObject.IsNullOrEmpty(itemData)) {
				// The no-drop flag and the alternate reference pass through unchanged to
				// ItemManager. The alternate is not used for choosing between the two sources.
				equippable = ItemManager.AllocateEquippable(itemData, noDrop, alternativeSlotReference);
			}

			return equippable;
		}

		/// <summary>
		/// Re-applies Equip with true as its third argument to every filled armor slot, using the
		/// index as the slot, and then to the weapons. Props are not re-equipped.
		/// </summary>
		public void ReEquipAll()
		{
			for (int i = 0; i < Slots.Length; ++i) {
				if (Slots[i] != null) {
					Slots[i].Equip(Owner, (GameData.EquipmentSlot)i, true);
				}
			}

			ReEquipWeapons();
		}

		/// <summary>
		/// Equips the current set into the main weapon slots before the alternate set into the "2"
		/// slots, which is the reverse of the order SelectWeaponSet uses.
		/// </summary>
		private void ReEquipWeapons()
		{
			var currentSet = GetSelectedWeaponSet();
			var alternateSet = GetFirstAlternateWeaponSet();

			if (currentSet != null) {
				if (currentSet.PrimaryWeapon != null) {
					currentSet.PrimaryWeapon.Equip(Owner, GameData.EquipmentSlot.PrimaryWeapon, true);
				}

				if (currentSet.SecondaryWeapon != null) {
					currentSet.SecondaryWeapon.Equip(Owner, GameData.EquipmentSlot.SecondaryWeapon, true);
				}
			}

			if (alternateSet != null) {
				if (alternateSet.PrimaryWeapon != null) {
					alternateSet.PrimaryWeapon.Equip(Owner, GameData.EquipmentSlot.PrimaryWeapon2, true);
				}

				if (alternateSet.SecondaryWeapon != null) {
					alternateSet.SecondaryWeapon.Equip(Owner, GameData.EquipmentSlot.SecondaryWeapon2, true);
				}
			}
		}

		/// <summary>
		/// Slot values below Slots.Length read the armor array. Weapon slots resolve through the
		/// selected or first alternate set, props through their fields, and any other value returns
		/// null.
		/// </summary>
		public Equippable GetItemInSlot(GameData.EquipmentSlot slot)
		{
			if ((int)slot < Slots.Length) {
				return Slots[(int)slot];
			} else if (slot == GameData.EquipmentSlot.PrimaryWeapon) {
				var currentSet = GetSelectedWeaponSet();
				if (currentSet != null) {
					return currentSet.PrimaryWeapon;
				}
			} else if (slot == GameData.EquipmentSlot.SecondaryWeapon) {
				var currentSet = GetSelectedWeaponSet();
				if (currentSet != null) {
					return currentSet.SecondaryWeapon;
				}
			} else if (slot == GameData.EquipmentSlot.PrimaryWeapon2) {
				var alternateSet = GetFirstAlternateWeaponSet();
				if (alternateSet != null) {
					return alternateSet.PrimaryWeapon;
				}
			} else if (slot == GameData.EquipmentSlot.SecondaryWeapon2) {
				var alternateSet = GetFirstAlternateWeaponSet();
				if (alternateSet != null) {
					return alternateSet.SecondaryWeapon;
				}
			} else if (slot == GameData.EquipmentSlot.PrimaryProp) {
				return PrimaryProp;
			} else if (slot == GameData.EquipmentSlot.SecondaryProp) {
				return SecondaryProp;
			}

			return null;
		}

		/// <summary>
		/// The search order is armor slots, then the selected set, then every set, then the props.
		/// A null item returns None at once.
		/// </summary>
		public GameData.EquipmentSlot GetSlot(Equippable item)
		{
			if (item == null) {
				return GameData.EquipmentSlot.None;
			}

			for (int i = 0; i < Slots.Length; ++i) {
				if (item == Slots[i]) {
					return (GameData.EquipmentSlot)i;
				}
			}

			var currentSet = GetSelectedWeaponSet();

			if (currentSet != null) {
				if (currentSet.PrimaryWeapon == item) {
					return GameData.EquipmentSlot.PrimaryWeapon;
				} else if (currentSet.SecondaryWeapon == item) {
					return GameData.EquipmentSlot.SecondaryWeapon;
				}
			}

			// A weapon found in any set other than the selected one is reported as PrimaryWeapon2
			// or SecondaryWeapon2, even when that set is not the one GetFirstAlternateWeaponSet
			// would return. The selected set's weapons have already matched above.
			foreach (var weaponSet in WeaponSets) {
				if (weaponSet.PrimaryWeapon == item) {
					return GameData.EquipmentSlot.PrimaryWeapon2;
				} else if (weaponSet.SecondaryWeapon == item) {
					return GameData.EquipmentSlot.SecondaryWeapon2;
				}
			}

			if (PrimaryProp != null && PrimaryProp == item) {
				return GameData.EquipmentSlot.PrimaryProp;
			} else if (SecondaryProp != null && SecondaryProp == item) {
				return GameData.EquipmentSlot.SecondaryProp;
			}

			return GameData.EquipmentSlot.None;
		}

		/// <summary>
		/// Matches by ItemData.ID instead of by reference, so the first item of the same type in
		/// search order wins. Props are not searched.
		/// </summary>
		public GameData.EquipmentSlot FindSlot(GameData.ItemGameData itemType)
		{
			for (int i = 0; i < Slots.Length; ++i) {
				if (Slots[i] != null && Slots[i].ItemData.ID == itemType.ID) {
					return (GameData.EquipmentSlot)i;
				}
			}

			var currentSet = GetSelectedWeaponSet();

			if (currentSet != null) {
				if (currentSet.PrimaryWeapon != null && currentSet.PrimaryWeapon.ItemData.ID == itemType.ID) {
					return GameData.EquipmentSlot.PrimaryWeapon;
				} else if (currentSet.SecondaryWeapon != null && currentSet.SecondaryWeapon.ItemData.ID == itemType.ID) {
					return GameData.EquipmentSlot.SecondaryWeapon;
				}
			}

			foreach (var weaponSet in WeaponSets) {
				if (weaponSet.PrimaryWeapon != null && weaponSet.PrimaryWeapon.ItemData.ID == itemType.ID) {
					return GameData.EquipmentSlot.PrimaryWeapon2;
				} else if (weaponSet.SecondaryWeapon != null && weaponSet.SecondaryWeapon.ItemData.ID == itemType.ID) {
					return GameData.EquipmentSlot.SecondaryWeapon2;
				}
			}

			return GameData.EquipmentSlot.None;
		}

		/// <summary>
		/// A negative index throws through GetWeaponSet. An index past the end, or a null set,
		/// reports not ghosted.
		/// </summary>
		public bool IsItemGhosted(GameData.EquipmentSlot slot, int weaponSetIndex)
		{
			var weaponSet = GetWeaponSet(weaponSetIndex);
			return (weaponSet != null ? weaponSet.IsItemGhosted(slot) : false);
		}

		/// <summary>
		/// Returns WeaponSlotPointer.Empty when there is no set at that index, so callers can test
		/// IsEmpty instead of null.
		/// </summary>
		public WeaponSlotPointer GetWeaponPointer(GameData.EquipmentSlot slot, int weaponSetIndex)
		{
			var weaponSet = GetWeaponSet(weaponSetIndex);
			if (weaponSet != null) {
				return weaponSet.GetWeaponPointer(slot);
			}

			return WeaponSlotPointer.Empty;
		}

		public void EquipDiscard(GameData.EquipmentSetData equipmentSet)
		{
			// Throw the EquipmentSet in the discard pile.
			var equipment = Owner.GetComponent<Equipment>();

			// Each armor piece's data goes to the Equipment component with its slot. The data's
			// Chest entry targets the Armor slot.
			equipment.EquipDiscard(equipmentSet.Head, GameData.EquipmentSlot.Head);
			equipment.EquipDiscard(equipmentSet.Cape, GameData.EquipmentSlot.Cape);
			equipment.EquipDiscard(equipmentSet.Neck, GameData.EquipmentSlot.Neck);
			equipment.EquipDiscard(equipmentSet.Chest, GameData.EquipmentSlot.Armor);
			equipment.EquipDiscard(equipmentSet.Hands, GameData.EquipmentSlot.Hands);
			equipment.EquipDiscard(equipmentSet.RightHandRing, GameData.EquipmentSlot.RightRing);
			equipment.EquipDiscard(equipmentSet.LeftHandRing, GameData.EquipmentSlot.LeftRing);
			equipment.EquipDiscard(equipmentSet.Feet, GameData.EquipmentSlot.Feet);
			equipment.EquipDiscard(equipmentSet.Waist, GameData.EquipmentSlot.Waist);
			equipment.EquipDiscard(equipmentSet.GrimoireOrTrinket, GameData.EquipmentSlot.GrimoireOrTrinket);
			equipment.EquipDiscard(equipmentSet.Pet, GameData.EquipmentSlot.Pet);

			// Weapons are passed per set index, so data set i fills weapon set i. The data's
			// WeaponSets array has to be non-null.
			for (int slotIndex = 0; slotIndex < equipmentSet.WeaponSets.Length; slotIndex++) {
				var weaponSet = equipmentSet.WeaponSets[slotIndex];
				equipment.EquipDiscard(weaponSet.PrimaryWeapon, GameData.EquipmentSlot.PrimaryWeapon, slotIndex);
				equipment.EquipDiscard(weaponSet.SecondaryWeapon, GameData.EquipmentSlot.SecondaryWeapon, slotIndex);
			}
		}

		// This method assumes that the item is equippable under that slot. Returns the item that has been unequipped. Store this in your preferred inventory or destroy it.
		public Equippable EquipItem(Equippable item, GameData.EquipmentSlot slot, int weaponSetNumber)
		{
			// A null item changes nothing and returns null, which matches the "nothing displaced"
			// result.
			if (item == null) {
				return null;
			}

			// Weapon slots go to the helper, which returns the weapon it displaced. For armor and
			// props, the old occupant is overwritten and null is returned.
			if (Equippable.IsWeapon(slot)) {
				return EquipWeaponHelper(item, slot, weaponSetNumber);
			} else if ((int)slot < Slots.Length) {

				// The item is placed and marked as stored here before Equip runs, so the container
				// and location are already set when equipping starts.
				Slots[(int)slot] = item;
				SetItemStored(item);
				item.Equip(Owner, slot);

				return null;
			} else if (slot == GameData.EquipmentSlot.PrimaryProp) {
				PrimaryProp = item;
				SetItemStored(item);
				item.Equip(Owner, slot);

				return null;
			} else if (slot == GameData.EquipmentSlot.SecondaryProp) {
				SecondaryProp = item;
				SetItemStored(item);
				item.Equip(Owner, slot);

				return null;
			}

			// A slot that matches no branch hands the item back, so the caller still holds it.
			return item;
		}

		/// <summary>
		/// An out-of-range set index throws before anything is changed. A set that is not the
		/// selected one is equipped through the "2" slot names, whether or not it is the first
		/// alternate.
		/// </summary>
		private Equippable EquipWeaponHelper(Equippable item, GameData.EquipmentSlot slot, int weaponSetNumber)
		{
			if (weaponSetNumber < 0 || weaponSetNumber >= WeaponSets.Length) {
				throw new ArgumentOutOfRangeException("weaponSetNumber", weaponSetNumber, string.Empty);
			}

			var isPrimaryWeapon = Equippable.IsPrimaryWeapon(slot);
			var isCurrentSet = (weaponSetNumber == SelectedWeaponSet);
			var weaponSet = WeaponSets[weaponSetNumber];

			// The new weapon is marked as stored here before the old one is read, and the old one
			// is returned untouched for the caller to store or destroy.
			SetItemStored(item);

			if (isPrimaryWeapon) {
				// The displaced item is read through RealPrimaryWeapon before assignment, which is
				// the same accessor the enumerator uses for weapons.
				var oldItem = weaponSet.RealPrimaryWeapon;
				weaponSet.PrimaryWeapon = item;
				weaponSet.PrimaryWeapon.Equip(Owner, (isCurrentSet ? GameData.EquipmentSlot.PrimaryWeapon : GameData.EquipmentSlot.PrimaryWeapon2));

				return oldItem;
			} else {
				var oldItem = weaponSet.RealSecondaryWeapon;
				weaponSet.SecondaryWeapon = item;
				weaponSet.SecondaryWeapon.Equip(Owner, (isCurrentSet ? GameData.EquipmentSlot.SecondaryWeapon : GameData.EquipmentSlot.SecondaryWeapon2));

				return oldItem;
			}
		}

		// This method assumes that the weapon is equippable under that slot. Use the WeaponSlotPointer instead of WeaponItemData so we know if it's a ghost entry as well as a weapon entry.
		public Equippable EquipWeaponPointer(WeaponSlotPointer pointer, GameData.EquipmentSlot slot, int weaponSetNumber)
		{
			// An empty pointer throws, as does a weapon set index outside the array.
			if (pointer.IsEmpty) {
				throw new ArgumentException("pointer is empty", "pointer");
			}

			// Sanity checks etc.
			if (weaponSetNumber < 0 || weaponSetNumber >= WeaponSets.Length) {
				throw new ArgumentOutOfRangeException("weaponSetNumber", weaponSetNumber, string.Empty);
			}

			// Check nothing is being moved. If the weapon is moving into a different slot or weapon set index, we'll handle that, otherwise if one or both of those is the same then we have nothing to do.
			if (pointer.Slot == slot && pointer.WeaponSetIndex == weaponSetNumber) {
				return null;
			}

			// If the slot the pointer names holds no weapon, nothing is equipped and null is
			// returned.
			if (GetWeaponInSlot(pointer) == null) {
				return null;
			}

			var isPrimaryWeapon = Equippable.IsPrimaryWeapon(slot);
			var isCurrentSet = (weaponSetNumber == SelectedWeaponSet);
			var weaponSet = WeaponSets[weaponSetNumber];

			if (isPrimaryWeapon) {
				var oldItem = weaponSet.RealPrimaryWeapon;
				// The slot takes the pointer and is then equipped through the PrimaryWeapon
				// accessor. For example, a pointer to set 0's primary placed into set 1's
				// secondary while set 0 is selected is equipped at SecondaryWeapon2.
				weaponSet.PrimaryWeaponPointer = pointer;
				weaponSet.PrimaryWeapon.Equip(Owner, (isCurrentSet ? GameData.EquipmentSlot.PrimaryWeapon : GameData.EquipmentSlot.PrimaryWeapon2));

				return oldItem;
			} else {
				var oldItem = weaponSet.RealSecondaryWeapon;
				weaponSet.SecondaryWeaponPointer = pointer;
				weaponSet.SecondaryWeapon.Equip(Owner, (isCurrentSet ? GameData.EquipmentSlot.SecondaryWeapon : GameData.EquipmentSlot.SecondaryWeapon2));

				return oldItem;
			}
		}

		public Equippable UnEquipItem(GameData.EquipmentSlot slot, int weaponSetNumber)
		{
			// Any slot that points at this location is unequipped first. Each such call runs
			// ClearPointersTo for its own location, so chains of pointers are released before this
			// slot.
			ClearPointersTo(new WeaponSlotPointer(weaponSetNumber, slot));

			Equippable destroyItem = null;

			// For weapon slots, an out-of-range set index throws, but only after the pointer
			// clearing above has run.
			if (Equippable.IsWeapon(slot)) {
				if (weaponSetNumber < 0 || weaponSetNumber >= WeaponSets.Length) {
					throw new ArgumentOutOfRangeException("weaponSetNumber", weaponSetNumber, string.Empty);
				}

				var isPrimaryWeapon = Equippable.IsPrimaryWeapon(slot);
				var isCurrentSet = (weaponSetNumber == SelectedWeaponSet);
				var weaponSet = WeaponSets[weaponSetNumber];

				if (isPrimaryWeapon) {
					destroyItem = weaponSet.PrimaryWeapon;

					if (destroyItem != null) {
						destroyItem.UnEquip(Owner, (isCurrentSet ? GameData.EquipmentSlot.PrimaryWeapon : GameData.EquipmentSlot.PrimaryWeapon2));
						// The pointer has to be read before the slot is nulled, because nulling
						// the slot clears what the pointer check below needs.
						var weaponPointer = weaponSet.PrimaryWeaponPointer;
						weaponSet.PrimaryWeapon = null;

						// If the UnEquipped weapon was representing a pointer, replace it with the actual weapon.
						if (!weaponPointer.IsEmpty) {
							destroyItem = null;
							ReEquipWeapons();
						}
					}
				} else {
					destroyItem = weaponSet.SecondaryWeapon;

					if (destroyItem != null) {
						destroyItem.UnEquip(Owner, (isCurrentSet ? GameData.EquipmentSlot.SecondaryWeapon : GameData.EquipmentSlot.SecondaryWeapon2));
						var weaponPointer = weaponSet.SecondaryWeaponPointer;
						weaponSet.SecondaryWeapon = null;

						// If the UnEquipped weapon was representing a pointer, replace it with the actual weapon.
						if (!weaponPointer.IsEmpty) {
							destroyItem = null;
							ReEquipWeapons();
						}
					}
				}
			} else if ((int)slot < Slots.Length) {
				// Armor and props are nulled before UnEquip, so the slot is already empty while
				// unequipping runs.
				destroyItem = Slots[(int)slot];
				Slots[(int)slot] = null;

				if (destroyItem != null) {
					destroyItem.UnEquip(Owner, slot);
				}
			} else if (slot == GameData.EquipmentSlot.PrimaryProp) {
				destroyItem = PrimaryProp;
				PrimaryProp = null;

				if (destroyItem != null) {
					destroyItem.UnEquip(Owner, slot);
				}
			} else if (slot == GameData.EquipmentSlot.SecondaryProp) {
				destroyItem = SecondaryProp;
				SecondaryProp = null;

				if (destroyItem != null) {
					destroyItem.UnEquip(Owner, slot);
				}
			}

			// Don't return anything if it's the placeholder weapon.
			if (destroyItem != null && destroyItem.IsPlaceholder) {
				// Placeholder items are destroyed here and never handed back. Callers receive null
				// for them just as for an empty slot.
				destroyItem.Destroy();
				return null;
			}

			return destroyItem;
		}

		/// <summary>
		/// An empty pointer throws. Every set is dereferenced, so the array must not contain null
		/// elements.
		/// </summary>
		public void ClearPointersTo(WeaponSlotPointer pointer)
		{
			if (pointer.IsEmpty) {
				throw new ArgumentException("Pointer is empty.", "pointer");
			}

			// Both hands of every set are checked, so one target can be referenced from several
			// slots at once.
			for (int i = 0; i < WeaponSets.Length; ++i) {
				if (WeaponSets[i].PrimaryWeaponPointer == pointer) {
					UnEquipItem(GameData.EquipmentSlot.PrimaryWeapon, i);
				}

				if (WeaponSets[i].SecondaryWeaponPointer == pointer) {
					UnEquipItem(GameData.EquipmentSlot.SecondaryWeapon, i);
				}
			}
		}

		/// <summary>
		/// Like ClearPointersTo, but each matching pointer is first copied into the set's cached
		/// field, so ResetPointersTo can restore it later. Null sets are skipped.
		/// </summary>
		public void CachePointersTo(WeaponSlotPointer pointer)
		{
			if (pointer.IsEmpty) {
				throw new ArgumentException("Pointer is empty.", "pointer");
			}

			for (int i = 0; i < WeaponSets.Length; ++i) {
				var weaponSet = WeaponSets[i];
				if (weaponSet == null) {
					continue;
				}

				// The cache is written before UnEquipItem, because unequipping clears the live
				// pointer.
				if (weaponSet.PrimaryWeaponPointer == pointer) {
					weaponSet.CachedPrimaryWeaponPointer = weaponSet.PrimaryWeaponPointer;
					UnEquipItem(GameData.EquipmentSlot.PrimaryWeapon, i);
				}

				if (weaponSet.SecondaryWeaponPointer == pointer) {
					weaponSet.CachedSecondaryWeaponPointer = weaponSet.SecondaryWeaponPointer;
					UnEquipItem(GameData.EquipmentSlot.SecondaryWeapon, i);
				}
			}
		}

		/// <summary>
		/// Restores every cached pointer equal to the given one through EquipWeaponPointer, then
		/// empties that cache. Since the given pointer is not empty, sets with an empty cache never
		/// match.
		/// </summary>
		public void ResetPointersTo(WeaponSlotPointer pointer)
		{
			if (pointer.IsEmpty) {
				throw new ArgumentException("Pointer is empty.", "pointer");
			}

			for (int i = 0; i < WeaponSets.Length; ++i) {
				var weaponSet = WeaponSets[i];
				if (weaponSet == null) {
					continue;
				}

				if (weaponSet.CachedPrimaryWeaponPointer == pointer) {
					EquipWeaponPointer(weaponSet.CachedPrimaryWeaponPointer, GameData.EquipmentSlot.PrimaryWeapon, i);
					weaponSet.CachedPrimaryWeaponPointer = WeaponSlotPointer.Empty;
				}

				if (weaponSet.CachedSecondaryWeaponPointer == pointer) {
					EquipWeaponPointer(weaponSet.CachedSecondaryWeaponPointer, GameData.EquipmentSlot.SecondaryWeapon, i);
					weaponSet.CachedSecondaryWeaponPointer = WeaponSlotPointer.Empty;
				}
			}
		}

		/// <summary>
		/// Parks the pointer held by the named slot itself. It returns silently for an index past
		/// the end or a null set. Only the PrimaryWeapon and SecondaryWeapon slot values are
		/// handled, and only when the slot currently holds a pointer.
		/// </summary>
		public void CacheWeaponPointer(GameData.EquipmentSlot slot, int weaponSetIndex)
		{
			if (weaponSetIndex >= WeaponSets.Length) {
				return;
			}

			var weaponSet = WeaponSets[weaponSetIndex];

			if (weaponSet == null) {
				return;
			}

			// The pointer is cached before UnEquipItem runs, since unequipping clears the live
			// value.
			if (slot == GameData.EquipmentSlot.PrimaryWeapon && weaponSet.PrimaryWeaponPointer != WeaponSlotPointer.Empty) {
				weaponSet.CachedPrimaryWeaponPointer = weaponSet.PrimaryWeaponPointer;
				UnEquipItem(GameData.EquipmentSlot.PrimaryWeapon, weaponSetIndex);
			} else if (slot == GameData.EquipmentSlot.SecondaryWeapon && weaponSet.SecondaryWeaponPointer != WeaponSlotPointer.Empty) {
				weaponSet.CachedSecondaryWeaponPointer = weaponSet.SecondaryWeaponPointer;
				UnEquipItem(GameData.EquipmentSlot.SecondaryWeapon, weaponSetIndex);
			}
		}

		/// <summary>
		/// The counterpart of CacheWeaponPointer. It re-equips from the cache and then empties it,
		/// so a second call does nothing.
		/// </summary>
		public void ResetWeaponPointer(GameData.EquipmentSlot slot, int weaponSetIndex)
		{
			if (weaponSetIndex >= WeaponSets.Length) {
				return;
			}

			var weaponSet = WeaponSets[weaponSetIndex];

			if (weaponSet == null) {
				return;
			}

			if (slot == GameData.EquipmentSlot.PrimaryWeapon && weaponSet.CachedPrimaryWeaponPointer != WeaponSlotPointer.Empty) {
				EquipWeaponPointer(weaponSet.CachedPrimaryWeaponPointer, GameData.EquipmentSlot.PrimaryWeapon, weaponSetIndex);
				weaponSet.CachedPrimaryWeaponPointer = WeaponSlotPointer.Empty;
			} else if (slot == GameData.EquipmentSlot.SecondaryWeapon && weaponSet.CachedSecondaryWeaponPointer != WeaponSlotPointer.Empty) {
				EquipWeaponPointer(weaponSet.CachedSecondaryWeaponPointer, GameData.EquipmentSlot.SecondaryWeapon, weaponSetIndex);
				weaponSet.CachedSecondaryWeaponPointer = WeaponSlotPointer.Empty;
			}
		}

		/// <summary>
		/// Caches the slot's own pointer first, then the pointers other slots hold into this slot.
		/// ResetRelatedWeaponPointers undoes both in the same order.
		/// </summary>
		public void CacheRelatedWeaponPointers(GameData.EquipmentSlot slot, int weaponSetIndex)
		{
			CacheWeaponPointer(slot, weaponSetIndex);
			CachePointersTo(new WeaponSlotPointer(weaponSetIndex, slot));
		}

		public void ResetRelatedWeaponPointers(GameData.EquipmentSlot slot, int weaponSetIndex)
		{
			ResetWeaponPointer(slot, weaponSetIndex);
			ResetPointersTo(new WeaponSlotPointer(weaponSetIndex, slot));
		}

		/// <summary>
		/// Every equip path uses this, so this container becomes the item's StoredInventory and its
		/// location becomes Equipped.
		/// </summary>
		private void SetItemStored(Item item)
		{
			item.StoredInventory = this;
			item.Location = Item.ItemLocation.Equipped;
		}

		public Equippable GetWeaponInSlot(WeaponSlotPointer pointer)
		{
			return GetWeaponInSlot(pointer.Slot, pointer.WeaponSetIndex);
		}

		/// <summary>
		/// A negative index throws. An index past the end returns null, and otherwise the set's own
		/// GetItemInSlot interprets the slot.
		/// </summary>
		public Equippable GetWeaponInSlot(GameData.EquipmentSlot slot, int weaponIndex)
		{
			if (weaponIndex < 0) {
				throw new ArgumentOutOfRangeException("weaponIndex", weaponIndex, string.Empty);
			}

			if (weaponIndex >= WeaponSets.Length) {
				return null;
			}

			return WeaponSets[weaponIndex].GetItemInSlot(slot);
		}

		/// <summary>
		/// Wraps the index search and returns null when the index is -1.
		/// </summary>
		public WeaponSet GetWeaponSetForItem(Equippable data)
		{
			int index = GetWeaponSetIndexForItem(data);
			if (index >= 0) {
				return WeaponSets[index];
			}
			return null;
		}

		/// <summary>
		/// Matches by reference against each set's primary and secondary weapon. Sets for which
		/// WeaponSet.IsNullOrEmpty is true are skipped, and the first match wins.
		/// </summary>
		public int GetWeaponSetIndexForItem(Equippable equippable)
		{
			for (int i = 0; i < WeaponSets.Length; ++i) {
				if (WeaponSet.IsNullOrEmpty(WeaponSets[i])) {
					continue;
				}

				if (WeaponSets[i].PrimaryWeapon == equippable ||
					WeaponSets[i].SecondaryWeapon == equippable) {

					return i;
				}
			}

			return -1;
		}

		public WeaponSet GetWeaponSetForItem(GameData.EquippableGameData data)
		{
			int index = GetWeaponSetIndexForItem(data);
			if (index >= 0) {
				return WeaponSets[index];
			}
			return null;
		}

		/// <summary>
		/// Matches by ItemData.ID, so any item of that type counts. The data argument is
		/// dereferenced and must not be null.
		/// </summary>
		public int GetWeaponSetIndexForItem(GameData.EquippableGameData data)
		{
			for (int i = 0; i < WeaponSets.Length; ++i) {
				if (WeaponSet.IsNullOrEmpty(WeaponSets[i])) {
					continue;
				}

				if (WeaponSets[i].PrimaryWeapon != null && WeaponSets[i].PrimaryWeapon.ItemData.ID == data.ID ||
					WeaponSets[i].SecondaryWeapon != null && WeaponSets[i].SecondaryWeapon.ItemData.ID == data.ID) {

					return i;
				}
			}

			return -1;
		}

		// You HAVE to pass a valid item as this will likely just explode otherwise.
		public GameData.EquipmentSlot GetDesiredSlot(Equippable item)
		{
			// An item usable in either hand goes to the secondary slot only while a primary is
			// equipped and the secondary is empty. In every other case, including both hands full,
			// it targets the primary slot.
			if (item.CanEquipPrimaryWeapon() && item.CanEquipSecondaryWeapon()) {
				// Check if we have a primary weapon and no secondary; always go to secondary if that's the case, until we have both equipped.
				if (PrimaryWeapon != null && SecondaryWeapon == null) {
					return GameData.EquipmentSlot.SecondaryWeapon;
				} else {
					return GameData.EquipmentSlot.PrimaryWeapon;
				}
			} else if (item.PermittedEquipmentSlot == GameData.PermittedEquipmentSlot.RingAnyHand) {
				if (RightHandRing != null && LeftHandRing == null) {
					return GameData.EquipmentSlot.LeftRing;
				} else {
					return GameData.EquipmentSlot.RightRing;
				}
			} else if (item.GetPreferredSlot() != GameData.EquipmentSlot.None) {
				// Any item that names a preferred slot gets it directly, and the weapon-set scan
				// below is skipped.
				return item.GetPreferredSlot();
			}

			// We want to equip this directly into the alternate set of weapons.
			foreach (var weaponSet in WeaponSets) {
				// Only items with no preferred slot reach this point. An item already held in some
				// set is mapped to PrimaryWeapon2 or SecondaryWeapon2, and anything else gets
				// None.
				if (weaponSet != null) {
					if (weaponSet.PrimaryWeapon == item) {
						return GameData.EquipmentSlot.PrimaryWeapon2;
					} else if (weaponSet.SecondaryWeapon == item) {
						return GameData.EquipmentSlot.SecondaryWeapon2;
					}
				}
			}

			return GameData.EquipmentSlot.None;
		}

		/// <summary>
		/// Returns the highest single rating among the equipped items, not a sum. Only the item
		/// holding that rating is added to the breakdown.
		/// </summary>
		public float CalculateArmorRating(GameData.DamageType dmgType,
										   GameObject wearer,
										   StatBreakdown breakdown = null)
		{
			float ret = 0f;

			Equippable culprit = null;
			// The scan starts at slot value 0 and ends at SecondaryWeapon, reading weapons from
			// the selected set through GetItemInSlot.
			for (GameData.EquipmentSlot i = 0; i <= GameData.EquipmentSlot.SecondaryWeapon; ++i) {
				Equippable item = GetItemInSlot(i);
				if (item == null) {
					continue;
				}

				var armor = item.GetArmorComponent();
				if (armor == null) {
					continue;
				}

				float armorValue = armor.GetArmorRating(dmgType, wearer);
				// Because the test is >=, a tie goes to the later slot. For example, two items
				// rated 8 leave ret at 8 with the later one credited, and an item rated 0 can
				// still become the culprit.
				if (armorValue >= ret) {
					ret = armorValue;
					culprit = item;
				}
			}

			// The breakdown receives only the winning value and item, and nothing is added when no
			// equipped item has an armor component.
			if (culprit != null) {
				StatBreakdown.AddAdditiveBonus(breakdown, ret, culprit);
			}

			return ret;
		}

		public bool IsImmuneToDamageType(GameData.DamageType dmgType)
		{
			for (GameData.EquipmentSlot i = 0; i <= GameData.EquipmentSlot.SecondaryWeapon; ++i) {
				Equippable item = GetItemInSlot(i);
				if (item == null) {
					continue;
				}

				var armor = item.GetArmorComponent();
				if (armor == null) {
					continue;
				}

				// One immune armor component anywhere in the scanned slots is enough to return
				// true.
				if (armor.IsImmune(dmgType)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only the chest and head pieces contribute, in that order, as Body then Helm. A piece
		/// whose appearance is missing or has an empty ModelVisualDataPath is left out.
		/// </summary>
		public List<AppearancePiece> GetAppearancePieces()
		{
			List<AppearancePiece> pieces = new List<AppearancePiece>();

			if (Chest != null &&
				Chest.Appearance != null && !string.IsNullOrEmpty(Chest.Appearance.ModelVisualDataPath)) {

				pieces.Add(new AppearancePiece(Chest.Appearance, AppearancePieceType.Body));
			}

			if (Head != null &&
				Head.Appearance != null && !string.IsNullOrEmpty(Head.Appearance.ModelVisualDataPath)) {

				pieces.Add(new AppearancePiece(Head.Appearance, AppearancePieceType.Helm));
			}

			return pieces;
		}

		/// <summary>
		/// The prop fields are NonSerialized and absent from PersistentData, so they start null
		/// after every load.
		/// </summary>
		[NonSerialized]
		private Equippable m_primaryProp;

		[NonSerialized]
		private Equippable m_secondaryProp;

		/// <summary>
		/// Returns the owner set by SetOwner, which is null before that call.
		/// </summary>
		public GameObject GetGameObject()
		{
			return Owner;
		}

		/// <summary>
		/// Destroying single items through this container is not supported and always throws.
		/// </summary>
		public void DestroyItem(Item item)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Like the props, these fields are never saved and are only read or written through their
		/// properties.
		/// </summary>
		[NonSerialized]
		private Equippable m_pushedPrimaryWeapon;
		[NonSerialized]
		private Equippable m_pushedSecondaryWeapon;

		/// <summary>
		/// The return value signals the outcome: currentItem when a replacement happened, and
		/// newItem when nothing matched.
		/// </summary>
		public Item ReplaceItem(Item currentItem, Item newItem)
		{
			for (int i = 0; i < Slots.Length; ++i) {
				if (Slots[i] == currentItem) {
					// newItem is cast to Equippable, so a non-equippable item would put null in
					// the slot.
					Slots[i] = newItem as Equippable;

					return currentItem;
				}
			}

			foreach (var weaponSet in WeaponSets) {
				var returnItem = weaponSet.ReplaceItem(currentItem, newItem);

				// WeaponSet.ReplaceItem's result is read the same way: any return other than
				// newItem counts as a hit, and the scan stops there.
				if (returnItem != newItem) {
					return currentItem;
				}
			}

			return newItem;
		}
	}
}
