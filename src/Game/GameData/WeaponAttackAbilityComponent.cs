/*
 * Describes the changes an ability makes to a weapon attack: weapon type and range category,
 * bonuses to damage, accuracy, penetration and push distance, defense types, interrupt settings,
 * keywords, status effects, visual effects and projectile data. Parse fills the plain values and
 * the Guid references from JSON. UpdateReferences must run after it to turn those Guids into game
 * data objects through the provider, using Empty objects where a lookup fails. InitEmptyComponent
 * gives the shared Empty instance non-null resolved references and empty lists.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    // Called by attack component to apply modifications to the attack.
    public class WeaponAttackAbilityComponent : GameDataComponent
    {
        private static WeaponAttackAbilityComponent s_empty = null;

        public WeaponAttackAbilityComponent() { }
        /// <summary>
        /// Created on first access and shared by every caller; InitEmptyComponent runs on it before
        /// it is returned.
        /// </summary>
        public static WeaponAttackAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponAttackAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public AbilityWeaponType            Type                                { get; private set; }
        public AttackRangeCategory          Range                               { get; private set; }
        public AttackVariationGameData      AttackVariation                     { get; private set; }
        /// <summary>
        /// AttackVariationID and RecoveryTimeID hold what Parse read. The object properties beside
        /// them are filled only by UpdateReferences or InitEmptyComponent.
        /// </summary>
        public Guid                         AttackVariationID                   { get; private set; }
        public RecoveryTimeGameData         RecoveryTime                        { get; private set; }
        public Guid                         RecoveryTimeID                      { get; private set; }
        public float                        BonusDamageMultiplier               { get; private set; }
        public float                        BonusAccuracy                       { get; private set; }
        public float                        BonusPenetration                    { get; private set; }
        public float                        BonusPushDistance                   { get; private set; }
        public DefenseType                  DefendedBy                          { get; private set; }
        public DefenseType                  AfflictionsDefendedBy               { get; private set; }
        public HitType                      InterruptsOn                        { get; private set; }
        public HitReactType                 InterruptType                       { get; private set; }
        public bool                         ApplyEffectsToPrimaryOnly           { get; private set; }
        public List<KeywordGameData>        AttackKeywords                      { get; private set; }
        /// <summary>
        /// The ID lists are what Parse reads. AttackKeywords and AttackStatusEffects are built from
        /// them in UpdateReferences, one entry per ID and in the same order.
        /// </summary>
        public List<Guid>                   AttackKeywordsIDs                   { get; private set; }
        public List<StatusEffectGameData>   AttackStatusEffects                 { get; private set; }
        public List<Guid>                   AttackStatusEffectsIDs              { get; private set; }
        /// <summary>
        /// Parsed straight into objects; neither UpdateReferences nor InitEmptyComponent sets it.
        /// </summary>
        public AttackBaseVisualEffect[]     AttackVisualEffects                 { get; set; }
        public bool                         IsMultiHit                          { get; private set; }
        public string                       ProjectilePrefab                    { get; private set; }
        public int                          ProjectileCount                     { get; private set; }

        #region Initialization
        /// <summary>
        /// Resolves each stored Guid through the provider. Because of the as casts, a lookup that
        /// returns nothing or an object of another type yields null, and null is replaced by that
        /// type's Empty object, so after this call AttackVariation and RecoveryTime are never null.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            AttackVariation = gameDataManager.GetGameDataObject(AttackVariationID) as AttackVariationGameData;
            if (AttackVariation == null)
            {
                AttackVariation = AttackVariationGameData.Empty;
            }

            RecoveryTime = gameDataManager.GetGameDataObject(RecoveryTimeID) as RecoveryTimeGameData;
            if (RecoveryTime == null)
            {
                RecoveryTime = RecoveryTimeGameData.Empty;
            }

            // The list is replaced rather than cleared, so calling UpdateReferences again does not
            // duplicate entries; a null ID list leaves it empty.
            AttackKeywords = new List<KeywordGameData>();
            if (AttackKeywordsIDs != null)
            {
                for (int idx = 0; idx < AttackKeywordsIDs.Count; ++idx)
                {
                    // A Guid.Empty or unresolved ID still adds KeywordGameData.Empty, which keeps
                    // positions aligned with AttackKeywordsIDs. For IDs [k1, Guid.Empty, unknown]
                    // the result is [keyword k1, Empty, Empty], three entries.
                    if (AttackKeywordsIDs[idx] != Guid.Empty)
                    {
                        KeywordGameData gameData = gameDataManager.GetGameDataObject(AttackKeywordsIDs[idx]) as KeywordGameData;
                        if (gameData != null)
                        {
                            AttackKeywords.Add(gameData);
                        }
                        else
                        {
                            AttackKeywords.Add(KeywordGameData.Empty);
                        }
                    }
                    else
                    {
                        AttackKeywords.Add(KeywordGameData.Empty);
                    }
                }
            }

            // Resolved the same way as the keywords: one entry per status effect ID, with
            // StatusEffectGameData.Empty used for empty or unresolved IDs.
            AttackStatusEffects = new List<StatusEffectGameData>();
            if (AttackStatusEffectsIDs != null)
            {
                for (int idx = 0; idx < AttackStatusEffectsIDs.Count; ++idx)
                {
                    if (AttackStatusEffectsIDs[idx] != Guid.Empty)
                    {
                        StatusEffectGameData gameData = gameDataManager.GetGameDataObject(AttackStatusEffectsIDs[idx]) as StatusEffectGameData;
                        if (gameData != null)
                        {
                            AttackStatusEffects.Add(gameData);
                        }
                        else
                        {
                            AttackStatusEffects.Add(StatusEffectGameData.Empty);
                        }
                    }
                    else
                    {
                        AttackStatusEffects.Add(StatusEffectGameData.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Gives the shared Empty instance, which has no IDs to resolve, non-null references and
        /// lists. The ID lists themselves are left as they were.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            AttackVariation = AttackVariationGameData.Empty;
            RecoveryTime = RecoveryTimeGameData.Empty;
            AttackKeywords = new List<KeywordGameData>();
            AttackStatusEffects = new List<StatusEffectGameData>();
        }
        #endregion

        #region Parsing
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String currentPropertyName = jsonReader.Value as string;

                    // Enum.Parse matches names case-sensitively and throws on a name the enum
                    // lacks; it also accepts numeric strings. The Guid constructor throws
                    // FormatException on malformed text.
                    if (currentPropertyName.Equals("Type"))
                        Type = (AbilityWeaponType)Enum.Parse(typeof(AbilityWeaponType), jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("Range"))
                        Range = (AttackRangeCategory)Enum.Parse(typeof(AttackRangeCategory), jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("AttackVariationID"))
                        AttackVariationID = new Guid(jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("RecoveryTimeID"))
                        RecoveryTimeID = new Guid(jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("BonusDamageMultiplier"))
                        BonusDamageMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    else if (currentPropertyName.Equals("BonusAccuracy"))
                        BonusAccuracy = (float)jsonReader.ReadAsDecimal().Value;
                    else if (currentPropertyName.Equals("BonusPenetration"))
                        BonusPenetration = (float)jsonReader.ReadAsDecimal().Value;
                    else if (currentPropertyName.Equals("BonusPushDistance"))
                        BonusPushDistance = (float)jsonReader.ReadAsDecimal().Value;
                    else if (currentPropertyName.Equals("DefendedBy"))
                        DefendedBy = (DefenseType)Enum.Parse(typeof(DefenseType), jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("AfflictionsDefendedBy"))
                        AfflictionsDefendedBy = (DefenseType)Enum.Parse(typeof(DefenseType), jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("InterruptsOn"))
                        InterruptsOn = (HitType)Enum.Parse(typeof(HitType), jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("InterruptType"))
                        InterruptType = (HitReactType)Enum.Parse(typeof(HitReactType), jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("ApplyEffectsToPrimaryOnly"))
                        ApplyEffectsToPrimaryOnly = bool.Parse(jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("AttackKeywordsIDs"))
                        AttackKeywordsIDs = ParseGuidArray(jsonReader);
                    else if (currentPropertyName.Equals("AttackStatusEffectsIDs"))
                        AttackStatusEffectsIDs = ParseGuidArray(jsonReader);
                    else if (currentPropertyName.Equals("AttackVisualEffects"))
                        AttackVisualEffects = ParseArray<AttackBaseVisualEffect>(jsonReader);
                    else if (currentPropertyName.Equals("IsMultiHit"))
                        IsMultiHit = bool.Parse(jsonReader.ReadAsString());
                    else if (currentPropertyName.Equals("ProjectilePrefab"))
                        ProjectilePrefab = jsonReader.ReadAsString();
                    else if (currentPropertyName.Equals("ProjectileCount"))
                        ProjectileCount = jsonReader.ReadAsInt32().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Ends at the first EndObject this loop reads, so the array helpers must
                    // consume their whole values before the properties after them can be reached.
                    break;
                }
            }
        }
        #endregion
    }
}
