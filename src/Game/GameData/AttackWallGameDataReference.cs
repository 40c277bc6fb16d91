/*
 * Wraps a serializable GUID with a lazily resolved AttackWallGameData. The first read of Data or
 * of any component property calls AssignReference, which asks ResourceManager for the object by ID
 * and caches it. If the lookup fails or yields another type, it falls back to
 * AttackWallGameData.Empty. Later reads return the cached object without another lookup.
 * WallLength and FromCasterPosition go through the AttackWallComponent property, so reading them
 * also resolves the reference.
 */
using System;
using Onyx;
using Game.GameData;

namespace Game.GameData
{
	[Serializable]
	public class AttackWallGameDataReference : GameDataReference
	{
		/// <summary>
		/// The single type ID reported by GetDataTypes; every call returns this same array
		/// instance.
		/// </summary>
		private static readonly Guid[] s_dataTypeIDs =
		{
			new Guid("464913a1-dea9-4cd1-b431-044d9c53e772")
		};
		
		private AttackWallGameData m_data = null;
		
		public AttackWallGameDataReference() : base () { }
		
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public AttackWallGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				
				AssignReference();
				
				return m_data;
			}
		}
		
		/// <summary>
		/// Converts by reading Data, so it resolves the reference if needed; a null reference
		/// throws NullReferenceException here.
		/// </summary>
		public static implicit operator AttackWallGameData(AttackWallGameDataReference reference)
		{
			return reference.Data;
		}
		
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as AttackWallGameData;
			if (m_data == null)
			{
				m_data = AttackWallGameData.Empty;
				// Only during play is a failed ID replaced with Guid.Empty; outside play mode the
				// authored ID is kept even though Empty is used.
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}
		public AttackBaseComponent AttackBaseComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AttackBaseComponent;
				}
				
				AssignReference();
				
				return m_data.AttackBaseComponent;
			}
		}
		
		public AttackWallComponent AttackWallComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AttackWallComponent;
				}
				
				AssignReference();
				
				return m_data.AttackWallComponent;
			}
		}
		
		public HazardAttackComponent HazardAttackComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.HazardAttackComponent;
				}
				
				AssignReference();
				
				return m_data.HazardAttackComponent;
			}
		}
		
		public float WallLength { get { return this.AttackWallComponent.WallLength; } }
		public bool FromCasterPosition { get { return this.AttackWallComponent.FromCasterPosition; } }
	}
}
