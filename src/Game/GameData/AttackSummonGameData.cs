/*
 * Describes a summoning attack: what is summoned, the team it joins, whether it copies the caster,
 * how long it lasts and whether it has loot. All of these are read from an AttackSummonComponent,
 * which AssignComponentLinks links or replaces with that component's Empty. Besides these
 * accessors, it builds tooltip text. GetAdjustedDuration adjusts the base Duration first by the
 * ability origin and then by the character's stats, and GetDurationString appends that adjusted
 * time under the base text. GetAdditionalEffects adds a summon list entry, built by
 * GetSummonListString, before the base effects; AddSummonEffects is virtual, and the random-summon
 * data overrides it.
 */
using Onyx;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Game.GameData
{
    public class AttackSummonGameData : AttackBaseGameData
    {
        // Constants
        public const string DataTypeID = "1f464e63-6f1a-4c61-9690-1bb097a59c73";
        public const string BundleName = "attacks";

        /// <summary>
        /// Shared Empty instance, built on first access and reused afterward.
        /// </summary>
        static AttackSummonGameData s_empty;

        public AttackSummonGameData() { }

        #region Accessors

        //-----------------------------------------------------------------------------
        // Empty           : Returns an empty game data object which is guaranteed
        ///                  valid to reduce the need to do null checks
        //-----------------------------------------------------------------------------
        public static AttackSummonGameData Empty
        {
            get
            {
                // Create a new game data if doesn't exist
                if (s_empty == null)
                {
                    s_empty = new AttackSummonGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                // Otherwise just return
                return s_empty;
            }
        }
        #endregion Accessors

        #region Components
        /// <summary>
        /// Null until AssignComponentLinks runs; every attribute below reads it, so none of them
        /// may be used before linking.
        /// </summary>
        public AttackSummonComponent AttackSummonComponent { get; private set; }
        #endregion Components

        #region Attributes

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // SummonType - Auto Property
        //-----------------------------------------------------------------------------
        public AISummonType SummonType
        {
            get { return AttackSummonComponent.SummonType; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // SummonFileList - Auto Property
        //-----------------------------------------------------------------------------
        public SummonPath[] SummonFileList
        {
            get { return AttackSummonComponent.SummonFileList; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // SummonDisplayStrings - Auto Property
        //-----------------------------------------------------------------------------
        public CharacterDatabaseString[] SummonDisplayStrings
        {
            get { return AttackSummonComponent.SummonDisplayStrings; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // OnSummonVisualEffect - Auto Property
        //-----------------------------------------------------------------------------
        public string OnSummonVisualEffect
        {
            get { return AttackSummonComponent.OnSummonVisualEffect; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // OnDesummonVisualEffect - Auto Property
        //-----------------------------------------------------------------------------
        public string OnDesummonVisualEffect
        {
            get { return AttackSummonComponent.OnDesummonVisualEffect; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // TeamType - Auto Property
        //-----------------------------------------------------------------------------
        public SummonTeam TeamType
        {
            get { return AttackSummonComponent.TeamType; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // OverrideTeam - Auto Property
        //-----------------------------------------------------------------------------
        public TeamGameData OverrideTeam
        {
            get { return AttackSummonComponent.OverrideTeam; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // OverrideTeamID - Auto Property
        //-----------------------------------------------------------------------------
        public Guid OverrideTeamID
        {
            get { return AttackSummonComponent.OverrideTeamID; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // SummonCopyOfSelf - Auto Property
        //-----------------------------------------------------------------------------
        public bool SummonCopyOfSelf
        {
            get { return AttackSummonComponent.SummonCopyOfSelf; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // CopyOwnerAbilities - Auto Property
        //-----------------------------------------------------------------------------
        public bool CopyOwnerAbilities
        {
            get { return AttackSummonComponent.CopyOwnerAbilities; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // CopyWeapons - Auto Property
        //-----------------------------------------------------------------------------
        public bool CopyWeapons
        {
            get { return AttackSummonComponent.CopyWeapons; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // Duration - Auto Property
        //-----------------------------------------------------------------------------
        public float Duration
        {
            get { return AttackSummonComponent.Duration; }
        }

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // HasLoot - Auto Property
        //-----------------------------------------------------------------------------
        public bool HasLoot
        {
            get { return AttackSummonComponent.HasLoot; }
        }
        #endregion

        #region Initialization

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AssignComponentLinks
        //-----------------------------------------------------------------------------
        public override void AssignComponentLinks()
        {
            // Assign the components
            base.AssignComponentLinks();
            // The base links run first, so the inherited attack components are in place before
            // this one is looked up.
            AttackSummonComponent = GetComponent(typeof(AttackSummonComponent)) as AttackSummonComponent;

            // Sanity
            if (AttackSummonComponent == null)
            {
                // A data object lacking this component gets the component's Empty, so the
                // attribute getters have an object to read.
                AttackSummonComponent = AttackSummonComponent.Empty;
            }
        }

        #endregion Initialization

        #region Execution

        //-----------------------------------------------------------------------------
        // [ Function ]
        // ForceIntoOwnerGroup
        //-----------------------------------------------------------------------------
        public bool ForceIntoOwnerGroup
        {
            // True for every TeamType other than PrefabTeam and OverrideTeam; those two are the
            // only values that do not force the summon into its owner's group.
            get { return (TeamType != SummonTeam.PrefabTeam && TeamType != SummonTeam.OverrideTeam); }
        }
        #endregion Execution

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetAdjustedDuration
        //-----------------------------------------------------------------------------
        public AdjustedValue GetAdjustedDuration(AttackBase instance, GameObject character, StatBreakdown breakdown = null)
        {
            // Start with base value
            AdjustedValue adjustedTotal = StatBreakdown.SetBaseValue(breakdown, Duration);

            // Adjust based on ability ex_duration
            if (instance != null && instance.AbilityOrigin != null)
            {
                // With no instance, or no ability origin, this step is skipped and the raw
                // Duration stays as the base value. Otherwise only BaseValue is replaced, using
                // the origin's owner, the instance's Empowered flag and its ShapeAdjust.
                adjustedTotal.BaseValue = instance.AbilityOrigin.AdjustDuration(
                    adjustedTotal.BaseValue, instance.AbilityOrigin.Owner, instance.Empowered, instance.ShapeAdjust, breakdown);
            }

            // Adjust based on status effect bonuses
            CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>(character);
            // Stat adjustment runs after the ability adjustment and takes the whole AdjustedValue;
            // a character without CharacterStats keeps the ability-adjusted value.
            if (stats != null)
            {
                adjustedTotal = stats.AdjustDuration(adjustedTotal, instance, breakdown);
            }

            return adjustedTotal;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetDurationString
        //-----------------------------------------------------------------------------
        public override string GetDurationString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
        {
            // Base duration text comes first; the summon duration is appended below it.
            string output = base.GetDurationString(instance, character, color);

            // A Duration of zero or less adds nothing, so the result is just the base text; the
            // check uses the unadjusted Duration, not the adjusted one.
            if (Duration > 0)
            {
                // The breakdown is set to seconds and handed to GetAdjustedDuration, so both the
                // ability and stat steps receive it; its Total then becomes the adjusted result.
                StatBreakdown seconds = new StatBreakdown(StringTableType.Gui, 1634); // Duration: {0}
                seconds.SetFormatSeconds();
                seconds.Total = GetAdjustedDuration(instance, character, seconds);

                // The adjusted value is formatted with the combat-time formatter and placed into
                // the duration template in the caller's color.
                string summons = StatBlockUtils.FormatWC(
                    GuiStringTable.GetText(1634), // Duration: {0}
                    color, TextUtils.FormatBase(seconds, GuiStringTable.CombatTime));

                // Joining with a newline puts the summon duration on its own line under the base
                // text.
                output = TextUtils.Join("\n", output, summons);
            }

            return output;
        }

        /// <summary>
        /// Builds the tooltip list of summon names. With SummonCopyOfSelf it returns only a GUI
        /// string formatted with the character's name. Otherwise equal names are counted, and each
        /// distinct name is written in &lt;xg&gt; tags, prefixed with its count when that is above
        /// one, with the localized comma between entries. For example, display strings "Wolf",
        /// "Wolf", "Bear" give 2 &lt;xg&gt;Wolf&lt;/xg&gt; and &lt;xg&gt;Bear&lt;/xg&gt;, joined by
        /// that comma.
        /// </summary>
        public string GetSummonListString(GameObject character)
        {
            if (SummonCopyOfSelf)
            {
                return GuiStringTable.Format(1373, CharacterStatsUtility.Name(character));
            }

            StringBuilder outputString = new StringBuilder();
            // Maps each distinct non-empty name to the number of display strings that produced it.
            Dictionary<string, int> summonMap = new Dictionary<string, int>();
            for(int i = 0; i < SummonDisplayStrings.Length; i++)
            {
                string summonName = SummonDisplayStrings[i].GetString();

                // Names that resolve to null or empty are skipped entirely: they are neither
                // counted nor listed.
                if (!String.IsNullOrEmpty(summonName))
                {
                    // A repeated name raises its count by one, while the first occurrence starts
                    // at one.
                    if (summonMap.ContainsKey(summonName))
                    {
                        int oldValue;
                        summonMap.TryGetValue(summonName, out oldValue);
                        summonMap[summonName] = oldValue + 1;
                    }
                    else
                    {
                        summonMap[summonName] = 1;
                    }
                }
            }

            foreach (var pair in summonMap)
            {
                // A single occurrence shows the bare name; only repeats get a number and a space
                // in front.
                if (pair.Value > 1)
                {
                    outputString.Append(pair.Value);
                    outputString.Append(' ');
                }

                outputString.Append("<xg>");
                outputString.Append(pair.Key);
                outputString.Append("</xg>");
                // Every entry gets a trailing separator, and the last one is trimmed afterward.
                outputString.Append(GuiStringTable.Comma());
            }

            // Trims the separator left after the final name; with a two-character comma, "a, b, "
            // loses its last two characters and becomes "a, b". With no names the builder stays
            // empty, and the result is an empty string.
            if (outputString.Length >= GuiStringTable.Comma().Length)
            {
                outputString = outputString.Remove(outputString.Length - GuiStringTable.Comma().Length);
            }

            return outputString.ToString();
        } 

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AddSummonEffects
        //-----------------------------------------------------------------------------
        public virtual void AddSummonEffects(AttackBase instance, StringEffects stringEffects, GameObject character)
        {
            // Adds one string effect that pairs the summons label with the list from
            // GetSummonListString; the random-summon subclass overrides this to put a count into
            // the label.
            AddStringEffect(GuiStringTable.GetText(1539), GetSummonListString(character), false, stringEffects);
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetAdditionalEffects
        //-----------------------------------------------------------------------------
        public override void GetAdditionalEffects(AttackBase instance, StringEffects stringEffects, GameObject character)
        {
            // The summon entry goes in ahead of anything the base class adds.
            AddSummonEffects(instance, stringEffects, character);

            // Call base class last
            base.GetAdditionalEffects(instance, stringEffects, character);
        }
    }
}
