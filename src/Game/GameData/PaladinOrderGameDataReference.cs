/*
 * Resolves a holy-warrior order record from its ID on first use and exposes the record's order
 * component and its fields. Data, the component property and every field share one cached record
 * in m_data. The first read calls AssignReference, which looks the ID up and falls back to the
 * shared empty record. Later reads reuse the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class PaladinOrderGameDataReference : Onyx.GameDataReference
	{
		private readonly static System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new Guid("f72d034d-2e70-408f-99dd-d1091dbf9cb4"),
		};

		private PaladinOrderGameData m_data = null;

		public PaladinOrderGameDataReference()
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

		public PaladinOrderGameData Data
		{
			get
			{
				// Once set, m_data is never null again, because AssignReference always stores
				// either the found record or the empty one.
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

			// The as cast yields null both when nothing is found and when the ID names a record of
			// another type, and both cases take the fallback.
			m_data = ResourceManager.GetGameDataObject(ID) as PaladinOrderGameData;
			if(m_data == null)
			{
				m_data = PaladinOrderGameData.Empty;
				if(UnityEngine.Application.isPlaying)
				{
					// The ID is cleared only during play; in the editor the authored ID is left as
					// it was.
					ID = System.Guid.Empty;
				}
			}
		}


		public PaladinOrderComponent PaladinOrderComponent
		{
			get
			{
				if(m_data != null)
				{
					return m_data.PaladinOrderComponent;
				}

				AssignReference();
				return m_data.PaladinOrderComponent;
			}
		}


		public int  DisplayName
		{
			get 
			{
				return PaladinOrderComponent.DisplayName;
			}
		}
		
		public string  GetDisplayName()
		{
			return PaladinOrderComponent.GetDisplayName();
		}
		
		public string GetDisplayName(Game.GameData.Gender gender)
		{
			return PaladinOrderComponent.GetDisplayName(gender);
		}
		
		
		
		
		public List<DispositionGameData>  PositiveDispositions
		{
			get 
			{
				return PaladinOrderComponent.PositiveDispositions;
			}
		}
		
		
		
		public List<DispositionGameData>  NegativeDispositions
		{
			get 
			{
				return PaladinOrderComponent.NegativeDispositions;
			}
		}
		
		
		
	}

}
