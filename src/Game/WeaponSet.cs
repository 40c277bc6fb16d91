/*
 * Holds the two weapon slots of one set and resolves each slot in one of two ways: when the slot's
 * pointer is valid, the weapon comes from the owner's current items; otherwise it is the set's own
 * stored weapon. Every read path goes through PrimaryWeapon and SecondaryWeapon, so a slot with a
 * valid pointer hides whatever own weapon it still stores. This covers slot lookup, enumeration,
 * the melee and ranged attack search, the tooltip, the name and the icon. Binary saving writes
 * both own weapons and then both pointers, and Load reads them back in that order under save
 * version 1. WeaponSlotPointer is the value type that names a set index and a slot, with a
 * validity flag whose absence means empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Game.UI;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game
{
	/// <summary>
	/// Implements binary and JSON persistence together with the tooltip, name and icon interfaces;
	/// enumerating it yields only the non-null resolved weapons.
	/// </summary>
	[Serializable]
	public class WeaponSet : IPersistentData, IPersistentDataJson, IEnumerable<Equippable>, IAbilityTooltipContent, IDisplayName, IIcon
	{
		/// <summary>
		/// Equipment whose CurrentItems resolves slot pointers and whose name appears in slot
		/// warnings; it must be set before a pointer-backed slot is read, because the getters
		/// dereference it.
		/// </summary>
		public Equipment Owner
		{
			get;
			set;
		}


		/// <summary>
		/// Groups the stored state behind the accessors below; every field is NonSerialized, so
		/// attribute-based serializers skip them and only Save and Load persist them.
		/// </summary>
		[Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public Equippable m_primaryWeapon;
			[NonSerialized]
			public Equippable m_secondaryWeapon;
			[NonSerialized] public WeaponSlotPointer PrimaryWeaponPointer = new WeaponSlotPointer (); // If valid this represents primary weapon
			[NonSerialized] public WeaponSlotPointer SecondaryWeaponPointer = new WeaponSlotPointer (); // If valid this represents secondary weapon
		}
		[UnityEngine.HideInInspector]
		private PersistentData m_persistentWeaponSet = new PersistentData ();

		public WeaponSlotPointer CachedPrimaryWeaponPointer = WeaponSlotPointer.Empty;
		public WeaponSlotPointer CachedSecondaryWeaponPointer = WeaponSlotPointer.Empty;

		public static readonly Guid TypeID = new Guid( "bbde6c96-de65-486a-bcd0-dadebeb486c5" );

		/// <summary>
		/// Load accepts only this value and throws on any other.
		/// </summary>
		public const int SaveVersion = 1;
		/// <summary>
		/// Version passed to the last Load, used only for its switch.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion;

		public WeaponSet()
		{
		}

		public WeaponSet( Equipment owner )
		{
			Owner = owner;
		}

		public virtual Guid GetTypeID()
		{
			return WeaponSet.TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return WeaponSet.SaveVersion;
		}
		
		private Equippable m_primaryWeapon
		{
			get { return m_persistentWeaponSet.m_primaryWeapon; }
			set { m_persistentWeaponSet.m_primaryWeapon = value; }
		}
		
		private Equippable m_secondaryWeapon
		{
			get { return m_persistentWeaponSet.m_secondaryWeapon; }
			set { m_persistentWeaponSet.m_secondaryWeapon = value; }
		}
		
		public WeaponSlotPointer PrimaryWeaponPointer
		{
			get { return m_persistentWeaponSet.PrimaryWeaponPointer; }
			set { m_persistentWeaponSet.PrimaryWeaponPointer = value; }
		}
		
		public WeaponSlotPointer SecondaryWeaponPointer
		{
			get { return m_persistentWeaponSet.SecondaryWeaponPointer; }
			set { m_persistentWeaponSet.SecondaryWeaponPointer = value; }
		}

		public virtual void PreSave()
		{
		}

		public virtual void PostLoad()
		{
		}

		public virtual bool ShouldSave()
		{
			return true;
		}

		/// <summary>
		/// Layout: the primary weapon record, the secondary weapon record, then for each pointer
		/// its save version as an int followed by its fields. LoadVersion1 reads in exactly this
		/// order, so the two must change together.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
		{
			// Saves the own weapons through the stored fields, not PrimaryWeapon, so a
			// pointer-backed slot writes its own field and never the weapon it points at.
			SaveWeapon(writer, m_persistentWeaponSet.m_primaryWeapon);
			SaveWeapon(writer, m_persistentWeaponSet.m_secondaryWeapon);
			PersistentUtils.WriteInt(writer, m_persistentWeaponSet.PrimaryWeaponPointer.GetSaveVersion());
			m_persistentWeaponSet.PrimaryWeaponPointer.PreSave();
			m_persistentWeaponSet.PrimaryWeaponPointer.Save(writer);
			PersistentUtils.WriteInt(writer, m_persistentWeaponSet.SecondaryWeaponPointer.GetSaveVersion());
			m_persistentWeaponSet.SecondaryWeaponPointer.PreSave();
			m_persistentWeaponSet.SecondaryWeaponPointer.Save(writer);
		}

		/// <summary>
		/// Each record is a presence flag. When the flag is true, it is followed by the weapon's
		/// save version, its type GUID and its own data, which is what LoadWeapon needs to build
		/// the right type. For example, an empty slot writes just false.
		/// </summary>
		private static void SaveWeapon(BinaryWriter writer, Equippable weapon)
		{
			bool hasWeapon = weapon != null;
			PersistentUtils.WriteBool(writer, hasWeapon);
			if (hasWeapon)
			{
				PersistentUtils.WriteInt(writer, weapon.GetSaveVersion());
				PersistentUtils.WriteGuid(writer, weapon.GetTypeID());
				weapon.PreSave();
				weapon.Save(writer);
			}
		}

		/// <summary>
		/// Writes the same four parts as Save in the same order, separated by commas, but without a
		/// version number ahead of each pointer.
		/// </summary>
		public virtual void SaveJson(StringBuilder writer)
		{
			SaveWeaponJson(writer, m_persistentWeaponSet.m_primaryWeapon);
			if (m_persistentWeaponSet.m_primaryWeapon != null)
				PersistentUtils.WriteJsonComma(writer);
			SaveWeaponJson(writer, m_persistentWeaponSet.m_secondaryWeapon);
			if (m_persistentWeaponSet.m_secondaryWeapon != null)
				PersistentUtils.WriteJsonComma(writer);
			m_persistentWeaponSet.PrimaryWeaponPointer.PreSave();
			m_persistentWeaponSet.PrimaryWeaponPointer.SaveJson(writer);
			PersistentUtils.WriteJsonComma(writer);
			m_persistentWeaponSet.SecondaryWeaponPointer.PreSave();
			m_persistentWeaponSet.SecondaryWeaponPointer.SaveJson(writer);
		}

		/// <summary>
		/// A null weapon adds nothing; otherwise a Type GUID field precedes the weapon's own
		/// fields.
		/// </summary>
		private static void SaveWeaponJson(StringBuilder writer, Equippable weapon)
		{
			if (weapon != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "Type", weapon.GetTypeID());
				weapon.PreSave();
				weapon.SaveJson(writer);
			}
		}

		/// <summary>
		/// Registers this object with SaveLoadManager before reading, then dispatches on version;
		/// any version other than 1 throws before any field is read.
		/// </summary>
		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			switch(m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;

				default:
					throw new Exception( "Invalid version number " + version + " passed into WeaponSet." );
			}
		}

		public virtual void LoadJson(JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
		}

		private void LoadVersion1(BinaryReader reader)
		{
			// A false flag leaves the current own weapon as it is rather than clearing it.
			if (PersistentUtils.ReadBool(reader))
			{
				m_persistentWeaponSet.m_primaryWeapon = LoadWeapon(reader);
			}
			if (PersistentUtils.ReadBool(reader))
			{
				m_persistentWeaponSet.m_secondaryWeapon = LoadWeapon(reader);
			}
			// Load is called directly on the field of the PersistentData class, not through the
			// property, because WeaponSlotPointer is a struct: through a property getter it would
			// modify a copy and the loaded values would be lost.
			int primaryPointerVersion = PersistentUtils.ReadInt(reader);
			m_persistentWeaponSet.PrimaryWeaponPointer.Load(reader, primaryPointerVersion);
			int secondaryPointerVersion = PersistentUtils.ReadInt(reader);
			m_persistentWeaponSet.SecondaryWeaponPointer.Load(reader, secondaryPointerVersion);
		}

		/// <summary>
		/// Reads the version and then the type GUID, maps the GUID to a type through
		/// SaveLoadManager, creates it with its parameterless constructor and lets it load its own
		/// data; the mapped type has to derive from Equippable.
		/// </summary>
		private static Equippable LoadWeapon(BinaryReader reader)
		{
			int weaponVersion = PersistentUtils.ReadInt(reader);
			Guid weaponTypeId = PersistentUtils.ReadGuid(reader);
			Type weaponType = SaveLoadManager.GetObjectTypeForIPersistentGuid(weaponTypeId);
			Equippable weapon = Activator.CreateInstance(weaponType) as Equippable;
			weapon.Load(reader, weaponVersion);
			return weapon;
		}
		
		/// <summary>
		/// Flag used during on item destroyed event
		/// </summary>
		private bool m_primaryWeaponRecurseGuard;

		/// <summary>
		/// Flag used during on item destroyed event
		/// </summary>
		private bool m_secondaryWeaponRecurseGuard;

		/// <summary>
		/// This is the primary weapon for the character created by default. This will be null if it's using the primary weapon slot pointer.
		/// </summary>
		public Equippable RealPrimaryWeapon
		{
			get { return m_primaryWeapon; }
			set
			{
				// Assigning an own weapon drops any pointer, so the slot stops resolving through
				// another set.
				PrimaryWeaponPointer = WeaponSlotPointer.Empty;
				m_primaryWeapon = value;
			}
		}

		/// <summary>
		/// This is the secondary weapon for the character created by default. This will be null if it's using the secondary weapon slot pointer.
		/// </summary>
		public Equippable RealSecondaryWeapon
		{
			get { return m_secondaryWeapon; }
			set
			{
				SecondaryWeaponPointer = WeaponSlotPointer.Empty;
				m_secondaryWeapon = value;
			}
		}

		/// <summary>
		/// Resolves the primary slot: a valid pointer is looked up through Owner.CurrentItems,
		/// otherwise the own weapon is returned.
		/// </summary>
		public Equippable PrimaryWeapon
		{
			get
			{
				WeaponSlotPointer primarWeaponPointer = PrimaryWeaponPointer;
				if (!primarWeaponPointer.IsEmpty)
				{
					// A re-entry while GetWeaponInSlot is still running means the lookup came back
					// to this same slot, as a chain of pointers leading back here would cause. The
					// pointer is cleared and null returned, which ends the loop for good instead
					// of recursing until the stack overflows.
					if (m_primaryWeaponRecurseGuard)
					{
						PrimaryWeaponPointer = WeaponSlotPointer.Empty;
						return null;
					}
					m_primaryWeaponRecurseGuard = true;
					try
					{
						return Owner.CurrentItems.GetWeaponInSlot(PrimaryWeaponPointer);
					}
					finally
					{
						// The finally block resets the guard even if the lookup throws, so later
						// reads are not wrongly treated as re-entries.
						m_primaryWeaponRecurseGuard = false;
					}
				}
				return RealPrimaryWeapon;
			}
			set
			{
				// Same effect as the RealPrimaryWeapon setter: it always stores into this set's
				// own slot and drops the pointer.
				PrimaryWeaponPointer = WeaponSlotPointer.Empty;
				m_primaryWeapon = value;
			}
		}

		/// <summary>
		/// Mirrors PrimaryWeapon with its own guard, so resolving one slot never blocks resolving
		/// the other.
		/// </summary>
		public Equippable SecondaryWeapon
		{
			get 
			{
				WeaponSlotPointer secondaryWeaponPointer = SecondaryWeaponPointer;
				if (!secondaryWeaponPointer.IsEmpty )
				{
					if (m_secondaryWeaponRecurseGuard)
					{
						SecondaryWeaponPointer = WeaponSlotPointer.Empty;
						return null;
					}
					m_secondaryWeaponRecurseGuard = true;
					try
					{
						return Owner.CurrentItems.GetWeaponInSlot(SecondaryWeaponPointer);
					}
					finally
					{
						m_secondaryWeaponRecurseGuard = false;
					}
				}
				return RealSecondaryWeapon;
			}
			set 
			{
				SecondaryWeaponPointer = WeaponSlotPointer.Empty;
				m_secondaryWeapon = value;
			}
		}


		/// <summary>
		/// A slot is ghosted when it shows another slot's weapon, meaning its pointer is valid;
		/// non-weapon slots are never ghosted.
		/// </summary>
		public bool IsItemGhosted( EquipmentSlot slot )
		{
			if ( Equippable.IsPrimaryWeapon( slot ) )
			{
				WeaponSlotPointer primaryPointer = PrimaryWeaponPointer;
				return !primaryPointer.IsEmpty;
			}
			else if (Equippable.IsSecondaryWeapon( slot ) )
			{
				return !SecondaryWeaponPointer.IsEmpty;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Non-weapon slots yield Empty rather than throwing.
		/// </summary>
		public WeaponSlotPointer GetWeaponPointer (EquipmentSlot slot)
		{
			if (Equippable.IsPrimaryWeapon (slot)) {
				return PrimaryWeaponPointer;
			} else if (Equippable.IsSecondaryWeapon (slot)) {
				return SecondaryWeaponPointer;
			} else {
				return WeaponSlotPointer.Empty;
			}
		}

		/// <summary>
		/// Returns the resolved weapon, so a ghosted slot yields the pointed-to weapon; any
		/// non-weapon slot throws ArgumentException.
		/// </summary>
		public Equippable GetItemInSlot( EquipmentSlot slot )
		{
			if( Equippable.IsPrimaryWeapon( slot ) )
			{
				return PrimaryWeapon;
			}
			else if(Equippable.IsSecondaryWeapon( slot ) )
			{
				return SecondaryWeapon;
			}

			throw new ArgumentException( "WeaponSet doesn't have slot '" + slot + "'" );
		}

		/// <summary>
		/// Compares by reference against the resolved weapons, primary first. If both slots resolve
		/// to the same item, the primary wins, and a null item matches the first empty slot. Each
		/// comparison resolves the pointers again.
		/// </summary>
		public EquipmentSlot GetSlotForItem( Equippable item )
		{
			if( PrimaryWeapon == item)
			{
				return EquipmentSlot.PrimaryWeapon;
			}

			if( SecondaryWeapon == item)
			{
				return EquipmentSlot.SecondaryWeapon;
			}

			return EquipmentSlot.None;
		}

		/// <summary>
		/// Checks only the own weapons, not pointer targets. An own weapon that refuses its slot is
		/// destroyed and cleared, with an on-screen warning naming the item and the owner; pointers
		/// are left untouched.
		/// </summary>
		public void ValidateSlots()
		{
			if (m_primaryWeapon != null && !m_primaryWeapon.CanEquipPrimaryWeapon())
			{
				UIDebug.LogOnScreenWarning(StringUtility.Format("Item '{0}' assigned to wrong slot PrimaryWeapon on '{1}'. It has been removed.", m_primaryWeapon.ItemData.DebugName, Owner.name), Owner);
				m_primaryWeapon.Destroy();
				m_primaryWeapon = null;
			}
			if (m_secondaryWeapon != null && !m_secondaryWeapon.CanEquipSecondaryWeapon())
			{
				UIDebug.LogOnScreenWarning(StringUtility.Format("Item '{0}' assigned to wrong slot SecondaryWeapon on '{1}'. It has been removed.", m_secondaryWeapon.ItemData.DebugName, Owner.name), Owner);
				m_secondaryWeapon.Destroy();
				m_secondaryWeapon = null;
			}
		}

		/// <summary>
		/// Destroys only the own weapons, so weapons reached through pointers are left alone. Both
		/// pointers are reset, so afterwards both slots resolve to null.
		/// </summary>
		public void DestroyAll()
		{
			if( m_primaryWeapon != null )
			{
				m_primaryWeapon.Destroy();
				m_primaryWeapon = null;
			}

			PrimaryWeaponPointer = WeaponSlotPointer.Empty;

			if( m_secondaryWeapon != null )
			{
				m_secondaryWeapon.Destroy();
				m_secondaryWeapon = null;
			}

			SecondaryWeaponPointer = WeaponSlotPointer.Empty;
		}

		/// <summary>
		/// In case the player upgrades an item, this function will be called to replace the old item with
		/// the newer one
		/// </summary>
		/// <returns>The replaced item, or the new item if nothing was replaced</returns>
		public Item ReplaceItem( Item currentItem, Item newItem )
		{
			// Matches the own weapons by reference only, so a ghosted slot is never replaced here;
			// if newItem is not a Weapon, the matched slot becomes null.
			if ( m_primaryWeapon == currentItem )
			{
				m_primaryWeapon = newItem as Weapon;
				return currentItem;
			}

			if( m_secondaryWeapon == currentItem )
			{
				m_secondaryWeapon = newItem as Weapon;
				return currentItem;
			}
			return newItem;
		}

		/// <summary>
		/// Gets the weapon, if there is one, that is a melee weapon
		/// </summary>
		public AttackBase GetMeleeAttack()
		{
			// The primary is checked first, so with two melee weapons the primary's attack is
			// returned; each property access resolves the pointer again.
			if( PrimaryWeapon != null )
			{
				AttackBase attack = PrimaryWeapon.Attack;
				if( attack is AttackMelee )
				{
					return attack;
				}
			}

			if( SecondaryWeapon != null )
			{
				AttackBase attack = SecondaryWeapon.Attack;
				if( attack is AttackMelee )
				{
					return attack;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the weapon, if there is one, that is a ranged weapon
		/// </summary>
		public AttackBase GetRangedAttack()
		{
			// Same order as GetMeleeAttack: the primary's ranged attack wins over the secondary's.
			if( PrimaryWeapon != null )
			{
				AttackBase attack = PrimaryWeapon.Attack;
				if( attack is AttackRanged )
				{
					return attack;
				}
			}

			if( SecondaryWeapon != null )
			{
				AttackBase attack = SecondaryWeapon.Attack;
				if( attack is AttackRanged )
				{
					return attack;
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the resolved weapons, so a set whose weapons all come through pointers still counts
		/// as non-empty.
		/// </summary>
		public bool IsEmpty()
		{
			return PrimaryWeapon == null && SecondaryWeapon == null;
		}

		[UsedImplicitly]
		public IEnumerator<Equippable> GetEnumerator()
		{
			if( PrimaryWeapon != null )
			{
				yield return PrimaryWeapon;
			}

			if( SecondaryWeapon != null )
			{
				yield return SecondaryWeapon;
			}
		}

		[UsedImplicitly]
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public static bool IsNullOrEmpty( WeaponSet weaponSet )
		{
			return ( weaponSet == null ) || weaponSet.IsEmpty();
		}

		public static bool IsNotNullOrEmpty( WeaponSet weaponSet )
		{
			return !IsNullOrEmpty( weaponSet );
		}

		/// <summary>
		/// With both weapons, only their display names joined by a newline; with one, that weapon's
		/// full tooltip; with none, a gender-specific entry from the string table chosen by the
		/// owner's gender.
		/// </summary>
		public string GetTooltipContent( GameObject owner, bool advancedMode )
		{
			string tooltipText;
			if ( PrimaryWeapon != null && SecondaryWeapon != null)
			{
				string primaryName = IDisplayNameUtilities.GetName( PrimaryWeapon );
				string secondaryName = IDisplayNameUtilities.GetName( SecondaryWeapon );
				tooltipText = primaryName + "\n" + secondaryName;
			}
			else if ( PrimaryWeapon != null )
			{
				tooltipText = PrimaryWeapon.GetTooltipContent( owner, advancedMode );
			}
			else if ( SecondaryWeapon != null )
			{
				tooltipText = SecondaryWeapon.GetTooltipContent( owner, advancedMode );
			}
			else
			{
				Gender gender = CharacterStatsUtility.GetGender(owner);
				tooltipText = GuiStringTable.GetText(1280, gender);
			}
			return tooltipText;
		}

		/// <summary>
		/// With exactly one weapon, that weapon's name; with two or with none, a fixed string-table
		/// entry for the given gender.
		/// </summary>
		public string GetName( Gender gender )
		{
			string tooltipText;
			if (PrimaryWeapon != null && SecondaryWeapon != null)
			{
				tooltipText = GuiStringTable.GetText(1279, gender);
			}
			else if ( PrimaryWeapon != null )
			{
				tooltipText = PrimaryWeapon.GetName( gender );
			}
			else if ( SecondaryWeapon != null )
			{
				tooltipText = SecondaryWeapon.GetName( gender );
			}
			else
			{
				tooltipText = GuiStringTable.GetText(1279, gender);
			}
			return tooltipText;
		}

		/// <summary>
		/// The primary's icon takes precedence; with no weapon at all, the key of the unarmed
		/// sprite in the item icon atlas is returned.
		/// </summary>
		public SpriteKey GetSpriteIcon()
		{
			if (PrimaryWeapon != null)
			{
				return PrimaryWeapon.GetSpriteIcon();
			}
			else if (SecondaryWeapon != null)
			{
				return SecondaryWeapon.GetSpriteIcon();
			}
			else
			{
				var atlasManager = UIAtlasManager.Instance;
				return atlasManager.GetKeyForDynamicSprite(DynamicAtlasType.ItemIcons, "unarmed_S");
			}
		}
	}



	/// <summary>
	/// Names a weapon slot in another set by set index and slot. The default value has its validity
	/// flag false and so equals Empty.
	/// </summary>
	[Serializable]
	public struct WeaponSlotPointer : IPersistentData, IPersistentDataJson
	{
		[Serializable]
		private struct PersistentData
		{
			[NonSerialized]
			public int m_weaponSetIndex;
			[NonSerialized]
			public EquipmentSlot m_slot;
			[NonSerialized]
			public bool m_isValid;
		}
		[UnityEngine.HideInInspector]
		private PersistentData m_persistentWeaponSlotPointer;

		public static readonly Guid TypeID = new Guid( "26ffbf28-dab6-4ef4-b36d-62362af452ca" );

		/// <summary>
		/// The default struct: invalid, with index 0 and the slot enum's zero value.
		/// </summary>
		public static readonly WeaponSlotPointer Empty = new WeaponSlotPointer ();

		public const int SaveVersion = 1;
		[NonSerialized]
		private int m_loadVersion;

		/// <summary>
		/// Every pointer built by this constructor is valid, even one for EquipmentSlot.None, which
		/// OtherSlot can produce.
		/// </summary>
		public WeaponSlotPointer (int weaponSetIndex, EquipmentSlot slot)
		{
			m_persistentWeaponSlotPointer.m_weaponSetIndex = weaponSetIndex;
			m_persistentWeaponSlotPointer.m_slot = slot;
			m_persistentWeaponSlotPointer.m_isValid = true;
			m_loadVersion = 0;
		}

		public Guid GetTypeID()
		{
			return WeaponSlotPointer.TypeID;
		}

		public int GetSaveVersion()
		{
			return WeaponSlotPointer.SaveVersion;
		}
		
		private int m_weaponSetIndex
		{
			get { return m_persistentWeaponSlotPointer.m_weaponSetIndex; }
			set { m_persistentWeaponSlotPointer.m_weaponSetIndex = value; }
		}
		
		private EquipmentSlot m_slot
		{
			get { return m_persistentWeaponSlotPointer.m_slot; }
			set { m_persistentWeaponSlotPointer.m_slot = value; }
		}
		
		private bool m_isValid
		{
			get { return m_persistentWeaponSlotPointer.m_isValid; }
			set { m_persistentWeaponSlotPointer.m_isValid = value; }
		}
		
		public void PreSave()
		{
		}
		
		public void PostLoad()
		{
		}
		
		public bool ShouldSave()
		{
			return true;
		}
		
		/// <summary>
		/// Writes the index, slot and validity in that order, matching LoadVersion1; the version
		/// number is written beforehand by the caller, as WeaponSet.Save does.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, m_persistentWeaponSlotPointer.m_weaponSetIndex);
			PersistentUtils.WriteEnum(writer, m_persistentWeaponSlotPointer.m_slot);
			PersistentUtils.WriteBool(writer, m_persistentWeaponSlotPointer.m_isValid);
		}
		
		public void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonInt(writer, "m_weaponSetIndex", m_persistentWeaponSlotPointer.m_weaponSetIndex);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonEnum(writer, "m_slot", m_persistentWeaponSlotPointer.m_slot);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonBool(writer, "m_isValid", m_persistentWeaponSlotPointer.m_isValid);
		}
		
		/// <summary>
		/// Registers with SaveLoadManager and then dispatches on version; only version 1 is read,
		/// and any other value throws.
		/// </summary>
		public void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			switch(m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				
				default:
					throw new Exception( "Invalid version number " + version + " passed into WeaponSlotPointer." );
			}
		}
		
		public void LoadJson(JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
		}
		
		private void LoadVersion1(BinaryReader reader)
		{
			m_persistentWeaponSlotPointer.m_weaponSetIndex = PersistentUtils.ReadInt(reader);
			m_persistentWeaponSlotPointer.m_slot = (EquipmentSlot)PersistentUtils.ReadEnum(reader, typeof(EquipmentSlot));
			m_persistentWeaponSlotPointer.m_isValid = PersistentUtils.ReadBool(reader);
		}

		public bool IsEmpty
		{
			get { return ! m_isValid; }
		}

		public int WeaponSetIndex
		{
			get { return m_weaponSetIndex; }
		}

		public EquipmentSlot Slot
		{
			get { return m_slot;}
		}

		/// <summary>
		/// Same set index with the opposite weapon slot. For example, 2:PrimaryWeapon gives
		/// 2:SecondaryWeapon, and a non-weapon slot gives a valid pointer to None.
		/// </summary>
		public WeaponSlotPointer OtherSlot
		{
			get
			{
				if (Equippable.IsPrimaryWeapon(Slot))
				{
					return new WeaponSlotPointer(WeaponSetIndex, EquipmentSlot.SecondaryWeapon);
				}
				else if (Equippable.IsSecondaryWeapon(Slot))
				{
					return new WeaponSlotPointer(WeaponSetIndex, EquipmentSlot.PrimaryWeapon);
				}
				else
				{
					return new WeaponSlotPointer(WeaponSetIndex, EquipmentSlot.None);
				}
			}
		}

		/// <summary>
		/// All invalid pointers are equal regardless of any leftover index or slot, and a valid
		/// pointer never equals an invalid one; two valid pointers match on both index and slot.
		/// </summary>
		public static bool operator ==( WeaponSlotPointer a, WeaponSlotPointer b)
		{
			if ( !a.m_isValid || !b.m_isValid)
			{
				return !a.m_isValid && !b.m_isValid;
			}
			else
			{
				return a.WeaponSetIndex == b.WeaponSetIndex && a.Slot == b.Slot;
			}
		}

		public static bool operator !=(WeaponSlotPointer a, WeaponSlotPointer b)
		{
			return !(a == b );
		}

		/// <summary>
		/// Delegates to the == operator, so boxed comparisons follow the same validity rule.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is WeaponSlotPointer))
			{
				return false;
			}
			return (((WeaponSlotPointer)obj) == this);
		}

		public override int GetHashCode()
		{
			if ( ! m_isValid )
			{
				return ((int)Slot * 13) + (WeaponSetIndex * 31);
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// An invalid pointer prints Empty; a valid one prints its index and slot, for example
		/// 1:PrimaryWeapon.
		/// </summary>
		public override string ToString()
		{
			if ( ! m_isValid )
			{
				return "Empty";
			}
			else
			{
				return WeaponSetIndex + ":" + Slot;
			}
		}
	}
}
