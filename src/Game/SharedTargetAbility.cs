/*
 * An ability that, before each attack roll, applies its status effects according to its data. It
 * checks whether the victim is also threatened by the attacker's animal companion, by another
 * active party member, or by none of them. Existing effects from this ability are cleared before
 * new ones are applied. Saving writes the base class's save version ahead of the base data, and
 * loading reads that version back and passes it to the base Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using System.Text;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
	[Serializable]
	public class SharedTargetAbility : GenericAbility
	{
		#region Persistence

		/// <summary>
		/// TypeID of this object
		/// </summary>
		public static readonly Guid TypeID = new Guid("828af3a7-be62-46be-b8be-7502c1c104b3");

		/// <summary>
		/// The save version for this object. This is only used for saving and defaults to 0.
		/// If you override this, make sure to add a case to the Load function's switch statement.
		/// </summary>
		public const Int32 SaveVersion = 1;

		/// <see cref="Onyx.BinaryIO.GetTypeID()" />
		public override Guid GetTypeID() { return TypeID; }

		/// <summary>
		/// Holds the version passed to Load, which picks the loader in the switch.
		/// </summary>
		[NonSerialized]
		private System.Int32 m_loadVersion;


		/// <see cref="Onyx.BinaryIO.GetSaveVersion()" />
		public override Int32 GetSaveVersion() { return SaveVersion; }

		/// <summary>
		/// Data that gets saved using the standard serialization system.
		/// </summary>
		[Serializable]
		private class PersistentData
		{
		}

		/// <see cref="Onyx.BinaryIO.Save()" />
		public override void Save(BinaryWriter writer)
		{
			// The version given to Load is this class's own version, so the base version is stored
			// separately here and read back in LoadVersion1.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());

			base.Save(writer);

		}

		/// <see cref="Onyx.BinaryIO.Save()" />
		public override void SaveJson(StringBuilder writer)
		{
			// JSON output is only the base data, and LoadJson reads nothing back.
			base.SaveJson(writer);
		}



		/// <see cref="Onyx.BinaryIO.Load()" />
		public override void Load(BinaryReader reader, Int32 version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;

				default:
					// Only version 1 can be loaded.
					throw new Exception("Invalid version number " + version.ToString() + " passed into SharedTargetAbility.");
			}
		}
        /// <see cref="Onyx.BinaryIO.Load()" />
        public override void LoadJson(JsonTextReader jsonReader)
        {
            
        }
        private void LoadVersion1(BinaryReader reader)
		{
			int sharedTargetAbilitySaveVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, sharedTargetAbilitySaveVersion);
		}

		#endregion // Persistence


		/// <summary>
		/// Uses an as cast, so the result is null when GenericAbilityData is some other type.
		/// </summary>
		public GameData.SharedTargetAbilityGameData SharedTargetAbilityData
		{
			get
			{
				return this.GenericAbilityData as GameData.SharedTargetAbilityGameData;
			}
		}

		/// <summary>
		/// Nothing happens when either combatant is missing or the victim has no AIController.
		/// Threat lists are matched against the victim's AIController.
		/// </summary>
		protected override void HandleStatsOnPreAttackRollCalculated(CombatEventArgs args)
		{
			if ((args.Attacker == null) || (args.Victim == null))
			{
				return;
			}
			
			AIController victim = ComponentUtils.GetComponent<AIController>(args.Victim);
			
			if (victim == null)
			{
				return;
			}

			if (this.SharedTargetAbilityData.ShareTarget == GameData.ShareTargetTypes.AnimalCompanion)
			{
				// The companion is looked up from the attacker, not from the ability's owner.
				AIController animalCompanion = ComponentUtils.GetComponent<AIController>(GameUtilities.FindAnimalCompanion(args.Attacker));
			
				if (animalCompanion != null && animalCompanion.ThreatenedEnemies.Contains(victim))
				{				
					this.ApplyEffects();
				}
			} 
			else if (this.SharedTargetAbilityData.ShareTarget == GameData.ShareTargetTypes.PartyMember)
			{
				// Applies only when the attacker is in the active party. The owner is skipped, and
				// the first other member threatening the victim applies the effects once.
				if (SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(args.Attacker) == true)
				{ 
					List<PartyMember> partyMembers = SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers();
					for (int i = 0; i < partyMembers.Count; ++i)
					{
						if (partyMembers[i].gameObject == this.Owner)
						{
							continue;
						}

						AIController controller = partyMembers[i].GetComponent<AIController>();
						if (controller != null && controller.ThreatenedEnemies.Contains(victim))
						{
							this.ApplyEffects();
							break;
						}
					}
				}
			}
			else if (this.SharedTargetAbilityData.ShareTarget == GameData.ShareTargetTypes.NoPartyMembers)
			{
				// Stays true when the attacker is not an active party member, because the loop is
				// skipped and the effects apply. Any other member threatening the victim blocks
				// them.
				bool targetNotShared = true;
				if (SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(args.Attacker) == true)
				{
					List<PartyMember> partyMembers = SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers();
					for (int i = 0; i < partyMembers.Count; ++i)
					{
						if (partyMembers[i].gameObject == this.Owner)
						{
							continue;
						}

						AIController controller = partyMembers[i].GetComponent<AIController>();
						if (controller != null && controller.ThreatenedEnemies.Contains(victim))
						{
							targetNotShared = false;
							break;
						}
					}
				}

				if (targetNotShared == true)
				{
					this.ApplyEffects();
				}
			}
		}

		private void ApplyEffects()
		{
			// The implicit Unity bool check skips everything when the owner has no stats
			// component.
			if (this.OwnerStats)
			{
				// check for existing effect and remove
				this.OwnerStats.StatusEffectManager.ClearStatusEffectsByOrigin(this);
				
				this.ApplyStatusEffects();		
			}
		}

		protected override bool OverrideEffectApplication
		{
			get { return true; }
		}
	}
}
