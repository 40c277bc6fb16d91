/*
 * Serializable handle that resolves its ID to a SigilGameData on first access and forwards all of
 * its sigil fields. Data and SigilComponent call AssignReference while m_data is null, and that
 * call always leaves either the found sigil or the shared Empty cached. The implicit conversion
 * lets a reference stand in for the data itself.
 */
using System;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class SigilGameDataReference : GameDataReference
	{
		private SigilGameData m_data;

		public SigilGameDataReference()
		{}

		/// <summary>
		/// Must equal SigilGameData.DataTypeID.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]
		{
			new Guid("ed8af91b-f11f-4a6f-83d1-853ce62c5b4e"),
		};
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public SigilGameData Data
		{
			get
			{
				if (null != m_data)
					return m_data;
				this.AssignReference();
				return m_data;
			}
		}

		public static implicit operator SigilGameData(SigilGameDataReference reference)
		{
			// Converting a null reference throws, because Data is read on it; otherwise the
			// conversion triggers the same lazy lookup.
			return reference.Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();

			// A missing object or one of another type gives null and falls back to
			// SigilGameData.Empty; in play mode the ID is cleared as well.
			m_data = ResourceManager.GetGameDataObject(this.ID) as SigilGameData;

			if (null == m_data)
			{
				m_data = SigilGameData.Empty;

				if (UnityEngine.Application.isPlaying)
					this.ID = Guid.Empty;
			}
		}

		public SigilComponent SigilComponent
		{
			get
			{
				if (null != m_data)
					return this.m_data.SigilComponent;
				this.AssignReference();
				return this.m_data.SigilComponent;
			}
		}
		public float Range
		{
			get
			{
				return this.SigilComponent.Range;
			}
		}
		public float PulseTime
		{
			get
			{
				return this.SigilComponent.PulseTime;
			}
		}
		public PrerequisiteData ActivationPrerequisites
		{
			get
			{
				return this.SigilComponent.ActivationPrerequisites;
			}
		}
		public GenericAbilityGameData Ability
		{
			get
			{
				return this.SigilComponent.Ability;
			}
		}
		public Guid AbilityID
		{
			get
			{
				return this.SigilComponent.AbilityID;
			}
		}
		public ItemGameData WardItem
		{
			get
			{
				return this.SigilComponent.WardItem;
			}
		}
		public Guid WardItemID
		{
			get
			{
				return this.SigilComponent.WardItemID;
			}
		}
		public SigilEffects[] DeathEffects
		{
			get
			{
				return this.SigilComponent.DeathEffects;
			}
		}
		public bool MustDieForCombatToEnd
		{
			get
			{
				return this.SigilComponent.MustDieForCombatToEnd;
			}
		}
	}
}
