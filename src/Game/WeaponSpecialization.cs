/*
 * Persists a weapon-specialization ability through its base GenericAbility, wrapping the base data
 * with the base's own version, and decides whether an attack falls under a specialization
 * category.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
    [Serializable]
	public class WeaponSpecialization : GenericAbility
	{
		[Serializable]
		private class PersistentData
		{
		}

		public static readonly Guid TypeID = new Guid ("d526e937-762c-4940-ac1d-7de5138512b5");

		public const int SaveVersion = 1;
		[NonSerialized]
		private int m_loadVersion;

		public override Guid GetTypeID()
		{
			return WeaponSpecialization.TypeID;
		}

		public override int GetSaveVersion()
		{
			return WeaponSpecialization.SaveVersion;
		}

		/// <summary>
		/// Saves the data to a binary writer
		/// </summary>
		public override void Save(BinaryWriter writer)
		{
			// The base class's save version is written ahead of its data so LoadVersion1 can read
			// it back and pass it to base.Load; this class's own version arrives as Load's
			// argument.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		/// <summary>
		/// Loads the data from a binary reader
		/// </summary>
		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;

				default:
					throw new Exception("Invalid version number " + version + " passed into WeaponSpecialization.");
			}
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// Reads the base version written by Save and hands the rest of the stream to base.Load.
		/// </summary>
		private void LoadVersion1(BinaryReader reader)
		{
			int version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);
		}

	    public WeaponSpecializationGameData WeaponSpecializationAbilityData
	    {
	        get { return GenericAbilityData as WeaponSpecializationGameData; }
	    }

        /// <summary>
        /// An attack qualifies if it is an unarmed melee attack and Unarmed is on the category's
        /// list, or if it comes from a weapon that is universal or whose equipment type is on the
        /// list. A null attack gives false, as does an attack that is not unarmed melee and has no
        /// origin weapon.
        /// </summary>
        public static bool WeaponSpecializationApplies( AttackBase attack, WeaponSpecializationCatagory category )
        {
            if ( attack == null )
            {
                return false;
            }
            AttackMelee attackMelee = attack as AttackMelee;
            if ( attackMelee != null && 
                attackMelee.AttackMeleeData.IsUnarmed && 
                WeaponSpecializationData.IsWeaponTypeOnList( WeaponType.Unarmed, category ) )
            {
                return true;
            }
            Weapon weapon = attack.WeaponOrigin;
            if ( weapon != null && 
                (weapon.IsUniversalType || 
                WeaponSpecializationData.IsWeaponTypeOnList( weapon.EquipmentType, category ) ) )
            {
                return true;
            }
            return false;
        }
    }
}
