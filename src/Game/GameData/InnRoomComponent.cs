/*
 * Describes an inn room: an affliction used as its rest bonus, a name id in the Interactables
 * string table, a cost, an image path and a conditional expression for its visibility. Parse
 * stores the bonus only as a GUID, and UpdateReferences later resolves it to an
 * AfflictionGameData, using AfflictionGameData.Empty when it cannot. Empty is a shared instance
 * with the Empty affliction and a DisplayName of -1.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class InnRoomComponent : GameDataComponent
    {
        private static InnRoomComponent s_empty;
        public static InnRoomComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new InnRoomComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Null on a parsed instance between Parse and UpdateReferences; only the Empty instance
        /// sets it up front.
        /// </summary>
        public AfflictionGameData RestBonus { get; private set; }
        public Guid RestBonusID { get; private set; }
        public int DisplayName { get; private set; }
        /// <summary>
        /// Must name the same table as the GetDisplayName overloads, which use Interactables rather
        /// than Gui.
        /// </summary>
        public StringTableType DisplayNameStringTable{ get { return StringTableType.Interactables; } }
        public string GetDisplayName()
        {
            return StringTableManager.GetText( StringTableType.Interactables, DisplayName );
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Interactables, DisplayName, gender);
        }
        public int Cost { get; private set; }
        public string DisplayImage { get; private set; }
        /// <summary>
        /// Stays null when the JSON has no VisibilityRequirements property.
        /// </summary>
        public ConditionalExpression VisibilityRequirements { get; private set; }

        /// <summary>
        /// Call after Parse so RestBonusID holds the parsed GUID; a missing object or one of
        /// another type both make the as cast yield null and fall back to AfflictionGameData.Empty.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            RestBonus = gameDataManager.GetGameDataObject(RestBonusID) as AfflictionGameData;
            if (RestBonus == null)
            {
                RestBonus = AfflictionGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            RestBonus = AfflictionGameData.Empty;
            DisplayName = -1;
        }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    if (currentProperty.Equals("RestBonusID"))
                    {
                        // new Guid throws on null or malformed text, so a present RestBonusID must
                        // hold a valid GUID string.
                        RestBonusID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (currentProperty.Equals("DisplayName"))
                    {
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("Cost"))
                    {
                        Cost = jsonReader.ReadAsInt32().Value;
                    }
                    else if (currentProperty.Equals("DisplayImage"))
                    {
                        DisplayImage = jsonReader.ReadAsString();
                    }
                    else if (currentProperty.Equals("VisibilityRequirements"))
                    {
                        // ParseConditional receives the reader still positioned on the property
                        // name and builds the expression from the value that follows.
                        VisibilityRequirements = GameDataObject.ParseConditional(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
