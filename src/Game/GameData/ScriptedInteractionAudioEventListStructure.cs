/*
 * Gathers the audio settings for scripted interactions: per-event audio items, the success and
 * failure events of a check, two check delays and three button audio event lists. Parse reads the
 * nested check structure and the item array directly, but keeps the three button lists only as
 * GUIDs. UpdateReferences later turns each GUID into a ButtonAudioEventListGameData and falls back
 * to ButtonAudioEventListGameData.Empty. InitEmptyComponent sets the same three properties to
 * Empty, so they are non-null after either call. Neither method touches the nested check structure
 * or the event array.
 */
namespace Game.GameData
{
    using System;
    using Newtonsoft.Json;
    using Onyx;

    public class ScriptedInteractionAudioEventListStructure : GameDataStructure
    {
        public ScriptedInteractionAudioEventListStructure()
        {
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The three lookups are independent: a missing or wrongly typed object replaces only
            // its own property with Empty, and the others still resolve normally.
            this.PartyMemberButtonAudioEventListSelectable = gameDataManager.GetGameDataObject(this.PartyMemberButtonAudioEventListSelectableID) as ButtonAudioEventListGameData;
            if (this.PartyMemberButtonAudioEventListSelectable == null)
            {
                this.PartyMemberButtonAudioEventListSelectable = ButtonAudioEventListGameData.Empty;
            }
            this.PartyMemberButtonAudioEventListUnselectable = gameDataManager.GetGameDataObject(this.PartyMemberButtonAudioEventListUnselectableID) as ButtonAudioEventListGameData;
            if (this.PartyMemberButtonAudioEventListUnselectable == null)
            {
                this.PartyMemberButtonAudioEventListUnselectable = ButtonAudioEventListGameData.Empty;
            }
            this.AbilityButtonAudioEventList = gameDataManager.GetGameDataObject(this.AbilityButtonAudioEventListID) as ButtonAudioEventListGameData;
            if (this.AbilityButtonAudioEventList == null)
            {
                this.AbilityButtonAudioEventList = ButtonAudioEventListGameData.Empty;
            }
        }

        /// <summary>
        /// Covers the same three properties as UpdateReferences, so a component that is never
        /// resolved still has usable Empty lists.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            this.PartyMemberButtonAudioEventListSelectable = ButtonAudioEventListGameData.Empty;
            this.PartyMemberButtonAudioEventListUnselectable = ButtonAudioEventListGameData.Empty;
            this.AbilityButtonAudioEventList = ButtonAudioEventListGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    switch ((jsonReader.Value as string))
                    {
                        case "ScriptedInteractionAudioEvents":
                            // The elements are ScriptedInteractionAudioItem structures; if this
                            // property is absent, the array stays null.
                            this.ScriptedInteractionAudioEvents = GameDataObject.ParseArray<ScriptedInteractionAudioItem>(jsonReader);
                            break;

                        case "ScriptedInteractionCheckAudioEventList":
                            // A new nested structure is created before the static
                            // GameDataStructure.Parse fills it, so a repeated property replaces
                            // the earlier structure instead of merging into it.
                            this.ScriptedInteractionCheckAudioEventList = new ScriptedInteractionCheckAudioEventListStructure();
                            GameDataStructure.Parse(jsonReader, this.ScriptedInteractionCheckAudioEventList);
                            break;

                        case "ScriptedInteractionCheckInitialDelay":
                            // The number is read as a decimal and narrowed to float, so 0.1
                            // becomes the nearest float, about 0.100000001. A JSON null throws at
                            // .Value.
                            this.ScriptedInteractionCheckInitialDelay = (float)jsonReader.ReadAsDecimal().Value;
                            break;

                        case "ScriptedInteractionCheckDelay":
                            this.ScriptedInteractionCheckDelay = (float)jsonReader.ReadAsDecimal().Value;
                            break;

                        case "PartyMemberButtonAudioEventListSelectableID":
                            // Only the GUID is kept here; the object itself is found in
                            // UpdateReferences.
                            this.PartyMemberButtonAudioEventListSelectableID = new Guid(jsonReader.ReadAsString());
                            break;

                        case "PartyMemberButtonAudioEventListUnselectableID":
                            this.PartyMemberButtonAudioEventListUnselectableID = new Guid(jsonReader.ReadAsString());
                            break;

                        case "AbilityButtonAudioEventListID":
                            this.AbilityButtonAudioEventListID = new Guid(jsonReader.ReadAsString());
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike the other properties here, this one has a public setter, so code outside the
        /// class can replace the array after parsing.
        /// </summary>
        public ScriptedInteractionAudioItem[] ScriptedInteractionAudioEvents { get; set; }

        public ScriptedInteractionCheckAudioEventListStructure ScriptedInteractionCheckAudioEventList { get; set; }

        public float ScriptedInteractionCheckInitialDelay { get; private set; }

        public float ScriptedInteractionCheckDelay { get; private set; }

        /// <summary>
        /// Null until UpdateReferences or InitEmptyComponent runs; afterwards it holds a real list
        /// or Empty.
        /// </summary>
        public ButtonAudioEventListGameData PartyMemberButtonAudioEventListSelectable { get; private set; }

        public Guid PartyMemberButtonAudioEventListSelectableID { get; private set; }

        public ButtonAudioEventListGameData PartyMemberButtonAudioEventListUnselectable { get; private set; }

        public Guid PartyMemberButtonAudioEventListUnselectableID { get; private set; }

        public ButtonAudioEventListGameData AbilityButtonAudioEventList { get; private set; }

        public Guid AbilityButtonAudioEventListID { get; private set; }
    }
}
