/*
 * Lazily resolves a serialized ID into an AnimationAudioEventListGameData and forwards its five
 * components and four event arrays. The first read of Data or of any component shortcut runs
 * AssignReference. That call caches the ResourceManager result in m_data, or the shared Empty
 * object when the ID gives nothing of this type. The event arrays are read through the component
 * shortcuts, so reading any one of them can trigger that load.
 */
using UnityEngine;
using System;

namespace Game.GameData
{
	[Serializable]
	public class AnimationAudioEventListGameDataReference : Onyx.GameDataReference
	{
		public AnimationAudioEventListGameDataReference():
			base()
		{
		}

		
		/// This value is also stored in the (partial) AnimationAudioEventList 
		/// GameDataReference struct in AnimationAudioEventListGameDataReferences.cs.
		private static Guid[] s_dataTypeIDs =
		{
			new Guid("9e74331c-8a48-4e59-a08c-518c36ecca6f"),
		};

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private AnimationAudioEventListGameData m_data;

		public AnimationAudioEventListGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}

				// Only reached while m_data is null; after the lookup or the Empty fallback, later
				// reads return the cached object without another lookup.
				AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			

			// The as-cast makes an ID of another data type look like a missing one, so both end in
			// the Empty fallback.
			m_data = ResourceManager.GetGameDataObject(ID) as AnimationAudioEventListGameData;
		
			// Fallback to an empty game data if possible
			if (m_data == null)
			{
				m_data = AnimationAudioEventListGameData.Empty;

				// The ID is cleared only in play mode; outside play mode the ID stays as it was
				// set.
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}


		/// <summary>
		/// This component comes from the base data class rather than from this class's own links;
		/// like the other shortcuts, it runs AssignReference when m_data is null.
		/// </summary>
		public AudioEventListComponent AudioEventListComponent { get { if (m_data!=null) { return m_data.AudioEventListComponent; } AssignReference(); return m_data.AudioEventListComponent; } }
		public FootstepAudioComponent FootstepAudioComponent { get { if (m_data!=null) { return m_data.FootstepAudioComponent; } AssignReference(); return m_data.FootstepAudioComponent; } }
		public FoleyAudioComponent FoleyAudioComponent { get { if (m_data!=null) { return m_data.FoleyAudioComponent; } AssignReference(); return m_data.FoleyAudioComponent; } }
		public AnimationAIAudioComponent AnimationAIAudioComponent { get { if (m_data!=null) { return m_data.AnimationAIAudioComponent; } AssignReference(); return m_data.AnimationAIAudioComponent; } }
		public AnimationAudioComponent AnimationAudioComponent { get { if (m_data!=null) { return m_data.AnimationAudioComponent; } AssignReference(); return m_data.AnimationAudioComponent; } }

		public FootstepAudioItem[] FootstepAudioEvents { get { return FootstepAudioComponent.FootstepAudioEvents; } }
		public FoleyAudioItem[] FoleyAudioEvents { get { return FoleyAudioComponent.FoleyAudioEvents; } }
		public AnimationAIAudioItem[] AnimationAIAudioEvents { get { return AnimationAIAudioComponent.AnimationAIAudioEvents; } }
		public AnimationAudioItem[] AnimationAudioEvents { get { return AnimationAudioComponent.AnimationAudioEvents; } }
	}
}
