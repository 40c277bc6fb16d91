/*
 * Describes a disposition: display name and description IDs, a list of rank values, and two icon
 * strings. Parse is the only code here that sets them, and there are no references to resolve. The
 * Empty instance, built on first use, marks both string IDs as -1.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System.Collections.Generic;
    using System;
    using UnityEngine;

    public class DispositionComponent : GameDataComponent
    {
        static DispositionComponent s_empty;

        public static DispositionComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DispositionComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        #region Strings

        public int DisplayName
        {
            get;
            private set;
        }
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

        public int Description
        {
            get;
            private set;
        }
        /// <summary>
        /// The description comes from the Cyclopedia table while the name comes from Factions, so
        /// the two IDs index different tables.
        /// </summary>
        public StringTableType DescriptionStringTable
        {
            get
            {
                return StringTableType.Cyclopedia;
            }
        }
        public string GetDescription()
        {
              return StringTableManager.GetText(StringTableType.Cyclopedia, Description);
        }
        public string GetDescription(Gender gender)
        {
              return StringTableManager.GetText(StringTableType.Cyclopedia, Description, gender);
        }
        #endregion

        /// <summary>
        /// Filled by ParseIntArray from the "Ranks" array. Neither InitEmptyComponent nor Parse
        /// sets it when the key is absent. Its public setter lets other code replace it.
        /// </summary>
        public List<int> Ranks
        {
            get;
            set;
        }

        /// <summary>
        /// Icon and CircularIcon keep the raw strings from JSON; ReadAsString gives null for a JSON
        /// null.
        /// </summary>
        public string Icon
        {
            get;
            private set;
        }

        public string CircularIcon
        {
            get;
            private set;
        }

        protected override void InitEmptyComponent()
        {
            DisplayName = -1;
            Description = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Returns at the first EndObject; unknown keys are ignored and repeated keys
            // overwrite.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("DisplayName"))
                    {
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (property.Equals("Description"))
                    {
                        Description = jsonReader.ReadAsInt32().Value;
                    }
                    else if (property.Equals("Ranks"))
                    {
                        Ranks = ParseIntArray(jsonReader);
                    }
                    else if (property.Equals("Icon"))
                    {
                        Icon = jsonReader.ReadAsString();
                    }
                    else if (property.Equals("CircularIcon"))
                    {
                        CircularIcon = jsonReader.ReadAsString();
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
