/*
 * Turns a loot list definition into concrete items. Evaluate seeds the shared random generator.
 * EvaluateHelper then checks the list's conditional and either expands every entry or picks one
 * entry by weight, handing each chosen entry to LootItem.EvaluateHelper with the caller's result
 * list. The list's settings live on a LootListComponent that AssignComponentLinks looks up, using
 * an empty component when none is attached. Once linking has run, the forwarding properties can be
 * read without null checks. A shared Empty instance is the fallback object for this type.
 */
using OEIFormats.FlowCharts;
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class LootListGameData : GameDataObject
    {
        public const string DataTypeID = "e25e63e4-955d-4f7e-804e-95d55d2f3432";
        public const string BundleName = "items";

        /// <summary>
        /// Backing field for Empty; created on first read and then reused for every caller.
        /// </summary>
        private static LootListGameData s_empty;

        /// <summary>
        /// Set by AssignComponentLinks; until then it is null and every forwarding property below
        /// would throw on read.
        /// </summary>
        public LootListComponent LootListComponent { get; private set; }

        public ConditionalExpression Conditional { get { return this.LootListComponent.Conditional; } }
        public float OutputChance { get { return this.LootListComponent.OutputChance; } }
        public LootListOutputMode OutputMode { get { return this.LootListComponent.OutputMode; } }
        public LootItem[] Items { get { return this.LootListComponent.Items; } }

        public LootListGameData() { }

        public static LootListGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new LootListGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // find the LootListComponent for this object
            LootListComponent = GetComponent(typeof(LootListComponent)) as LootListComponent;
            // A data object without a loot list component gets the shared empty component, so
            // Conditional, OutputMode and Items still resolve.
            if (LootListComponent == null)
            {
                LootListComponent = Game.GameData.LootListComponent.Empty;
            }
        }

        /// <summary>
        /// Entry point; the same seed gives the same random picks for the same list and script
        /// state. Seed and PopSeed bracket the whole evaluation, and the finally block pops on
        /// every exit path, including the logged StackOverflowException path, where the list is
        /// returned with whatever was added before the overflow.
        /// </summary>
        public List<Item> Evaluate(List<Item> resultList, int seed, bool evaluateConditionals = true)
        {
            OEIRandom.Seed(seed);
            try
            {
                return EvaluateHelper(resultList, evaluateConditionals, false);
            }
            catch (StackOverflowException)
            {
                Debug.LogError("Loot list '" + DebugName + "' has an infinite cycle.");
                return resultList;
            }
            finally
            {
                OEIRandom.PopSeed();
            }
        }

        /// <summary>
        /// Worker that does the evaluation without touching the seed. parentLockedVisible is passed
        /// through unchanged in All mode and replaced by false for the single pick in OneRandom
        /// mode.
        /// </summary>
        public List<Item> EvaluateHelper(List<Item> resultList, bool evaluateConditionals, bool parentLockedVisible)
        {
            // An empty list is reported and contributes nothing; resultList comes back unchanged.
            if (Items.Length == 0)
            {
                Debug.LogError("Loot List '" + DebugName + "' is empty.");
                return resultList;
            }

            //If Conditionals is true, and the conditional expression is false
            if (evaluateConditionals && !ScriptManager.EvaluateExpression(Conditional))
            {
                // When conditionals are being checked and the list's own expression fails, no
                // entry is evaluated at all.
                return resultList;
            }

            switch (OutputMode)
            {
                case LootListOutputMode.All:
                {
                    for (int i = 0; i < Items.Length; i++)
                    {
                        // Every entry is expanded with a count of 1; the return value is not kept,
                        // and the method falls through to return resultList.
                        Items[i].EvaluateHelper(resultList, 1, evaluateConditionals, LootListOutputMode.All, parentLockedVisible);
                    }
                    break;
                }

                case LootListOutputMode.OneRandom:
                {
                    // Indices of entries whose own conditionals pass, or all entries when
                    // evaluateConditionals is false, together with the total of their weights.
                    List<int> conditionalList = new List<int>();
                    int sum = 0;

                    for (int i = 0; i < Items.Length; i++)
                    {
                        // Only add item to conditionalList if its conditionals pass
                        if (!evaluateConditionals || Items[i].EvaluateConditionals())
                        {
                            conditionalList.Add(i);
                            sum += Items[i].Weight;
                        }
                    }

                    // A draw between 0 and the weight total; only the entries collected above take
                    // part.
                    int random = OEIRandom.Range(0, sum);
                    int rangeTotal = 0;

                    LootItem item = null;

                    for (int i = 0; i < conditionalList.Count; i++)
                    {
                        item = Items[conditionalList[i]];
                        // Picks the first entry whose cumulative weight bound exceeds the draw.
                        // Example: weights 3, 5, 2 give bounds 3, 8, 10, so a draw of 0 to 2 picks
                        // the first entry, 3 to 7 the second, and 8 or 9 the third.
                        if (random < rangeTotal + item.Weight)
                        {
                            return item.EvaluateHelper(resultList, 1, evaluateConditionals, LootListOutputMode.OneRandom, parentLockedVisible: false);
                        }
                        rangeTotal += item.Weight;
                    }
                    // Reached only when no entry matched, for example when no entry passed its
                    // conditionals; the list is then returned without additions.
                    break;
                }

                default:
                {
                    // Any output mode other than All and OneRandom is rejected.
                    throw new NotSupportedException("Unsupported output mode '" + OutputMode.ToString() + "'.");
                }
            }
            return resultList;
        }
    }
}
