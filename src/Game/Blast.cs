using System;
using System.IO;
using System.Text;
using UnityEngine;

using Onyx;

namespace Game
{
	/// <summary>
	/// An ability that will attempt to trigger whenever the player hits with an implement, doing an implement attack.
	/// </summary>
	[Serializable]
	public class Blast : GenericAbility
	{
		/// <summary>
		/// The serialized instance.
		/// </summary>
		public static readonly Guid TypeID = new Guid("fda8ee07-f75a-4e6f-8563-7672a045e0a4");

		public const int SaveVersion = 1;
		
		/// <summary>
		/// The version of this object that was read when Load() was last called.
		/// </summary>
		[NonSerialized]
		private int m_loadVersion;

		public Blast()
		{
		}

		public override Guid GetTypeID()
		{
			return TypeID;
		}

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
					throw new Exception("Invalid version number " + version + " passed into Blast.");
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

		protected override void HandleStatsOnPostDamageDealt(GameObject source, CombatEventArgs args)
		{
			if (args.Damage.IsMiss)
			{
				return;
			}

			if (args.Attacker == null || args.Victim == null)
			{
				return;
			}

			if (BlastApplies(args.Damage.Attack))
			{
				CastAutomatically(args.Victim, args.Damage.Attack);
			}
		}

		public bool BlastApplies(AttackBase attack)
		{
			Weapon w = (attack == null) ? null : attack.WeaponOrigin;
			return w != null && w.IsImplement;
		}

		protected override bool OverrideEffectApplication { get { return true; } }
	}
}
