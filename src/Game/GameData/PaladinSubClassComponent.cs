/*
 * Links a subclass to one paladin order. Parse stores the order's GUID, and UpdateReferences later
 * resolves it through the provider, with PaladinOrderGameData.Empty standing in when nothing of
 * that type is found.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PaladinSubClassComponent : GameDataComponent
	{
		private static PaladinSubClassComponent s_empty;

		public PaladinSubClassComponent( )
		{
		}

		public static PaladinSubClassComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PaladinSubClassComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		public PaladinOrderGameData PaladinOrder { get; private set; }
		public System.Guid PaladinOrderID { get; private set; }

		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			// If Parse never saw the key, PaladinOrderID is still Guid.Empty when it is looked up
			// here. The null check also catches an object of some other type, because the as cast
			// yields null.
			PaladinOrder = gameDataManager.GetGameDataObject( this.PaladinOrderID ) as PaladinOrderGameData;
			if( PaladinOrder == null )
			{
				PaladinOrder = PaladinOrderGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			PaladinOrder = PaladinOrderGameData.Empty;
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "PaladinOrderID" ) )
					{
						// new Guid throws on null or badly formatted text, so a bad ID stops
						// parsing of this component.
						PaladinOrderID = new System.Guid( jsonReader.ReadAsString() );
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
