/*
 * Parses the settings for one ability: a duration, a stamina trigger percent and the id of an area
 * attack. Parse must run before UpdateReferences, because UpdateReferences turns that id into an
 * AttackAOEGameData through the data provider. When nothing of that type is found, it substitutes
 * AttackAOEGameData.Empty, so AoeProneAttack is not null after resolution.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    /// <summary>
    /// Ability component for the Safeguard ability.  When stamina is depleted, will prone all
    /// attackers.
    /// </summary>
    public class SafeguardAbilityComponent : GameDataComponent
    {
        private static SafeguardAbilityComponent s_empty;
        public SafeguardAbilityComponent() { }

        public static SafeguardAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SafeguardAbilityComponent();
                    // Presets AoeProneAttack so the shared placeholder has a non-null attack
                    // without UpdateReferences ever being called.
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        #region Properties
        
        public float SafeguardDuration { get; private set; }

        public float StaminaTriggerPercent { get; private set; }

        public AttackAOEGameData AoeProneAttack { get; private set; }

        public Guid AoeProneAttackID { get; private set; }

        #endregion

        #region Methods

        // Protected Methods (1) 

        protected override void InitEmptyComponent()
        {
            AoeProneAttack = AttackAOEGameData.Empty;
        }

        // Public Methods (1) 

        public override void Parse(JsonTextReader jsonReader)
        {
            // Leaves at the first EndObject; properties with other names match no branch and are
            // passed over.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("SafeguardDuration"))
                    {
                        SafeguardDuration = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (name.Equals("StaminaTriggerPercent"))
                    {
                        this.StaminaTriggerPercent = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (name.Equals("AoeProneAttackID"))
                    {
                        // new Guid throws if the string is null or not in a Guid format, so a
                        // missing or malformed id aborts parsing.
                        AoeProneAttackID = new Guid(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        #endregion Methods 

        // Public Methods (1) 

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast yields null both when no object has that id and when the object has
            // another type; either case falls back to Empty.
            AoeProneAttack = gameDataManager.GetGameDataObject(AoeProneAttackID) as AttackAOEGameData;
            if (AoeProneAttack == null)
            {
                AoeProneAttack = AttackAOEGameData.Empty;
            }
        }
    }
}
