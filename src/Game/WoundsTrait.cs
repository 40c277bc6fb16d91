/*
 * The wounds trait: a class resource the character gains from fighting. A percentage of the damage
 * it takes (WoundDamageConversionPercent) and of the damage it deals (OutgoingWoundDamageConversionPercent)
 * adds up, and each full WoundThreshold of it becomes one wound, up to WoundNumberMax; the class's
 * powers spend wounds. Wounds and the damage counted towards the next one are saved after the base data.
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
	public class WoundsTrait : AccruedResourceTrait
	{
		public static new readonly Guid TypeID = new Guid("2c0f9cd0-e91d-4298-95f2-e44f7ff2d3eb");

		private int m_wounds;
		private float m_progress;

		public override Guid GetTypeID()
		{
			return TypeID;
		}

		public WoundsTraitAbilityGameData WoundsData
		{
			get { return GenericAbilityData as WoundsTraitAbilityGameData; }
		}

		public override OnyxInt GetResource()
		{
			return m_wounds;
		}

		public override OnyxInt GetResourceMax()
		{
			return WoundsData != null ? WoundsData.WoundNumberMax : 0;
		}

		public override void ExpendResource(OnyxInt amount)
		{
			m_wounds = Mathf.Max(0, m_wounds - (int)amount);
		}

		public override void RestoreResource(OnyxInt amount)
		{
			m_wounds = Mathf.Min((int)GetResourceMax(), m_wounds + (int)amount);
		}

		public override void HandleOnDamaged(GameObject myObject, CombatEventArgs args)
		{
			base.HandleOnDamaged(myObject, args);
			if (WoundsData != null && args.Damage != null)
			{
				AddDamage(args.Damage.FinalAdjustedDamage * WoundsData.WoundDamageConversionPercent / 100f);
			}
		}

		protected override void HandleStatsOnPostDamageDealt(GameObject source, CombatEventArgs args)
		{
			base.HandleStatsOnPostDamageDealt(source, args);
			if (WoundsData != null && args.Damage != null)
			{
				AddDamage(args.Damage.FinalAdjustedDamage * WoundsData.OutgoingWoundDamageConversionPercent / 100f);
			}
		}

		private void AddDamage(float damage)
		{
			if (damage <= 0f || WoundsData.WoundThreshold <= 0)
			{
				return;
			}
			m_progress += damage;
			while (m_progress >= WoundsData.WoundThreshold)
			{
				m_progress -= WoundsData.WoundThreshold;
				RestoreResource(1);
			}
			if (IsResourceAtMax())
			{
				m_progress = 0f;
			}
		}

		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			PersistentUtils.WriteInt(writer, m_wounds);
			PersistentUtils.WriteFloat(writer, m_progress);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "m_wounds", m_wounds);
		}

		public override void Load(BinaryReader reader, int version)
		{
			base.Load(reader, version);
			m_wounds = PersistentUtils.ReadInt(reader);
			m_progress = PersistentUtils.ReadFloat(reader);
		}
	}
}
