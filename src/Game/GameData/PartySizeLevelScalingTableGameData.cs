/*
 * Wraps the table of level-scaling rules keyed to the expected party size and exposes that rule
 * array through the record's table component. AssignComponentLinks links the component and must
 * run before ExpectedPartySizeLevelAdjustments is read. Until then the component property is null
 * and the read would throw.
 */
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;



namespace Game.GameData
{
	public class PartySizeLevelScalingTableGameData : Onyx.GameDataObject
	{
		public const string DataTypeID = "775a1123-6fcc-46a9-b52c-6fd1eac02245";
		public const string BundleName = "global";

		private static PartySizeLevelScalingTableGameData s_empty = null;
		public PartySizeLevelScalingTableGameData()
		{
		}
		
		public static PartySizeLevelScalingTableGameData Empty
		{
			get
			{
				// Created lazily once and shared by all fallbacks.
				if(PartySizeLevelScalingTableGameData.s_empty == null)
				{
					PartySizeLevelScalingTableGameData.s_empty = new PartySizeLevelScalingTableGameData();
					PartySizeLevelScalingTableGameData.s_empty.InitEmptyGameDataObject();
				}
				
				return PartySizeLevelScalingTableGameData.s_empty;
			}
		}
		
		public PartySizeLevelScalingTableComponent PartySizeLevelScalingTableComponent
		{
			get;
			private set;
		}



        
        public LevelScalingRule[]  ExpectedPartySizeLevelAdjustments
        {
            get 
			{
                return PartySizeLevelScalingTableComponent.ExpectedPartySizeLevelAdjustments;
            }
        }
        

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.PartySizeLevelScalingTableComponent = GetComponent(typeof(PartySizeLevelScalingTableComponent)) as PartySizeLevelScalingTableComponent;
			// A missing component is replaced by the shared empty component, so the rules property
			// can always be read after linking.
			if (this.PartySizeLevelScalingTableComponent == null)
			  	this.PartySizeLevelScalingTableComponent = PartySizeLevelScalingTableComponent.Empty;
		}
	}
}
