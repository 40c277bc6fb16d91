namespace Game.GameData
{
    using System;
    using Newtonsoft.Json;
    using UnityEngine;

    /// <summary>
    /// This component will define the default data for Aura Attacks (create an aura around the caster).
    /// </summary>
    public class AttackAuraComponent : Onyx.GameDataComponent
    {
        private static AttackAuraComponent s_empty;
        public static AttackAuraComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackAuraComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary> 
        /// The duration of the Aura in game-seconds.
        /// </summary>
        public float Duration { get; private set; }
        
        /// <summary>
        /// This is the visual effect that will go with the aura, e.g. particle.
        /// </summary>
        public string VisualEffect { get; private set; }

        /// <summary>
        /// How to attach the effect to the thing it's being applied on.
        /// </summary>
        public EffectAttachMode EffectAttachMode { get; private set; }

        /// <summary>
        /// If the visual effect is meant to stick to someone, this will define where it attaches to on the character.
        /// </summary>
        public EffectAttachType EffectAttachPoint { get; private set; }

        /// <summary>
        /// Use the AOE radius to determine its size.
        /// </summary>
        public bool Scale { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    var sName = jsonReader.Value as string;
                    if (sName.Equals("Duration"))
                        this.Duration = (float) jsonReader.ReadAsDecimal();
                    else if (sName.Equals("VisualEffect"))
                        this.VisualEffect = jsonReader.ReadAsString();
                    else if (sName.Equals("EffectAttachMode"))
                        this.EffectAttachMode =
                            (EffectAttachMode) Enum.Parse(typeof (EffectAttachMode), jsonReader.ReadAsString());
                    else if (sName.Equals("EffectAttachPoint"))
                        this.EffectAttachPoint =
                            (EffectAttachType) Enum.Parse(typeof (EffectAttachType), jsonReader.ReadAsString());
                    else if (sName.Equals("Scale"))
                        this.Scale = Boolean.Parse(jsonReader.ReadAsString());
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                    break;
            }
        }
    }
}
