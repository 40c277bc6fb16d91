/*
 * Runs an equipment modifier for its lifetime. It sets up abilities on Initialize and pushes them
 * and its status effects onto a character at equip time. It takes them back off at unequip, and on
 * launch or attack it adds effects and damage procs. The live ability list is stored in
 * PersistentData as unique IDs, plus full copies of abilities that have no owner. PreSave fills
 * that snapshot, Save writes it, and Load refills it. PostLoad then turns it back into the live
 * list and the owning Equippable, so PreSave must run before saving and PostLoad after loading.
 */
using UnityEngine;
using System.Collections.Generic;
using Onyx;
using Game.GameData;
using System;

namespace Game
{
	/// <summary>
	/// A custom item modifier behavior that triggers the item mod logic
	/// </summary>
	[Serializable]
	public class ItemMod : OnyxObject, IGameDataInstance, IDisplayName, IStatusEffectOrigin, IStatusEffectContextDataSource, IStatusEffectOriginDisplayName, IKeywordSource, IUniqueID, IStatusEffectOriginLite, IIcon, IStatusEffectContextSource
	{

		/// <summary>
		/// Holds everything written by Save and read by Load, so one Clear resets the whole saved
		/// state; the NonSerialized marks keep these fields out of the built-in serializer, since
		/// they are written by hand.
		/// </summary>
		[System.Serializable]
		class PersistentData
		{
			[NonSerialized]
			public Game.GameData.ItemModGameData ItemModData = Game.GameData.ItemModGameData.Empty;

			///The owner of the effect
			[NonSerialized]
			public System.Guid OwnerID = Guid.Empty;

			///The list of ability guids, these are guids to abilities that are allocated
			[NonSerialized]
			public List<Guid> m_abilityGuids = new List<Guid>();

			///The list of all the abilities that aren't allocated, these need to be serialized
			[NonSerialized]
			public List<GenericAbility> m_serializedAbilities = new List<GenericAbility>();

			/// <summary>
			/// Resets to the state of a new instance; the load methods call it before reading so no
			/// values from an earlier state survive a reload.
			/// </summary>
			public void Clear()
			{
				ItemModData = Game.GameData.ItemModGameData.Empty;
				OwnerID = Guid.Empty;
				m_abilityGuids.Clear();
				m_serializedAbilities.Clear();
			}
		}

		/// <summary>
		/// The properties below read and write through this instance, so swapping it would reset
		/// every persisted value at once.
		/// </summary>
		[HideInInspector]
		PersistentData m_persistentItemMod = new PersistentData();

		public Game.GameData.ItemModGameData ItemModData
		{
			get { return m_persistentItemMod.ItemModData; }
			set { m_persistentItemMod.ItemModData = value; }
		}

		private Guid OwnerID
		{
			get { return m_persistentItemMod.OwnerID; }
			set { m_persistentItemMod.OwnerID = value; }
		}

		/// <summary>
		/// The live abilities owned by this mod; the guid and serialized lists are only snapshots
		/// of it, valid between PreSave and saving or between loading and PostLoad.
		/// </summary>
		public System.Collections.Generic.List<GenericAbility> Abilities = new List<GenericAbility>();
		private List<Guid> m_abilityGuids
		{
			get { return m_persistentItemMod.m_abilityGuids; }
			set { m_persistentItemMod.m_abilityGuids = value; }
		}

		/// <summary>
		/// Records which save layout was read; version 1 has no serialized-ability section.
		/// </summary>
		[NonSerialized]
		int m_loadVersion;

		///The list of all the abilities that aren't allocated, these need to be serialized
		private List<GenericAbility> m_serializedAbilities
		{
			get { return m_persistentItemMod.m_serializedAbilities; }
			set { m_persistentItemMod.m_serializedAbilities = value; }
		}
		/// <summary>
		/// The equipment this mod is attached to; it is set by Initialize or restored in PostLoad
		/// from OwnerID, and name, icon and keyword lookups depend on it.
		/// </summary>
		private Equippable m_owner;

		/// <summary>
		/// Used to link save files
		/// </summary>
		public static readonly System.Guid TypeID = new Guid("f786fe4b-599a-46c7-a111-9749ed90c2a1");

		public override Guid GetTypeID()
		{
			return TypeID;
		}

		/// <summary>
		/// Load accepts 1 and 2; raising this needs a matching case there.
		/// </summary>
		public const int SaveVersion = 2;
		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Writes, in order: base version, base data, item mod data ID, owner ID, the ability ID
		/// count and IDs, then the serialized-ability count and for each its save version, type ID
		/// and data; LoadVersion2 reads back in exactly this order.
		/// </summary>
		public override void Save(System.IO.BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, base.GetSaveVersion()); // Write the base save version
			base.Save(writer);
			// A null data object is written as an empty ID, which loading turns back into the
			// Empty placeholder.
			if (m_persistentItemMod.ItemModData != null)
			{
				PersistentUtils.WriteGuid(writer, m_persistentItemMod.ItemModData.ID);		
			}
			else
			{
				PersistentUtils.WriteGuid(writer, System.Guid.Empty);		
			}
			PersistentUtils.WriteGuid(writer, m_persistentItemMod.OwnerID);
			PersistentUtils.WriteInt(writer, m_persistentItemMod.m_abilityGuids.Count);
			for (int index = 0; index < m_persistentItemMod.m_abilityGuids.Count; index++)
			{
				PersistentUtils.WriteGuid(writer, m_persistentItemMod.m_abilityGuids[index]);
			}

			PersistentUtils.WriteInt(writer, m_persistentItemMod.m_serializedAbilities.Count);
			for (int index = 0; index < m_persistentItemMod.m_serializedAbilities.Count; index++)
			{
				// Version and type ID go before the data so the loader can build the right ability
				// type and pick its load layout; PreSave runs first so the ability captures its
				// current state.
				PersistentUtils.WriteInt(writer, m_persistentItemMod.m_serializedAbilities[index].GetSaveVersion());
				PersistentUtils.WriteGuid(writer, m_persistentItemMod.m_serializedAbilities[index].GetTypeID());
				m_persistentItemMod.m_serializedAbilities[index].PreSave();
				m_persistentItemMod.m_serializedAbilities[index].Save(writer);
			}
		}

		/// <summary>
		/// Writes the same fields as Save as JSON properties; commas go only between properties and
		/// between array elements, so an empty list gives an empty array.
		/// </summary>
		public override void SaveJson(System.Text.StringBuilder writer)
		{
			base.SaveJson(writer);
			if (m_persistentItemMod.ItemModData != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "ItemModData", m_persistentItemMod.ItemModData.ID);		
			}
			else
			{
				PersistentUtils.WriteJsonGuid(writer, "ItemModData", System.Guid.Empty);		
			}
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonGuid(writer, "OwnerID", m_persistentItemMod.OwnerID);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonArrayBegin(writer, "m_abilityGuids");
			for (int index = 0; index < m_persistentItemMod.m_abilityGuids.Count; index++)
			{
				if (index != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentItemMod.m_abilityGuids[index].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonArrayBegin(writer, "m_serializedAbilities");
			for (int index = 0; index < m_persistentItemMod.m_serializedAbilities.Count; index++)
			{
				if (index != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonObjectBegin(writer);
				m_persistentItemMod.m_serializedAbilities[index].PreSave();
				m_persistentItemMod.m_serializedAbilities[index].SaveJson(writer);
				PersistentUtils.WriteJsonObjectEnd(writer);
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
		}

		/// <summary>
		/// Keeps the version for later reference and sends the reader to the matching layout; any
		/// other version stops the load with an exception rather than reading misaligned bytes.
		/// </summary>
		public override void Load(System.IO.BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
			case 2:
				LoadVersion2(reader);
				break;
			case 1:
				LoadVersion1(reader);
				break;
			default:
				throw new Exception("Invalid version number " + version + " passed into ItemMod.");
			}
		}

		public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
		}

		void LoadVersion2(System.IO.BinaryReader reader)
		{
			// The base object's data is preceded by its own version number, written first by Save.
			int task_39688_savenum = PersistentUtils.ReadInt(reader);
			base.Load(reader, task_39688_savenum);

			// Clearing first guarantees the lists hold only what this save contains, not entries
			// from a previous load.
			m_persistentItemMod.Clear();

			// An unknown ID, or one that is not item mod data, leaves the cast null, so the Empty
			// placeholder is used instead to keep later ItemModData lookups non-null.
			m_persistentItemMod.ItemModData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as Game.GameData.ItemModGameData;
			if (m_persistentItemMod.ItemModData == null)
			{
				m_persistentItemMod.ItemModData = Game.GameData.ItemModGameData.Empty;
			}

			m_persistentItemMod.OwnerID = PersistentUtils.ReadGuid(reader);
			this.m_abilityGuids.Clear();

			int abilityGuidCount = PersistentUtils.ReadInt(reader);
			for (int index = 0; index < abilityGuidCount; index++)
			{
				m_persistentItemMod.m_abilityGuids.Add(PersistentUtils.ReadGuid(reader));
			}
					
			m_serializedAbilities.Clear();
			int abilityCount = PersistentUtils.ReadInt(reader);
			for (int index = 0; index < abilityCount; index++)
			{
				int saveNum = PersistentUtils.ReadInt(reader);
				// The saved type ID picks the concrete ability class, which is built with its
				// parameterless constructor and then reads its own data using the version saved
				// with it.
				Type objectType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
				GenericAbility loadedAbility = Activator.CreateInstance(objectType) as GenericAbility;
				loadedAbility.Load(reader, saveNum);
				m_persistentItemMod.m_serializedAbilities.Add(loadedAbility);
			}

		}

		/// <summary>
		/// Same layout as version 2 without the serialized-ability section, so after Clear that
		/// list stays empty.
		/// </summary>
		void LoadVersion1(System.IO.BinaryReader reader)
		{
			int task_39688_savenum = PersistentUtils.ReadInt(reader);
			base.Load(reader, task_39688_savenum);

			m_persistentItemMod.Clear();

			m_persistentItemMod.ItemModData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as Game.GameData.ItemModGameData;
			if (m_persistentItemMod.ItemModData == null)
			{
				m_persistentItemMod.ItemModData = Game.GameData.ItemModGameData.Empty;
			}

			m_persistentItemMod.OwnerID = PersistentUtils.ReadGuid(reader);
			this.m_abilityGuids.Clear();

			int abilityGuidCount = PersistentUtils.ReadInt(reader);
			for (int index = 0; index < abilityGuidCount; index++)
			{
				m_persistentItemMod.m_abilityGuids.Add(PersistentUtils.ReadGuid(reader));
			}
		}

		public GameDataObject GetGameData()
		{
			return ItemModData;
		}

		/// <summary>
		/// Returns if this item mod is a quality mod or not
		/// </summary>
		public bool IsQualityMod
		{
			get { return ItemModManager.IsModQualityMod(ItemModData); }
		}

		/// <summary>
		/// Builds the origin label from the mod's name plus a formatted string-table entry that
		/// includes the owning item's name.
		/// </summary>
		public string GetNameAsEffectOrigin()
		{
			return this.GetName() + GuiStringTable.Format(1731, this.m_owner.GetName());
		}

		public string GetName(GameData.Gender gender)
		{
			return ItemModData.GetName(gender);
		}

		public override string ToString()
		{
			return ItemModData.DebugName;
		}

		/// <summary>
		/// Destroys this item mod
		/// </summary>
		public void Destroy()
		{
			// Each ability is handed back to the ability manager and destroyed; clearing afterward
			// keeps PreSave from recording dead entries.
			for (int index = 0; index < Abilities.Count; index++)
			{
				AbilityManager.DeallocateAbility(Abilities[index]);
				Abilities[index].Destroy();
			}
			Abilities.Clear();
		}

		/// <summary>
		/// Rebuilds the save snapshot from the live list: every ability is recorded by unique ID,
		/// and only those with no Owner are also kept in full for writing.
		/// </summary>
		public override void PreSave()
		{
			base.PreSave();

			m_abilityGuids.Clear();
			m_serializedAbilities.Clear();

			for (int index = 0; index < Abilities.Count; index++)
			{
				m_abilityGuids.Add(Abilities[index].GetUniqueID());
				// An ability with no Owner is not attached to any character, for example after
				// RemoveEquipEffects, and so it is written out in full with this mod.
				if (Abilities[index].Owner == null)
				{
					m_serializedAbilities.Add(Abilities[index]);					
				}
			}

			// Resets first so a missing owner is saved as an empty ID rather than an older value.
			OwnerID = Guid.Empty;
			if (m_owner != null)
			{
				OwnerID = m_owner.GetUniqueID();
			}
		}

		/// <summary>
		/// Rebuilds live state from the loaded snapshot: it resolves the owner by ID, collects the
		/// abilities found by ID, registers the fully saved abilities with the ability manager, and
		/// drops abilities with null or empty game data.
		/// </summary>
		public override void PostLoad()
		{
			base.PostLoad();

			m_owner = OnyxObject.FindObjectByID(OwnerID) as Equippable;

			Abilities.Clear();
			for (int index = 0; index < m_abilityGuids.Count; index++)
			{
				// IDs with no matching object, or objects that are not abilities, are skipped
				// rather than added as null.
				GenericAbility temp = (OnyxObject.FindObjectByID(m_abilityGuids[index]) as GenericAbility);
				if (temp != null)
				{
					Abilities.Add(temp);
				}
			}

			for (int index = 0; index < m_serializedAbilities.Count; index++)
			{
				AbilityManager.AddAbility(m_serializedAbilities[index]);
			}

			// The loop runs backward so RemoveAt does not shift entries that are still to be
			// checked; for 3 abilities where index 1 has empty data, indexes 2, 1 and 0 are
			// visited and only 1 is removed.
			for (int index = Abilities.Count - 1; index >= 0; index--)
			{
				if (Game.GameData.GenericAbilityGameData.IsNullOrEmpty(Abilities[index].GenericAbilityData))
				{
					AbilityManager.DeallocateAbility(Abilities[index]);
					Abilities.RemoveAt(index);
				}
			}

			// The full copies are only needed until they are registered; the live list is rebuilt
			// again by the next PreSave.
			m_serializedAbilities.Clear();

		}

		/// <summary>
		/// Initializes the item mod properties
		/// </summary>
		/// <param name="item">Item.</param>
		public void Initialize(Equippable item)
		{
			// Appends to Abilities without clearing it, so calling this twice gives the item
			// duplicate abilities.
			m_owner = item;
			for (int index = 0; index < ItemModData.AbilitiesOnEquip.Count; index++)
			{
				Game.GameData.GenericAbilityGameData ability = ItemModData.AbilitiesOnEquip[index];
				if (!Game.GameData.GenericAbilityGameData.IsNullOrEmpty(ability))
				{
					// Abilities are allocated for the item's current equipped owner; null or empty
					// data entries and failed allocations are skipped.
					GenericAbility abilAlloc = AbilityManager.AllocateAbility(ability, item.EquippedOwner, true);
					if (abilAlloc != null)
					{
						abilAlloc.RespectGrimoireCooldown = false;
						abilAlloc.Origin = this;
						this.Abilities.Add(abilAlloc);
					}
				}
			}
		}

		/// <summary>
		/// Does special stuff when this item is launched from another item
		/// </summary>
		public void ApplyLaunchEffects(GameObject parent)
		{
			// Adds only launch effects that are not one-hit-use; ApplyOneHitLaunchEffects adds the
			// rest, so calling both applies each launch effect once.
			StatusEffectManager mgr = ComponentUtils.GetComponent<StatusEffectManager>(parent);
			if (mgr != null)
			{
				for (int index = 0; index < ItemModData.StatusEffectsOnLaunch.Count; index++)
				{
					if (ItemModData.StatusEffectsOnLaunch[index].DurationType != Game.GameData.StatusEffectDurationType.OneHitUse)
					{
						mgr.AddNewEffect(ItemModData.StatusEffectsOnLaunch[index], this, false, 1.0f, false);							
					}
				}
			}
		}

		public void ApplyOneHitLaunchEffects(GameObject parent)
		{
			StatusEffectManager mgr = ComponentUtils.GetComponent<StatusEffectManager>(parent);
			if (mgr != null)
			{
				for (int index = 0; index < ItemModData.StatusEffectsOnLaunch.Count; index++)
				{
					if (ItemModData.StatusEffectsOnLaunch[index].DurationType == Game.GameData.StatusEffectDurationType.OneHitUse)
					{
						mgr.AddNewEffect(ItemModData.StatusEffectsOnLaunch[index], this, false, 1.0f, false);							
					}
				}
			}
		}

		/// <summary>
		/// Does special stuff when this item successfully applies an attack
		/// </summary>
		public void ApplyAttackEffects(GameObject owner, CharacterStats enemyStats, DamageInfo info, Equippable equip, List<StatusEffectAddResult> appliedEffects)
		{
			// Every on-attack effect is added to the target's manager; when a result list is
			// passed, each add result is appended to it in effect order.
			StatusEffectManager mgr = enemyStats.StatusEffectManager;
			if (mgr != null)
			{
				for (int index = 0; index < ItemModData.StatusEffectsOnAttack.Count; index++)
				{
					var res = mgr.AddNewEffect(ItemModData.StatusEffectsOnAttack[index], this, false, 1.0f, false);
					if (appliedEffects != null)
					{
						appliedEffects.Add(res);
					}
				}
			}
		}

		/// <summary>
		/// Does special stuff when this item mod processes its own procs
		/// </summary>
		public void ApplyDamageProcs(DamageInfo damage)
		{
			// Appends every proc of this mod to the damage; calling it twice on the same damage
			// adds each proc twice.
			for (int index = 0; index < ItemModData.DamageProcs.Length; index++)
			{
				damage.AdditionalProcs.Add(ItemModData.DamageProcs[index]);
			}
		}

		/// <summary>
		/// Does special stuff when this item is equipped
		/// </summary>
		public void ApplyEquipEffects(GameObject character, EquipmentSlot slot, AbilitySource abType)
		{
			//Skip equipping to items that are equipped in the second weapon slot, we don't want to call the action
			if (slot == EquipmentSlot.PrimaryWeapon2 || slot == EquipmentSlot.SecondaryWeapon2)
			{
				return;
			}

			// Equip effects are added with this mod as their origin, which lets RemoveEquipEffects
			// clear them by origin.
			StatusEffectManager mgr = ComponentUtils.GetComponent<StatusEffectManager>(character);
			if (mgr != null)
			{
				for (int index = 0; index < ItemModData.StatusEffectsOnEquip.Count; index++)
				{
					mgr.AddNewEffect(ItemModData.StatusEffectsOnEquip[index], this, false, 1.0f, false);
				}
			}

			CharacterStats caster = character.GetComponent<CharacterStats>();

			// Each ability is bound to the wearer and tagged with the given source; it joins the
			// character's ability list only if the character has CharacterStats.
			for (int index = 0; index < Abilities.Count; index++)
			{
				GenericAbility ability = Abilities[index];
				ability.Owner = character;
				ability.Source = abType;
				if (caster != null)
				{
					caster.AbilityList.Add(ability);
				}
			}
		}

        public void ApplyEquipFX(GameObject targetObject, List<GameObject> fx_list)
        {
            // Each entry can add a visual effect, a glow, both or neither: an empty effect name
            // skips the launch, and a glow scale of 0 or below skips the emissive color.
            if (ItemModData.OnEquipVisualEffects == null) return;

            for (int i = 0; i < ItemModData.OnEquipVisualEffects.Length; i++)
            {
                ItemVisualEffect effect = ItemModData.OnEquipVisualEffects[i];

				if (!string.IsNullOrEmpty(effect.VisualEffect))
				{
					GameUtilities.LaunchFullItemEffect(effect.VisualEffect, targetObject, 
						effect.AttachPoint, fx_list, effect.ScaleToCharacter);	
				}

				if (effect.EmissiveGlowScale > 0.0f)
				{
					GameUtilities.ApplyEmissiveColor(targetObject, effect.EmissiveColor.Color(), effect.EmissiveGlowScale);
				}
                
            }
        }

		/// <summary>
		/// Removes all additional effects
		/// </summary>
		/// <param name="character">Character.</param>
		public void RemoveEquipEffects(GameObject character, Equippable equip)
		{
			// Undoes ApplyEquipEffects: it clears status effects whose origin is this mod,
			// deactivates active abilities, removes them from the character and unbinds their
			// owner.
			CharacterStats caster = character.GetComponent<Game.CharacterStats>();
			if (caster) 
			{
				caster.StatusEffectManager.ClearStatusEffectsByOrigin(this);
			}

			for (int index = 0; index < Abilities.Count; index++)
			{
				GenericAbility ability = Abilities[index];
				if (ability.IsActive)
				{
					ability.Deactivate (true);
				}
				if (caster != null)
				{
					caster.AbilityList.Remove(ability);
				}
				// With Owner null, the next PreSave writes this ability in full with the mod.
				ability.Owner = null;
			}
		}
		/// <summary>
		/// Reports the uses left of the first charged ability; with no abilities, or none charged,
		/// there is no limit. For abilities [cooldown, charged with 3 uses, charged with 1] the
		/// result is 3.
		/// </summary>
		public OnyxInt GetChargesLeft()
		{
			if (Abilities.Count == 0)
				return OnyxInt.PositiveInfinity;
			for (int index = 0; index < Abilities.Count; index++)
			{
				if (Abilities[index].GenericAbilityData.UsageType == CooldownType.Charged)
				{
					return Abilities[index].UsesLeft();
				}
			}

			return OnyxInt.PositiveInfinity;
		}	

		/// <summary>
		/// True only when there is at least one ability and every ability is charged; an empty list
		/// gives false, and [charged, cooldown] gives false.
		/// </summary>
		public bool Charged
		{
			get {
				if (Abilities.Count == 0)
					return false;
				for (int index = 0; index < Abilities.Count; index++)
				{
					if (Abilities[index].GenericAbilityData.UsageType != CooldownType.Charged)
					{
						return false;
					}
				}
				return true;
			}
		}
		/// <summary>
		/// Returns the first charged ability, the same one GetChargesLeft reads, or null when none
		/// is charged.
		/// </summary>
		public GenericAbility ChargeAbility
		{
			get {
				for (int index = 0; index < Abilities.Count; index++)
				{
					if (Abilities[index].GenericAbilityData.UsageType == CooldownType.Charged)
					{
						return Abilities[index];
					}
				}
				return null;
			}
		}

		public string GetEffects(StatusEffectFormatMode mode = StatusEffectFormatMode.Default)
		{
			return ItemModData.GetStatBlockHelper(this, null, mode, false);
		}

		public string GetProcEffectString()
		{
			return ItemModData.GetProcEffectString(this);
		}

		#region IStatusEffectContextDataSource implementation

		/// <summary>
		/// Appends equip effects, then launch effects, to the caller's buffer without clearing it;
		/// on-attack effects are not included.
		/// </summary>
		public void GetContextStatusEffectData(List<GameData.StatusEffectGameData> buffer)
		{
			buffer.AddRange(ItemModData.StatusEffectsOnEquip);
			buffer.AddRange(ItemModData.StatusEffectsOnLaunch);
		}

		#endregion

		public SpriteKey GetSpriteIcon()
		{
			return m_owner.GetSpriteIcon();
		}

		#region IKeywordSource implementation

		/// <summary>
		/// Keyword queries are answered by the owning equipment through GetOrigin, so they need
		/// m_owner to be set.
		/// </summary>
		public bool HasKeyword(KeywordGameData keyword)
		{
			return GetOrigin().HasKeyword(keyword);
		}

		public IEnumerable<KeywordGameData> GetKeywords()
		{
			return GetOrigin().GetKeywords();
		}

		public bool HasAdditionalStatusEffectKeyword(KeywordGameData keyword)
		{
			return GetOrigin().HasAdditionalStatusEffectKeyword(keyword);
		}

		public IEnumerable<KeywordGameData> GetAdditionalStatusEffectKeywords()
		{
			return GetOrigin().GetAdditionalStatusEffectKeywords();
		}

		#endregion IKeywordSource implementation

		#region IStatusEffectOriginLite implementation

		/// <summary>
		/// The owning equipment stands in as the status effect origin for keyword and owner
		/// lookups.
		/// </summary>
		public IStatusEffectOrigin GetOrigin()
		{
			return this.m_owner;
		}

		public GameObject GetStatusEffectOriginGameObjectOwner()
		{
			return m_owner.GetStatusEffectOriginGameObjectOwner();
		}

		public float GetStatusEffectDurationOverride()
		{
			return 0f;
		}

		public void OnEffectClear(StatusEffectInstance statusEffect)
		{
		}

		#endregion

		public FormattableTarget GetSelfTarget() => ItemModData.GetSelfTarget();
	}
}
