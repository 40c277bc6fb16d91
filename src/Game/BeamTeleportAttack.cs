using Game.GameData;
using Onyx;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Similar to a teleport attack, but rather than teleporting the player, teleports the enemy toward the player. Cannot be a normal hit.
	/// </summary>
	[Serializable]
	public class BeamTeleportAttack : TeleportAttack
	{
		#region Static
		/// <summary>
		/// The serialized instance.
		/// </summary>
		public static readonly Guid TypeID = new Guid("2a108b80-c80e-423f-b9d1-7e80ec736f63");
		
		/// <summary>
		/// The version of this object.
		/// </summary>
		public const int SaveVersion = 1;
		
		/// <summary>
		/// The version of this object that was read when Load() was last called.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion;
		#endregion
		
		#region Private Members
		/// <summary>
		/// We need to store the owner's position because the teleport is called before we drive the beams effect,
		/// which would mean our origin is wrong. We use this later when triggering the beam.
		/// </summary>
		private Vector3 m_sourcePosition;
		#endregion
		
		public BeamTeleportAttack()
		{
		}

		public override Guid GetTypeID()
		{
			return TypeID;
		}
		
		#region Persistence
		public override int GetSaveVersion()
		{
			return SaveVersion;
		}
		
		public override void Save(BinaryWriter writer)

		{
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
			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into BeamTeleportAttack.");
			}
		}
		
		public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
		}
		
		private void LoadVersion1(BinaryReader reader)
		{
			int baseDataSize = PersistentUtils.ReadInt(reader);
			base.Load(reader, baseDataSize);
		}
		
		[Serializable]
		private class PersistentData
		{
		}
		#endregion

		public GameData.BeamTeleportAttackGameData BeamTeleportAttackData
		{
			get { return AttackData as GameData.BeamTeleportAttackGameData; }
		}

		public override string GetAnalyticName()
		{
			return "attack_beamTeleport";
		}

		protected override void ImpactImpl()
		{
			base.ImpactImpl();

			// Beam travels from enemy to player, instead of from player to enemy.
			if (CurrentTargetStyle == TargetStyle.Object)
			{
				HandleBeam(m_sourcePosition, TargetObject, true);
			}
			else
			{
				HandleBeam(m_sourcePosition, TargetLocation, true);
			}

			Equipment equipment = Owner.GetComponent<Equipment>();
			if (equipment)
			{
				AttackBase primaryAttack = equipment.PrimaryAttack;
				AttackBase secondaryAttack = equipment.SecondaryAttack;

				if (primaryAttack != null)
				{
					primaryAttack.CannotForceRangeMiss = true;
					if (BeamTeleportAttackData.HitWithPrimaryAttack)
					{
						if (CurrentTargetStyle == TargetStyle.Object)
						{
							primaryAttack.HandleBeam(m_sourcePosition, TargetObject, true, validType: AttackData.GetAffectedTargetType(Owner));
						}
						else
						{
							primaryAttack.HandleBeam(m_sourcePosition, TargetLocation, true, validType: AttackData.GetAffectedTargetType(Owner));
						}
					}

					if (TargetObject != null && BeamTeleportAttackData.HitTargetWithPrimaryAttack)
					{
						primaryAttack.ResolveImmediately(TargetObject);
					}
					primaryAttack.CannotForceRangeMiss = false;
				}

				if (secondaryAttack != null)
				{
					secondaryAttack.CannotForceRangeMiss = true;
					if (BeamTeleportAttackData.HitWithSecondaryAttack)
					{
						if (CurrentTargetStyle == TargetStyle.Object)
						{
							secondaryAttack.HandleBeam(m_sourcePosition, TargetObject, true, validType: AttackData.GetAffectedTargetType(Owner));
						}
						else
						{
							secondaryAttack.HandleBeam(m_sourcePosition, TargetLocation, true, validType: AttackData.GetAffectedTargetType(Owner));
						}
					}

					if (TargetObject != null && BeamTeleportAttackData.HitTargetWithSecondaryAttack)
					{
						secondaryAttack.ResolveImmediately(TargetObject);
					}
					secondaryAttack.CannotForceRangeMiss = false;
				}
			}
		}

		public override void Teleport()
		{
			m_sourcePosition = m_triggeredTeleport ? m_sourcePosition : m_ownerTransform.position;
			base.Teleport();
		}
	}
}
