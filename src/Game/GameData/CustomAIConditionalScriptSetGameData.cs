using System;
using OEIFormats.FlowCharts;
using OEICommon;
using Newtonsoft.Json;
using UnityEngine;
using Newtonsoft.Json.Utilities;
using Game.GameData;
using JetBrains.Annotations;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Game data defining sets of conditional scripts for Custom AI.
    /// </summary>
    public class CustomAIConditionalScriptSetGameData : GameDataObject
    {
        public const string DataTypeID = "bc28c56b-eeb3-4cac-a992-8d97a4954c8b";
        public const string BundleName = "ai";

        private static CustomAIConditionalScriptSetGameData s_empty;

        /// <summary>
        /// Constructor for base data objects. This handles setting up the components, and the
        /// ID for this object.
        /// </summary>
        public CustomAIConditionalScriptSetGameData ()
        {
        }

        /// <summary>
        /// Create empty game data objects (place holders / et cetera) like this to handle any
        /// situations where there are references that haven't been setup. This way we never
        /// get any null references.
        /// </summary>
        public static CustomAIConditionalScriptSetGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAIConditionalScriptSetGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CustomAIConditionalScriptSetComponent CustomAIConditionalScriptSetComponent
        {
            get;
            private set;
        }

        public int DisplayName
        {
            get { return CustomAIConditionalScriptSetComponent.DisplayName; }
        }

        /// <summary>
        /// Return the string key for this object's display name as the default text.
        /// </summary>
        public string GetDisplayName()
        {
            return CustomAIConditionalScriptSetComponent.GetDisplayName();
        }

        /// <summary>
        /// Returns the key for this object's display name as gendered text.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return CustomAIConditionalScriptSetComponent.GetDisplayName(gender);
        }

        public ConditionalExpression ConditionalScripts
        {
            get { return CustomAIConditionalScriptSetComponent.ConditionalScripts; }
        }

        public CustomAIConditionalScriptType AIConditionalType
        {
            get { return CustomAIConditionalScriptSetComponent.AIConditionalType; }
        }

        public CustomAIConditionalCategoryGameData AIConditionalCategory
        {
            get { return CustomAIConditionalScriptSetComponent.AIConditionalCategory; }
        }

        public Guid AIConditionalCategoryID
        {
            get { return CustomAIConditionalScriptSetComponent.AIConditionalCategoryID; }
        }

        //-----------------------------------------------------------------------
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CustomAIConditionalScriptSetComponent = GetComponent(typeof(CustomAIConditionalScriptSetComponent)) as CustomAIConditionalScriptSetComponent;

            if (this.CustomAIConditionalScriptSetComponent == null)
            {
                this.CustomAIConditionalScriptSetComponent = CustomAIConditionalScriptSetComponent.Empty;
            }
        }
    }
}
