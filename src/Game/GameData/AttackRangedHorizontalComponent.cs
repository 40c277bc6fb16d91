/*
 * Reads one setting, the projectile height measured from the target's feet, from a JSON object. It
 * also provides a shared Empty instance that is created on first use.
 */
namespace Game.GameData
{
    using System;

    using Onyx;

    using Newtonsoft.Json;

    /// <summary>
    /// Attack Ranged Horizontal Game data component.
    /// </summary>
    public class AttackRangedHorizontalComponent : GameDataComponent
    {
        private static AttackRangedHorizontalComponent s_empty;

        public AttackRangedHorizontalComponent()
        {
        }

        #region Properties

        /// <summary>
        /// Gets the Empty AttackRangedHorizontal component.
        /// </summary>
        /// <value>
        /// The empty attack ranged horizontal component.
        /// </value>
        public static AttackRangedHorizontalComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackRangedHorizontalComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the Projectile height from the targets feet.
        /// </summary>
        public float ProjectileHeight
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Reads tokens until the first EndObject. Only "ProjectileHeight" (exact case) is
        /// assigned, and any other name is passed over.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String s = jsonReader.Value as String;

                    #region Attack Ranged Horizontal

                    if (s.Equals("ProjectileHeight"))
                    {
                        // The decimal is narrowed to float, for example 1.25 becomes 1.25f. A JSON
                        // null makes .Value throw InvalidOperationException.
                        ProjectileHeight = (float)jsonReader.ReadAsDecimal().Value;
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
