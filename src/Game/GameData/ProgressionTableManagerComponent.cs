/*
 * Gathers the progression tables for characters: a racial table, a proficiencies table and an
 * array of class tables. It also holds five integers used for character creation attributes. Parse
 * reads the two table IDs, the class table array and the integers. UpdateReferences resolves the
 * IDs to ClassProgressionTableGameData, using Empty when a lookup fails, and then has each class
 * table resolve its own references. ClassTables has a public setter, and UpdateReferences replaces
 * a null value with an empty array before looping over it.
 */
using System;
using Onyx;

namespace Game.GameData
{
    public class ProgressionTableManagerComponent : GameDataComponent
    {
        static ProgressionTableManagerComponent s_empty;
        public ProgressionTableManagerComponent()
        {
        }
        public static ProgressionTableManagerComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ProgressionTableManagerComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public ClassProgressionTableGameData RacialProgressionTable { get; private set; }
        public Guid RacialProgressionTableID { get; private set; }
        public ClassProgressionTableGameData ProficienciesProgressionTable { get; private set; }
        public Guid ProficienciesProgressionTableID { get; private set; }
        /// <summary>
        /// Stays null after Parse when the JSON has no ClassTables property, until UpdateReferences
        /// runs.
        /// </summary>
        public ClassProgressionTable[] ClassTables { get; set; }
        /// <summary>
        /// Only Parse sets these five values, and absent properties leave them at 0. Parse checks
        /// no ranges between them, so a minimum above the maximum is stored as given.
        /// </summary>
        public int CharacterCreationAttributePoints { get; private set; }
        public int CharacterCreationMaxAttributeGulf { get; private set; }
        public int CharacterCreationAttributeMinimum { get; private set; }
        public int CharacterCreationAttributeMaximum { get; private set; }
        public int CharacterCreationBaseStat { get; private set; }

        /// <summary>
        /// Both table IDs are resolved the same way: the `as` cast gives null for an unknown ID or
        /// a different type, and ClassProgressionTableGameData.Empty takes its place.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            RacialProgressionTable = gameDataManager.GetGameDataObject(this.RacialProgressionTableID) as ClassProgressionTableGameData;
            if (RacialProgressionTable == null) RacialProgressionTable = ClassProgressionTableGameData.Empty;

            ProficienciesProgressionTable = gameDataManager.GetGameDataObject(this.ProficienciesProgressionTableID) as ClassProgressionTableGameData;
            if (ProficienciesProgressionTable == null) ProficienciesProgressionTable = ClassProgressionTableGameData.Empty;

			// Lets the loop and later readers use Length without a null check.
			if ( ClassTables == null ) {
				ClassTables = new ClassProgressionTable[0];
			} // if
			for( int itr = 0; itr < ClassTables.Length; ++itr ) {
            	// Each class table resolves its own references with the same provider.
            	ClassTables[itr].UpdateReferences(gameDataManager);
			} // for
        }

        /// <summary>
        /// Gives the shared empty instance non-null tables and an empty class array; the numeric
        /// fields stay 0.
        /// </summary>
        protected override void InitEmptyComponent()
        {
			RacialProgressionTable = ClassProgressionTableGameData.Empty;
			ProficienciesProgressionTable = ClassProgressionTableGameData.Empty;
			ClassTables = new ClassProgressionTable[0];
        }

        /// <summary>
        /// Reads until this object's EndObject. ReadAsInt32().Value throws when the JSON value is
        /// null.
        /// </summary>
        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
			while (jsonReader.Read()) {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    // ParseArray receives the reader positioned on the ClassTables property and
                    // builds one ClassProgressionTable per array element.
                    if (name.Equals("RacialProgressionTableID", StringComparison.Ordinal))
                        this.RacialProgressionTableID = new Guid(jsonReader.ReadAsString());
                    else if (name.Equals("ProficienciesProgressionTableID", StringComparison.Ordinal))
                        this.ProficienciesProgressionTableID = new Guid(jsonReader.ReadAsString());
                    else if (name.Equals("ClassTables", StringComparison.Ordinal))
                        this.ClassTables = GameDataObject.ParseArray<ClassProgressionTable>(jsonReader);
                    else if (name.Equals("CharacterCreationAttributePoints", StringComparison.Ordinal))
                        this.CharacterCreationAttributePoints = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("CharacterCreationMaxAttributeGulf", StringComparison.Ordinal))
                        this.CharacterCreationMaxAttributeGulf = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("CharacterCreationAttributeMinimum", StringComparison.Ordinal))
                        this.CharacterCreationAttributeMinimum = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("CharacterCreationAttributeMaximum", StringComparison.Ordinal))
                        this.CharacterCreationAttributeMaximum = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("CharacterCreationBaseStat", StringComparison.Ordinal))
                        this.CharacterCreationBaseStat = jsonReader.ReadAsInt32().Value;
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
				
            }
        }
    }
}
