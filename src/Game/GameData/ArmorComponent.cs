/*
 * Holds the armor stats of a game data object, which Parse fills from a JSON object, and turns
 * them into armor ratings for a given wearer. Parse reads flat properties plus a nested
 * level-scaling structure. GetArmorRating asks GetBaseArmorRating for a per-damage-type override
 * or falls back to ArmorRating, and GetDefaultArmorRating starts from ArmorRating alone. Both then
 * scale by the wearer's level when the wearer has CharacterStats and LevelScaling is set. IsImmune
 * and HasOverrideArmorRating answer per-damage-type questions from the same parsed flags and
 * overrides.
 */
namespace Game.GameData
{
    using System;
    using Newtonsoft.Json;
    using Onyx;
    using UnityEngine;

    public class ArmorComponent : GameDataComponent
    {
        /// <summary>
        /// Backing field for Empty; stays null until the getter first runs.
        /// </summary>
        private static ArmorComponent s_empty;
        public static ArmorComponent Empty
        {
            get
            {
                // The shared instance is created and initialised on first access, and every later
                // call returns that same object, so callers must not treat it as their own copy.
                if (s_empty == null)
                {
                    s_empty = new ArmorComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public float ArmorRating { get; private set; }
        public float SpeedFactor { get; private set; }
        public ArmorCategory ArmorCategory { get; private set; }
        public ArmorMaterial ArmorMaterial { get; private set; }
        /// <summary>
        /// Unlike the other stats this one has a public setter; when it is null, both rating
        /// methods skip level scaling and return the unscaled value.
        /// </summary>
        public ArmorLevelScaling LevelScaling { get; set; }

        #region Advanced Properties
        /// <summary>
        /// Per-damage-type replacements for ArmorRating; a value of zero or more replaces it in
        /// GetBaseArmorRating and HasOverrideArmorRating, and a negative value means no override.
        /// </summary>
        public float OverridePierceRating { get; private set; }
        public float OverrideSlashRating { get; private set; }
        public float OverrideCrushRating { get; private set; }
        public float OverrideBurnRating { get; private set; }
        public float OverrideFreezeRating { get; private set; }
        public float OverrideShockRating { get; private set; }
        public float OverrideCorrodeRating { get; private set; }

        /// <summary>
        /// Per-damage-type immunity flags read by IsImmune.
        /// </summary>
        public bool ImmunityPierce { get; private set; }
        public bool ImmunitySlash { get; private set; }
        public bool ImmunityCrush { get; private set; }
        public bool ImmunityBurn { get; private set; }
        public bool ImmunityFreeze { get; private set; }
        public bool ImmunityShock { get; private set; }
        public bool ImmunityCorrode { get; private set; }
        #endregion

        /// <summary>
        /// Consumes tokens until the EndObject that closes this component, assigning each
        /// recognised property; each match is a case-sensitive comparison. Enum.Parse throws on a
        /// name not in the enum, and Boolean.Parse accepts only "true" or "false" in any letter
        /// case, otherwise throwing FormatException.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    var sName = jsonReader.Value as string;
                    if (sName.Equals("ArmorRating"))
                        this.ArmorRating = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("SpeedFactor"))
                        this.SpeedFactor = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("ArmorCategory"))
                        this.ArmorCategory = (ArmorCategory)Enum.Parse(typeof(ArmorCategory), jsonReader.ReadAsString());
                    else if (sName.Equals("ArmorMaterial"))
                        this.ArmorMaterial = (ArmorMaterial)Enum.Parse(typeof(ArmorMaterial), jsonReader.ReadAsString());
                    else if (sName.Equals("LevelScaling"))
                    {
                        // A new scaling object replaces any earlier one, and
                        // GameDataStructure.Parse fills it from the nested value so the reader
                        // moves past that value before the loop goes on.
                        this.LevelScaling = new ArmorLevelScaling();
                        GameDataStructure.Parse(jsonReader, this.LevelScaling);
                    }
                    else if (sName.Equals("OverridePierceRating"))
                        this.OverridePierceRating = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("OverrideSlashRating"))
                        this.OverrideSlashRating = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("OverrideCrushRating"))
                        this.OverrideCrushRating = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("OverrideBurnRating"))
                        this.OverrideBurnRating = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("OverrideFreezeRating"))
                        this.OverrideFreezeRating = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("OverrideShockRating"))
                        this.OverrideShockRating = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("OverrideCorrodeRating"))
                        this.OverrideCorrodeRating = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("ImmunityPierce"))
                        ImmunityPierce = Boolean.Parse(jsonReader.ReadAsString());
                    else if (sName.Equals("ImmunitySlash"))
                        ImmunitySlash = Boolean.Parse(jsonReader.ReadAsString());
                    else if (sName.Equals("ImmunityCrush"))
                        ImmunityCrush = Boolean.Parse(jsonReader.ReadAsString());
                    else if (sName.Equals("ImmunityBurn"))
                        ImmunityBurn = Boolean.Parse(jsonReader.ReadAsString());
                    else if (sName.Equals("ImmunityFreeze"))
                        ImmunityFreeze = Boolean.Parse(jsonReader.ReadAsString());
                    else if (sName.Equals("ImmunityShock"))
                        ImmunityShock = Boolean.Parse(jsonReader.ReadAsString());
                    else if (sName.Equals("ImmunityCorrode"))
                        ImmunityCorrode = Boolean.Parse(jsonReader.ReadAsString());
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                    break;
            }
        }

        /// <summary>
        /// Get the Armor rating of this component.
        /// Note that some NPCs do not have equipment slots, and have natural armor,
        /// rather, which is also represented by Armor components.
        /// </summary>
        /// <param name="breakdown">For tooltip display - breaks this stat down into various contributing components.</param>
        /// <returns>The AC contribution of this piece of armor.</returns>
        public float GetDefaultArmorRating(GameObject wearer, StatBreakdown breakdown = null)
        {
            // The return value of SetBaseValue, not ArmorRating directly, seeds the result, so the
            // breakdown and the returned number start from the same base.
            float result = StatBreakdown.SetBaseValue(breakdown, this.ArmorRating);

            CharacterStats pStats = ComponentUtils.GetComponent<CharacterStats>(wearer);
            // Scaling needs both a stats component on the wearer, for its Level, and a
            // LevelScaling; if either is missing the base value is returned unchanged.
            if (pStats != null && LevelScaling != null)
                result = LevelScaling.AdjustArmorRating(result, pStats.Level, breakdown);
            return result;
        }

        /// <summary>
        /// Get the Armor rating given a damage type for this component.
        /// </summary>
        /// <param name="dmgType">The damage type you would like to get the AR against.</param>
        /// <param name="breakdown">For tooltip display - breaks this stat down into various contributing components.</param>
        public float GetArmorRating(DamageType dmgType, GameObject wearer, StatBreakdown breakdown = null)
        {
            // Same flow as GetDefaultArmorRating, except the base may come from a per-type
            // override instead of ArmorRating.
            float baseAR = GetBaseArmorRating(dmgType, breakdown);

            CharacterStats pStats = ComponentUtils.GetComponent<CharacterStats>(wearer);
            if (pStats != null && LevelScaling != null)
                baseAR = LevelScaling.AdjustArmorRating(baseAR, pStats.Level, breakdown);
            return baseAR;
        }

        /// <summary>
        /// Check whether or not the provided damage type is immune on this piece of armor.
        /// </summary>
        /// <param name="type">The damage type to check against.</param>
        public bool IsImmune(DamageType type)
        {
            switch (type)
            {
                case DamageType.Slash:
                    return this.ImmunitySlash;
                case DamageType.Crush:
                    return this.ImmunityCrush;
                case DamageType.Pierce:
                    return this.ImmunityPierce;
                case DamageType.Burn:
                    return this.ImmunityBurn;
                case DamageType.Freeze:
                    return this.ImmunityFreeze;
                case DamageType.Shock:
                    return this.ImmunityShock;
                case DamageType.Corrode:
                    return this.ImmunityCorrode;
                // All counts as immune only when each type from Slash up to, but not including,
                // All is immune, checked through recursive calls. Any enum value in that range
                // without its own case falls to the final return false, which then makes All false
                // too.
                case DamageType.All:
                    for (DamageType d = DamageType.Slash; d < DamageType.All; d++)
                        if (IsImmune(d) == false)
                            return false;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Check whether or not this piece of armor overrides its armor rating for the given type.
        /// </summary>
        /// <param name="dmgType">The damage type to check against for overrides.</param>
        public bool HasOverrideArmorRating(DamageType dmgType)
        {
            // An override exists when its value is zero or more, so an override of 0 still counts;
            // damage types without a case here, including Raw and All, report no override.
            switch (dmgType)
            {
                case DamageType.Slash:
                    return this.OverrideSlashRating >= 0.0f;
                case DamageType.Crush:
                    return this.OverrideCrushRating >= 0.0f;
                case DamageType.Pierce:
                    return this.OverridePierceRating >= 0.0f;
                case DamageType.Burn:
                    return this.OverrideBurnRating >= 0.0f;
                case DamageType.Freeze:
                    return this.OverrideFreezeRating >= 0.0f;
                case DamageType.Shock:
                    return this.OverrideShockRating >= 0.0f;
                case DamageType.Corrode:
                    return this.OverrideCorrodeRating >= 0.0f;
            }

            return false;
        }

        /// <summary>
        /// Starts at -1 so that any damage type without a case, or one whose override is negative,
        /// falls back to ArmorRating. For example, with ArmorRating 8, OverrideSlashRating 3 and
        /// OverrideBurnRating -1, Slash gives 3 and Burn gives 8.
        /// </summary>
        private float GetBaseArmorRating(DamageType dmgType, StatBreakdown breakdown = null)
        {
            float result = -1.0f;
            switch (dmgType)
            {
                case DamageType.Slash:
                    result = this.OverrideSlashRating;
                    break;
                case DamageType.Crush:
                    result = this.OverrideCrushRating;
                    break;
                case DamageType.Pierce:
                    result = this.OverridePierceRating;
                    break;
                case DamageType.Burn:
                    result = this.OverrideBurnRating;
                    break;
                case DamageType.Freeze:
                    result = this.OverrideFreezeRating;
                    break;
                case DamageType.Shock:
                    result = this.OverrideShockRating;
                    break;
                case DamageType.Corrode:
                    result = this.OverrideCorrodeRating;
                    break;
                // Raw is forced to 0, which passes the non-negative test, so raw damage always
                // meets a base rating of 0 whatever ArmorRating holds.
                case DamageType.Raw:
                    result = 0.0f;
                    break;
            }
            // Both branches go through SetBaseValue so the breakdown records whichever value was
            // chosen.
            return result >= 0.0f ? StatBreakdown.SetBaseValue(breakdown, result) : StatBreakdown.SetBaseValue(breakdown, this.ArmorRating);
        }
    }
}
