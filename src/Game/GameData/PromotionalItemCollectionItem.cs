/*
 * One entry of a promotional item collection: an item referenced by GUID, plus a quantity. Parse
 * reads both values. UpdateReferences then replaces the ID with the ItemGameData it names, or with
 * ItemGameData.Empty when the provider returns nothing of that type.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class PromotionalItemCollectionItem : GameDataStructure
	{
		public PromotionalItemCollectionItem()
		{
		}
		
		#region Properties
		public ItemGameData ItemReference
		{
			get; private set;
		}
		public Guid ItemReferenceID
		{
			get; private set;
		}
		public int Quantity
		{
			get; private set;
		}
		#endregion
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			ItemReference = gameDataManager.GetGameDataObject(ItemReferenceID) as ItemGameData;
			if(ItemReference==null)
			{
				ItemReference = ItemGameData.Empty;
			}
		}
		protected override void InitEmptyComponent()
		{
			ItemReference = ItemGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("ItemReferenceID"))
					{
						ItemReferenceID=new Guid(jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("Quantity"))
					{
						// ReadAsInt32 returns int?, so a JSON null makes this cast throw
						// InvalidOperationException; zero or negative counts are stored as given.
						Quantity=(int)jsonReader.ReadAsInt32();
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
