/*
 * Handles QuestData the same way as QuestExperienceTable, and also reads a Strings array of
 * per-region string sets. Only QuestData is replaced when null and has its references resolved.
 * Strings is kept exactly as parsed, stays null when the property is absent, and
 * InitEmptyComponent does not set it, so it is null on Empty too.
 */
using System;
using Onyx;

namespace Game.GameData
{
	public class QuestExperienceTableComponent : GameDataComponent
	{
		static QuestExperienceTableComponent s_empty;


		public QuestExperienceTableComponent()
		{
		}


		public static QuestExperienceTableComponent Empty
		{
			get
			{
				if ( s_empty == null ) {
					s_empty = new QuestExperienceTableComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public QuestExperienceTableRow[] QuestData  			{ get; set; }
		/// <summary>
		/// UpdateReferences does not touch this array, so its elements keep whatever ParseArray
		/// produced.
		/// </summary>
		public QuestExperienceTableRegionStringSetStructure[] Strings  			{ get; set; }
		/// <summary>
		/// A missing QuestData becomes an empty array before each row resolves its references
		/// through the provider.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			if (QuestData == null) {
				QuestData = new QuestExperienceTableRow[0];
			}

			for (int i = 0; i < QuestData.Length; ++i) {
				QuestData[i].UpdateReferences(gameDataManager);
			}
		}

		protected override void InitEmptyComponent()
		{
			QuestData = new QuestExperienceTableRow[0];
		}

		public override void Parse( Newtonsoft.Json.JsonTextReader jsonReader )
		{
		    while (jsonReader.Read()) {
		        if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName) {
					string name = (string)jsonReader.Value;
					if ( name.Equals("QuestData", StringComparison.Ordinal) ) {
						this.QuestData = GameDataObject.ParseArray<QuestExperienceTableRow>( jsonReader );
					} else
					if ( name.Equals("Strings", StringComparison.Ordinal) ) {
						// Each element of the Strings array becomes one
						// QuestExperienceTableRegionStringSetStructure.
						this.Strings = GameDataObject.ParseArray<QuestExperienceTableRegionStringSetStructure>( jsonReader );
					}
		        }
		        else
		        if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
		    }
		}

	}
}
