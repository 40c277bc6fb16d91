/*
 * Wraps weapon item data as an equippable item that, once equipped, sets the wielder's primary or
 * secondary animation stance, listens to the wielder's hit events and builds a scabbard renderer
 * next to the base item renderer. The weapon's attack is allocated lazily from its data on first
 * read and tagged with the weapon as its origin. When the wielder lands a hit with that attack and
 * the hit traces back to this item, durability damage builds up, split evenly across a ranged
 * attack's projectiles. Save and Load wrap the base class data in a version integer, so both must
 * keep the same layout.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using ItemLocation = Game.Item.ItemLocation;
using Newtonsoft.Json;

using UnityEngine;
using Onyx;

namespace Game
{
	[System.Serializable]
	public class Weapon : Equippable
	{
		public readonly static System.Guid TypeID = new System.Guid("d97690cf-59df-4338-8871-9c736411042b");
		public const int SaveVersion = 1;
		/// <summary>
		/// Holds the version given to the last Load call; it is not serialized, so a fresh instance
		/// always starts at 0.
		/// </summary>
		[System.NonSerialized]
		private int m_loadVersion = 0;
		
		[System.Serializable]
		private class PersistentData
		{
		}

		protected GameObject m_sheatheObject = null;
		protected ItemRenderer m_sheatheItemRenderer = null;
		private AttackBase m_attackBase = null;

		public Weapon() : base() { }
		
		public override System.Guid GetTypeID()
		{
			return TypeID;
		}
		
		public override int GetSaveVersion()
		{
			return SaveVersion;
		}
		
		public override void Save(BinaryWriter writer)
		{
			// Writes the base class save version ahead of the base data; LoadVersion1 reads this
			// integer back and passes it to base.Load, so the two must stay in this order.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}
		
		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			
			// Only version 1 is accepted; any other value throws rather than reading the stream
			// with an unknown layout.
			if (m_loadVersion == 1)
			{
				LoadVersion1(reader);
			}
			else
			{
				throw new Exception("Invalid version number " + version + " passed into Weapon.");
			}
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		private void LoadVersion1(BinaryReader reader)
		{
			int version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);
		}

		public Game.GameData.WeaponGameData WeaponGameData
		{
			// A direct cast, so this throws InvalidCastException when ItemData holds some other
			// data type.
			get { return (WeaponGameData)ItemData; }
		}
		
		public bool IsUniversalType
		{
			get { return WeaponGameData.IsUniversalType; }
		}
		
		public Game.GameData.Stance Stance
		{
			get { return WeaponGameData.Stance; }
		}

		public Game.GameData.WeaponAudioEventListGameData AudioEventList
		{
			get { return WeaponGameData.AudioEventList; }
		}

		public int AnimationStance
		{
			get
			{
				// An empty stance maps to 0, the same value UnEquip uses to clear a stance slot.
				if (WeaponGameData.AnimationStance.IsEmpty()) { return 0; }
				return WeaponGameData.AnimationStance.Value;
			}
		}

		public override AttackBase Attack
		{
			get 
			{
				// Returns null rather than throwing when the item data is not weapon data.
				if ((ItemData as Game.GameData.WeaponGameData) == null) { return null; }

				// Allocated once and kept in m_attackBase for later reads; nothing is allocated
				// when the data names no attack.
				if ((m_attackBase == null) && !DataObject.IsNullOrEmpty(WeaponGameData.Attack))
				{
					m_attackBase = AttackManager.AllocateAttack(WeaponGameData.Attack, EquippedOwner);

					if (m_attackBase != null)
					{
						// Marks the attack with this weapon as its origin, which is what
						// OnOwnerAttackHits compares against.
						m_attackBase.Origin = this;
					}
				}
				
				return m_attackBase;
			}
		}

		public override void Initialize()
		{
			WeaponGameData gameData = ItemData as WeaponGameData;

			if (gameData == null)
			{
				Debug.LogWarning("Weapon '" + GameUtilities.GetDebugName(ItemData) + "' does not have Weapon gamedata. Reallocating.");
				
				// Non-weapon data skips base.Initialize and calls Reallocate instead.
				Reallocate();
			}
			else
			{
				base.Initialize();
			}
		}

		public override void Equip(GameObject character, EquipmentSlot slot, bool visualsOnly = false)
		{
			AnimationController animationController = character.GetComponent<AnimationController>();

			if (animationController)
			{
				// Only the two weapon slots change stance; any other slot leaves the animation
				// controller untouched.
				if (slot == EquipmentSlot.PrimaryWeapon)
				{
					animationController.SetPrimaryStance(AnimationStance);
				}
				else if (slot == EquipmentSlot.SecondaryWeapon)
				{
					animationController.SetSecondaryStance(AnimationStance);
				}
			}

			CharacterStats c = character.GetComponent<CharacterStats>();
			if (c != null)
			{
				// Removing the handler before adding it keeps one subscription when Equip runs
				// again for the same character, so each hit is counted only once.
				c.OnAttackHits -= OnOwnerAttackHits;
				c.OnAttackHits += OnOwnerAttackHits;
			}

			base.Equip(character, slot, visualsOnly);
		}
		
		public override void UnEquip(GameObject character, EquipmentSlot slot)
		{
			AnimationController animationController = character.GetComponent<AnimationController>();

			if (animationController)
			{
				if (slot == EquipmentSlot.PrimaryWeapon)
				{
					animationController.SetPrimaryStance(0);
				}
				else if (slot == EquipmentSlot.SecondaryWeapon)
				{
					animationController.SetSecondaryStance(0);
				}
			}

			CharacterStats c = character.GetComponent<CharacterStats>();
			if (c != null)
			{
				// After this the weapon stops taking durability damage from its former wielder's
				// hits.
				c.OnAttackHits -= OnOwnerAttackHits;
			}

			base.UnEquip(character, slot);
		}

		public override bool CreateRenderer()
		{
			bool success = base.CreateRenderer();
			if (!success)
			{
				return false;
			}

			bool isPaperdoll = Paperdoll.IsObjectPaperdoll(EquippedOwner);

			// The scabbard is built only when the data names a scabbard prefab; otherwise only the
			// base renderer exists.
			if (!string.IsNullOrEmpty(WeaponGameData.ScabbardRendererPrefab))
			{
				m_sheatheObject = ResourceManager.LoadAsset(WeaponGameData.ScabbardRendererPrefab, AssetBundleHint.Items) as GameObject;
				
				// Attach the visuals for this weapon piece to the parent GameObject.
				string model = WeaponGameData.ScabbardModel;

				AppearancePiece piece = new AppearancePiece(WeaponGameData.ScabbardAppearancePiece, AppearancePieceType.None);
				if (piece != null && piece.modelVisualData != null)
				{
					// A model from the appearance piece replaces ScabbardModel, and scabbards
					// always use the Neuter gender.
					model = piece.modelVisualData.GetModel(Game.GameData.Gender.Neuter, isPaperdoll);
				}

				

				if (!string.IsNullOrEmpty(model))
				{
					GameObject mesh = ResourceManager.LoadAsset(model, AssetBundleHint.Items) as GameObject;
					if (piece.modelVisualData != null)
					{
						piece.modelVisualData.SetOverrideMaterialsForMesh(mesh, isPaperdoll);
						piece.modelVisualData.HideMeshes(EquippedOwner, mesh, Game.GameData.Gender.Neuter, isPaperdoll);
						// An OverrideScale of 0 keeps the mesh's own scale; any other value is
						// applied evenly on all three axes.
						if (piece.modelVisualData.OverrideScale != 0)
						{
							mesh.transform.localScale = new Vector3(piece.modelVisualData.OverrideScale, piece.modelVisualData.OverrideScale, piece.modelVisualData.OverrideScale);
						}
					}
					LayerUtility.SetLayerRecursive(mesh, LayerUtility.FindLayerValue("Dynamics"));
					mesh.transform.parent = m_sheatheObject.transform;
				}
			}

			if (m_sheatheObject != null)
			{
				m_sheatheObject.name = ItemData.DebugName + "-" + m_sheatheObject.name;
				
				m_sheatheItemRenderer = m_sheatheObject.GetComponent<ItemRenderer>();
				if (m_sheatheItemRenderer != null)
				{
					// A scabbard renderer that fails to initialize is destroyed and the whole
					// method returns false, even when the base renderer succeeded.
					success = m_sheatheItemRenderer.Initialize(this, true);

					if (!success)
					{
						ResourceManager.DestroyGameObject(m_sheatheObject);
					}
				}
			}

			return success;
		}

		public override void DestroyRenderer()
		{
			base.DestroyRenderer();

			// Clears the scabbard renderer before its object is destroyed and both references are
			// dropped.
			if (m_sheatheItemRenderer != null)
			{
				m_sheatheItemRenderer.Clear();
			}

			if (m_sheatheObject != null)
			{
				ResourceManager.DestroyGameObject(m_sheatheObject);
				m_sheatheObject = null;
				m_sheatheItemRenderer = null;
			}
		}

		public override void RefreshRenderer()
		{
			base.RefreshRenderer();

			if (m_sheatheItemRenderer != null)
			{
				// Reattaches the scabbard to the owner's current slot each time the renderers
				// refresh.
				m_sheatheItemRenderer.AttachToSlot(EquippedOwner, EquippedSlot, false);
			}

		}

		private void OnOwnerAttackHits(GameObject source, CombatEventArgs args)
		{
			// Both checks must pass: the attack must come from this weapon's attack data and the
			// hit must trace back to this item, so two weapons sharing attack data do not wear
			// each other down.
			if (args.Damage.Attack != null && GameDataUtility.IsInstanceOf(args.Damage.Attack, WeaponGameData.Attack))
			{
				if (IStatusEffectOriginUtility.GetOriginOfType<Item>(args.Damage.GetOrigin()) == this)
				{
					float durabilityDamage = 1f;

					//If it's a ranged attack, only do a fractional amount of durablity damage for each projectile
					AttackRanged a = args.Damage.Attack as AttackRanged;
					if (a != null)
					{
						int count = a.AttackRangedData.GetProjectileCount(a, args.Damage.IsEmpowered);
						// For example, a shot of 4 projectiles adds 0.25 per projectile that hits,
						// so 1 in total if all four land.
						durabilityDamage /= count;
					}

					AddDurabilityDamage(durabilityDamage);
				}
			}
		}

		protected override GameData.ItemModGameData GetDesiredDurabilityDamageMod()
		{
			// The durability mod is chosen by the damage built up so far.
			return ItemRepairSettingsGameData.Instance.GetWeaponDurabilityDamageMod(DurabilityDamage);
		}

		public override string GetTypeBlock()
		{
			string blockReturn = base.GetTypeBlock();
			if (IsUniversalType)
			{
				blockReturn = TextUtils.Join(GuiStringTable.Comma(), blockReturn, GuiStringTable.GetText(2039)); // "All Types"	
			}
			return blockReturn;
		}
	}
}
