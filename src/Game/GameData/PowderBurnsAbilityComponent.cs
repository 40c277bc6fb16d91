/*
 * Holds three attack references, one for each firearm kind (pistol, arquebus and blunderbuss),
 * plus an effect duration for each kind, all read from one JSON object. Parse stores only the Guid
 * IDs and the durations. UpdateReferences must run afterwards to turn each ID into an
 * AttackBaseGameData through the provider. When a lookup fails or returns another type, it falls
 * back to AttackBaseGameData.Empty. The shared Empty instance is built lazily, with all three
 * attacks set to the empty attack.
 */
using System;
using UnityEngine;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class PowderBurnsAbilityComponent : GameDataComponent
    {
        /// <summary>
        /// Backing field for Empty. It is created on first access and then returned to every later
        /// caller.
        /// </summary>
        static PowderBurnsAbilityComponent s_empty;
        public PowderBurnsAbilityComponent()
        {
        }
        public static PowderBurnsAbilityComponent Empty
        {
            get
            {
                // The instance is built only once; InitEmptyComponent points its attack references
                // at the shared empty attack instead of leaving them null.
                if (s_empty == null)
                {
                    s_empty = new PowderBurnsAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        public AttackBaseGameData AttackPistol { get; private set; }
        public Guid AttackPistolID { get; private set; }
        public AttackBaseGameData AttackArquebus { get; private set; }
        public Guid AttackArquebusID { get; private set; }
        public AttackBaseGameData AttackBlunderbuss { get; private set; }
        public Guid AttackBlunderbussID { get; private set; }
        public float PistolEffectDuration { get; private set; }
        public float ArquebusEffectDuration { get; private set; }
        public float BlunderbussEffectDuration { get; private set; }
        /// <summary>
        /// Call this after Parse, because before that every ID still holds its default. The `as`
        /// cast yields null both for an unknown ID and for an object of another type, and each
        /// attack replaces that null with AttackBaseGameData.Empty.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            AttackPistol = gameDataManager.GetGameDataObject(this.AttackPistolID) as AttackBaseGameData;
            if (AttackPistol == null) AttackPistol = AttackBaseGameData.Empty;
            AttackArquebus = gameDataManager.GetGameDataObject(this.AttackArquebusID) as AttackBaseGameData;
            if (AttackArquebus == null) AttackArquebus = AttackBaseGameData.Empty;
            AttackBlunderbuss = gameDataManager.GetGameDataObject(this.AttackBlunderbussID) as AttackBaseGameData;
            if (AttackBlunderbuss == null) AttackBlunderbuss = AttackBaseGameData.Empty;
        }
        protected override void InitEmptyComponent()
        {
            AttackPistol = AttackBaseGameData.Empty;
            AttackArquebus = AttackBaseGameData.Empty;
            AttackBlunderbuss = AttackBaseGameData.Empty;
        }
        /// <summary>
        /// Walks tokens until the EndObject that closes this component. Each recognized name makes
        /// the reader take its value at once with the matching ReadAs call. A null duration makes
        /// the cast from the nullable decimal throw.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    // Names are compared ordinally, so matching is case-sensitive. The Guid
                    // constructor throws on null or on a string that is not in a Guid format.
                    if (name.Equals("AttackPistolID", StringComparison.Ordinal))
                        this.AttackPistolID = new Guid(jsonReader.ReadAsString());
                    else if (name.Equals("AttackArquebusID", StringComparison.Ordinal))
                        this.AttackArquebusID = new Guid(jsonReader.ReadAsString());
                    else if (name.Equals("AttackBlunderbussID", StringComparison.Ordinal))
                        this.AttackBlunderbussID = new Guid(jsonReader.ReadAsString());
                    else if (name.Equals("PistolEffectDuration", StringComparison.Ordinal))
                        this.PistolEffectDuration = (float)jsonReader.ReadAsDecimal();
                    else if (name.Equals("ArquebusEffectDuration", StringComparison.Ordinal))
                        this.ArquebusEffectDuration = (float)jsonReader.ReadAsDecimal();
                    else if (name.Equals("BlunderbussEffectDuration", StringComparison.Ordinal))
                        this.BlunderbussEffectDuration = (float)jsonReader.ReadAsDecimal();
                }
                else if (jsonReader.TokenType == JsonToken.EndObject) break;
            }
        }
    }
}
