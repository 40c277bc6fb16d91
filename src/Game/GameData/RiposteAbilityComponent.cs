using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	/// <summary>
	/// Ability component for the riposte ability.  Causes the user to get an immediate counterattack
	/// when they miss or graze or block against a melee attack.
	/// </summary>
    public class RiposteAbilityComponent : GameDataComponent
    {
        private static RiposteAbilityComponent s_empty;
        public RiposteAbilityComponent() { }

        public static RiposteAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new RiposteAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #region Properties (2) 

        public float RiposteOnMissChance { get; private set; }

        /// <summary>
        /// Chance to riposte when graze occurs
        /// </summary>
        public float RiposteOnGrazeChance { get; private set; }

        #endregion Properties 

        #region Methods (1) 

        // Public Methods (1) 

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("RiposteOnMissChance"))
                    {
                        RiposteOnMissChance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (name.Equals("RiposteOnGrazeChance"))
                    {
                        RiposteOnGrazeChance = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        #endregion Methods 
    }
}
