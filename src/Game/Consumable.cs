/*
 * Implements a stackable usable item whose behaviour comes from ConsumableGameData: it owns a main
 * ability, an optional ability that fires on a timer after a pickpocket trigger, a usage counter,
 * and a list of spoil timers that track when parts of the stack go bad. All of this runtime state
 * lives in one PersistentData object. Save and SaveJson write that object explicitly, and Load
 * picks one of three binary layouts by version number. Destroy, SplitStack and the spoiling pass
 * in UpdateLowFrequency keep the spoil timers' stack sizes in step with the item's stack.
 * ExpendUse, NotifyCombatEnd and NotifyRest advance or reset the usage counter that CanUse checks.
 */
namespace Game
{
	using Game.GameData;
	using Game.UI;
	using Newtonsoft.Json;
	using Onyx;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using UnityEngine;

	/// <summary>
	/// Marked Serializable, but all per-instance runtime state is in PersistentData fields marked
	/// NonSerialized, so it persists only through the explicit Save/Load methods below.
	/// </summary>
	[Serializable]
	public class Consumable : Item
	{
		/// <summary>
		/// Matches what GetSaveVersion returns; the value passed into Load selects LoadVersion1, 2
		/// or 3.
		/// </summary>
		public const int SaveVersion = 3;

		[NonSerialized]
		private int m_loadVersion;

		[HideInInspector]
		private PersistentData m_persistentConsumable = new PersistentData();

		/// <summary>
		/// Written with each ability and spoil timer as its type key;
		/// SaveLoadManager.GetObjectTypeForIPersistentGuid maps such GUIDs back to a Type when
		/// loading.
		/// </summary>
		public static readonly Guid TypeID = new Guid("44065611-64e0-49fa-a6bb-f61ccb1158fc");

		public Consumable()
		{
		}

		public override Guid GetTypeID()
		{
			return Consumable.TypeID;
		}

		public override int GetSaveVersion()
		{
			return 3;
		}

		/// <summary>
		/// Counts uses already spent; compared against UsageCount from game data, and reset by
		/// NotifyCombatEnd or NotifyRest depending on UsageType.
		/// </summary>
		protected int UsageCounter
		{
			get
			{
				return this.m_persistentConsumable.UsageCounter;
			}
			set
			{
				this.m_persistentConsumable.UsageCounter = value;
			}
		}

		/// <summary>
		/// Seconds left before the pickpocket ability fires; zero or less means no trigger is
		/// armed.
		/// </summary>
		private float m_triggerTimer
		{
			get
			{
				return this.m_persistentConsumable.m_triggerTimer;
			}
			set
			{
				this.m_persistentConsumable.m_triggerTimer = value;
			}
		}

		private GenericAbility m_ability
		{
			get
			{
				return this.m_persistentConsumable.m_ability;
			}
			set
			{
				this.m_persistentConsumable.m_ability = value;
			}
		}

		private GenericAbility m_pickpocketAbility
		{
			get
			{
				return this.m_persistentConsumable.m_pickpocketAbility;
			}
			set
			{
				this.m_persistentConsumable.m_pickpocketAbility = value;
			}
		}

		/// <summary>
		/// Each timer covers part of the stack with its own spoil time; Destroy, SplitStack and
		/// UpdateLowFrequency keep their stack sizes in step with the item's.
		/// </summary>
		public List<SpoilTimer> SpoilTimes
		{
			get
			{
				return this.m_persistentConsumable.SpoilTimes;
			}
			set
			{
				this.m_persistentConsumable.SpoilTimes = value;
			}
		}

		public override void Save(BinaryWriter writer)
		{
			// Binary layout: the base item's save version, the base fields, UsageCounter, trigger
			// timer, then for each ability a presence flag followed by version, type GUID and
			// data, then the spoil timer count and each timer as version, type GUID and data.
			// LoadVersion3 reads the same fields in the same order.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
			PersistentUtils.WriteInt(writer, this.m_persistentConsumable.UsageCounter);
			PersistentUtils.WriteFloat(writer, this.m_persistentConsumable.m_triggerTimer);
			if (this.m_persistentConsumable.m_ability == null)
			{
				PersistentUtils.WriteBool(writer, false);
			}
			else
			{
				PersistentUtils.WriteBool(writer, true);
				PersistentUtils.WriteInt(writer, this.m_persistentConsumable.m_ability.GetSaveVersion());
				PersistentUtils.WriteGuid(writer, this.m_persistentConsumable.m_ability.GetTypeID());
				// PreSave runs on each ability and timer right before its own Save.
				this.m_persistentConsumable.m_ability.PreSave();
				this.m_persistentConsumable.m_ability.Save(writer);
			}
			if (this.m_persistentConsumable.m_pickpocketAbility == null)
			{
				PersistentUtils.WriteBool(writer, false);
			}
			else
			{
				PersistentUtils.WriteBool(writer, true);
				PersistentUtils.WriteInt(writer, this.m_persistentConsumable.m_pickpocketAbility.GetSaveVersion());
				PersistentUtils.WriteGuid(writer, this.m_persistentConsumable.m_pickpocketAbility.GetTypeID());
				this.m_persistentConsumable.m_pickpocketAbility.PreSave();
				this.m_persistentConsumable.m_pickpocketAbility.Save(writer);
			}
			PersistentUtils.WriteInt(writer, this.m_persistentConsumable.SpoilTimes.Count);
			for (int i = 0; i < this.m_persistentConsumable.SpoilTimes.Count; i++)
			{
				PersistentUtils.WriteInt(writer, this.m_persistentConsumable.SpoilTimes[i].GetSaveVersion());
				PersistentUtils.WriteGuid(writer, this.m_persistentConsumable.SpoilTimes[i].GetTypeID());
				this.m_persistentConsumable.SpoilTimes[i].PreSave();
				this.m_persistentConsumable.SpoilTimes[i].Save(writer);
			}
		}

		public override void SaveJson(StringBuilder writer)
		{
			// Writes named JSON fields for the counter and timer, and each present ability as a
			// "Type" GUID plus its own fields. An absent ability writes nothing between its two
			// commas. No version number is written here.
			base.SaveJson(writer);
			PersistentUtils.WriteJsonInt(writer, "UsageCounter", this.m_persistentConsumable.UsageCounter);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "m_triggerTimer", this.m_persistentConsumable.m_triggerTimer);
			PersistentUtils.WriteJsonComma(writer);
			if (this.m_persistentConsumable.m_ability != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "Type", this.m_persistentConsumable.m_ability.GetTypeID());
				this.m_persistentConsumable.m_ability.PreSave();
				this.m_persistentConsumable.m_ability.SaveJson(writer);
			}
			PersistentUtils.WriteJsonComma(writer);
			if (this.m_persistentConsumable.m_pickpocketAbility != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "Type", this.m_persistentConsumable.m_pickpocketAbility.GetTypeID());
				this.m_persistentConsumable.m_pickpocketAbility.PreSave();
				this.m_persistentConsumable.m_pickpocketAbility.SaveJson(writer);
			}
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonArrayBegin(writer, "SpoilTimes");
			for (int i = 0; i < this.m_persistentConsumable.SpoilTimes.Count; i++)
			{
				// Puts a comma between array elements but not before the first.
				if (i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonObjectBegin(writer);
				this.m_persistentConsumable.SpoilTimes[i].PreSave();
				this.m_persistentConsumable.SpoilTimes[i].SaveJson(writer);
				PersistentUtils.WriteJsonObjectEnd(writer);
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
		}

		public override void Load(BinaryReader reader, int version)
		{
			this.m_loadVersion = version;
			// Any version other than 1, 2 or 3 throws, which aborts loading this item.
			if (this.m_loadVersion == 3)
			{
				this.LoadVersion3(reader);
			}
			else if (this.m_loadVersion == 2)
			{
				this.LoadVersion2(reader);
			}
			else
			{
				if (this.m_loadVersion != 1)
				{
					throw new Exception(string.Concat(new object[]
					{
						"Invalid version number ",
						version,
						" passed into Consumable."
					}));
				}
				this.LoadVersion1(reader);
			}
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		private void LoadVersion3(BinaryReader reader)
		{
			// The base item's version precedes its data in the stream, as Save writes it, so it is
			// read first and passed to base.Load.
			int version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);
			this.m_persistentConsumable.UsageCounter = PersistentUtils.ReadInt(reader);
			this.m_persistentConsumable.m_triggerTimer = PersistentUtils.ReadFloat(reader);
			bool hasAbility = PersistentUtils.ReadBool(reader);
			if (hasAbility)
			{
				int abilityVersion = PersistentUtils.ReadInt(reader);
				Guid abilityTypeID = PersistentUtils.ReadGuid(reader);
				Type abilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(abilityTypeID);
				// Each ability is created from the type its GUID maps to and then loads its own
				// data at its saved version.
				this.m_persistentConsumable.m_ability = (Activator.CreateInstance(abilityType) as GenericAbility);
				this.m_persistentConsumable.m_ability.Load(reader, abilityVersion);
			}
			bool hasPickpocketAbility = PersistentUtils.ReadBool(reader);
			if (hasPickpocketAbility)
			{
				int pickpocketAbilityVersion = PersistentUtils.ReadInt(reader);
				Guid pickpocketAbilityTypeID = PersistentUtils.ReadGuid(reader);
				Type pickpocketAbilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(pickpocketAbilityTypeID);
				this.m_persistentConsumable.m_pickpocketAbility = (Activator.CreateInstance(pickpocketAbilityType) as GenericAbility);
				this.m_persistentConsumable.m_pickpocketAbility.Load(reader, pickpocketAbilityVersion);
			}
			// The list is emptied before reading so that loaded timers replace any existing ones
			// instead of adding to them.
			this.SpoilTimes.Clear();
			int spoilTimerCount = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < spoilTimerCount; i++)
			{
				int spoilTimerVersion = PersistentUtils.ReadInt(reader);
				Guid typeID = PersistentUtils.ReadGuid(reader);
				Type spoilTimerType = SaveLoadManager.GetObjectTypeForIPersistentGuid(typeID);
				SpoilTimer spoilTimer = Activator.CreateInstance(spoilTimerType) as SpoilTimer;
				spoilTimer.Load(reader, spoilTimerVersion);
				this.m_persistentConsumable.SpoilTimes.Add(spoilTimer);
			}
		}

		/// <summary>
		/// Same as version 3 except that the stream holds no spoil timer section, so SpoilTimes is
		/// left as it is.
		/// </summary>
		private void LoadVersion2(BinaryReader reader)
		{
			int version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);
			this.m_persistentConsumable.UsageCounter = PersistentUtils.ReadInt(reader);
			this.m_persistentConsumable.m_triggerTimer = PersistentUtils.ReadFloat(reader);
			bool hasAbility = PersistentUtils.ReadBool(reader);
			if (hasAbility)
			{
				int abilityVersion = PersistentUtils.ReadInt(reader);
				Guid abilityTypeID = PersistentUtils.ReadGuid(reader);
				Type abilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(abilityTypeID);
				this.m_persistentConsumable.m_ability = (Activator.CreateInstance(abilityType) as GenericAbility);
				this.m_persistentConsumable.m_ability.Load(reader, abilityVersion);
			}
			bool hasPickpocketAbility = PersistentUtils.ReadBool(reader);
			if (hasPickpocketAbility)
			{
				int pickpocketAbilityVersion = PersistentUtils.ReadInt(reader);
				Guid pickpocketAbilityTypeID = PersistentUtils.ReadGuid(reader);
				Type pickpocketAbilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(pickpocketAbilityTypeID);
				this.m_persistentConsumable.m_pickpocketAbility = (Activator.CreateInstance(pickpocketAbilityType) as GenericAbility);
				this.m_persistentConsumable.m_pickpocketAbility.Load(reader, pickpocketAbilityVersion);
			}
		}

		/// <summary>
		/// In this layout the pickpocket ability has no presence flag: its version, GUID and data
		/// are always read.
		/// </summary>
		private void LoadVersion1(BinaryReader reader)
		{
			int version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);
			this.m_persistentConsumable.UsageCounter = PersistentUtils.ReadInt(reader);
			this.m_persistentConsumable.m_triggerTimer = PersistentUtils.ReadFloat(reader);
			bool hasAbility = PersistentUtils.ReadBool(reader);
			if (hasAbility)
			{
				int abilityVersion = PersistentUtils.ReadInt(reader);
				Guid abilityTypeID = PersistentUtils.ReadGuid(reader);
				Type abilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(abilityTypeID);
				this.m_persistentConsumable.m_ability = (Activator.CreateInstance(abilityType) as GenericAbility);
				this.m_persistentConsumable.m_ability.Load(reader, abilityVersion);
			}
			int pickpocketAbilityVersion = PersistentUtils.ReadInt(reader);
			Guid pickpocketAbilityTypeID = PersistentUtils.ReadGuid(reader);
			Type pickpocketAbilityType = SaveLoadManager.GetObjectTypeForIPersistentGuid(pickpocketAbilityTypeID);
			this.m_persistentConsumable.m_pickpocketAbility = (Activator.CreateInstance(pickpocketAbilityType) as GenericAbility);
			this.m_persistentConsumable.m_pickpocketAbility.Load(reader, pickpocketAbilityVersion);
		}

		public ConsumableGameData ConsumableGameData
		{
			get
			{
				// A direct cast, so it throws InvalidCastException if ItemData is not
				// ConsumableGameData; Initialize reallocates the item in that case.
				return (ConsumableGameData)this.ItemData;
			}
		}

		public GenericAbility Ability
		{
			get
			{
				return this.m_ability;
			}
		}

		public GenericAbility PickpocketAbility
		{
			get
			{
				return this.m_pickpocketAbility;
			}
		}

		public ConsumableType ConsumableType
		{
			get
			{
				return this.ConsumableGameData.Type;
			}
		}

		public int UsageCount
		{
			get
			{
				return this.ConsumableGameData.UsageCount;
			}
		}

		public ConsumableUsageType UsageType
		{
			get
			{
				return this.ConsumableGameData.UsageType;
			}
		}

		public SkillValue SkillRequirement
		{
			get
			{
				return this.ConsumableGameData.SkillRequirement;
			}
		}

		public int AnimationVariation
		{
			get
			{
				return this.ConsumableGameData.AnimationVariation;
			}
		}

		public override void Initialize()
		{
			// Wrong game data triggers Reallocate in place of base initialization.
			if (!(base.ItemData is ConsumableGameData))
			{
				Debug.LogWarning("Consumable '" + base.ItemData.DebugName + "' does not have Consumable gamedata. Reallocating.");
				this.Reallocate();
			}
			else
			{
				base.Initialize();
			}
		}

		public override void Destroy()
		{
			// Undoes the tracking that PostLoad sets up.
			ItemManager.StopTrackingConsumable(this);
			base.Destroy();
		}

		public override void Destroy(OnyxInt quantity)
		{
			OnyxInt rhs = quantity;
			// Removes timers from the start of the order given by SpoilTimer.CompareTime until the
			// destroyed quantity is covered. Example: timers of 2 and 3, destroy 4: the first is
			// removed leaving 2 to cover, then 2 is less than 3 so the second shrinks to 1 and the
			// loop stops.
			this.SpoilTimes.Sort(new Comparison<SpoilTimer>(SpoilTimer.CompareTime));
			for (int i = 0; i < this.SpoilTimes.Count; i++)
			{
				SpoilTimer spoilTimer = this.SpoilTimes[i];
				if (rhs >= spoilTimer.StackSize)
				{
					rhs -= spoilTimer.StackSize;
					// The post-decrement keeps i on the element that shifted into the removed
					// slot.
					this.SpoilTimes.RemoveAt(i--);
				}
				else
				{
					spoilTimer.StackSize -= rhs;
					break;
				}
			}
			base.Destroy(quantity);
		}

		public override void Update()
		{
			base.Update();
			// Counts down only while armed; the cast and destroy happen once, on the frame the
			// timer reaches zero or below.
			if (this.m_triggerTimer > 0f)
			{
				this.m_triggerTimer -= TimeController.DialogueSafeDeltaTime;
				if (this.m_triggerTimer <= 0f)
				{
					// Casts on the game object of the inventory holding the item, then removes one
					// item from the stack.
					this.m_pickpocketAbility.CastImmediately(this.StoredInventory.GetGameObject());
					this.DestroyOne();
				}
			}
		}

		public override void UpdateLowFrequency()
		{
			base.UpdateLowFrequency();
			// Spoiling runs only while an enabled challenge matches
			// GodChallengeGameData.FoodSpoilsPredicate.
			if (this.SpoilTimes != null && GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.FoodSpoilsPredicate))
			{
				// Walks backwards so RemoveAt does not shift timers still to be checked.
				for (int i = this.SpoilTimes.Count - 1; i >= 0; i--)
				{
					if (this.SpoilTimes[i].SpoilTime <= WorldTime.Instance.CurrentTime)
					{
						// Capped at the item's current stack so the amount destroyed and reported
						// never exceeds what exists.
						OnyxInt onyxInt = OnyxInt.Min(this.StackSize, this.SpoilTimes[i].StackSize);
						UIShipResourceNotificationManager.PostNotification(this.GetSpriteIcon(), IDisplayNameUtilities.GetName(this), -onyxInt, GuiStringTable.GetText(5153));
						// Read before base.Destroy so the spoiled replacement goes into the
						// container that held the stack.
						IItemContainer storedInventory = this.StoredInventory;
						// Calls base.Destroy rather than this class's override, so the timer list
						// is not trimmed by quantity; the expired timer is removed explicitly on
						// the next line.
						base.Destroy(onyxInt);
						this.SpoilTimes.RemoveAt(i);
						BaseInventory baseInventory = storedInventory as BaseInventory;
						if (baseInventory != null)
						{
							// The expired units are replaced one for one by a stack of the global
							// spoiled-food item, added after the last used slot with forced
							// stacking.
							Item spoiledFood = ItemManager.Allocate(GlobalReferencesGameData.Instance.SpoiledFoodItem, false);
							spoiledFood.StackSize = onyxInt;
							baseInventory.AddItem(spoiledFood, baseInventory.LastUsedSlot() + 1, StackBehavior.ForceStacking);
						}
						// Once the whole item is destroyed the remaining timers no longer apply,
						// so they are dropped and the loop ends.
						if (this.Location == Item.ItemLocation.Destroyed)
						{
							this.SpoilTimes.Clear();
							break;
						}
					}
				}
			}
		}

		public override string GetTypeBlock()
		{
			string typeBlock = base.GetTypeBlock();
			if (this.ConsumableGameData.RestType == FoodRestType.PreparedMeal)
			{
				// Prepared meals get an extra label joined to the type text with a comma.
				typeBlock = TextUtils.Join(GuiStringTable.Comma(), typeBlock, GuiStringTable.GetText(5225));
			}
			return typeBlock;
		}

		public override void FirstTimeInitialize(bool mirrored)
		{
			// An ability already present, for example after loading, is kept; otherwise one is
			// allocated from game data and tied back to this item through Origin.
			if (this.m_ability == null)
			{
				if (!DataObject.IsNullOrEmpty(this.ConsumableGameData.Ability))
				{
					this.m_ability = AbilityManager.AllocateAbility(this.ConsumableGameData.Ability, null, true);
					this.m_ability.Origin = this;
				}
				else
				{
					Debug.LogError("Consumable '" + this.ConsumableGameData.DebugName + "' does not have an Ability.");
				}
			}
			// The pickpocket ability is optional, so its absence logs nothing.
			if (this.m_pickpocketAbility == null && !DataObject.IsNullOrEmpty(this.ConsumableGameData.PickpocketAbility))
			{
				this.m_pickpocketAbility = AbilityManager.AllocateAbility(this.ConsumableGameData.PickpocketAbility, null, true);
				this.m_pickpocketAbility.Origin = this;
			}
			// Only fixed-use consumables with a usage count of 1 may stack. Example: a stack of 5
			// per-rest items calls Destroy(4), leaving 1, and the override also trims the spoil
			// timers.
			if (this.StackSize > 1 && (this.UsageCount > 1 || this.UsageType != ConsumableUsageType.Fixed))
			{
				Debug.LogError("Stacks of multi-use, per encounter or per rest consumables are not allowed. Stack size set to 1 for '" + base.ItemData.DebugName + "'.");
				this.Destroy(this.StackSize - 1);
			}
			base.FirstTimeInitialize(mirrored);
		}

		public override Item Clone()
		{
			// Only UsageCounter is copied here; everything else comes from base.Clone.
			Item clone = base.Clone();
			Consumable consumable = clone as Consumable;
			if (consumable == null)
			{
				return clone;
			}
			consumable.UsageCounter = this.UsageCounter;
			return consumable;
		}

		public override Item SplitStack(OnyxInt quantity)
		{
			// Asking for the whole stack or more returns this item itself, with all its timers,
			// not a new one.
			if (quantity >= this.StackSize)
			{
				return this;
			}
			Item splitItem = base.SplitStack(quantity);
			Consumable consumable = splitItem as Consumable;
			OnyxInt rhs = quantity;
			// Moves spoil timers covering the split quantity to the new item, from the start of
			// the CompareTime order. Example: timers of 2 and 3, split 3: the first timer moves
			// whole leaving 1, then the second drops to 2 and the new item gets a timer of 1 with
			// the same spoil time.
			this.SpoilTimes.Sort(new Comparison<SpoilTimer>(SpoilTimer.CompareTime));
			for (int i = 0; i < this.SpoilTimes.Count; i++)
			{
				SpoilTimer spoilTimer = this.SpoilTimes[i];
				if (rhs >= spoilTimer.StackSize)
				{
					rhs -= spoilTimer.StackSize;
					this.SpoilTimes.RemoveAt(i--);
					consumable.SpoilTimes.Add(spoilTimer);
				}
				else
				{
					spoilTimer.StackSize -= rhs;
					consumable.SpoilTimes.Add(new SpoilTimer(rhs, spoilTimer.SpoilTime));
					break;
				}
			}
			return splitItem;
		}

		public override bool HasSameUniqueData(Item other)
		{
			Consumable consumable = other as Consumable;
			// Consumables with different usage counters never count as having the same unique
			// data.
			return consumable != null && this.UsageCounter == consumable.UsageCounter && base.HasSameUniqueData(other);
		}

		public void NotifyCombatEnd()
		{
			// Per-encounter items regain all uses when combat ends.
			if (this.UsageType == ConsumableUsageType.PerEncounter)
			{
				this.UsageCounter = 0;
			}
		}

		public void NotifyRest()
		{
			// Per-rest items regain all uses on rest.
			if (this.UsageType == ConsumableUsageType.PerRest)
			{
				this.UsageCounter = 0;
			}
		}

		public bool IsFoodItem
		{
			get
			{
				return Consumable.IsFoodType(this.ConsumableType);
			}
		}

		public bool IsFoodOrDrug
		{
			get
			{
				return this.ConsumableType == ConsumableType.Drug || this.IsFoodItem;
			}
		}

		public bool IsFoodDrugOrPotion
		{
			get
			{
				return this.ConsumableType == ConsumableType.Potion || Consumable.IsIngestibleType(this.ConsumableType);
			}
		}

		public static bool IsIngestibleType(ConsumableType type)
		{
			return type == ConsumableType.Drug || Consumable.IsFoodType(type);
		}

		public static bool IsFoodType(ConsumableType type)
		{
			return type == ConsumableType.Food || type == ConsumableType.Drink;
		}

		public bool CanConsumeFromInventory
		{
			get
			{
				// Only food or drink whose ability is not combat-only and has no attack can be
				// eaten straight from the inventory.
				return this.IsFoodItem && !this.ConsumableGameData.Ability.IsCombatOnly && DataObject.IsNullOrEmpty(this.ConsumableGameData.Ability.Attack);
			}
		}

		public bool IsDisabledByEffect(CharacterStats character)
		{
			// True when any one of three status effects blocks this item's category: food, drink
			// and drugs; potions; or scrolls.
			return (character.StatusEffectManager.HasStatusEffectByType(StatusEffectType.CannotUseFoodDrinkDrugs) && this.IsFoodOrDrug) || (character.StatusEffectManager.HasStatusEffectByType(StatusEffectType.CannotUsePotions) && this.ConsumableType == ConsumableType.Potion) || (character.StatusEffectManager.HasStatusEffectByType(StatusEffectType.CannotUseScrolls) && this.ConsumableType == ConsumableType.Scroll);
		}

		public bool SkillIsEnough(CharacterStats character)
		{
			// Only scrolls have a skill requirement; every other type passes.
			return this.ConsumableType != ConsumableType.Scroll || this.ConsumableGameData.SkillRequirement.IsSkillEnough(character);
		}

		public bool CanUse(CharacterStats character)
		{
			// Food and drink never pass here. Uses must remain, e.g. UsageCount 3 with
			// UsageCounter 2 passes and with 3 fails, and the ability's combat-only or
			// non-combat-only flag must match GameState.InCombat.
			return character != null && !this.IsFoodItem && this.SkillIsEnough(character) && !this.IsDisabledByEffect(character) && (!this.ConsumableGameData.Ability.IsCombatOnly || GameState.InCombat) && (!this.ConsumableGameData.Ability.IsNonCombatOnly || !GameState.InCombat) && this.UsageCounter < this.UsageCount;
		}

		public string WhyCannotUse(CharacterStats stats)
		{
			// Returns the text for the first failing check in this order: status effects, combat
			// state, uses left, scroll skill. If none fails it returns string.Empty.
			if (stats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.CannotUseFoodDrinkDrugs) && this.IsFoodOrDrug)
			{
				return GuiStringTable.Format(2230, new object[]
				{
					stats.Name()
				});
			}
			if (stats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.CannotUsePotions) && this.ConsumableType == ConsumableType.Potion)
			{
				return GuiStringTable.Format(3187, new object[]
				{
					stats.Name()
				});
			}
			if (stats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.CannotUseScrolls) && this.ConsumableType == ConsumableType.Scroll)
			{
				return GuiStringTable.Format(3189, new object[]
				{
					stats.Name()
				});
			}
			if (this.ConsumableGameData.Ability.IsCombatOnly && !GameState.InCombat)
			{
				return GuiStringTable.GetText(1753, CharacterStatsUtility.GetGender(stats));
			}
			if (this.ConsumableGameData.Ability.IsNonCombatOnly && GameState.InCombat)
			{
				return GuiStringTable.GetText(1887, CharacterStatsUtility.GetGender(stats));
			}
			if (this.UsesRemaining <= 0)
			{
				return GuiStringTable.GetText(456, CharacterStatsUtility.GetGender(stats)) + ": " + base.ItemData.GetDisplayName();
			}
			if (!this.SkillIsEnough(stats))
			{
				// The message is given the required skill value, the character's name, the
				// character's calculated skill and the skill's display name.
				return GuiStringTable.Format(stats.GetGender(), 1715, new object[]
				{
					this.SkillRequirement.Value,
					IDisplayNameUtilities.GetName(stats),
					stats.CalculateSkill(this.SkillRequirement.Skill, null),
					this.SkillRequirement.Skill.GetDisplayName()
				});
			}
			return string.Empty;
		}

		public int UsesRemaining
		{
			get
			{
				// Can be zero or negative once the counter reaches or passes UsageCount, which
				// WhyCannotUse treats as no uses left.
				return this.UsageCount - this.UsageCounter;
			}
		}

		public static int GetMaxUsableScrollLevel(int skill)
		{
			// Integer division rounds down, e.g. skill 7 gives level 3.
			return skill / 2;
		}

		public void SetUpAbility(GameObject caster)
		{
			// Assumes m_ability is set, as FirstTimeInitialize arranges when game data names an
			// ability.
			this.m_ability.Owner = caster;
		}

		public bool ExpendUse(GameObject caster)
		{
			// A fixed-use item whose next use reaches UsageCount is consumed instead of counted.
			// Example: UsageCount 3 and counter 2 gives 3 >= 3, so one item is destroyed, either
			// through the global inventory UI while dragged or from the holding inventory.
			if (this.UsageType == ConsumableUsageType.Fixed && this.UsageCounter + 1 >= this.UsageCount)
			{
				if (this.Location == Item.ItemLocation.Dragged)
				{
					SingletonBehavior<UIGlobalInventory>.Instance.DestroyItem(this, 1);
				}
				else if (UnityObjectUtilities.IsNotNullGeneric(this.StoredInventory))
				{
					this.DestroyOne();
				}
				if (AnalyticsManager.Instance != null)
				{
					AnalyticsManager.Instance.ItemUsed(this, caster);
				}
			}
			else
			{
				// For all other cases one instance is split off, its counter is raised, and it is
				// put back, so the counter change applies to a single item of the stack;
				// per-encounter and per-rest items are never destroyed here.
				Consumable consumable = this.UnstackInstance() as Consumable;
				if (consumable == null)
				{
					// Returns false only when the split-off instance is not a Consumable; in that
					// case no use is spent and the trap stat is not counted.
					return false;
				}
				consumable.UsageCounter++;
				base.RestackInstance(consumable);
			}
			// Counts trap item use towards achievements only for active party members and only
			// when an AchievementTracker instance exists.
			if (this.ConsumableType == ConsumableType.Trap && SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(caster) && SingletonBehavior<AchievementTracker>.Instance)
			{
				SingletonBehavior<AchievementTracker>.Instance.IncrementTrackedStat(TrackedAchievementStat.NumTrapItemsUsed);
			}
			return true;
		}

		public void SetTrigger(GameObject userObject)
		{
			// Without a pickpocket ability nothing is armed and Update never fires.
			if (this.m_pickpocketAbility != null)
			{
				this.m_pickpocketAbility.Owner = userObject;
				// Arms Update's countdown with the delay from game data.
				this.m_triggerTimer = this.ConsumableGameData.Timer;
			}
		}

		public void StopTrigger()
		{
			// Disarms the countdown so Update neither casts nor destroys.
			this.m_triggerTimer = 0f;
		}

		public override StringEffects GetStatBlockEffects(StringEffects stringEffects, GameObject owner)
		{
			if (this.Ability != null)
			{
				stringEffects = this.Ability.GetStatBlockEffects(stringEffects, owner);
			}
			return stringEffects;
		}

		public override void PostLoad()
		{
			base.PostLoad();
			// Destroyed items are not registered with ItemManager's consumable tracking.
			if (this.Location == Item.ItemLocation.Destroyed)
			{
				return;
			}
			ItemManager.TrackConsumable(this);
		}

		[Serializable]
		private class PersistentData
		{
			[NonSerialized]
			public GenericAbility m_ability;

			[NonSerialized]
			public GenericAbility m_pickpocketAbility;

			[NonSerialized]
			public int UsageCounter;

			[NonSerialized]
			public float m_triggerTimer;

			[NonSerialized]
			public List<SpoilTimer> SpoilTimes = new List<SpoilTimer>();
		}
	}
}
