/*
 * Describes a creature type. Parse stores a string-table ID, a pickpocket flag and five GUIDs from
 * a JSON object. UpdateReferences then resolves each GUID into its data object. When a lookup
 * misses or returns an object of another type, the property falls back to that type's Empty
 * instance, so after UpdateReferences none of the five is null. InitEmptyComponent sets up the
 * shared Empty instance the same way and gives it DisplayName -1. The display name is resolved
 * through the Gui string table.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    public class CreatureTypeComponent : GameDataComponent
    {
        #region Empty

        /// <summary>
        /// Created on first read of Empty and shared afterwards.
        /// </summary>
        private static CreatureTypeComponent s_empty;
        public CreatureTypeComponent() : base()
        {

        }

        public static CreatureTypeComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CreatureTypeComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion Empty

        #region Fields

        /// <summary>
        /// An ID into the Gui string table, not the text itself.
        /// </summary>
        public int DisplayName { get; private set; }

        /// <summary>
        /// Always Gui, the same table both GetDisplayName overloads read from.
        /// </summary>
        public StringTableType DisplayNameStringTable { get { return StringTableType.Gui; } }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName);
        }
        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }

        /// <summary>
        /// Null until UpdateReferences or InitEmptyComponent assigns it; the other four resolved
        /// references below follow the same rule.
        /// </summary>
        public BaseStatsGameData BaseStats { get; private set; }

        public Guid BaseStatsID { get; private set; }
        public GibGameData GibData { get; private set; }

        public Guid GibDataID { get; private set; }
        public BloodGameData BloodData { get; private set; }

        public Guid BloodDataID { get; private set; }
        public AnimationAudioEventListGameData AnimationAudioEventList { get; private set; }

        public Guid AnimationAudioEventListID { get; private set; }
        public CreatureRigTypeGameData RigType { get; private set; }

        public Guid RigTypeID { get; private set; }

        public bool CanBePickpocketed { get; private set; }

        #endregion Fields

        #region Functions

        /// <summary>
        /// Five independent lookups. Each stored GUID is looked up and cast to its expected type,
        /// and a null result is replaced by that type's Empty instance.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast gives null when the ID is unknown or belongs to another kind of object;
            // both cases fall through to BaseStatsGameData.Empty.
            BaseStats = gameDataManager.GetGameDataObject(BaseStatsID) as BaseStatsGameData;
            if (BaseStats == null)
            {
                BaseStats = BaseStatsGameData.Empty;
            }
            GibData = gameDataManager.GetGameDataObject(GibDataID) as GibGameData;
            if (GibData == null)
            {
                GibData = GibGameData.Empty;
            }
            BloodData = gameDataManager.GetGameDataObject(BloodDataID) as BloodGameData;
            if (BloodData == null)
            {
                BloodData = BloodGameData.Empty;
            }
            AnimationAudioEventList = gameDataManager.GetGameDataObject(AnimationAudioEventListID) as AnimationAudioEventListGameData;
            if (AnimationAudioEventList == null)
            {
                AnimationAudioEventList = AnimationAudioEventListGameData.Empty;
            }
            RigType = gameDataManager.GetGameDataObject(RigTypeID) as CreatureRigTypeGameData;
            if (RigType == null)
            {
                RigType = CreatureRigTypeGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            BaseStats = BaseStatsGameData.Empty;
            GibData = GibGameData.Empty;
            BloodData = BloodGameData.Empty;
            AnimationAudioEventList = AnimationAudioEventListGameData.Empty;
            RigType = CreatureRigTypeGameData.Empty;
            // -1 rather than the int default of 0.
            DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Move through the JSON data until we reach the end of the current object
            while (jsonReader.Read())
            {
                // Only process the property names - we skip over any other token
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // Get the name of the JSON property
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("DisplayName"))
                    {
                        // ReadAsInt32 returns a nullable int, so a JSON null makes this cast
                        // throw.
                        DisplayName = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("BaseStatsID"))
                    {
                        // new Guid throws FormatException on a malformed string and
                        // ArgumentNullException on a JSON null.
                        BaseStatsID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("GibDataID"))
                    {
                        GibDataID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("BloodDataID"))
                    {
                        BloodDataID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AnimationAudioEventListID"))
                    {
                        AnimationAudioEventListID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("RigTypeID"))
                    {
                        RigTypeID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("CanBePickpocketed"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws
                        // FormatException for anything else, such as "1".
                        CanBePickpocketed = bool.Parse(jsonReader.ReadAsString());
                    }
                }
                // Stop when we have reached the end of the entry
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returns at the first EndObject token this loop reaches.
                    return;
                }
            }
        }
        #endregion Functions
    }
}
