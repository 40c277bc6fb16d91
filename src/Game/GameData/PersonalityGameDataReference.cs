/*
 * Resolves a personality record from its ID the first time any member is read. It then answers
 * Value, AvailableInCharacterCreation and the localized name from that record's personality
 * component. Data and PersonalityComponent share the cached record in m_data, and a failed lookup
 * caches the shared empty personality instead.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;



namespace Game.GameData
{
	[Serializable]
	public class PersonalityGameDataReference : Onyx.GameDataReference
	{
		private readonly static System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new Guid("9c00eefe-c19c-4674-b100-27bf92c2bf52"),
		};

		private PersonalityGameData m_data = null;

		public PersonalityGameDataReference()
		{
		}

		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public PersonalityGameData Data
		{
			get
			{
				// After the first resolve m_data is never null, so the lookup runs once per
				// reference unless AssignReference is called again.
				if(m_data != null)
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

			m_data = ResourceManager.GetGameDataObject(ID) as PersonalityGameData;
			if(m_data == null)
			{
				m_data = PersonalityGameData.Empty;
				if(UnityEngine.Application.isPlaying)
				{
					// During play only, the ID is cleared so the reference no longer names the
					// missing record; editor data keeps it.
					ID = System.Guid.Empty;
				}
			}
		}


		public PersonalityComponent PersonalityComponent
		{
			get
			{
				if(m_data != null)
				{
					return m_data.PersonalityComponent;
				}

				AssignReference();
				return m_data.PersonalityComponent;
			}
		}

		
		
		
		
		
		
		public int  Value
		{
			get 
			{
				return PersonalityComponent.Value;
			}
		}
		
		public bool AvailableInCharacterCreation
		{
			get
			{
				return PersonalityComponent.AvailableInCharacterCreation;
			}
		}
		
		
		public int LocalizedName
		{
			get 
			{
				return PersonalityComponent.LocalizedName;
			}
		}
		
		public string  GetLocalizedName()
		{
			return PersonalityComponent.GetLocalizedName();
		}
		
		public string GetLocalizedName(Game.GameData.Gender gender)
		{
			return PersonalityComponent.GetLocalizedName(gender);
		}
		
		
		
		
		
	}

}
