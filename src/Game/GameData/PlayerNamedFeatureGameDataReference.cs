/*
 * Resolves a player-named map feature record from its ID on first access, caches it, and exposes
 * the record and its named-feature component. When the lookup finds nothing of the right type, it
 * caches the shared empty record and, during play, also resets the ID to Guid.Empty.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;



namespace Game.GameData
{
	[Serializable]
	public class PlayerNamedFeatureGameDataReference : Onyx.GameDataReference
	{
		private readonly static System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new Guid("920e7278-c1a7-4b0a-9a38-1ed5818d2f36"),
		};

		private PlayerNamedFeatureGameData m_data = null;

		public PlayerNamedFeatureGameDataReference()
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

		public PlayerNamedFeatureGameData Data
		{
			get
			{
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

			m_data = ResourceManager.GetGameDataObject(ID) as PlayerNamedFeatureGameData;
			if(m_data == null)
			{
				m_data = PlayerNamedFeatureGameData.Empty;
				if(UnityEngine.Application.isPlaying)
				{
					ID = System.Guid.Empty;
				}
			}
		}


		public PlayerNamedFeatureComponent PlayerNamedFeatureComponent
		{
			get
			{
				// Same lazy path as Data: an unresolved reference resolves here before the
				// component is read.
				if(m_data != null)
				{
					return m_data.PlayerNamedFeatureComponent;
				}

				AssignReference();
				return m_data.PlayerNamedFeatureComponent;
			}
		}
	}

}
