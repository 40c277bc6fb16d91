using Onyx;

namespace Game.GameData
{
	public class ShipDuelImageGameData : GameDataObject
	{		
		public const string DataTypeID = "7ff0e0a5-a6df-4e82-ba5f-27db9f0068bb";
		public const string BundleName = "ships";
		static ShipDuelImageGameData s_empty = null;

		public static ShipDuelImageGameData Empty
		{
			get
			{ 
				if (s_empty == null) 
				{
					s_empty = new ShipDuelImageGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		public ShipDuelImageComponent ShipDuelImageComponent { get; private set; }
		
						public ShipDuelDamageImage[] Images
		{
			get { return ShipDuelImageComponent.Images; }
		}
		
				
										public ShipType ShipType
		{
			get { return ShipDuelImageComponent.ShipType; }
		}
		
				
					
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
					// The component property is null until this runs, so Images and ShipType must
					// not be read before it.
					this.ShipDuelImageComponent = GetComponent(typeof(ShipDuelImageComponent)) as ShipDuelImageComponent;
			if (this.ShipDuelImageComponent == null)
			{
				this.ShipDuelImageComponent = ShipDuelImageComponent.Empty;
			}
		}
	}
}
