/*
 * Holds companion-relationship tuning values read from one JSON object. Parse walks the reader
 * token by token, matches each property name to a setter, and stops at the entry's closing brace.
 * Property names it does not recognise set nothing, so those values keep their defaults. Callers
 * that have no parsed entry can use a shared Empty instance, which is built the first time it is
 * asked for.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class CompanionManagerComponent : GameDataComponent
    {
        #region Empty

        /// <summary>
        /// Backing store for Empty; null until Empty is first read, then reused by every later
        /// caller.
        /// </summary>
        private static CompanionManagerComponent s_empty;
        public CompanionManagerComponent() : base()
        {

        }

        public static CompanionManagerComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CompanionManagerComponent();
                    // InitEmptyComponent runs once, before the instance is stored and handed out.
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion Empty

        #region Fields

        public int RelationshipScale { get; private set; }
        public CompanionRelationshipThreshold[] RelationshipThresholds { get; set; }
        public float ConversationDelay { get; private set;}
        public int MaxRelationshipHistoryNodes { get; private set; }
        public int MinorRelationshipIconThreshold { get; private set; }
        public int MajorRelationshipIconThreshold { get; private set; }
        #endregion Fields

        #region Functions

        /// <summary>
        /// Reads forward from the reader's current position. The first EndObject token this loop
        /// reaches ends the entry, and the reader is left on that token.
        /// </summary>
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

                    // string.Equals compares ordinally and case-sensitively, so a key spelled
                    // "relationshipScale" matches no branch and is ignored.
                    if (propertyName.Equals("RelationshipScale"))
                    {
                        // ReadAsInt32 returns a nullable int, so a JSON null here makes the cast
                        // throw; the value must be a number.
                        RelationshipScale = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("RelationshipThresholds"))
                    {
                        RelationshipThresholds = ParseArray<CompanionRelationshipThreshold>(jsonReader);
                    }
                    else if (propertyName.Equals("ConversationDelay"))
                    {
                        // The value is read as a decimal and narrowed to float, so 0.5 becomes
                        // 0.5m and then 0.5f. Values with many digits lose precision in the float.
                        ConversationDelay = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (propertyName.Equals("MaxRelationshipHistoryNodes"))
                    {
                        MaxRelationshipHistoryNodes = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("MinorRelationshipIconThreshold"))
                    {
                        MinorRelationshipIconThreshold = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("MajorRelationshipIconThreshold"))
                    {
                        MajorRelationshipIconThreshold = (int)jsonReader.ReadAsInt32();
                    }
                }
                // Stop when we have reached the end of the entry
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        #endregion Functions
    }
}
