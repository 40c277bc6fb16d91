/*
 * Gathers one shared set of game-data references, such as abilities, afflictions, keywords,
 * classes and items, and exposes them through a lazily found global instance and through
 * serializable reference fields. GlobalReferencesGameData holds a single
 * GlobalDataReferencesComponent, which AssignComponentLinks links in, and every typed property
 * reads straight through to it, so that link has to exist before any of those properties is read.
 * GlobalReferencesGameDataReference turns a stored ID into the data object through ResourceManager
 * on first use and caches the result. When that lookup fails it falls back to the shared Empty
 * object, then mirrors the same read-through properties. GetDefaultEffect walks the component's
 * keyword-effect table to choose an effect string for an attack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class GlobalReferencesGameData : GameDataObject
    {
        /// <summary>
        /// Type identifier string; the reference class below parses it into the Guid it reports
        /// from GetDataTypes.
        /// </summary>
        public const string DataTypeID = "3d6632b4-8253-4d31-8a1f-7b4bd59545cb";
        public const string BundleName = "global";

        public GlobalReferencesGameData()
        {
        }

        /// <summary>
        /// Lazily built placeholder object, shared by every caller of Empty and by every reference
        /// whose ID lookup fails.
        /// </summary>
        static GlobalReferencesGameData     s_empty;
        /// <summary>
        /// Built once on first access and never replaced, so all callers get the same object; it
        /// does not come from ResourceManager.
        /// </summary>
        public static GlobalReferencesGameData Empty
        {
            get
            {
                if( s_empty == null )
                {
                    s_empty = new GlobalReferencesGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Cached result of the first successful lookup; stays null until the lookup returns a
        /// non-null object.
        /// </summary>
        static GlobalReferencesGameData s_instance;
        /// <summary>
        /// The null check runs on every read, so a lookup that returns null is retried on the next
        /// access instead of being cached. Once a non-null object is stored it is kept for the rest
        /// of the run, even if resources change.
        /// </summary>
        public static GlobalReferencesGameData Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = ResourceManager.GetFirstGameDataObject<GlobalReferencesGameData>();
                return s_instance;
            }
        }

        /// <summary>
        /// Set only by AssignComponentLinks; every property below dereferences it, so reading them
        /// before the link is made throws a NullReferenceException.
        /// </summary>
        public GlobalDataReferencesComponent GlobalDataReferencesComponent { get; private set; }

        /// <summary>
        /// Each pair below forwards to the component: the object property returns the resolved data
        /// and the matching ID property returns its Guid. Nothing is cached here, so each read
        /// reflects the component's current values.
        /// </summary>
        public GenericAbilityGameData   SecondWindAbility               { get { return GlobalDataReferencesComponent.SecondWindAbility; } }
        public Guid                     SecondWindAbilityID             { get { return GlobalDataReferencesComponent.SecondWindAbilityID; } }
        public ChantGameData            EmptyChantAbility               { get { return GlobalDataReferencesComponent.EmptyChantAbility; } }
        public Guid                     EmptyChantAbilityID             { get { return GlobalDataReferencesComponent.EmptyChantAbilityID; } }
        public GenericAbilityGameData   UnarmedProficiencyAbility       { get { return GlobalDataReferencesComponent.UnarmedProficiencyAbility; } }
        public Guid                     UnarmedProficiencyAbilityID     { get { return GlobalDataReferencesComponent.UnarmedProficiencyAbilityID; } }
        public GenericAbilityGameData   MonasticUnarmedAbility          { get { return GlobalDataReferencesComponent.MonasticUnarmedAbility; } }       
        public Guid                     MonasticUnarmedAbilityID        { get { return GlobalDataReferencesComponent.MonasticUnarmedAbilityID; } }
        public AttackBaseGameData       NormalUnarmedAttack             { get { return GlobalDataReferencesComponent.NormalUnarmedAttack; } }
        public Guid                     NormalUnarmedAttackID           { get { return GlobalDataReferencesComponent.NormalUnarmedAttackID; } }
        public AttackBaseGameData       MonkUnarmedAttack               { get { return GlobalDataReferencesComponent.MonkUnarmedAttack; } }
        public Guid                     MonkUnarmedAttackID             { get { return GlobalDataReferencesComponent.MonkUnarmedAttackID; } }
        public AfflictionGameData       FlankedAffliction               { get { return GlobalDataReferencesComponent.FlankedAffliction; } }
        public Guid                     FlankedAfflictionID             { get { return GlobalDataReferencesComponent.FlankedAfflictionID; } }
        public AfflictionGameData       BondedGriefAffliction           { get { return GlobalDataReferencesComponent.BondedGriefAffliction; } }
        public Guid                     BondedGriefAfflictionID         { get { return GlobalDataReferencesComponent.BondedGriefAfflictionID; } }
        public AfflictionGameData       ProneAffliction                 { get { return GlobalDataReferencesComponent.ProneAffliction; } }
        public Guid                     ProneAfflictionID               { get { return GlobalDataReferencesComponent.ProneAfflictionID; } }
        public AfflictionGameData       FatigueAffliction               { get { return GlobalDataReferencesComponent.FatigueAffliction; } }
        public Guid                     FatigueAfflictionID             { get { return GlobalDataReferencesComponent.FatigueAfflictionID; } }
        public AfflictionGameData       MaimedAffliction                { get { return GlobalDataReferencesComponent.MaimedAffliction; } }
        public Guid                     MaimedAfflictionID              { get { return GlobalDataReferencesComponent.MaimedAfflictionID; } }
        public AfflictionGameData       SlogZoneAffliction              { get { return GlobalDataReferencesComponent.SlogZoneAffliction; } }
        public Guid                     SlogZoneAfflictionID            { get { return GlobalDataReferencesComponent.SlogZoneAfflictionID; } }
        public InjuryList[]             DamageTypeInjuries              { get { return GlobalDataReferencesComponent.DamageTypeInjuries; } }
        public List<KeywordGameData>    InjuryKeywords                  { get { return GlobalDataReferencesComponent.InjuryKeywords; } }
        public KeywordGameData          SpiritshiftKeyword              { get { return GlobalDataReferencesComponent.SpiritshiftKeyword; } }
        public Guid                     SpiritshiftKeywordID            { get { return GlobalDataReferencesComponent.SpiritshiftKeywordID; } }
        public KeywordGameData          InvisibleKeyword                { get { return GlobalDataReferencesComponent.InvisibleKeyword; } }
        public Guid                     InvisibleKeywordID              { get { return GlobalDataReferencesComponent.InvisibleKeywordID; } }
        public KeywordGameData          ImmunityKeyword                 { get { return GlobalDataReferencesComponent.ImmunityKeyword; } }
        public Guid                     ImmunityKeywordID               { get { return GlobalDataReferencesComponent.ImmunityKeywordID; } }
        public KeywordGameData          ResistanceKeyword               { get { return GlobalDataReferencesComponent.ResistanceKeyword; } }
        public Guid                     ResistanceKeywordID             { get { return GlobalDataReferencesComponent.ResistanceKeywordID; } }
        public KeywordGameData          WeaknessKeyword                 { get { return GlobalDataReferencesComponent.WeaknessKeyword; } }
        public Guid                     WeaknessKeywordID               { get { return GlobalDataReferencesComponent.WeaknessKeywordID; } }
        public KeywordGameData          SpellKeyword                    { get { return GlobalDataReferencesComponent.SpellKeyword; } }
        public Guid                     SpellKeywordID                  { get { return GlobalDataReferencesComponent.SpellKeywordID; } }
        public KeywordGameData          BossKeyword                     { get { return GlobalDataReferencesComponent.BossKeyword; } }
        public Guid                     BossKeywordID                   { get { return GlobalDataReferencesComponent.BossKeywordID; } }
        public GibGameData              KithGibs                        { get { return GlobalDataReferencesComponent.KithGibs; } }
        public Guid                     KithGibsID                      { get { return GlobalDataReferencesComponent.KithGibsID; } }
        public BloodGameData            KithBlood                       { get { return GlobalDataReferencesComponent.KithBlood; } }
        public Guid                     KithBloodID                     { get { return GlobalDataReferencesComponent.KithBloodID; } }
        public string                   DefaultBlood                    { get { return GlobalDataReferencesComponent.DefaultBlood; } }
        public KeywordEffect[]          DefaultKeywordEffects           { get { return GlobalDataReferencesComponent.DefaultKeywordEffects; } }
        public CharacterSubClassGameData NoneSubclass                   { get { return GlobalDataReferencesComponent.NoneSubclass; } }
        public Guid                     NoneSubclassID                  { get { return GlobalDataReferencesComponent.NoneSubclassID; } }
        public GlossaryEntryGameData    EmpowerGlossaryEntry            { get { return GlobalDataReferencesComponent.EmpowerGlossaryEntry; } }
        public Guid                     EmpowerGlossaryEntryID          { get { return GlobalDataReferencesComponent.EmpowerGlossaryEntryID; } }
        public GlossaryEntryGameData   MoneyGlossaryEntry              { get { return GlobalDataReferencesComponent.MoneyGlossaryEntry; } }
        public Guid                     MoneyGlossaryEntryID            { get { return GlobalDataReferencesComponent.MoneyGlossaryEntryID; } }
        public KeywordGameData          SevereInjuryKeyword             { get { return GlobalDataReferencesComponent.SevereInjuryKeyword; } }
        public Guid                     SevereInjuryKeywordID           { get { return GlobalDataReferencesComponent.SevereInjuryKeywordID; } }
        public ShipUpgradeGameData      PlayShipDeepWaterUpgrade        { get { return GlobalDataReferencesComponent.PlayShipDeepWaterUpgrade; } }
        public Guid                     PlayShipDeepWaterUpgradeID      { get { return GlobalDataReferencesComponent.PlayShipDeepWaterUpgradeID; } }
        public MaterialReplacementGameData DefaultGhostMaterialReplacement { get { return GlobalDataReferencesComponent.DefaultGhostMaterialReplacement; } }
        public Guid                     DefaultGhostMaterialReplacementID { get { return GlobalDataReferencesComponent.DefaultGhostMaterialReplacementID; } }
        public ItemGameData             LockpickReference               { get { return GlobalDataReferencesComponent.LockpickReference; } }
        public Guid                     LockpickReferenceID             { get { return GlobalDataReferencesComponent.LockpickReferenceID; } }
        public StatusEffectGameData     SummonDurationEffect            { get { return GlobalDataReferencesComponent.SummonDurationEffect; } }
        public Guid                     SummonDurationEffectID          { get { return GlobalDataReferencesComponent.SummonDurationEffectID; } }
        public GlobalDataReferencesProfiencyPairStructure[] ProfiencyEquippableDisplays { get { return GlobalDataReferencesComponent.ProfiencyEquippableDisplays; } }
        public CharacterClassGameData   PriestClass                     { get { return GlobalDataReferencesComponent.PriestClass; } }
        public Guid                     PriestClassID                   { get { return GlobalDataReferencesComponent.PriestClassID; } }
        public CharacterClassGameData   PaladinClass                    { get { return GlobalDataReferencesComponent.PaladinClass; } }
        public Guid                     PaladinClassID                  { get { return GlobalDataReferencesComponent.PaladinClassID; } }
        public CharacterClassGameData   RangerClass                     { get { return GlobalDataReferencesComponent.RangerClass; } }
        public Guid                     RangerClassID                   { get { return GlobalDataReferencesComponent.RangerClassID; } }
        public ItemGameData             SpoiledFoodItem                 { get { return GlobalDataReferencesComponent.SpoiledFoodItem; } }
        public Guid                     SpoiledFoodItemID               { get { return GlobalDataReferencesComponent.SpoiledFoodItemID; } }


        /// <summary>
        /// The base call runs first so the component collection that GetComponent searches is
        /// already set up.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // The as-cast yields null both when no component of this type is attached and when the
            // found object has another type.
            GlobalDataReferencesComponent = GetComponent(typeof(GlobalDataReferencesComponent)) as GlobalDataReferencesComponent;

            // Falling back to GlobalDataReferencesComponent.Empty keeps the forwarding properties
            // from dereferencing null when the object has no such component.
            if (GlobalDataReferencesComponent == null)
                GlobalDataReferencesComponent = GlobalDataReferencesComponent.Empty;
        }

        /// <summary>
        /// Picks an effect string for an attack from Instance.DefaultKeywordEffects, so it depends
        /// on the global instance having been found. An entry whose keyword the attack has wins
        /// outright and stops the scan. Entries with an empty keyword act as fallbacks, and a later
        /// fallback overwrites an earlier one. Example with entries [A:"x", empty:"y", B:"z"]: an
        /// attack with keyword B sets "y" at index 1 and then "z" at index 2 and stops, returning
        /// "z"; an attack with no listed keyword returns "y".
        /// </summary>
        public static string GetDefaultEffect(AttackBaseGameData attackData)
        {
            // Returned unchanged when no entry matches and no entry has an empty keyword,
            // including when the table is empty.
            string retVal = string.Empty;

            for (int i = 0; i < Instance.DefaultKeywordEffects.Length; i++)
            {
                var keywordEffect = Instance.DefaultKeywordEffects[i];

                // A null attack skips this check, so only empty-keyword fallbacks can then supply
                // the result.
                if (attackData != null && attackData.HasKeyword(keywordEffect.Keyword) == true)
                {
                    retVal = keywordEffect.Effect;
                    // Breaking here makes the first matching keyword entry win over any later
                    // entry, fallbacks included.
                    break;
                }

                // Not guarded by the match above, so a fallback seen before a match is later
                // replaced by that match's effect.
                if (IsNullOrEmpty(keywordEffect.Keyword) == true)
                {
                    retVal = keywordEffect.Effect;
                }
            }

            return retVal;
        }
    }

    /// <summary>
    /// Serializable handle to the global references object, stored as an ID and resolved on demand.
    /// </summary>
    [Serializable]
    public class GlobalReferencesGameDataReference : GameDataReference
    {
        /// <summary>
        /// Built once for the class; every call to GetDataTypes returns this same array instance.
        /// </summary>
        static System.Guid[] s_dataTypeIDs = new System.Guid[] { new System.Guid(GlobalReferencesGameData.DataTypeID) };
        public override System.Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        /// <summary>
        /// Going through Data makes any base-class use of the object resolve the ID first.
        /// </summary>
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// After AssignReference, m_data is either the looked-up object or Empty and never null, so
        /// the lookup runs at most once per reference instance.
        /// </summary>
        public GlobalReferencesGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Cache filled only by AssignReference; while it is null, Data and
        /// GlobalDataReferencesComponent resolve the ID.
        /// </summary>
        GlobalReferencesGameData m_data;
        /// <summary>
        /// Converting reads Data and so may trigger resolution; converting a null reference throws
        /// a NullReferenceException instead of producing null.
        /// </summary>
        public static implicit operator GlobalReferencesGameData(GlobalReferencesGameDataReference reference)
        {
            return reference.Data;
        }

        /// <summary>
        /// Runs the base logic first, then looks up the current ID in ResourceManager and keeps
        /// only a result of this exact type; any other type counts as a miss.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as GlobalReferencesGameData;

            // On a miss the shared Empty object stands in, so the forwarding properties still have
            // an object to read through.
            if ( m_data == null )
            {
                m_data = GlobalReferencesGameData.Empty;
                // During play the ID is also reset to Guid.Empty, so the reference no longer names
                // the missing object. Outside play mode the ID is kept as authored.
                if (Application.isPlaying == true)
                    ID = Guid.Empty;
            }
        }

        /// <summary>
        /// Resolves the ID the same way Data does on first access, then reads the component off the
        /// cached object.
        /// </summary>
        public GlobalDataReferencesComponent GlobalDataReferencesComponent 
        { 
            get 
            {
                if( m_data != null )
                    return m_data.GlobalDataReferencesComponent;

                AssignReference();
                return m_data.GlobalDataReferencesComponent;
            }
        }

        /// <summary>
        /// Each forwarding property below goes through GlobalDataReferencesComponent, so the first
        /// read of any of them resolves the ID. A reference whose ID was not found reads from
        /// whatever component the Empty object carries.
        /// </summary>
        public GenericAbilityGameData   SecondWindAbility               { get { return GlobalDataReferencesComponent.SecondWindAbility; } }
        public Guid                     SecondWindAbilityID             { get { return GlobalDataReferencesComponent.SecondWindAbilityID; } }
        public ChantGameData            EmptyChantAbility               { get { return GlobalDataReferencesComponent.EmptyChantAbility; } }
        public Guid                     EmptyChantAbilityID             { get { return GlobalDataReferencesComponent.EmptyChantAbilityID; } }
        public GenericAbilityGameData   UnarmedProficiencyAbility       { get { return GlobalDataReferencesComponent.UnarmedProficiencyAbility; } }
        public Guid                     UnarmedProficiencyAbilityID     { get { return GlobalDataReferencesComponent.UnarmedProficiencyAbilityID; } }
        public GenericAbilityGameData   MonasticUnarmedAbility          { get { return GlobalDataReferencesComponent.MonasticUnarmedAbility; } }       
        public Guid                     MonasticUnarmedAbilityID        { get { return GlobalDataReferencesComponent.MonasticUnarmedAbilityID; } }
        public AttackBaseGameData       NormalUnarmedAttack             { get { return GlobalDataReferencesComponent.NormalUnarmedAttack; } }
        public Guid                     NormalUnarmedAttackID           { get { return GlobalDataReferencesComponent.NormalUnarmedAttackID; } }
        public AttackBaseGameData       MonkUnarmedAttack               { get { return GlobalDataReferencesComponent.MonkUnarmedAttack; } }
        public Guid                     MonkUnarmedAttackID             { get { return GlobalDataReferencesComponent.MonkUnarmedAttackID; } }
        public AfflictionGameData       FlankedAffliction               { get { return GlobalDataReferencesComponent.FlankedAffliction; } }
        public Guid                     FlankedAfflictionID             { get { return GlobalDataReferencesComponent.FlankedAfflictionID; } }
        public AfflictionGameData       BondedGriefAffliction           { get { return GlobalDataReferencesComponent.BondedGriefAffliction; } }
        public Guid                     BondedGriefAfflictionID         { get { return GlobalDataReferencesComponent.BondedGriefAfflictionID; } }
        public AfflictionGameData       ProneAffliction                 { get { return GlobalDataReferencesComponent.ProneAffliction; } }
        public Guid                     ProneAfflictionID               { get { return GlobalDataReferencesComponent.ProneAfflictionID; } }
        public AfflictionGameData       FatigueAffliction               { get { return GlobalDataReferencesComponent.FatigueAffliction; } }
        public Guid                     FatigueAfflictionID             { get { return GlobalDataReferencesComponent.FatigueAfflictionID; } }
        public AfflictionGameData       MaimedAffliction                { get { return GlobalDataReferencesComponent.MaimedAffliction; } }
        public Guid                     MaimedAfflictionID              { get { return GlobalDataReferencesComponent.MaimedAfflictionID; } }
        public AfflictionGameData       SlogZoneAffliction              { get { return GlobalDataReferencesComponent.SlogZoneAffliction; } }
        public Guid                     SlogZoneAfflictionID            { get { return GlobalDataReferencesComponent.SlogZoneAfflictionID; } }
        public InjuryList[]             DamageTypeInjuries              { get { return GlobalDataReferencesComponent.DamageTypeInjuries; } }
        public List<KeywordGameData>    InjuryKeywords                  { get { return GlobalDataReferencesComponent.InjuryKeywords; } }
        public KeywordGameData          SpiritshiftKeyword              { get { return GlobalDataReferencesComponent.SpiritshiftKeyword; } }
        public Guid                     SpiritshiftKeywordID            { get { return GlobalDataReferencesComponent.SpiritshiftKeywordID; } }
        public KeywordGameData          InvisibleKeyword                { get { return GlobalDataReferencesComponent.InvisibleKeyword; } }
        public Guid                     InvisibleKeywordID              { get { return GlobalDataReferencesComponent.InvisibleKeywordID; } }
        public KeywordGameData          ImmunityKeyword                 { get { return GlobalDataReferencesComponent.ImmunityKeyword; } }
        public Guid                     ImmunityKeywordID               { get { return GlobalDataReferencesComponent.ImmunityKeywordID; } }
        public KeywordGameData          ResistanceKeyword               { get { return GlobalDataReferencesComponent.ResistanceKeyword; } }
        public Guid                     ResistanceKeywordID             { get { return GlobalDataReferencesComponent.ResistanceKeywordID; } }
        public KeywordGameData          WeaknessKeyword                 { get { return GlobalDataReferencesComponent.WeaknessKeyword; } }
        public Guid                     WeaknessKeywordID               { get { return GlobalDataReferencesComponent.WeaknessKeywordID; } }
        public KeywordGameData          SpellKeyword                    { get { return GlobalDataReferencesComponent.SpellKeyword; } }
        public Guid                     SpellKeywordID                  { get { return GlobalDataReferencesComponent.SpellKeywordID; } }
        public KeywordGameData          BossKeyword                     { get { return GlobalDataReferencesComponent.BossKeyword; } }
        public Guid                     BossKeywordID                   { get { return GlobalDataReferencesComponent.BossKeywordID; } }
        public GibGameData              KithGibs                        { get { return GlobalDataReferencesComponent.KithGibs; } }
        public Guid                     KithGibsID                      { get { return GlobalDataReferencesComponent.KithGibsID; } }
        public BloodGameData            KithBlood                       { get { return GlobalDataReferencesComponent.KithBlood; } }
        public Guid                     KithBloodID                     { get { return GlobalDataReferencesComponent.KithBloodID; } }
        public string                   DefaultBlood                    { get { return GlobalDataReferencesComponent.DefaultBlood; } }
        public KeywordEffect[]          DefaultKeywordEffects           { get { return GlobalDataReferencesComponent.DefaultKeywordEffects; } }
        public CharacterSubClassGameData NoneSubclass                   { get { return GlobalDataReferencesComponent.NoneSubclass; } }
        public Guid                     NoneSubclassID                  { get { return GlobalDataReferencesComponent.NoneSubclassID; } }
        public GlossaryEntryGameData    EmpowerGlossaryEntry            { get { return GlobalDataReferencesComponent.EmpowerGlossaryEntry; } }
        public Guid                     EmpowerGlossaryEntryID          { get { return GlobalDataReferencesComponent.EmpowerGlossaryEntryID; } }
        public GlossaryEntryGameData   MoneyGlossaryEntry              { get { return GlobalDataReferencesComponent.MoneyGlossaryEntry; } }
        public Guid                     MoneyGlossaryEntryID            { get { return GlobalDataReferencesComponent.MoneyGlossaryEntryID; } }
        public KeywordGameData          SevereInjuryKeyword             { get { return GlobalDataReferencesComponent.SevereInjuryKeyword; } }
        public Guid                     SevereInjuryKeywordID           { get { return GlobalDataReferencesComponent.SevereInjuryKeywordID; } }
        public ShipUpgradeGameData      PlayShipDeepWaterUpgrade        { get { return GlobalDataReferencesComponent.PlayShipDeepWaterUpgrade; } }
        public Guid                     PlayShipDeepWaterUpgradeID      { get { return GlobalDataReferencesComponent.PlayShipDeepWaterUpgradeID; } }
        public MaterialReplacementGameData DefaultGhostMaterialReplacement { get { return GlobalDataReferencesComponent.DefaultGhostMaterialReplacement; } }
        public Guid                     DefaultGhostMaterialReplacementID { get { return GlobalDataReferencesComponent.DefaultGhostMaterialReplacementID; } }
        public ItemGameData             LockpickReference               { get { return GlobalDataReferencesComponent.LockpickReference; } }
        public Guid                     LockpickReferenceID             { get { return GlobalDataReferencesComponent.LockpickReferenceID; } }
        public StatusEffectGameData     SummonDurationEffect            { get { return GlobalDataReferencesComponent.SummonDurationEffect; } }
        public Guid                     SummonDurationEffectID          { get { return GlobalDataReferencesComponent.SummonDurationEffectID; } }
        public GlobalDataReferencesProfiencyPairStructure[] ProfiencyEquippableDisplays { get { return GlobalDataReferencesComponent.ProfiencyEquippableDisplays; } }
        public CharacterClassGameData   PriestClass                     { get { return GlobalDataReferencesComponent.PriestClass; } }
        public Guid                     PriestClassID                   { get { return GlobalDataReferencesComponent.PriestClassID; } }
        public CharacterClassGameData   PaladinClass                    { get { return GlobalDataReferencesComponent.PaladinClass; } }
        public Guid                     PaladinClassID                  { get { return GlobalDataReferencesComponent.PaladinClassID; } }
        public CharacterClassGameData   RangerClass                     { get { return GlobalDataReferencesComponent.RangerClass; } }
        public Guid                     RangerClassID                   { get { return GlobalDataReferencesComponent.RangerClassID; } }
        public ItemGameData             SpoiledFoodItem                 { get { return GlobalDataReferencesComponent.SpoiledFoodItem; } }
        public Guid                     SpoiledFoodItemID               { get { return GlobalDataReferencesComponent.SpoiledFoodItemID; } }
    }
}
