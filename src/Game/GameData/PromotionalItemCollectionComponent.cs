/*
 * Wraps one PromotionalItemCollectionStructure read from JSON and passes reference resolution on
 * to it. Parse makes a fresh structure when the property appears, and the structure's static Parse
 * fills it from the same reader. UpdateReferences forwards the provider to it.
 */
using System;
using Onyx;

namespace Game.GameData
{
	public class PromotionalItemCollectionComponent : GameDataComponent
	{
		static PromotionalItemCollectionComponent s_empty;
		public PromotionalItemCollectionComponent()
		{
		}
		public static PromotionalItemCollectionComponent Empty
		{
			get
			{
				if ( s_empty == null ) {
					s_empty = new PromotionalItemCollectionComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public PromotionalItemCollectionStructure PromotionalItemCollections { get; set; }
		
		/// <summary>
		/// Expects PromotionalItemCollections to have been set by Parse or by InitEmptyComponent,
		/// because it is not null-checked here.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			PromotionalItemCollections.UpdateReferences( gameDataManager );
		}

		protected override void InitEmptyComponent()
		{
			PromotionalItemCollections = new PromotionalItemCollectionStructure();
		}

		public override void Parse( Newtonsoft.Json.JsonTextReader jsonReader )
		{
			while (jsonReader.Read()) {
		        if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName) {
					string name = (string)jsonReader.Value;
					if ( name.Equals("PromotionalItemCollections", StringComparison.Ordinal) ) {
						// A new structure is made for each occurrence of the property, so a
						// repeated property replaces the earlier data instead of merging with it.
						this.PromotionalItemCollections = new PromotionalItemCollectionStructure();
						PromotionalItemCollectionStructure.Parse( jsonReader, PromotionalItemCollections );
					}
		        }
		        else
		        if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
		    }
		}
	}
}
