/*
 * Holds one soulbind stage read from JSON game data: its note, a lore string id, lists of item
 * mods to add and remove, eligible classes, unlock actions, override icon and model names, and
 * scripts. Parse fills the plain fields and the raw Guid lists from one JSON object.
 * UpdateReferences then turns those Guid lists into lists of game data objects, so it has to run
 * after Parse for the object lists to reflect the parsed IDs. The same UpdateReferences pass also
 * resolves each unlock action. InitEmptyComponent gives the collections and the lore id starting
 * values without reading any JSON.
 */
using System;
using System.Collections.Generic;
using Onyx;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;

namespace Game.GameData
{
    [GameDataInheritIgnore] public class SoulbindStage : GameDataStructure
    {
        public SoulbindStage()
        {

        }

        public string Note { get; private set; }
        public int LoreToAdd { get; private set; }  //  string id
        /// <summary>
        /// Always reports the Items table, which is the same table both GetLoreToAdd overloads read
        /// LoreToAdd from.
        /// </summary>
        public StringTableType LoreToAddStringTable { get { return StringTableType.Items; } }
        /// <summary>
        /// Looks up LoreToAdd in the Items string table; after InitEmptyComponent the id is -1
        /// unless Parse sets another value.
        /// </summary>
        public string GetLoreToAdd()
        {
            return StringTableManager.GetText(StringTableType.Items, LoreToAdd);
        }
        /// <summary>
        /// Does the same lookup as the overload above, but also passes the gender so the string
        /// table can choose a gendered form of the text.
        /// </summary>
        public string GetLoreToAdd(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, LoreToAdd, gender);
        }
        /// <summary>
        /// UpdateReferences builds this list from ItemModsToAddIDs, one entry per ID in the same
        /// order, and holds ItemModGameData.Empty wherever an ID could not be resolved.
        /// </summary>
        public List<ItemModGameData> ItemModsToAdd { get; private set; }
        [GameDataIgnore] public List<Guid> ItemModsToAddIDs { get; private set; }
        public List<ItemModGameData> ItemModsToRemove { get; private set; }
        [GameDataIgnore] public List<Guid> ItemModsToRemoveIDs { get; private set; }
        public List<CharacterClassGameData> EligibleClasses { get; private set; }
        [GameDataIgnore] public List<Guid> EligibleClassesIDs { get; private set; }
        /// <summary>
        /// Unlike the other properties, this one has a public setter; UpdateReferences replaces a
        /// null array with an empty one before walking it.
        /// </summary>
        public SoulbindStageUnlock[] UnlockActions { get; set; }
        public String OverrideIconTextureSmall { get; private set; }
        public String OverrideIconTextureLarge { get; private set; }
        public String OverrideItemModel { get; private set; }
        /// <summary>
        /// Only Parse sets this; neither UpdateReferences nor InitEmptyComponent touches it, so it
        /// stays null when the JSON has no Scripts property, as do the three override strings
        /// above.
        /// </summary>
        public List<ScriptCall> Scripts { get; private set; }


        /// <summary>
        /// Must run after Parse because it reads the Guid lists that Parse fills. Each object list
        /// is rebuilt from scratch on every call, so calling it twice does not duplicate entries.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            if (this.UnlockActions == null)
            {
                // Normalizing null to an empty array lets the loop below, and any later reader,
                // use Length without a null check.
                this.UnlockActions = new SoulbindStageUnlock[0];
            }

            for (int i = 0; i < this.UnlockActions.Length; ++i)
            {
                // Each element must be non-null, because the call is made on it directly.
                this.UnlockActions[i].UpdateReferences(gameDataManager);
            }

            // The list is replaced before the null check so that a missing ID list leaves an empty
            // list rather than a null or stale one.
            this.ItemModsToAdd = new List<ItemModGameData>();

            if (this.ItemModsToAddIDs != null)
            {
                for (int i = 0; i < this.ItemModsToAddIDs.Count; ++i)
                {
                    // Guid.Empty, and any ID whose lookup gives null or an object of another type,
                    // both get ItemModGameData.Empty, which keeps one entry per ID. For IDs [a,
                    // Guid.Empty, b] with b unknown, the list becomes [modA, Empty, Empty], so
                    // index i still lines up with ItemModsToAddIDs[i].
                    if (this.ItemModsToAddIDs[i] != Guid.Empty)
                    {
                        ItemModGameData temp_itemMod = gameDataManager.GetGameDataObject(ItemModsToAddIDs[i]) as ItemModGameData;
                        if (temp_itemMod != null)
                        {
                            this.ItemModsToAdd.Add(temp_itemMod);
                        }
                        else
                        {
                            this.ItemModsToAdd.Add(ItemModGameData.Empty);
                        }
                    }
                    else
                    {
                        this.ItemModsToAdd.Add(ItemModGameData.Empty);
                    }
                }
            }

            // Resolves the removal IDs the same way as ItemModsToAdd, with the same placeholder
            // rules.
            this.ItemModsToRemove = new List<ItemModGameData>();

            if (this.ItemModsToRemoveIDs != null)
            {
                for (int i = 0; i < this.ItemModsToRemoveIDs.Count; ++i)
                {
                    if (this.ItemModsToRemoveIDs[i] != Guid.Empty)
                    {
                        ItemModGameData temp_itemMod = gameDataManager.GetGameDataObject(ItemModsToRemoveIDs[i]) as ItemModGameData;
                        if (temp_itemMod != null)
                        {
                            this.ItemModsToRemove.Add(temp_itemMod);
                        }
                        else
                        {
                            this.ItemModsToRemove.Add(ItemModGameData.Empty);
                        }
                    }
                    else
                    {
                        this.ItemModsToRemove.Add(ItemModGameData.Empty);
                    }
                }
            }

            // Follows the same pattern for eligible classes, using CharacterClassGameData.Empty as
            // the placeholder.
            this.EligibleClasses = new List<CharacterClassGameData>();

            if (this.EligibleClassesIDs != null)
            {
                for (int i = 0; i < this.EligibleClassesIDs.Count; ++i)
                {
                    if (this.EligibleClassesIDs[i] != Guid.Empty)
                    {
                        CharacterClassGameData temp_class = gameDataManager.GetGameDataObject(EligibleClassesIDs[i]) as CharacterClassGameData;
                        if (temp_class != null)
                        {
                            this.EligibleClasses.Add(temp_class);
                        }
                        else
                        {
                            this.EligibleClasses.Add(CharacterClassGameData.Empty);
                        }
                    }
                    else
                    {
                        this.EligibleClasses.Add(CharacterClassGameData.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Sets starting values without any JSON: empty collections, and -1 for the lore id in
        /// place of the int default of 0. The ID lists, Scripts and the override strings are left
        /// null.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            this.UnlockActions = new SoulbindStageUnlock[0];
            this.ItemModsToAdd = new List<ItemModGameData>();
            this.ItemModsToRemove = new List<ItemModGameData>();
            this.EligibleClasses = new List<CharacterClassGameData>();
            LoreToAdd = -1;
        }

        /// <summary>
        /// Reads property/value pairs until the EndObject that closes this object. Each recognized
        /// name reads its value at once, through the matching ReadAs call or a GameDataObject
        /// helper; names not listed here fall through with no action.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                switch (jsonReader.TokenType)
                {
                    case JsonToken.PropertyName:
                        string valueStr = jsonReader.Value as string;

                        if (valueStr.Equals("Note"))
                        {
                            this.Note = jsonReader.ReadAsString();
                        }
                        else if (valueStr.Equals("LoreToAdd"))
                        {
                            // The value must be a JSON integer; for a null token ReadAsInt32
                            // returns null, and .Value then throws InvalidOperationException.
                            this.LoreToAdd = jsonReader.ReadAsInt32().Value;
                        }
                        else if (valueStr.Equals("ItemModsToAddIDs"))
                        {
                            // Only the raw IDs are stored here; UpdateReferences builds the
                            // matching object lists later.
                            this.ItemModsToAddIDs = GameDataObject.ParseGuidArray(jsonReader);
                        }
                        else if (valueStr.Equals("ItemModsToRemoveIDs"))
                        {
                            this.ItemModsToRemoveIDs = GameDataObject.ParseGuidArray(jsonReader);
                        }
                        else if (valueStr.Equals("EligibleClassesIDs"))
                        {
                            this.EligibleClassesIDs = GameDataObject.ParseGuidArray(jsonReader);
                        }
                        else if (valueStr.Equals("UnlockActions"))
                        {
                            // Each element is parsed as a SoulbindStageUnlock; its status effect
                            // reference is resolved when this stage's UpdateReferences runs.
                            this.UnlockActions = GameDataObject.ParseArray<SoulbindStageUnlock>(jsonReader);
                        }
                        else if (valueStr.Equals("OverrideIconTextureSmall"))
                        {
                            this.OverrideIconTextureSmall = jsonReader.ReadAsString();
                        }
                        else if (valueStr.Equals("OverrideIconTextureLarge"))
                        {
                            this.OverrideIconTextureLarge = jsonReader.ReadAsString();
                        }
                        else if (valueStr.Equals("OverrideItemModel"))
                        {
                            this.OverrideItemModel = jsonReader.ReadAsString();
                        }
                        else if (valueStr.Equals("Scripts"))
                        {
                            this.Scripts = GameDataObject.ParseScript(jsonReader);
                        }
                        break;

                    case JsonToken.EndObject:
                        // Returning here leaves the reader on this object's EndObject token, so
                        // the caller continues after it.
                        return;

                    default:
                        break;
                }
            }
        }
    }
}
