namespace Game.GameData
{
    using System;

    using Onyx;

    using Newtonsoft.Json;

    /// <summary>
    /// Attack Random AOE Game data component.
    /// </summary>
    public class AttackRandomAOEComponent : GameDataComponent
    {
        private static AttackRandomAOEComponent s_empty;
        public AttackRandomAOEComponent()
        {
        }

        #region Properties

        /// <summary>
        /// Gets the Empty attack random AOE component.
        /// </summary>
        /// <value>
        /// The empty attack random AOE component.
        /// </value>
        public static AttackRandomAOEComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackRandomAOEComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the random attack.
        /// </summary>
        public AttackBaseGameData RandomAttack
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the random attack identifier.
        /// </summary>
        public Guid RandomAttackID
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the random target style.
        /// </summary>
        public TargetStyle RandomTargetStyle
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the number of hits.
        /// </summary>
        public int NumHits
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the maximum hits per target.
        /// </summary>
        public int MaxHitsPerTarget
        {
            get;
            private set;
        }
        #endregion

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            RandomAttack = gameDataManager.GetGameDataObject(RandomAttackID) as AttackBaseGameData;

            if (RandomAttack == null)
            {
                RandomAttack = AttackBaseGameData.Empty;
            }
        }

        /// <summary>
        /// Clear out the data so it is empty
        /// </summary>
        protected override void InitEmptyComponent()
        {
            RandomAttack = AttackBaseGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String s = jsonReader.Value as String;

                    #region Parse Attack AOE

                    if (s.Equals("RandomAttackID"))
                    {
                        RandomAttackID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (s.Equals("RandomTargetStyle"))
                    {
                        RandomTargetStyle = (TargetStyle)Enum.Parse(typeof(TargetStyle), jsonReader.ReadAsString());
                    }
                    else if (s.Equals("NumHits"))
                    {
                        NumHits = jsonReader.ReadAsInt32().Value;    
                    }
                    else if (s.Equals("MaxHitsPerTarget"))
                    {
                        MaxHitsPerTarget = jsonReader.ReadAsInt32().Value;
                    }
                    #endregion
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
