/*
 * Serializable reference that resolves its GUID to an AudioEventListGameData on first use and
 * caches it. It substitutes AudioEventListGameData.Empty if the lookup fails or returns another
 * type. GetDataTypes reports thirteen accepted type IDs, so one field can point at any of those
 * data types, yet the resolved object is always cast to AudioEventListGameData. SoundBank goes
 * through the lazily resolving AudioEventListComponent property.
 */
using System;
using Onyx;
using Game.GameData;

namespace Game.GameData
{
	[Serializable]
	public class AudioEventListGameDataReference : GameDataReference
	{
		/// <summary>
		/// Thirteen accepted type IDs; every GetDataTypes call returns this same array instance.
		/// </summary>
		private static readonly Guid[] s_dataTypeIDs =
		{
			new Guid("4448ee39-9701-407d-b2ac-238c031d8de9"), 
			new Guid("af3b4ed0-f92a-4b8b-b666-0e59606a0910"), 
			new Guid("9e74331c-8a48-4e59-a08c-518c36ecca6f"), 
			new Guid("6800553f-b116-40e5-9590-bc8d13193937"), 
			new Guid("d990c706-8932-406b-8d15-a56dfc7496c6"), 
			new Guid("a52300cc-6599-4454-94ce-aea624509f09"), 
			new Guid("11c7e0d2-dd26-4488-8d43-3d246b602d47"), 
			new Guid("a94c47e1-8412-4618-8a84-04021a677fdb"), 
			new Guid("4bce6685-5826-4801-9555-c8cfd34ba257"), 
			new Guid("84a2b513-358b-45f0-a4e8-dc82af57e396"), 
			new Guid("902c1ef3-2ecf-4d7a-aee8-1dbba96ae027"), 
			new Guid("24529ab9-3ea6-47a2-a28a-2574a07290b4"), 
			new Guid("c4eb3ecf-707c-43b9-8760-7acf4ffc9fd9"), 
		};
		
		private AudioEventListGameData m_data = null;
		
		public AudioEventListGameDataReference() : base () { }
		
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public AudioEventListGameData Data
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
			m_data = ResourceManager.GetGameDataObject(ID) as AudioEventListGameData;
			if (m_data == null)
			{
				m_data = AudioEventListGameData.Empty;
				// Only in play mode is the unresolved ID replaced with Guid.Empty; outside play
				// the authored ID stays while Empty is used.
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public AudioEventListComponent AudioEventListComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AudioEventListComponent;
				}
				
				AssignReference();
				
				return m_data.AudioEventListComponent;
			}
		}
		
		public string SoundBank { get { return this.AudioEventListComponent.SoundBank; } }
	}
}
