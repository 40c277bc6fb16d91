using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class CustomAIConditionalCategoryComponent : GameDataComponent
    {
        #region Empty

        private static CustomAIConditionalCategoryComponent s_empty;
        public CustomAIConditionalCategoryComponent() : base()
        {

        }

        public static CustomAIConditionalCategoryComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAIConditionalCategoryComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion Empty

        #region Fields

        public int CategoryName { get; private set; }

        public StringTableType CategoryNameStringTable { get { return StringTableType.CustomAI; } }

        public string GetCategoryName()
        {
            return StringTableManager.GetText(StringTableType.CustomAI, CategoryName);
        }
        public string GetCategoryName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.CustomAI, CategoryName, gender);
        }

        #endregion Fields

        #region Functions

        protected override void InitEmptyComponent()
        {
            CategoryName = -1;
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

                    if (propertyName.Equals("CategoryName"))
                    {
                        CategoryName = (int)jsonReader.ReadAsInt32();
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
