/*
 * Resolves the party-size level scaling table from its ID on first access, then exposes its
 * component and rule array and caches the record for later reads. A failed lookup stores the
 * shared empty table instead, so the reference never hands back null once resolved.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;



namespace Game.GameData
{
	[Serializable]
	public class PartySizeLevelScalingTableGameDataReference : Onyx.GameDataReference
	{
		private readonly static System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new Guid("775a1123-6fcc-46a9-b52c-6fd1eac02245"),
		};

		private PartySizeLevelScalingTableGameData m_data = null;

		public PartySizeLevelScalingTableGameDataReference()
		{
		}

		/// <summary>
		/// Returns the same static array on every call; it holds only the scaling table's type ID.
		/// </summary>
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public PartySizeLevelScalingTableGameData Data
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

			// A missing record and a record of another type both yield null here and take the
			// fallback branch.
			m_data = ResourceManager.GetGameDataObject(ID) as PartySizeLevelScalingTableGameData;
			if(m_data == null)
			{
				m_data = PartySizeLevelScalingTableGameData.Empty;
				if(UnityEngine.Application.isPlaying)
				{
					ID = System.Guid.Empty;
				}
			}
		}


		public PartySizeLevelScalingTableComponent PartySizeLevelScalingTableComponent
		{
			get
			{
				if(m_data != null)
				{
					return m_data.PartySizeLevelScalingTableComponent;
				}

				AssignReference();
				return m_data.PartySizeLevelScalingTableComponent;
			}
		}
		
		
		
		
		public LevelScalingRule[]  ExpectedPartySizeLevelAdjustments
		{
			get 
			{
				return PartySizeLevelScalingTableComponent.ExpectedPartySizeLevelAdjustments;
			}
		}
		
	}

}
