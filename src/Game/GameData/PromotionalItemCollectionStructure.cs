/*
 * Wraps an array of PromotionalItemCollectionItem entries. Parse builds the array through
 * GameDataObject.ParseArray. UpdateReferences passes the provider to each entry in array order so
 * that every item ID is resolved.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class PromotionalItemCollectionStructure : GameDataStructure
	{
		public PromotionalItemCollectionStructure()
		{
		}
		
		#region Properties
		public PromotionalItemCollectionItem[] PromotionalItemCollection
		{
			get; set;
		}
		#endregion
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// A null array, for example after the public setter was given null, becomes an empty
			// one, so the loop below runs zero times instead of throwing.
			if(PromotionalItemCollection==null)
			{
				PromotionalItemCollection = new PromotionalItemCollectionItem[0];
			}
			for(int i=0; i<PromotionalItemCollection.Length; ++i)
			{
				PromotionalItemCollection[i].UpdateReferences(gameDataManager);
			}
		}
		protected override void InitEmptyComponent()
		{
			PromotionalItemCollection = new PromotionalItemCollectionItem[0];
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("PromotionalItemCollection"))
					{
						PromotionalItemCollection = GameDataObject.ParseArray<PromotionalItemCollectionItem>(jsonReader);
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
