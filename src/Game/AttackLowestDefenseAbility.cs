/*
 * Lets an attack that would be checked against one defense type be checked against another type
 * instead, when the victim's value for that other type is lower. Just before the attack roll, it
 * computes both defenses through the victim's CharacterStats and rewrites the damage's DefendedBy
 * field. Both defense types come from the ability's game data. Saving stores only a version number
 * in front of the base data.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class AttackLowestDefenseAbility : GenericAbility
	{
		#region Type Metadata
		public static readonly Guid TypeID = new Guid("17b0a89a-a85c-4b39-8baf-0a03c9cf48ff");
		public override Guid GetTypeID()
		{
			return TypeID;
		}
		#endregion

		#region Save and Load
		[NonSerialized]
		private int m_loadVersion;
		public const int SaveVersion = 1;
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

		[Serializable]
		private class PersistentData
		{
		}

		public override void Load(BinaryReader reader, Int32 version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into AttackLowestDefenseAbility.");
			}
		}
		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		private void LoadVersion1(BinaryReader reader)
		{
			Int32 idToLoadMeFrom = PersistentUtils.ReadInt(reader);
			base.Load(reader, idToLoadMeFrom);
		}
		#endregion
		public AttackLowestDefenseAbilityGameData AttackLowestDefenseAbilityData
		{
			get
			{
				return this.GenericAbilityData as AttackLowestDefenseAbilityGameData;
			}
		}

		/// <summary>
		/// This override does not call the base implementation.
		/// </summary>
		protected override void HandleStatsOnPreAttackRollCalculated(CombatEventArgs args)
		{
			// Only attacks already aimed at the configured original defense are considered. A
			// missing victim or a different defense type leaves the attack unchanged.
			if (args.Victim != null && args.Damage.DefendedBy == AttackLowestDefenseAbilityData.OriginalDefenseType)
			{
				CharacterStats victimStats = args.Victim.GetComponent<CharacterStats>();

				if (victimStats != null)
				{
					int newDefense = victimStats.CalculateDefense(
						AttackLowestDefenseAbilityData.ChangeToDefenseType, 
						args.Damage.Attack, 
						args.Attacker);
					int oldDefense = victimStats.CalculateDefense(
						AttackLowestDefenseAbilityData.OriginalDefenseType, 
						args.Damage.Attack,
						args.Attacker);

					// Only a strictly lower defense causes the switch: a new value of 15 against
					// an old value of 20 switches, while a tie at 20 keeps the original defense.
					if (newDefense < oldDefense)
					{
						args.Damage.DefendedBy = AttackLowestDefenseAbilityData.ChangeToDefenseType;
					}
				}
			}
		}
	}
}
