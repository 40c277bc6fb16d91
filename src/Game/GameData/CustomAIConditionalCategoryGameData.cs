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
    /// Game data defining Custom AI Conditional Categories
    /// </summary>
    public class CustomAIConditionalCategoryGameData : GameDataObject
    {
        public const string DataTypeID = "748b8670-a793-41a2-8ac0-32655055367f";
        public const string BundleName = "ai";

        private static CustomAIConditionalCategoryGameData s_empty;

        /// <summary>
        /// Constructor for base data objects. This handles setting up the components, and the
        /// ID for this object.
        /// </summary>
        public CustomAIConditionalCategoryGameData ()
        {
        }

        /// <summary>
        /// Create empty game data objects (place holders / et cetera) like this to handle any
        /// situations where there are references that haven't been setup. This way we never
        /// get any null references.
        /// </summary>
        public static CustomAIConditionalCategoryGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAIConditionalCategoryGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CustomAIConditionalCategoryComponent CustomAIConditionalCategoryComponent
        {
            get;
            private set;
        }

        public int CategoryName
        {
            get { return CustomAIConditionalCategoryComponent.CategoryName; }
        }

        /// <summary>
        /// Return the string key for this object's category name as the default text.
        /// </summary>
        public string GetCategoryName()
        {
            return CustomAIConditionalCategoryComponent.GetCategoryName();
        }

        /// <summary>
        /// Returns the key for this object's category name as gendered text.
        /// </summary>
        public string GetCategoryName(Gender gender)
        {
            return CustomAIConditionalCategoryComponent.GetCategoryName(gender);
        }

        //-----------------------------------------------------------------------
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            this.CustomAIConditionalCategoryComponent = GetComponent(typeof(CustomAIConditionalCategoryComponent)) as CustomAIConditionalCategoryComponent;

            if (this.CustomAIConditionalCategoryComponent == null)
            {
                this.CustomAIConditionalCategoryComponent = CustomAIConditionalCategoryComponent.Empty;
            }
        }
    }

    /// <summary>
    /// Reference to a Custom AI Conditional Category Game Data object
    /// </summary>
    [Serializable]
    public class CustomAIConditionalCategoryGameDataReference : GameDataReference
    {

        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(CustomAIConditionalCategoryGameData.DataTypeID) };
        private CustomAIConditionalCategoryGameData m_data;

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomAIConditionalCategoryGameDataReference()
            : base()
        {
        }

        /// <summary>
        /// Returns the type id for the data type referenced by this object.
        /// </summary>
        /// <returns></returns>
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        /// <summary>
        /// Retrieves and assigns the reference to the referenced data object. If
        /// no data object can be found, an empty instance will be shown instead.
        /// </summary>
        public CustomAIConditionalCategoryGameData Data
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data;
                }
            }
        }

        /// <summary>
        /// This is called to link this reference to the referenced data object.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            this.m_data = ResourceManager.GetGameDataObject(this.ID) as CustomAIConditionalCategoryGameData;
            if (this.m_data == null)
            {
                this.m_data = CustomAIConditionalCategoryGameData.Empty;
                if (Application.isPlaying)
                {
                    this.ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Game data component of this DataObject
        /// </summary>
        public CustomAIConditionalCategoryComponent CustomAIConditionalCategoryComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.CustomAIConditionalCategoryComponent;
                }
                else
                {
                    this.AssignReference();
                    return this.m_data.CustomAIConditionalCategoryComponent;
                }
            }
        }

        public int CategoryName
        {
            get { return CustomAIConditionalCategoryComponent.CategoryName; }
        }

        /// <summary>
        /// Return the string key for this object's category name as the default text.
        /// </summary>
        public string GetCategoryName()
        {
            return this.CustomAIConditionalCategoryComponent.GetCategoryName();
        }

        /// <summary>
        /// Returns the key for this object's category name as gendered text.
        /// </summary>
        public string GetCategoryName(Gender gender)
        {
            return this.CustomAIConditionalCategoryComponent.GetCategoryName(gender);
        }
    }

}
