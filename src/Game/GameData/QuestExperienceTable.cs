/*
 * Holds rows of quest experience data, parsed from a JSON array named QuestData. UpdateReferences
 * makes sure the array is not null and then has each row resolve its own references. The shared
 * Empty instance holds an empty array.
 */
using System;
using Onyx;

namespace Game.GameData
{
	public class QuestExperienceTable : GameDataComponent
	{
		static QuestExperienceTable s_empty;


		public QuestExperienceTable()
		{
		}


		public static QuestExperienceTable Empty
		{
			get
			{
				if ( s_empty == null ) {
					s_empty = new QuestExperienceTable();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}


		public QuestExperienceTableRow[] QuestData  			{ get; set; }
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// QuestData is still null when the JSON has no QuestData property; an empty array lets
			// the loop and later readers use Length.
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
					// ParseArray builds one QuestExperienceTableRow per element of the array that
					// follows the property name.
					if ( name.Equals("QuestData", StringComparison.Ordinal) ) {
						this.QuestData = GameDataObject.ParseArray<QuestExperienceTableRow>( jsonReader );
					}
		        }
		        else
		        if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
		    }
		}

	}
}
