/*
 * Chooses and plays weapon, shield and status effect sounds, and keeps the matching sound banks
 * loaded as equipment changes. Each constructed instance replaces the static Instance. The play
 * methods get a WeaponAudioEventListGameData from GetAudioEventList, which prefers the weapon's
 * own list and otherwise uses the per-type default in the GameAudioManager settings, then pass
 * event names to GlobalAudioManager. Hit sounds pick an entry of HitAudioEventList by the target's
 * armor material. PreloadData loads the banks of the selected weapon set and subscribes to
 * equipment changes, so later swaps load the new item's banks and unload the old one's.
 */
using UnityEngine;
using Onyx;
using Game;
using Game.GameData;
using WeaponSet = Game.WeaponSet;

public class WeaponAudioManager {
	public WeaponAudioManager() {
		if (Instance != null) { }
		Instance = this;
	}
	
	public static WeaponAudioManager Instance {
		get;
		private set;
	}
	
	#region Preload
	
	/// <summary>
	/// Loads the shared weapon bank and the bank of each per-type default list into the global
	/// bank, skipping entries that are null or empty.
	/// </summary>
	public void PreloadDefaultData(AudioSoundBank globalSoundBank) {
		if (globalSoundBank == null) {
			return;
		}
		
		globalSoundBank.LoadBank(GameAudioManager.Instance.settingsData.SharedWeaponSoundBank);
		
		for (int typeIndex = 0; typeIndex < GameAudioManager.Instance.settingsData.WeaponAudioEventLists.Length; ++typeIndex) {
			WeaponAudioEventListStructure weaponAudioEventList = GameAudioManager.Instance.settingsData.WeaponAudioEventLists[typeIndex];
			if (weaponAudioEventList != null && !weaponAudioEventList.WeaponAudioEventListData.IsNullOrEmpty()) {
				globalSoundBank.LoadBank(weaponAudioEventList.WeaponAudioEventListData.SoundBank);
			}
		}
	}
	
	public void PreloadData(Equipment equipment) {
		if (equipment == null) {
			return;
		}
		
		AudioSoundBank audioSoundBank = equipment.GetComponent<AudioSoundBank>();
		if (audioSoundBank == null) {
			return;
		}
		
		WeaponSet weaponSet = equipment.CurrentItems.GetSelectedWeaponSet();
		PreloadWeaponSet(audioSoundBank, weaponSet);

		// Removing the handler before adding it keeps one subscription per Equipment, even when
		// PreloadData runs for it more than once.
		equipment.OnEquipmentChanged -= HandleEquipmentChange;
		equipment.OnEquipmentChanged += HandleEquipmentChange;
	}

	private void PreloadWeaponSet(AudioSoundBank audioSoundBank, WeaponSet weaponSet) {
		if (weaponSet == null) {
			return;
		}

		LoadWeaponBank(audioSoundBank, weaponSet.PrimaryWeapon);
		LoadWeaponBank(audioSoundBank, weaponSet.SecondaryWeapon);
	}

	/// <summary>
	/// The new item's banks are loaded before the old item's are unloaded. Either argument may be
	/// null, and the helpers then skip it.
	/// </summary>
	private void HandleEquipmentChange(GameObject sender, EquipmentChangedEventArgs e) {
		AudioSoundBank audioSoundBank = sender.GetComponent<AudioSoundBank>();
		LoadWeaponBank(audioSoundBank, e.NewEquippable);
		UnloadWeaponBank(audioSoundBank, e.OldEquippable);
	}
	
	/// <summary>
	/// A Weapon that also carries a shield component gets both banks loaded. An equippable that is
	/// not a Weapon can only load a shield bank.
	/// </summary>
	private void LoadWeaponBank(AudioSoundBank audioSoundBank, Equippable equippable) {
		if (audioSoundBank == null || equippable == null) {
			return;
		}

		Weapon baseWeapon = equippable as Weapon;
		ShieldComponent shield = equippable.GetShieldComponent();
		if (baseWeapon != null  && !baseWeapon.AudioEventList.IsNullOrEmpty()) {
			audioSoundBank.LoadBank(baseWeapon.AudioEventList.SoundBank);
		}
		if (shield != null && !shield.AudioEventList.IsNullOrEmpty()) {
			audioSoundBank.LoadBank(shield.AudioEventList.SoundBank);
		}
	}
	
	private void UnloadWeaponBank(AudioSoundBank audioSoundBank, Equippable equippable) {
		if (audioSoundBank == null || equippable == null) {
			return;
		}

		Weapon baseWeapon = equippable as Weapon;
		ShieldComponent shield = equippable.GetShieldComponent();
		if (baseWeapon != null && !baseWeapon.AudioEventList.IsNullOrEmpty()) {
			audioSoundBank.UnloadBank(baseWeapon.AudioEventList.SoundBank);
		}
		if (shield != null && !shield.AudioEventList.IsNullOrEmpty()) {
			audioSoundBank.UnloadBank(shield.AudioEventList.SoundBank);
		}
	}
	
	#endregion
	
	#region Play
	
	/// <summary>
	/// As in the other play methods, nothing plays when GetAudioEventList returns null, for example
	/// for a weapon with no EquippedOwner.
	/// </summary>
	public void PlayMiss(Weapon weapon, GameObject target) {
		WeaponAudioEventListGameData weaponAudioEventList = GetAudioEventList(weapon);
		if (weaponAudioEventList == null) {
			return;
		}
		
		string AudioEvent = weaponAudioEventList.MissAudioEvent;

		GlobalAudioManager.Instance.PlayEvent(AudioEvent, target);
		
	}

	public void PlayParry(Weapon weapon, GameObject target) {
		WeaponAudioEventListGameData weaponAudioEventList = GetAudioEventList(weapon);
		if (weaponAudioEventList == null) {
			return;
		}

		string AudioEvent = weaponAudioEventList.ParryAudioEvent;

		GlobalAudioManager.Instance.PlayEvent(AudioEvent, target);
	}

	public void PlayIneffectiveHit(Weapon weapon, GameObject target, CharacterStats targetStats, ArmorComponent targetArmor) {
		PlayIneffectiveHit(weapon, target, targetStats, targetArmor, true);
	}

	/// <summary>
	/// When the ineffective event for this armor material is empty and useNormalHitAsBackup is
	/// true, the normal hit plays instead.
	/// </summary>
	private void PlayIneffectiveHit(Weapon weapon, GameObject target, CharacterStats targetStats, ArmorComponent targetArmor, bool useNormalHitAsBackup) {
		WeaponAudioEventListGameData weaponAudioEventList = GetAudioEventList(weapon);
		if (weaponAudioEventList == null) {
			return;
		}

		ArmorMaterial armorMaterial = GetTargetArmorMaterial(targetStats, targetArmor);
		// The enum's integer value indexes HitAudioEventList, so a target with neither armor nor
		// stats reads the ArmorMaterial.None entry.
		string AudioEvent = weaponAudioEventList.HitAudioEventList[(int)armorMaterial].IneffectiveHitAudioEvent;
		if (!string.IsNullOrEmpty(AudioEvent)) {
			GlobalAudioManager.Instance.PlayEvent(AudioEvent, target);
		}
		else if (useNormalHitAsBackup) {
			PlayHit(weapon, target, targetStats, targetArmor);
		}
	}
	
	public void PlayHit(Weapon weapon, GameObject target, CharacterStats targetStats, ArmorComponent targetArmor) {
		// With stacking on, the ineffective hit plays under the normal one. Passing false keeps
		// PlayIneffectiveHit from calling back into PlayHit and looping.
		if (GameAudioManager.Instance.settingsData.StackHitAudioEvents) {
			PlayIneffectiveHit(weapon, target, targetStats, targetArmor, false);
		}

		WeaponAudioEventListGameData weaponAudioEventList = GetAudioEventList(weapon);
		if (weaponAudioEventList == null) {
			return;
		}
		
		ArmorMaterial armorMaterial = GetTargetArmorMaterial(targetStats, targetArmor);
		string AudioEvent = weaponAudioEventList.HitAudioEventList[(int)armorMaterial].HitAudioEvent;
		GlobalAudioManager.Instance.PlayEvent(AudioEvent, target);
	}
	
	public void PlayCriticalHit(Weapon weapon, GameObject target, CharacterStats targetStats, ArmorComponent targetArmor)
	{
		// The critical sound is layered on top of the full normal hit, including any stacked
		// ineffective hit.
		PlayHit(weapon, target, targetStats, targetArmor);
		
		WeaponAudioEventListGameData weaponAudioEventList = GetAudioEventList(weapon);
		if (weaponAudioEventList == null) {
			return;
		}
		
		string AudioEvent = weaponAudioEventList.CriticalHitAudioEvent;
		GlobalAudioManager.Instance.PlayEvent(AudioEvent, target);
	}
	
	public void PlaySwing(Weapon weapon, GameObject owner) {
		if (weapon == null || weapon.EquippedOwner == null ) {
			return;
		}
	}
	
	public void PlayActivate(Weapon weapon, GameObject owner) {
		WeaponAudioEventListGameData weaponAudioEventList = GetAudioEventList(weapon);
		if (weaponAudioEventList == null) {
			return;
		}
		
		// Activation uses a DelayedSoundEvent passed to PlayGameDataEvent, rather than a plain
		// event name.
		DelayedSoundEvent audioEventData = weaponAudioEventList.ActivateAudioEvent;

		GlobalAudioManager.Instance.PlayGameDataEvent(audioEventData, owner);
	}
	
	public void PlayProjectileActive(Weapon weapon, GameObject owner, Projectile projectile) {
		WeaponAudioEventListGameData weaponAudioEventList = GetAudioEventList(weapon);
		if (weaponAudioEventList == null) {
			return;
		}
		
		if (projectile == null) {
			return;
		}

		// With ApplyToSingleProjectile set, only the projectile whose Index is 0 starts the
		// looping sound, so a shot of several projectiles plays it once.
		if (weaponAudioEventList.ApplyToSingleProjectile && projectile.Index != 0) {
			return;
		}
		
		LoopingSoundEvent audioEventData = weaponAudioEventList.ProjectileActiveAudioEvent;

		GlobalAudioManager.Instance.PlayGameDataEvent(audioEventData, projectile.gameObject);
	}
	
	#endregion
	
	#region Ready
	
	public enum EquipActionType { 
		Switch,	
		Equip, 
		Holster
	}
	
	public void PlayEquip(WeaponSet weaponSet, GameObject equipper, EquipActionType action) {
		if (weaponSet == null) {
			return;
		}

		// Play the first weapon now. The second will have a random delay so they don't ALL sound at the exact same time.
		PlayEquip(weaponSet.PrimaryWeapon, equipper, action, 0f);
		// For example, a settings minimum of 0.1 and maximum of 0.3 give the secondary weapon a
		// delay between 0.1 and 0.3, while the primary starts at 0.
		float delay = UnityEngine.Random.Range(GameAudioManager.Instance.settingsData.EquipDelayMinimum, GameAudioManager.Instance.settingsData.EquipDelayMaximum);
		PlayEquip(weaponSet.SecondaryWeapon, equipper, action, delay);
	}

	/// <summary>
	/// A shield component takes precedence over weapon sounds. An equippable that is null or not a
	/// Weapon becomes a null weapon, which GetAudioEventList maps to the WeaponType.None default
	/// list.
	/// </summary>
	private void PlayEquip(Equippable equippable, GameObject equipper, EquipActionType action, float delay) {
		if (equippable != null) {
			ShieldComponent shield = equippable.GetShieldComponent();
			if (shield != null) {
				PlayEquip(shield, equipper, action, delay);
				return;
			}
		}

		Weapon weapon = equippable as Weapon;
		PlayEquip(weapon, equipper, action, delay);
	}
	
	private void PlayEquip(Weapon weapon, GameObject equipper, EquipActionType action, float delay) {
		WeaponAudioEventListGameData weaponAudioEventList = GetAudioEventList(weapon);
		if (weaponAudioEventList == null) {
			return;
		}
		
		string event_ = string.Empty;
		// Every current EquipActionType has a case, so event_ keeps string.Empty only for an enum
		// value that has no case here.
		switch (action) {
			case EquipActionType.Switch: event_ = weaponAudioEventList.SwitchAudioEvent; break;
			case EquipActionType.Equip: event_ = weaponAudioEventList.EquipAudioEvent; break;
			case EquipActionType.Holster: event_ = weaponAudioEventList.HolsterAudioEvent; break;
		}
		
		GlobalAudioManager.Instance.PlayEvent(event_, delay, false, equipper);

	}

	/// <summary>
	/// Makes the same choice as the weapon overload, but from the shield's own list or the default
	/// list for its ShieldType.
	/// </summary>
	private void PlayEquip(ShieldComponent shield, GameObject equipper, EquipActionType action, float delay) {
		ShieldAudioEventListGameData audioEventList = GetAudioEventList(shield);
		if (audioEventList == null) {
			return;
		}

		string event_ = string.Empty;
		switch (action) {
			case EquipActionType.Switch: event_ = audioEventList.SwitchAudioEvent; break;
			case EquipActionType.Equip: event_ = audioEventList.EquipAudioEvent; break;
			case EquipActionType.Holster: event_ = audioEventList.HolsterAudioEvent; break;
		}

		GlobalAudioManager.Instance.PlayEvent(event_, delay, false, equipper);
	}

	#endregion
	
	#region Helpers
	
	/// <summary>
	/// Armor that is worn wins over the character's naked armor material. With neither, the result
	/// is ArmorMaterial.None.
	/// </summary>
	private static ArmorMaterial GetTargetArmorMaterial(CharacterStats targetStats, ArmorComponent targetArmor) {
		ArmorMaterial armorMaterial = ArmorMaterial.None;
		
		if (targetArmor != null) {
			armorMaterial = targetArmor.ArmorMaterial;
		}
		else if (targetStats != null) {
			armorMaterial = targetStats.CharacterStatsData.NakedArmorMaterial;
		}
		
		return armorMaterial;
	}
	
	/// <summary>
	/// A weapon without an EquippedOwner yields null, so unequipped weapons stay silent. A null
	/// weapon uses the WeaponType.None default, and a weapon whose own list is empty uses the
	/// default at its EquipmentType index.
	/// </summary>
	private WeaponAudioEventListGameData GetAudioEventList(Weapon weapon) {
		if (weapon != null && weapon.EquippedOwner == null) {
			return null;
		}
		
		WeaponAudioEventListGameData audioEventList = null;
		if (weapon != null) {
			if (!weapon.AudioEventList.IsNullOrEmpty()) {
				audioEventList = weapon.AudioEventList;
			}
			else {
				audioEventList = GameAudioManager.Instance.settingsData.WeaponAudioEventLists[(int)weapon.EquipmentType].WeaponAudioEventListData;
			}
		}
		else {
			audioEventList = GameAudioManager.Instance.settingsData.WeaponAudioEventLists[(int)WeaponType.None].WeaponAudioEventListData;
		}
		
		// Also drops a default list that is null or empty, so callers get either a usable list or
		// null.
		if (audioEventList.IsNullOrEmpty()) {
			return null;
		}
		
		return audioEventList;
	}

	/// <summary>
	/// Shields have no owner check, and a shield whose own list is empty falls back to the default
	/// indexed by its ShieldType in settings.
	/// </summary>
	private ShieldAudioEventListGameData GetAudioEventList(ShieldComponent shield) {
		if (shield == null) {
			return null;
		}

		ShieldAudioEventListGameData audioEventList = null;
		if (!shield.AudioEventList.IsNullOrEmpty()) {
			audioEventList = shield.AudioEventList;
		}
		else {
			audioEventList = GameAudioManager.Instance.settingsData.ShieldAudioEventLists[(int)shield.ShieldType].ShieldAudioEventListGameData;
		}

		if (audioEventList.IsNullOrEmpty()) {
			return null;
		}

		return audioEventList;
	}
	
	#endregion
	
	#region StatusEffects
	
	/// <summary>
	/// Status effect sounds read a WeaponAudioEventListComponent directly from the effect's
	/// AudioEventList, with no owner check and no fallback to settings.
	/// </summary>
	public void PlayStatusEffectHit(StatusEffectInstance statusEffect, GameObject target, CharacterStats targetStats, ArmorComponent targetArmor) {
		if (statusEffect.AudioEventList == null) return;
		WeaponAudioEventListComponent audioEventList = statusEffect.AudioEventList.GetComponent<WeaponAudioEventListComponent>();
		if (audioEventList == null) return;
		ArmorMaterial armorMaterial = GetTargetArmorMaterial(targetStats,targetArmor);
		string AudioEvent = audioEventList.HitAudioEventList[(int)armorMaterial].HitAudioEvent;
		GlobalAudioManager.Instance.PlayEvent(AudioEvent, target);
	}
	
	public void PlayStatusEffectActivate(StatusEffectInstance statusEffect, GameObject owner) {
		if (statusEffect.AudioEventList == null) return;
		WeaponAudioEventListComponent audioEventList = statusEffect.AudioEventList.GetComponent<WeaponAudioEventListComponent>();
		if (audioEventList == null) return;
		
		DelayedSoundEvent audioEventData = audioEventList.ActivateAudioEvent;
	
		GlobalAudioManager.Instance.PlayGameDataEvent(audioEventData, owner);
	}
	
	/// <summary>
	/// Applies the same single-projectile rule as PlayProjectileActive, using the status effect's
	/// component.
	/// </summary>
	public void PlayStatusEffectProjectileActive(StatusEffectInstance statusEffect, GameObject owner, Projectile projectile) {
		if (projectile == null) {
			return;
		}

		if (statusEffect.AudioEventList == null) {
			return;
		}

		WeaponAudioEventListComponent audioEventList = statusEffect.AudioEventList.GetComponent<WeaponAudioEventListComponent>();
		if (audioEventList == null) return;
		
		if (audioEventList.ApplyToSingleProjectile && projectile.Index != 0) {
			return;
		}
		
		LoopingSoundEvent audioEventData = audioEventList.ProjectileActiveAudioEvent;

		GlobalAudioManager.Instance.PlayGameDataEvent(audioEventData, projectile.gameObject);
	}
	
	#endregion
}
