/*
 * Holds three arrays of status effect metadata parsed from JSON: type data, event type data and
 * keyword-to-chatter mappings. Parse fills the arrays. UpdateReferences then sets the type data
 * and chatter arrays to empty when they are missing, and asks each of their elements to resolve
 * its own references.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class StatusEffectManagerComponent : GameDataComponent
    {
        static StatusEffectManagerComponent s_empty;

        public static StatusEffectManagerComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new StatusEffectManagerComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public StatusEffectManagerComponent()
        {
        }

        /// <summary>
        /// Public setters; Parse replaces a whole array whenever its property appears.
        /// </summary>
        public StatusEffectTypeData[] StatusEffectTypeData { get; set; }
        /// <summary>
        /// Neither UpdateReferences nor InitEmptyComponent touches this array, so it stays null
        /// unless the JSON supplies it.
        /// </summary>
        public StatusEffectEventTypeMetadata[] StatusEffectEventTypeData { get; set; }
        public StatusEffectKeywordToChatter[] KeywordToChatter { get; set; }


        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A null array becomes a zero-length one, so the loop and later readers need no null
            // check. Each element must still be non-null, because UpdateReferences is called on
            // every one.
            if (StatusEffectTypeData == null)
            {
                StatusEffectTypeData = new StatusEffectTypeData[0];
            }
            for (int i = 0; i < StatusEffectTypeData.Length; i++)
            {
                StatusEffectTypeData[i].UpdateReferences(gameDataManager);
            }

            if (KeywordToChatter == null)
            {
                KeywordToChatter = new StatusEffectKeywordToChatter[0];
            }
            for (int i = 0; i < KeywordToChatter.Length; i++)
            {
                KeywordToChatter[i].UpdateReferences(gameDataManager);
            }
        }

        protected override void InitEmptyComponent()
        {
            // Only the two arrays that UpdateReferences walks are preset;
            // StatusEffectEventTypeData stays null on Empty.
            StatusEffectTypeData = new StatusEffectTypeData[0];
            KeywordToChatter = new StatusEffectKeywordToChatter[0];
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Recognised names replace their array, and the first EndObject the loop reads ends
            // the parse.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("StatusEffectTypeData"))
                    {
                        StatusEffectTypeData = GameDataObject.ParseArray<StatusEffectTypeData>(jsonReader);
                    }
                    else
                    if (propertyName.Equals("StatusEffectEventTypeData"))
                    {
                        StatusEffectEventTypeData = GameDataObject.ParseArray<StatusEffectEventTypeMetadata>(jsonReader);
                    }
                    else
                    if (propertyName.Equals("KeywordToChatter"))
                    {
                        KeywordToChatter = GameDataObject.ParseArray<StatusEffectKeywordToChatter>(jsonReader);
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
