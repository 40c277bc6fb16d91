/*
 * Lazily resolves a serialized ID into an AnimationStanceGameData and exposes the stance's integer
 * value. The first read of Data or of the component shortcut runs AssignReference. That call
 * caches the ResourceManager result in m_data, or the shared Empty object when the ID gives no
 * object of this type.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
	[Serializable]
	public class AnimationStanceGameDataReference : Onyx.GameDataReference
	{
		public AnimationStanceGameDataReference():
			base()
		{
		}

		
		/// This value is also stored in the (partial) AnimationStance 
		/// GameDataReference struct in AnimationStanceGameDataReferences.cs.
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("d213c055-47e1-4388-96d1-0abb744afbb1"),
		};

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private AnimationStanceGameData m_data;

		public AnimationStanceGameData Data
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

		public override void AssignReference()
		{
			base.AssignReference();
			

			m_data = ResourceManager.GetGameDataObject(ID) as AnimationStanceGameData;
		
			// Fallback to an empty game data if possible
			if (m_data == null)
			{
				// Empty creates its shared object on first access, so m_data is set after this
				// fallback.
				m_data = AnimationStanceGameData.Empty;

				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}


		public AnimationStanceComponent AnimationStanceComponent { get { if (m_data!=null) { return m_data.AnimationStanceComponent; } AssignReference(); return m_data.AnimationStanceComponent; } }

		/// <summary>
		/// After a fallback, this returns the empty component's default rather than the stance
		/// value of a real asset.
		/// </summary>
		public int Value { get { return AnimationStanceComponent.Value; } }
	}
}
