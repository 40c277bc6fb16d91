/*
 * Describes one loot-list entry and expands it into items. Parse reads a chance, a count range, a
 * conditional and the IDs of an item and/or a nested loot list, which UpdateReferences must then
 * resolve, using Empty instances where nothing is found. Evaluate seeds OEIRandom around
 * EvaluateHelper, which appends a stacked item and/or the nested list's output to the caller's
 * list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Onyx;
using OEIFormats.FlowCharts;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class LootItem : GameDataStructure
        {
            public LootItem()
            {
            }


            #region Variables
            public ConditionalExpression Conditional {get; private set;}
            /// <summary>
            /// Passed to OEIRandom.Chance, but only in LootListOutputMode.All; other modes skip the
            /// roll.
            /// </summary>
            public float OutputChance {get; private set;}
            /// <summary>
            /// MinCount and MaxCount bound one RangeInclusive roll per evaluation, both ends
            /// included.
            /// </summary>
            public int MinCount {get; private set;}
            public int MaxCount {get; private set;}
            public int Weight {get; private set;}
            public ItemGameData Item {get; private set;} //< Optional
            public Guid ItemID {get; private set;} //< Optional
            public LootListGameData LootList {get; private set;} //< Optional
            public Guid LootListID {get; private set;} //< Optional
            /// <summary>
            /// When true, an entry whose conditional fails is still output, marked locked-visible,
            /// and the mark is handed down to a nested list.
            /// </summary>
            public bool LockedVisible {get; private set;}
            #endregion //Variables
            /// <summary>
            /// Call after Parse; a missing object or one of another type leaves the Empty instance
            /// rather than null, which IsNullOrEmpty in EvaluateHelper treats as absent.
            /// </summary>
            public override void UpdateReferences(IGameDataProvider gameDataManager)
            {
                this.Item = gameDataManager.GetGameDataObject(ItemID) as ItemGameData;
                if (this.Item == null) { this.Item = ItemGameData.Empty; } //< Optional
                this.LootList = gameDataManager.GetGameDataObject(LootListID) as LootListGameData;
                if (this.LootList == null) { this.LootList = LootListGameData.Empty; } //< Optional
            }
            protected override void InitEmptyComponent()
            {
                Item = ItemGameData.Empty;
                LootList = LootListGameData.Empty;
            }
            /// <summary>
            /// IDs go through the Guid constructor, which throws FormatException on malformed text;
            /// LockedVisible goes through Boolean.Parse, which throws on anything but true or
            /// false.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("Conditional"))
                        {
                            Conditional = ParseConditional(jsonReader);
                        }
                        else if (property.Equals("OutputChance"))
                        {
                            OutputChance = (float)jsonReader.ReadAsDecimal().Value;
                        }
                        else if (property.Equals("MinCount"))
                        {
                            MinCount = jsonReader.ReadAsInt32().Value;
                        }
                        else if (property.Equals("MaxCount"))
                        {
                            MaxCount = jsonReader.ReadAsInt32().Value;
                        }
                        else if (property.Equals("Weight"))
                        {
                            Weight = jsonReader.ReadAsInt32().Value;
                        }
                        else if (property.Equals("ItemID")) //< Optional
                        {
                            ItemID = new Guid(jsonReader.ReadAsString());
                        }
                        else if (property.Equals("LootListID")) //< Optional
                        {
                            LootListID = new Guid(jsonReader.ReadAsString());
                        }
                        else if (property.Equals("LockedVisible"))
                        {
                            LockedVisible = Boolean.Parse(jsonReader.ReadAsString());
                        }
                    }
                    else if (jsonReader.TokenType == Json.JsonToken.EndObject)
                    {
                        return;
                    }
                }
            }
            /// <summary>
            /// Evaluates at quantity 1, with conditionals on and no inherited locked visibility.
            /// The finally block calls PopSeed even when an exception leaves EvaluateHelper,
            /// keeping it paired with the Seed call.
            /// </summary>
            public List<Item> Evaluate(List<Item> resultList, int seed, LootListOutputMode outputMode)
            {
                OEIRandom.Seed(seed);
                try
                {
                    return EvaluateHelper(resultList, 1, true, outputMode, false);
                }
                catch (StackOverflowException)
                {
                    Debug.LogError("Loot list '" + LootList + "' has an infinite cycle.");
                    return resultList;
                }
                finally
                {
                    OEIRandom.PopSeed();
                }
            }
            /// <summary>
            /// Adds this entry's output to resultList and returns that same list. The rolled count
            /// is multiplied by quantity: with MinCount 1, MaxCount 3, a roll of 3 and quantity 2
            /// give a stack of 6, or six runs of the nested list.
            /// </summary>
            public List<Item> EvaluateHelper(List<Item> resultList, int quantity, bool evaluateConditionals, LootListOutputMode outputMode, bool parentLockedVisible)
            {
                if (outputMode == LootListOutputMode.All && !OEIRandom.Chance(OutputChance))
                    return resultList;

                // Rolled before visibility is known, so it consumes a random draw even when
                // nothing is output; moving it would change what a given seed produces.
                int itemCount = OEIRandom.RangeInclusive(MinCount, MaxCount);

                // Short-circuiting runs the conditional script only when conditionals are on, the
                // mode is not All and the parent is not locked-visible.
                bool showItem = !evaluateConditionals || outputMode == LootListOutputMode.All || parentLockedVisible || ScriptManager.EvaluateExpression(this.Conditional);

                // Starts from the parent's flag, so a locked-visible parent marks every output
                // beneath it.
                bool lockedVisible = parentLockedVisible;

                if (!DataObject.IsNullOrEmpty(this.Item))
                {
                    if (!showItem && this.LockedVisible)
                    {
                        showItem = true;
                        lockedVisible = true;
                    }

                    if (showItem)
                    {
                        Item tempItem = ItemManager.Allocate(this.Item, false);
                        tempItem.StackSize = itemCount * quantity;
                        tempItem.LockedVisible = lockedVisible;
                        resultList.Add(tempItem);
                    }
                }

                if (!DataObject.IsNullOrEmpty(LootList))
                {
                    // Same override as for the item; it changes nothing if the item branch already
                    // set showItem.
                    if (!showItem && this.LockedVisible)
                    {
                        showItem = true;
                        lockedVisible = true;
                    }

                    if (showItem)
                    {
                        // Runs the nested list once per unit instead of scaling its output; a
                        // product of 0 or less runs it zero times.
                        for (int i = quantity * itemCount; i > 0; i--)
                        {
                            LootList.EvaluateHelper(resultList, evaluateConditionals, lockedVisible);
                        }
                    }
                }

                return resultList;
            }
            public bool EvaluateConditionals()
            {
                return ScriptManager.EvaluateExpression(this.Conditional);
            }
        }
    } //GameData
} //Game
