/*
 * Extends summon attack data with MaxSummons. The value is read from an
 * AttackSummonRandomComponent, which AssignComponentLinks links after the base summon components
 * or replaces with that component's Empty. Its only change in behavior is AddSummonEffects, which
 * labels the inherited summon list with a count. When some display strings have no text, the label
 * shows that reduced count together with the full MaxSummons.
 */
using System;
using UnityEngine;

namespace Game.GameData
{
    public class AttackSummonRandomGameData : AttackSummonGameData
    {
        // Constants
        public const string DataTypeID = "e0fa32c0-c4a9-4a27-91f5-111c3a88319f";
        public const string BundleName = "attacks";

        /// <summary>
        /// Shared Empty instance for this subtype, separate from the one held by
        /// AttackSummonGameData.
        /// </summary>
        static AttackSummonRandomGameData s_empty;

        public AttackSummonRandomGameData() { }

        #region Accessors

        //-----------------------------------------------------------------------------
        // Empty           : Returns an empty game data object which is guaranteed
        ///                  valid to reduce the need to do null checks
        //-----------------------------------------------------------------------------
        public static AttackSummonRandomGameData Empty
        {
            get
            {
                // Create a new game data if doesn't exist
                if (s_empty == null)
                {
                    s_empty = new AttackSummonRandomGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                // Otherwise just return
                return s_empty;
            }
        }
        #endregion Accessors

        #region Components
        /// <summary>
        /// Null until AssignComponentLinks runs, so MaxSummons must not be read before linking.
        /// </summary>
        public AttackSummonRandomComponent AttackSummonRandomComponent { get; private set; }
        #endregion Components

        #region Attributes

        //-----------------------------------------------------------------------------
        // [ Attribute ]
        // MaxSummons - Auto Property
        //-----------------------------------------------------------------------------
        public int MaxSummons
        {
            get { return AttackSummonRandomComponent.MaxSummons; }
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
            AttackSummonRandomComponent = GetComponent(typeof(AttackSummonRandomComponent)) as AttackSummonRandomComponent;

            // Sanity
            if (AttackSummonRandomComponent == null)
            {
                // Data without this component gets its Empty, so MaxSummons has an object to read.
                AttackSummonRandomComponent = AttackSummonRandomComponent.Empty;
            }
        }

        #endregion Initialization

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AddSummonEffects
        //-----------------------------------------------------------------------------
        public override void AddSummonEffects(AttackBase instance, StringEffects stringEffects, GameObject character)
        {
            // The count goes into a breakdown that TextUtils.FormatBase renders below; its total
            // is the unadjusted MaxSummons.
            StatBreakdown summonCount = new StatBreakdown(StringTableType.Gui, 1539); // Summons:
            summonCount.Total = StatBreakdown.SetBaseValue(summonCount, MaxSummons);

            // Starts at the floored MaxSummons and drops by one for each display string whose text
            // is null or empty; MaxSummons 3 with display strings "A", "", "B" gives 2.
            int MaxValidSummons = Mathf.FloorToInt(summonCount.Total);

            if (SummonDisplayStrings.Length > 0)
            {
                for (int i = 0; i < SummonDisplayStrings.Length; i++)
                {
                    string summonName = SummonDisplayStrings[i].GetString();

                    if(String.IsNullOrEmpty(summonName))
                    {
                        MaxValidSummons--;
                    }
                }
            }

            string summonCountStr;
            // With no empty names the plain count is shown; otherwise GUI string 445 is formatted
            // with both the reduced and the full count, 2 and 3 in the example above.
            if (Mathf.FloorToInt(summonCount.Total) == MaxValidSummons)
            {
                summonCountStr = TextUtils.FormatBase(summonCount);
            }
            else
            {
                summonCountStr = GuiStringTable.Format(445, MaxValidSummons, TextUtils.FormatBase(summonCount));
            }
           
            // The count text fills the label, and the list comes from the inherited
            // GetSummonListString, which also leaves out empty names.
            AddStringEffect(
                GuiStringTable.Format(2148, summonCountStr),  // Summons: {0}
                GetSummonListString(character), 
                false, 
                stringEffects);
        }
    }
}
