/*
 * Describes a deity: a display name ID in the Factions string table, and two lists of
 * dispositions, positive and negative. Parse stores the disposition GUIDs. UpdateReferences must
 * run after it to build the matching DispositionGameData lists, with one entry per GUID in the
 * same order. The Empty instance, built on first use, has -1 for the name and two empty
 * disposition lists.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System.Collections.Generic;
    using System;
    using UnityEngine;

    public class DeityComponent : GameDataComponent
    {
        static DeityComponent s_empty;

        public static DeityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DeityComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        #region Strings

        /// <summary>
        /// -1 marks it as unset; GetDisplayName passes the value to the Factions table unchanged.
        /// </summary>
        public int DisplayName
        {
            get;
            private set;
        }
        /// <summary>
        /// Factions is also the table DispositionComponent uses for its names.
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get
            {
                return StringTableType.Factions;
            }
        }
        public string GetDisplayName()
        {
              return StringTableManager.GetText(StringTableType.Factions, DisplayName);
        }
        public string GetDisplayName(Gender gender)
        {
              return StringTableManager.GetText(StringTableType.Factions, DisplayName, gender);
        }
        #endregion

        public List<DispositionGameData> PositiveDispositions
        {
            get;
            private set;
        }

        public List<Guid> PositiveDispositionsIDs
        {
            get;
            private set;
        }

        public List<DispositionGameData> NegativeDispositions
        {
            get;
            private set;
        }

        public List<Guid> NegativeDispositionsIDs
        {
            get;
            private set;
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // Each list is rebuilt on every call, so it never gains duplicates, and its length
            // equals that of its ID list. Slot i holds the object for ID i, or
            // DispositionGameData.Empty when that ID is Guid.Empty or doesn't resolve. For
            // example, PositiveDispositionsIDs [A, Guid.Empty] with A found give [A's disposition,
            // Empty].
            this.PositiveDispositions = new List<DispositionGameData>();
            // Without parsed IDs, the list stays empty rather than null.
            if (this.PositiveDispositionsIDs != null)
            {
                for (int index = 0; index < this.PositiveDispositionsIDs.Count; ++index)
                {
                    if (this.PositiveDispositionsIDs[index] != Guid.Empty)
                    {
                        // The as-cast yields null both for an unknown GUID and for an object of
                        // another type.
                        DispositionGameData faction = gameDataManager.GetGameDataObject(PositiveDispositionsIDs[index]) as DispositionGameData;
                        if (faction != null)
                        {
                            this.PositiveDispositions.Add(faction);
                        }
                        else
                        {
                            this.PositiveDispositions.Add(DispositionGameData.Empty);
                        }
                    }
                    else
                    {
                        this.PositiveDispositions.Add(DispositionGameData.Empty);
                    }
                }
            }

            // The negative list follows the same rules but is built on its own, so one list can be
            // filled while the other is empty.
            this.NegativeDispositions = new List<DispositionGameData>();
            if (this.NegativeDispositionsIDs != null)
            {
                for (int index = 0; index < this.NegativeDispositionsIDs.Count; ++index)
                {
                    if (this.NegativeDispositionsIDs[index] != Guid.Empty)
                    {
                        DispositionGameData faction = gameDataManager.GetGameDataObject(NegativeDispositionsIDs[index]) as DispositionGameData;
                        if (faction != null)
                        {
                            this.NegativeDispositions.Add(faction);
                        }
                        else
                        {
                            this.NegativeDispositions.Add(DispositionGameData.Empty);
                        }
                    }
                    else
                    {
                        this.NegativeDispositions.Add(DispositionGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            PositiveDispositions = new List<DispositionGameData>();
            NegativeDispositions = new List<DispositionGameData>();
            DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Returns at the first EndObject; keys are compared ordinally and case-sensitively,
            // and a repeated key replaces the earlier value.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("DisplayName"))
                    {
                        // A JSON null here makes .Value throw.
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (property.Equals("PositiveDispositionsIDs"))
                    {
                        this.PositiveDispositionsIDs = ParseGuidArray(jsonReader);
                    }
                    else if (property.Equals("NegativeDispositionsIDs"))
                    {
                        this.NegativeDispositionsIDs = ParseGuidArray(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
