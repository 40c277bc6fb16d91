/*
 * Wraps a map feature the player can name and exposes only its named-feature component, with no
 * fields passed through. AssignComponentLinks fills the component and falls back to the shared
 * empty component when the record has none, so the property is non-null once linking has run.
 */
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;



namespace Game.GameData
{
	public class PlayerNamedFeatureGameData : Onyx.GameDataObject
	{
		public const string DataTypeID = "920e7278-c1a7-4b0a-9a38-1ed5818d2f36";
		public const string BundleName = "worldmap";

		private static PlayerNamedFeatureGameData s_empty = null;
		public PlayerNamedFeatureGameData()
		{
		}
		
		public static PlayerNamedFeatureGameData Empty
		{
			get
			{
				// Built once on the first request and reused for every fallback.
				if(PlayerNamedFeatureGameData.s_empty == null)
				{
					PlayerNamedFeatureGameData.s_empty = new PlayerNamedFeatureGameData();
					PlayerNamedFeatureGameData.s_empty.InitEmptyGameDataObject();
				}
				
				return PlayerNamedFeatureGameData.s_empty;
			}
		}
		
		public PlayerNamedFeatureComponent PlayerNamedFeatureComponent
		{
			get;
			private set;
		}



		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.PlayerNamedFeatureComponent = GetComponent(typeof(PlayerNamedFeatureComponent)) as PlayerNamedFeatureComponent;
			if (this.PlayerNamedFeatureComponent == null)
			  	this.PlayerNamedFeatureComponent = PlayerNamedFeatureComponent.Empty;
		}
	}
}
