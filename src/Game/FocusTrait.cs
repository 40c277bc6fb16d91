/*
 * The focus trait: a class resource the character builds by dealing weapon damage (a share of each
 * hit's damage, FocusTraitGameData.DamageToFocusRatio) and spends on the class's powers. Its most
 * grows with the character's level; each combat starts with StartingFocusRatio of it. The current
 * focus is saved after the base ability data.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class FocusTrait : AccruedResourceTrait
	{
		public static new readonly Guid TypeID = new Guid("899a1496-2f2f-4c2f-ad60-5b91d9bf7256");

		private int m_focus;

		public override Guid GetTypeID()
		{
			return TypeID;
		}

		public FocusTraitGameData FocusData
		{
			get { return GenericAbilityData as FocusTraitGameData; }
		}

		public override OnyxInt GetResource()
		{
			return m_focus;
		}

		public override OnyxInt GetResourceMax()
		{
			FocusTraitGameData data = FocusData;
			if (data == null)
			{
				return 0;
			}
			int level = OwnerStats != null ? OwnerStats.Level : 1;
			return data.BaseMaxFocus + Mathf.FloorToInt(data.MaxFocusPerLevel * Mathf.Max(0, level - 1));
		}

		public override void ExpendResource(OnyxInt amount)
		{
			m_focus = Mathf.Max(0, m_focus - (int)amount);
		}

		public override void RestoreResource(OnyxInt amount)
		{
			m_focus = Mathf.Min((int)GetResourceMax(), m_focus + (int)amount);
		}

		public override void HandleOnCombatStart()
		{
			base.HandleOnCombatStart();
			if (FocusData != null)
			{
				m_focus = Mathf.Max(m_focus, Mathf.FloorToInt((int)GetResourceMax() * FocusData.StartingFocusRatio));
			}
		}

		/// <summary>Weapon hits (damage not dealt by an ability) build focus.</summary>
		protected override void HandleStatsOnPostDamageDealt(GameObject source, CombatEventArgs args)
		{
			base.HandleStatsOnPostDamageDealt(source, args);
			if (FocusData != null && args.Damage != null && args.Damage.Ability == null && args.Damage.FinalAdjustedDamage > 0f)
			{
				RestoreResource(Mathf.FloorToInt(args.Damage.FinalAdjustedDamage * FocusData.DamageToFocusRatio));
			}
		}

		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			PersistentUtils.WriteInt(writer, m_focus);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "m_focus", m_focus);
		}

		public override void Load(BinaryReader reader, int version)
		{
			base.Load(reader, version);
			m_focus = PersistentUtils.ReadInt(reader);
		}
	}
}
