/*
 * Describes how an AI uses one action: an ability, a consumable item, an object to use or a weapon
 * set switch, together with a use limit, a cooldown and the allowed movement. Parse reads IDs and
 * values from a JSON object. UpdateReferences must run next to turn the ability and item IDs into
 * game data objects, and CheckInvalidGuids after that to flag IDs that found nothing.
 * GetAttackBase then picks the attack data once and caches it, and the Override methods replace
 * values after loading.
 */
namespace Game.GameData
{
	using Newtonsoft.Json;
	using Onyx;
	using System;
	using UnityEngine;

	/// <summary>
	/// Defines how an AI should use an Ability or Item.
	/// </summary>
	public class AIActionComponent : GameDataComponent
	{
		private static AIActionComponent s_empty;

		/// <summary>
		/// Created on first access and then shared; its Ability and Item are the Empty objects
		/// rather than null.
		/// </summary>
		public static AIActionComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new AIActionComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public int MaxUses { get; private set; }

		public float CooldownTime { get; private set; }

		/// <summary>
		/// Determines which movement types are permitted when there is a target.
		/// For example, for a range attack you may not want to allow melee movements when there is a target.
		/// </summary>
		public AllowedMovementToTargetType AllowedMovementToTarget { get; private set; }

		/// <summary>
		/// NULL if item does not use an ability; otherwise serves as the definition for the action taking place.
		/// </summary>
		public GenericAbilityGameData Ability { get; private set; }

		public Guid AbilityID { get; private set; }

		/// <summary>
		/// NULL if item does not use a consumable; otherwise serves as the definition for the action taking place.
		/// </summary>
		public ConsumableGameData Item { get; private set; }

		public Guid ItemID { get; private set; }


		// data for some other kind of action
		public Guid UseObject { get; private set; }

		public WeaponSetSwitchType WeaponSetSwitchType { get; private set; }

		public bool ContainsInvalidGuids { get; private set; }

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// An ID with no matching object, or with an object of another type, becomes the Empty
			// object, so Ability and Item are never null after this call.
			this.Ability = gameDataManager.GetGameDataObject(this.AbilityID) as GenericAbilityGameData;
			if (this.Ability == null)
			{
				this.Ability = GenericAbilityGameData.Empty;
			}
			this.Item = gameDataManager.GetGameDataObject(this.ItemID) as ConsumableGameData;
			if (this.Item == null)
			{
				this.Item = ConsumableGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			this.Ability = GenericAbilityGameData.Empty;
			this.Item = ConsumableGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			// Each recognized property name is followed by a ReadAs call that consumes its value,
			// and the loop ends at the EndObject that closes this component.
			while (jsonReader.Read())
			{
				switch (jsonReader.TokenType)
				{
					case JsonToken.PropertyName:
						string propertyName = jsonReader.Value as string;

						if (propertyName.Equals("MaxUses"))
						{
							// ReadAsInt32 and ReadAsDecimal return nullables, so .Value throws
							// when the JSON value is null.
							this.MaxUses = jsonReader.ReadAsInt32().Value;
						}
						else if (propertyName.Equals("CooldownTime"))
						{
							this.CooldownTime = (float)jsonReader.ReadAsDecimal().Value;
						}
						else if (propertyName.Equals("AllowedMovementToTarget"))
						{
							this.AllowedMovementToTarget = (AllowedMovementToTargetType)System.Enum.Parse(typeof(AllowedMovementToTargetType), jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("AbilityID"))
						{
							this.AbilityID = new Guid(jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("ItemID"))
						{
							this.ItemID = new Guid(jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("UseObject"))
						{
							this.UseObject = new Guid(jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("WeaponSetSwitchType"))
						{
							this.WeaponSetSwitchType = (WeaponSetSwitchType)System.Enum.Parse(typeof(WeaponSetSwitchType), jsonReader.ReadAsString());
						}
						else if (propertyName.Equals("ContainsInvalidGuids"))
						{
							this.ContainsInvalidGuids = bool.Parse(jsonReader.ReadAsString());
						}
						break;
					case JsonToken.EndObject:
						return;
				}
			}
		}

		/// <summary>
		/// GetAttackBase fills these on its first call and from then on returns the cached value,
		/// even when it is null; the attacker passed to later calls is not looked at.
		/// </summary>
		private bool m_isAttackBaseCached = false;
		private AttackBaseGameData m_attackBase;

		/// <summary>
		/// Returns the AttackBaseGameData if this action uses one; otherwise NULL.
		/// </summary>
		public AttackBaseGameData GetAttackBase(Faction attacker)
		{
			if (m_isAttackBaseCached)
			{
				return m_attackBase;
			}

			// While ContainsInvalidGuids is false, a usable Ability wins, then a usable Item's own
			// ability. Otherwise UseObject, a weapon set switch or the invalid flag each give
			// null, and only then is the attacker's primary attack used. For example, an action
			// with only a weapon switch returns null.
			if (!DataObject.IsNullOrEmpty(Ability) && ContainsInvalidGuids == false)
			{
				m_attackBase = this.Ability.GetAttackData(attacker.AIController);
			}
			else if (!DataObject.IsNullOrEmpty(Item) && ContainsInvalidGuids == false)
			{
				// An item without an ability of its own leaves the result null.
				if (!DataObject.IsNullOrEmpty(Item.Ability))
				{
					m_attackBase = Item.Ability.GetAttackData(attacker.AIController);
				}
			}
			else if (UseObject != Guid.Empty)
			{
				m_attackBase = null;
			}
			else if (WeaponSetSwitchType != WeaponSetSwitchType.None)
			{
				m_attackBase = null;
			}
			else if (ContainsInvalidGuids == true)
			{
				m_attackBase = null;
			}
			else if (attacker != null && attacker.AIController != null)
			{
				AttackBase primaryAttack = attacker.AIController.GetPrimaryAttack();
				if (primaryAttack != null)
				{
					m_attackBase = primaryAttack.AttackData;
				}
			}

			m_isAttackBaseCached = true;
			return m_attackBase;
		}

		public void OverrideSetAbility(GenericAbilityGameData ability)
		{
			// Sets the flag when the new ability is null or empty and clears it otherwise, which
			// overrides whatever CheckInvalidGuids set earlier.
			ContainsInvalidGuids = DataObject.IsNullOrEmpty(ability);
			Ability = ability;
			AbilityID = ability != null ? ability.ID : Guid.Empty;
		}

		public void OverrideSetWeaponSwitchType(WeaponSetSwitchType weaponSwitchType)
		{
			WeaponSetSwitchType = weaponSwitchType;
		}

		public void OverrideSetConsumable(ConsumableGameData consumable)
		{
			// Leaves ContainsInvalidGuids as it was.
			Item = consumable;
			ItemID = consumable.ID;
		}

		public void CheckInvalidGuids()
		{
			// Must run after UpdateReferences, because before that call Ability and Item are still
			// null and every set ID would be flagged. The flag is only ever set here, never
			// cleared, and an ID equal to Guid.Empty is ignored.
			if (DataObject.IsNullOrEmpty(this.Ability) && this.AbilityID.Equals(Guid.Empty) == false)
			{
				ContainsInvalidGuids = true;
			}
			if (DataObject.IsNullOrEmpty(this.Item) && this.ItemID.Equals(Guid.Empty) == false)
			{
				ContainsInvalidGuids = true;
			}
		}

		public void OverrideSetCooldown(float cooldown)
		{
			this.CooldownTime = cooldown;
		}

		public void OverrideSetAllowedMovementType(AllowedMovementToTargetType allowedMovementType)
		{
			this.AllowedMovementToTarget = allowedMovementType;
		}
	}
}
