/*
 * Resolves a stored ID to a ShipHostilityManager on first use and exposes its hostility component,
 * faction hostility sets and captain overrides. Every accessor reaches the data through Data or
 * the component getter, and both run AssignReference when nothing is cached yet, so callers need
 * no separate setup step.
 */
using System;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class ShipHostilityManagerReference : GameDataReference
	{
		private ShipHostilityManager m_data;

		public ShipHostilityManagerReference()
		{}

		/// <summary>
		/// The one data type ID this reference accepts; GetDataTypes hands out this shared array
		/// rather than a copy.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]
		{
			new Guid("f29b6784-da0b-4337-a8ea-f2ac1522c357"),
		};
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public ShipHostilityManager Data
		{
			get
			{
				if (null != m_data)
					return m_data;
				this.AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();

			// The as cast yields null both when nothing is found and when the found object is of
			// another type, and either case takes the fallback below.
			m_data = ResourceManager.GetGameDataObject(this.ID) as ShipHostilityManager;

			if (null == m_data)
			{
				m_data = ShipHostilityManager.Empty;

				// The ID is cleared only while playing; in the editor the stored ID stays
				// untouched even though Empty is used.
				if (UnityEngine.Application.isPlaying)
					this.ID = Guid.Empty;
			}
		}

		public ShipHostilityManagerComponent ShipHostilityManagerComponent
		{
			get
			{
				if (null != m_data)
					return this.m_data.ShipHostilityManagerComponent;
				this.AssignReference();
				return this.m_data.ShipHostilityManagerComponent;
			}
		}

		public ShipHostilityFactionSet[] FactionHostilitySets
		{
			get
			{
				return this.ShipHostilityManagerComponent.FactionHostilitySets;
			}
		}

		public ShipHostilityCaptainOverride[] CaptainOverrides
		{
			get
			{
				return this.ShipHostilityManagerComponent.CaptainOverrides;
			}
		}
	}
}
