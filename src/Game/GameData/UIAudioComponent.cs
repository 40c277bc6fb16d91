using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    /// <summary>
    /// Handles holding all audio for UI elements
    /// </summary>
    public class UIAudioComponent : GameDataComponent
    {
        #region static
        /// <summary>
        /// Gets a singleton, empty one of this component type
        /// </summary>
        public static UIAudioComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new UIAudioComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }
        private static UIAudioComponent s_empty;
        #endregion //static

        #region Properties

        /// <summary>
        /// The UI sound bank to be loaded at game start up
        /// </summary>
        public string UISoundBank { get; private set; }

        /// <summary>
        /// A list of UI Audio Events that can be played
        /// </summary>
        public UIAudioItem[] UIAudioEventList { get; set; }
        
        /// <summary>
        /// A list of Stealth UI Audio Events that can be played
        /// </summary>
        public StealthUIAudioItem[] StealthUIAudioEventList { get; set; }

        /// <summary>
        /// A list of Quest UI Audio Events that can be played
        /// </summary>
        public QuestUIAudioItem[] QuestUIAudioEventList { get; set; }

        /// <summary>
        /// A list of Crafting UI Audio Events that can be played
        /// </summary>
        public CraftingUIAudioItem[] CraftingUIAudioEventList { get; set; }

        /// <summary>
        /// A list of Stronghold UI Audio Events that can be played
        /// </summary>
        public StrongholdAudioItem[] StrongholdUIAudioEventList { get; set; }

        /// <summary>
        /// A list of window Audio Events that can be played
        /// </summary>
        public WindowAudioItem[] WindowAudioEventLists { get; set; }
        
        /// <summary>
        /// A list of main menu Audio Events that can be played
        /// </summary>
        public MainMenuAudioEventListStructure MainMenuAudioEventList { get; set; }

        /// <summary>
        /// A list of scripted interaction Audio Events that can be played
        /// </summary>
        public ScriptedInteractionAudioEventListStructure ScriptedInteractionAudioEventList { get; set; }

        /// <summary>
        /// A list of world map Audio Events that can be played
        /// </summary>
        public WorldMapAudioEventListStructure WorldMapAudioEventList { get; set; }

        /// <summary>
        /// A list of movie Audio Events that can be played
        /// </summary>
        public MovieAudioEventListStructure MovieAudioEventList { get; set; }

        #endregion //Properties

        /// <see cref="GameDataComponent.UpdateReferences"/> for details
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            ScriptedInteractionAudioEventList.UpdateReferences(gameDataManager);
        }

        protected override void InitEmptyComponent()
        {
            ScriptedInteractionAudioEventList = new ScriptedInteractionAudioEventListStructure();
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Loop through the json tokens
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;
                    if (s.Equals("UISoundBank"))
                    {
                        this.UISoundBank = jsonReader.ReadAsString();
                    }
                    else if (s.Equals("UIAudioEventList"))
                    {
                        this.UIAudioEventList = GameDataObject.ParseArray<UIAudioItem>(jsonReader);
                    }
                    else if (s.Equals("StealthUIAudioEventList"))
                    {
                        this.StealthUIAudioEventList = GameDataObject.ParseArray<StealthUIAudioItem>(jsonReader);
                    }
                    else if (s.Equals("QuestUIAudioEventList"))
                    {
                        this.QuestUIAudioEventList = GameDataObject.ParseArray<QuestUIAudioItem>(jsonReader);
                    }
                    else if (s.Equals("CraftingUIAudioEventList"))
                    {
                        this.CraftingUIAudioEventList = GameDataObject.ParseArray<CraftingUIAudioItem>(jsonReader);
                    }
                    else if (s.Equals("StrongholdUIAudioEventList"))
                    {
                        this.StrongholdUIAudioEventList = GameDataObject.ParseArray<StrongholdAudioItem>(jsonReader);
                    }
                    else if (s.Equals("WindowAudioEventLists"))
                    {
                        this.WindowAudioEventLists = GameDataObject.ParseArray<WindowAudioItem>(jsonReader);
                    }
                    else if (s.Equals("MainMenuAudioEventList"))
                    {
                        MainMenuAudioEventList = new MainMenuAudioEventListStructure();
                        GameDataStructure.Parse(jsonReader, MainMenuAudioEventList);
                    }
                    else if (s.Equals("ScriptedInteractionAudioEventList"))
                    {
                        ScriptedInteractionAudioEventList = new ScriptedInteractionAudioEventListStructure();
                        GameDataStructure.Parse(jsonReader, ScriptedInteractionAudioEventList);
                    }
                    else if (s.Equals("WorldMapAudioEventList"))
                    {
                        WorldMapAudioEventList = new WorldMapAudioEventListStructure();
                        GameDataStructure.Parse(jsonReader, WorldMapAudioEventList);
                    }
                    else if (s.Equals("MovieAudioEventList"))
                    {
                        MovieAudioEventList = new MovieAudioEventListStructure();
                        GameDataStructure.Parse(jsonReader, MovieAudioEventList);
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
