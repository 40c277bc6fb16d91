/*
 * Wraps a holy-warrior subclass record, a kind of character-subclass record, and exposes the order
 * it belongs to through its subclass component. AssignComponentLinks must run before PaladinOrder
 * or PaladinOrderID is read, because the component property is null until then.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;



namespace Game.GameData
{
	public class PaladinSubClassGameData : CharacterSubClassGameData
	{
		public const string DataTypeID = "503ac556-334d-4a06-abae-aea9556fd302";
		public const string BundleName = "characters";

		private static PaladinSubClassGameData s_empty = null;
		public PaladinSubClassGameData()
		{
		}
		
		public static PaladinSubClassGameData Empty
		{
			get
			{
				// Built on the first request, then shared by every caller that falls back to an
				// empty record.
				if(PaladinSubClassGameData.s_empty == null)
				{
					PaladinSubClassGameData.s_empty = new PaladinSubClassGameData();
					PaladinSubClassGameData.s_empty.InitEmptyGameDataObject();
				}
				
				return PaladinSubClassGameData.s_empty;
			}
		}
		
		public PaladinSubClassComponent PaladinSubClassComponent
		{
			get;
			private set;
		}



        
        public PaladinOrderGameData PaladinOrder
        {
		    get
		    {
		        return this.PaladinSubClassComponent.PaladinOrder;
		    }
		}
		
		public System.Guid PaladinOrderID
		{
		    get
		    {
		        return this.PaladinSubClassComponent.PaladinOrderID;
		    }
		}
        

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.PaladinSubClassComponent = GetComponent(typeof(PaladinSubClassComponent)) as PaladinSubClassComponent;
			// A record without this component gets the shared empty component, so the pass-through
			// properties never meet null after linking.
			if (this.PaladinSubClassComponent == null)
			  	this.PaladinSubClassComponent = PaladinSubClassComponent.Empty;
		}
	}
}
