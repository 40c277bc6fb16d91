/*
 * Serializable handle that resolves a stored ID to a CharacterClassGameData through
 * ResourceManager on first use and caches the result. When the lookup fails it falls back to
 * CharacterClassGameData.Empty and, during play, also clears the ID. Its members mirror the
 * pass-through members of CharacterClassGameData, but each one goes through this class's
 * CharacterClassComponent property, so the first read of any of them performs the lookup. A
 * reference also converts implicitly to the data object.
 */
namespace Game.GameData
{
    using OEIFormats;
    using Onyx;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class CharacterClassGameDataReference : GameDataReference
    {
        /// <summary>
        /// The one type ID GetDataTypes reports, taken from CharacterClassGameData.DataTypeID so
        /// the two stay in step.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CharacterClassGameData.DataTypeID) };
        private CharacterClassGameData m_data;

        public CharacterClassGameDataReference()
        {
        }

        public override Guid[] GetDataTypes() => 
            s_dataTypeIDs;

        /// <summary>
        /// The base class reaches the data through this method, which resolves on demand.
        /// </summary>
        protected override GameDataObject GetGameDataObject() => 
            this.Data;

        public CharacterClassGameData Data
        {
            get
            {
                // m_data is null only before the first resolution; afterwards it holds the loaded
                // object or Empty and is not null again.
                if (this.m_data != null)
                {
                    return this.m_data;
                }
                this.AssignReference();
                return this.m_data;
            }
        }

        /// <summary>
        /// The conversion reads Data, so passing a reference where a CharacterClassGameData is
        /// expected may trigger the lookup.
        /// </summary>
        public static implicit operator CharacterClassGameData(CharacterClassGameDataReference reference) => 
            reference.Data;

        public override void AssignReference()
        {
            base.AssignReference();
            // The as cast returns null both for an unknown ID and for an object of a different
            // type.
            this.m_data = ResourceManager.GetGameDataObject(base.ID) as CharacterClassGameData;
            if (this.m_data == null)
            {
                this.m_data = CharacterClassGameData.Empty;
                // Only play mode clears the ID; in the editor the stored ID survives a failed
                // lookup.
                if (Application.isPlaying)
                {
                    base.ID = Guid.Empty;
                }
            }
        }

        public CharacterClassComponent CharacterClassComponent
        {
            get
            {
                // Checks m_data directly rather than going through Data, with the same
                // resolve-once behavior.
                if (this.m_data != null)
                {
                    return this.m_data.CharacterClassComponent;
                }
                this.AssignReference();
                return this.m_data.CharacterClassComponent;
            }
        }

        /// <summary>
        /// The int text members are returned as stored on the component, while the Get overloads
        /// return the text, with or without a gender argument.
        /// </summary>
        public int DisplayName =>
            this.CharacterClassComponent.DisplayName;

        public string GetDisplayName() => 
            this.CharacterClassComponent.GetDisplayName();

        public string GetDisplayName(Gender gender) => 
            this.CharacterClassComponent.GetDisplayName(gender);

        public int DisplayNamePlural =>
            this.CharacterClassComponent.DisplayNamePlural;

        public string GetDisplayNamePlural() => 
            this.CharacterClassComponent.GetDisplayNamePlural();

        public string GetDisplayNamePlural(Gender gender) => 
            this.CharacterClassComponent.GetDisplayNamePlural(gender);

        public int SummaryText =>
            this.CharacterClassComponent.SummaryText;

        public string GetSummaryText() => 
            this.CharacterClassComponent.GetSummaryText();

        public string GetSummaryText(Gender gender) => 
            this.CharacterClassComponent.GetSummaryText(gender);

        public int DescriptionText =>
            this.CharacterClassComponent.DescriptionText;

        public string GetDescriptionText() => 
            this.CharacterClassComponent.GetDescriptionText();

        public string GetDescriptionText(Gender gender) => 
            this.CharacterClassComponent.GetDescriptionText(gender);

        public bool RequireSubclass =>
            this.CharacterClassComponent.RequireSubclass;

        /// <summary>
        /// Icon paths are passed back as stored; CharacterClassGameData is what turns them into
        /// sprites and tags.
        /// </summary>
        public string Icon =>
            this.CharacterClassComponent.Icon;

        public string PowerPoolIcon =>
            this.CharacterClassComponent.PowerPoolIcon;

        public string TabNugget =>
            this.CharacterClassComponent.TabNugget;

        public string AccruedResourceIcon =>
            this.CharacterClassComponent.AccruedResourceIcon;

        /// <summary>
        /// Skill bonus lookups over this list are done by CharacterClassGameData.GetSkillBonus and
        /// GetMulticlassedSkillBonus.
        /// </summary>
        public SkillValue[] SkillsList =>
            this.CharacterClassComponent.SkillsList;

        /// <summary>
        /// BaseStats and BaseStatsID both come from the component; this reference does no separate
        /// lookup for the stats object.
        /// </summary>
        public BaseStatsGameData BaseStats =>
            this.CharacterClassComponent.BaseStats;

        public Guid BaseStatsID =>
            this.CharacterClassComponent.BaseStatsID;

        public bool IsSpellcaster =>
            this.CharacterClassComponent.IsSpellcaster;

        /// <summary>
        /// SpellcastsByPowerLevel is forwarded unchanged, with no indexing or bounds checks here.
        /// </summary>
        public IntCollection[] SpellcastsByPowerLevel =>
            this.CharacterClassComponent.SpellcastsByPowerLevel;

        public int SpellIdentifierString =>
            this.CharacterClassComponent.SpellIdentifierString;

        public string GetSpellIdentifierString() => 
            this.CharacterClassComponent.GetSpellIdentifierString();

        public string GetSpellIdentifierString(Gender gender) => 
            this.CharacterClassComponent.GetSpellIdentifierString(gender);

        public int SpellIdentifierStringPlural =>
            this.CharacterClassComponent.SpellIdentifierStringPlural;

        public string GetSpellIdentifierStringPlural() => 
            this.CharacterClassComponent.GetSpellIdentifierStringPlural();

        public string GetSpellIdentifierStringPlural(Gender gender) => 
            this.CharacterClassComponent.GetSpellIdentifierStringPlural(gender);

        public bool HasAccruedResource =>
            this.CharacterClassComponent.HasAccruedResource;

        public int PowerPoolName =>
            this.CharacterClassComponent.PowerPoolName;

        public string GetPowerPoolName() => 
            this.CharacterClassComponent.GetPowerPoolName();

        public string GetPowerPoolName(Gender gender) => 
            this.CharacterClassComponent.GetPowerPoolName(gender);

        public int AccruedResourceName =>
            this.CharacterClassComponent.AccruedResourceName;

        public string GetAccruedResourceName() => 
            this.CharacterClassComponent.GetAccruedResourceName();

        public string GetAccruedResourceName(Gender gender) => 
            this.CharacterClassComponent.GetAccruedResourceName(gender);

        /// <summary>
        /// The colors, attribute tiers, AI settings and class flags below are plain forwards, with
        /// no caching in this reference.
        /// </summary>
        public OEIColor LightColor =>
            this.CharacterClassComponent.LightColor;

        public OEIColor DarkColor =>
            this.CharacterClassComponent.DarkColor;

        public List<AttributeGameData> ProTierAttributes =>
            this.CharacterClassComponent.ProTierAttributes;

        public List<AttributeGameData> GodTierAttributes =>
            this.CharacterClassComponent.GodTierAttributes;

        public AIDecisionTreeReference DefaultDecisionTree =>
            this.CharacterClassComponent.DefaultDecisionTree;

        public int AISpeedRating =>
            this.CharacterClassComponent.AISpeedRating;

        /// <summary>
        /// The rate is forwarded as a float, without rounding or range checks.
        /// </summary>
        public float ResourceConversionRate =>
            this.CharacterClassComponent.ResourceConversionRate;

        public HybridClassTitleData[] HybridClassTitles =>
            this.CharacterClassComponent.HybridClassTitles;

        public bool ImprovedUnarmedAttack =>
            this.CharacterClassComponent.ImprovedUnarmedAttack;

        public bool UsesGrimoires =>
            this.CharacterClassComponent.UsesGrimoires;

        public bool AccruedResourceAbilitiesAreSpells =>
            this.CharacterClassComponent.AccruedResourceAbilitiesAreSpells;

        /// <summary>
        /// When the ID does not resolve, this reads from the component of
        /// CharacterClassGameData.Empty.
        /// </summary>
        public bool SpellsAreShapable =>
            this.CharacterClassComponent.SpellsAreShapable;
    }
}
