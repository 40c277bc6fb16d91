/*
 * Lazily resolves a serialized ID into an AnimationEventSettingsGameData and exposes its animation
 * event properties. Data and the component shortcut run AssignReference on first read. That call
 * caches the ResourceManager result, or the shared Empty object when the lookup gives nothing of
 * this type.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
	[Serializable]
	public class AnimationEventSettingsGameDataReference : Onyx.GameDataReference
	{
		public AnimationEventSettingsGameDataReference():
			base()
		{
		}

		
		/// This value is also stored in the (partial) AnimationEventSettings 
		/// GameDataReference struct in AnimationEventSettingsGameDataReferences.cs.
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("81bf031c-2535-4e32-866c-a3f3e6b3ab86"),
		};

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private AnimationEventSettingsGameData m_data;

		public AnimationEventSettingsGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}

				// Reached only when m_data is null; the call fills m_data for this and later
				// reads.
				AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			

			m_data = ResourceManager.GetGameDataObject(ID) as AnimationEventSettingsGameData;
		
			// Fallback to an empty game data if possible
			if (m_data == null)
			{
				m_data = AnimationEventSettingsGameData.Empty;

				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}


		public AnimationEventSettingsComponent AnimationEventSettingsComponent { get { if (m_data!=null) { return m_data.AnimationEventSettingsComponent; } AssignReference(); return m_data.AnimationEventSettingsComponent; } }

		/// <summary>
		/// Because it reads through the component shortcut, the first access here can trigger the
		/// lookup.
		/// </summary>
		public AnimationEventProperties[] AnimationEventProperties { get { return AnimationEventSettingsComponent.AnimationEventProperties; } }
	}
}
