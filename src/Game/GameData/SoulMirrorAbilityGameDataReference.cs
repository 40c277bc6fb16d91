/*
 * This is a serializable handle that resolves its stored ID to a SoulMirrorAbilityGameData on
 * first read and caches it. Besides the soul mirror component, it forwards the generic ability and
 * progression components that the data type inherits. Each of these goes through the same lazy
 * resolution.
 */
using System;

namespace Game.GameData
{
	[System.Serializable]
	public class SoulMirrorAbilityGameDataReference : Onyx.GameDataReference
	{
		#region Private Data
		private static Guid[] s_dataTypeIDs =
		{
			new Guid(SoulMirrorAbilityGameData.DataTypeID),
		};

		private SoulMirrorAbilityGameData m_data;
		#endregion

		#region Public Methods
		public override System.Guid[] GetDataTypes()
		{
			return SoulMirrorAbilityGameDataReference.s_dataTypeIDs;
		}
		#endregion

		#region System
		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return this.Data;
		}
		#endregion

		#region Public Properties
		public SoulMirrorAbilityGameData Data
		{
			get
			{
				if (m_data)
					return m_data;
				AssignReference();
				return m_data;
			}
		}
		/// <summary>
		/// This lets a reference be passed where the data object is expected. The conversion reads
		/// Data, so the ID is resolved on demand, and a null reference throws because Data is read
		/// on it.
		/// </summary>
		public static implicit operator SoulMirrorAbilityGameData(SoulMirrorAbilityGameDataReference reference)
		{
			return reference.Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();
			this.m_data = ResourceManager.GetGameDataObject(this.ID) as SoulMirrorAbilityGameData;
			// On a failed lookup the shared Empty object is used. While playing, the ID is also
			// reset to Guid.Empty so the reference stops pointing at the missing entry.
			if (!m_data)
			{
				this.m_data = SoulMirrorAbilityGameData.Empty;
				if (UnityEngine.Application.isPlaying)
					this.ID = System.Guid.Empty;
			}
		}

		public GenericAbilityComponent GenericAbilityComponent
		{
			get
			{
				// The generic ability and progression components are declared on the inherited
				// data class, not on SoulMirrorAbilityGameData itself.
				if (m_data)
					return m_data.GenericAbilityComponent;
				AssignReference();
				return m_data.GenericAbilityComponent;
			}
		}

		public ProgressionUnlockableComponent ProgressionUnlockableComponent
		{
			get
			{
				if (m_data)
					return m_data.ProgressionUnlockableComponent;
				AssignReference();
				return m_data.ProgressionUnlockableComponent;
			}
		}

		public SoulMirrorAbilityComponent SoulMirrorAbilityComponent
		{
			get
			{
				if (m_data)
					return m_data.SoulMirrorAbilityComponent;
				AssignReference();
				return m_data.SoulMirrorAbilityComponent;
			}
		}

		///<summary>
		///This allows any ranged melee attack on the character to potentially be reflected back at the
		///attacker as an ability to the attacker.
		///</summary>
		public System.Single ReflectChance
		{
			get
			{
				return this.SoulMirrorAbilityComponent.ReflectChance;
			}
		}
		#endregion
	}
}
