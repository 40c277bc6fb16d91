namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class BaseProgressionTableComponent : GameDataComponent
    {
        /// <summary>
        /// Gets the abilities that are learned at specific levels.
        /// </summary>
        public UnlockableAbility[] AbilityUnlocks
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the default decision trees for an AI enemy/for the player in combat.
        /// </summary>
        public AIDecisionTreeCollectionItem[] DefaultDecisionTrees
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the weighted selection type for the decision tree list--a single or a random one from the list.
        /// </summary>
        public AIDecisionTreeSelectionType DecisionTreeSelectionType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the default custom ai.
        /// </summary>
        public CustomAIDefinitionGameData DefaultCustomAI
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the id of the default custom ai.
        /// </summary>
        public Guid DefaultCustomAIID
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the alternate default custom ai.
        /// </summary>
        public CustomAIDefinitionGameData DefaultCustomAI2
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the id of the alternate default custom ai.
        /// </summary>
        public Guid DefaultCustomAI2ID
        {
            get;
            private set;
        }

        static BaseProgressionTableComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static BaseProgressionTableComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BaseProgressionTableComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Updates the component's references after all objects have been loaded.
        /// </summary>
        /// <param name="gameDataManager">Game data manager.</param>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            this.DefaultCustomAI = gameDataManager.GetGameDataObject(this.DefaultCustomAIID) as CustomAIDefinitionGameData;
            if (this.DefaultCustomAI == null)
            {
                this.DefaultCustomAI = CustomAIDefinitionGameData.Empty;
            }

            this.DefaultCustomAI2 = gameDataManager.GetGameDataObject(this.DefaultCustomAI2ID) as CustomAIDefinitionGameData;
            if (this.DefaultCustomAI2 == null)
            {
                this.DefaultCustomAI2 = CustomAIDefinitionGameData.Empty;
            }

            if (AbilityUnlocks == null)
            {
                this.AbilityUnlocks = new UnlockableAbility[0];
            }

            for (int i = 0; i < this.AbilityUnlocks.Length; ++i)
            {
                this.AbilityUnlocks[i].UpdateReferences(gameDataManager);
            }

            if (DefaultDecisionTrees == null)
            {
                DefaultDecisionTrees = new AIDecisionTreeCollectionItem[0];
            }

            for (int x = 0; x < this.DefaultDecisionTrees.Length; x++)
            {
                DefaultDecisionTrees[x].UpdateReferences(gameDataManager);
            }
        }

        protected override void InitEmptyComponent()
        {
            DefaultCustomAI = CustomAIDefinitionGameData.Empty;
            DefaultCustomAI2 = CustomAIDefinitionGameData.Empty;
            AbilityUnlocks = new UnlockableAbility[0];
            DefaultDecisionTrees = new AIDecisionTreeCollectionItem[0];
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("AbilityUnlocks"))
                    {
                        this.AbilityUnlocks = GameDataObject.ParseArray<UnlockableAbility>(jsonReader);
                    }
                    else if (propertyName.Equals("DefaultDecisionTrees"))
                    {
                        DefaultDecisionTrees = GameDataObject.ParseArray<AIDecisionTreeCollectionItem>(jsonReader);
                    }
                    else if (propertyName.Equals("DecisionTreeSelectionType"))
                    {
                        DecisionTreeSelectionType = (AIDecisionTreeSelectionType)Enum.Parse(typeof(AIDecisionTreeSelectionType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("DefaultCustomAIID"))
                    {
                        this.DefaultCustomAIID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("DefaultCustomAI2ID"))
                    {
                        this.DefaultCustomAI2ID = new Guid(jsonReader.ReadAsString());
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
