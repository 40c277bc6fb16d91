using Onyx;
using System;
using System.Linq;

using Newtonsoft.Json;

namespace Game.GameData
{
    /// <summary>
    /// This component holds the extra attack for Generic Abilities that make an extra attack on a miss and at the end.
    /// </summary>
    public class GenericAbilityWithExtraAttackOnMissAndEndComponent : GameDataComponent
    {
        ////////////////////////////////////////
        // empty field and the default method //
        ////////////////////////////////////////

        private static GenericAbilityWithExtraAttackOnMissAndEndComponent s_empty = null;

        /// <summary>
        /// [NOTINEDITOR][READONLY]
        /// Returns an empty version of this component. (Note that the get method creates the empty instance
        /// if it doesn't exist)
        /// </summary>
        public static GenericAbilityWithExtraAttackOnMissAndEndComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new GenericAbilityWithExtraAttackOnMissAndEndComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// [READONLY] The extra attack.
        /// </summary>
        public AttackBaseGameData ExtraAttack { get; private set; }

        /// <summary>
        /// ID for parsing, to look up my extra attack
        /// </summary>
        public Guid ExtraAttackID { get; private set; }

        /// <summary>
        /// Once all my data is parsed, call this component's update references method
        /// </summary>
        /// <param name="gameDataManager">the provider to look up what I need</param>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            ExtraAttack = gameDataManager.GetGameDataObject(ExtraAttackID) as AttackBaseGameData;
            if (ExtraAttack == null)
            {
                ExtraAttack = AttackBaseGameData.Empty;
            }
        }

        /// <summary>
        /// Called from Empty method to initialize our empty instance without recursion
        /// </summary>
        protected override void InitEmptyComponent()
        {
            ExtraAttack = AttackBaseGameData.Empty;
        }

        /// <summary>
        /// Parse this component from the stream.
        /// </summary>
        /// <param name="jsonReader">The stream that we are constructed from.</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("ExtraAttackID"))
                    {
                        ExtraAttackID = new System.Guid(jsonReader.ReadAsString());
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
