/*
 * Vengeful defeat: when the character falls (knocked out or killed), the ability strikes every enemy
 * within its AOERadius of the character.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using System.Collections.Generic;
using Game.GameData;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class VengefulDefeat : GenericAbility
	{
		/// <summary>
		/// `new` hides the base TypeID, so save data records this ability's own type.
		/// </summary>
		public static new readonly Guid TypeID = new Guid("1b218456-26f7-451f-867b-69c1bfe1d5b1");
		public const int SaveVersion = 1;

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
			// Writes the base class's version ahead of the base data. Load reads that int back and
			// hands it to base.Load, so these two steps must stay in this order.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		public override void Load(BinaryReader reader, int version)
		{
			// Only version 1 loads; any other value throws before any bytes are read.
			if (version != SaveVersion)
			{
				throw new Exception("Invalid version number " + version + " passed into VengefulDefeat.");
			}
			base.Load(reader, PersistentUtils.ReadInt(reader));
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// A reused buffer that GetEnemiesInRange fills on each defeat, so no new list is allocated
		/// per defeat.
		/// </summary>
		private readonly List<GameObject> m_enemies = new List<GameObject>();

		public VengefulDefeatAbilityGameData VengefulDefeatData
		{
			get { return GenericAbilityData as VengefulDefeatAbilityGameData; }
		}

		protected override void HookupEvents()
		{
			base.HookupEvents();
			if (OwnerHealth)
			{
				// Unconsciousness comes through this subscription and death through the
				// HandleOnDeath override; both reach HandleOnDefeat.
				OwnerHealth.OnUnconscious.Subscribe(HandleOnDefeat);
			}
		}

		protected override void DetachEvents()
		{
			if (OwnerHealth)
			{
				OwnerHealth.OnUnconscious.UnsubscribeSafe(HandleOnDefeat);
			}
			base.DetachEvents();
		}

		protected override void HandleOnDeath(GameObject myObject, CombatEventArgs args)
		{
			base.HandleOnDeath(myObject, args);
			// The base death handling runs first, and then the strike fires as for any defeat.
			HandleOnDefeat(myObject, args);
		}

		private void HandleOnDefeat(GameObject myObject, CombatEventArgs args)
		{
			// Without ability data or an owner there is no radius or centre, so nothing is struck.
			if (VengefulDefeatData == null || Owner == null)
			{
				return;
			}
			GameUtilities.GetEnemiesInRange(Owner, null, VengefulDefeatData.AOERadius, m_enemies);
			// ToArray copies the list, so changes to m_enemies during a cast cannot disturb this
			// loop.
			foreach (GameObject enemy in m_enemies.ToArray())
			{
				CastImmediately(enemy);
			}
		}
	}
}
