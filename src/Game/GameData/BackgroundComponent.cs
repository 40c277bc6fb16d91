/*
 * Describes a character background: a display name, a summary and a description, all stored as
 * string-table ids, plus an icon name and a list of skill values. Text is looked up on demand. The
 * summary comes from the Cyclopedia table and the other two from Gui, each optionally by gender.
 * Parse fills the ids and the skills array, and UpdateReferences then has each SkillValue resolve
 * its own references.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class BackgroundComponent : GameDataComponent
    {

        private static BackgroundComponent s_empty;

        public BackgroundComponent()
            : base()
        {
        }

        public static BackgroundComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BackgroundComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public int DisplayName { get; private set; }
        public StringTableType DisplayNameStringTable
        {
            get {return StringTableType.Gui;}
        }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }
        
        /// <summary>
        /// Unlike the other two texts, this id indexes the Cyclopedia table. SummaryTextStringTable
        /// and both GetSummaryText overloads agree on that, so they must be changed together.
        /// </summary>
        public int SummaryText { get; private set; }
        public StringTableType SummaryTextStringTable
        {
            get {return StringTableType.Cyclopedia;}
        }

        public string GetSummaryText()
        {
            return StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText);
        }

        public string GetSummaryText(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText, gender);
        }
        
        public int DescriptionText { get; private set; }
        public StringTableType DescriptionTextStringTable
        {
            get {return StringTableType.Gui;}
        }

        public string GetDescriptionText()
        {
            return StringTableManager.GetText(StringTableType.Gui, DescriptionText);
        }

        public string GetDescriptionText(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DescriptionText, gender);
        }
        
        public string Icon { get; private set; }
        public SkillValue[] SkillsList { get; set; }


		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
            // A background JSON without SkillsList leaves the array null. Swapping in a
            // zero-length array keeps the loop below, and later readers, from hitting null.
            if (SkillsList == null)
            {
                SkillsList = new SkillValue[0];
            }
            for (int i = 0; i < SkillsList.Length; ++i)
            {
                SkillsList[i].UpdateReferences(gameDataManager);
            }
		}

        /// <summary>
        /// Empty gets -1 for every text id and a zero-length SkillsList, so the skills list it
        /// returns is never null.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            SkillsList = new SkillValue[0];
            DisplayName = -1;
            SummaryText = -1;
            DescriptionText = -1;

        }

        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("DisplayName"))
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("SummaryText"))
					{
						SummaryText = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("DescriptionText"))
					{
						DescriptionText = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("Icon"))
					{
						Icon = jsonReader.ReadAsString();
					}
					else if (propName.Equals("SkillsList"))
					{
                        // Each SkillValue is only parsed here. Its references are resolved later,
                        // when UpdateReferences runs.
                        SkillsList = GameDataObject.ParseArray<SkillValue>(jsonReader);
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
