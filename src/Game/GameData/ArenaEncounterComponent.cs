/*
 * Holds an arena encounter: Gui string ids for its name and description, a category link, a
 * conditional win script and a reward loot list link. Parse stores the ids, the script and the two
 * Guids. UpdateReferences then resolves the category and loot list through the data provider, and
 * falls back to each type's Empty object when a lookup finds nothing of the right type. WinScripts
 * comes only from Parse, so it is null on the Empty instance.
 */
using System;
using Onyx;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.GameData
{
	public class ArenaEncounterComponent : GameDataComponent
	{
		private static ArenaEncounterComponent s_empty;
		public ArenaEncounterComponent() { }

		/// <summary>
		/// Created on first access and shared; InitEmptyComponent sets its links to Empty and its
		/// string ids to -1.
		/// </summary>
		public static ArenaEncounterComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ArenaEncounterComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public int DisplayName { get; private set;}

        public StringTableType DisplayNameStringTable { get { return StringTableType.Gui; } }

        public string GetDisplayName() { return StringTableManager.GetText(StringTableType.Gui, DisplayName); }
        public string GetDisplayName(Gender gender) { return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender); }

		public int Description { get; private set;}

        public StringTableType DescriptionStringTable { get { return StringTableType.Gui; } }

        public string GetDescription() { return StringTableManager.GetText(StringTableType.Gui, Description); }
        public string GetDescription(Gender gender) { return StringTableManager.GetText(StringTableType.Gui, Description, gender); }

        public ArenaCategoryGameData Category{ get; private set; }
        public Guid CategoryID{ get; private set; }

		/// <summary>
		/// Built by ParseConditionalScript when the WinScripts key is present; otherwise it keeps
		/// its default.
		/// </summary>
		public Game.ConditionalScript WinScripts { get; private set; }

		public LootListGameData RewardLootList{ get; private set; }
		public Guid RewardLootListID{ get; private set; }

        /// <summary>
        /// Call after Parse. An absent CategoryID or RewardLootListID stays Guid.Empty and is still
        /// looked up, and if the lookup yields null or another type the link becomes Empty.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            Category = gameDataManager.GetGameDataObject(CategoryID) as ArenaCategoryGameData;
            if (Category == null)
                Category = ArenaCategoryGameData.Empty;
            RewardLootList = gameDataManager.GetGameDataObject(RewardLootListID) as LootListGameData;
            if (RewardLootList == null)
            {
                RewardLootList = LootListGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            Category = ArenaCategoryGameData.Empty;
            RewardLootList = LootListGameData.Empty;
            DisplayName = -1;
            Description = -1;
        }

        /// <summary>
        /// Reads until the first EndObject. The two string ids throw on a JSON null through .Value,
        /// and a malformed Guid string makes the Guid constructor throw.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;

                    if (propName == "DisplayName")
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    else if (propName == "Description")
                        Description = jsonReader.ReadAsInt32().Value;
                    else if (propName == "CategoryID")
                        CategoryID = new Guid(jsonReader.ReadAsString());
                    else if (propName == "WinScripts")
                        WinScripts = ParseConditionalScript(jsonReader);
					else if( propName == "RewardLootListID" )
						RewardLootListID = new Guid( jsonReader.ReadAsString() );
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
