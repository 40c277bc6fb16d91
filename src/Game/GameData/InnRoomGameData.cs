/*
 * Describes an inn room: its rest bonus affliction, display name and image, base cost and a
 * visibility condition, all read from one InnRoomComponent linked in AssignComponentLinks. GetCost
 * scales the base cost by an inn's multiplier, and CanSee evaluates the visibility condition
 * through the script manager. The reference class resolves a room by ID on first access and caches
 * it. It mirrors the same properties through its lazily filled InnRoomComponent and falls back to
 * the shared empty room when the lookup fails.
 */
using System;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// This type of asset has data outside of the components, so it's named GameData to be consistent with equipment, spells, etc.  GameData
    /// is the preferred name over data components since that's the best name we had in the past for this type of serialized data.
    /// </summary>

    public class InnRoomGameData : GameDataObject
    {
        #region Fields And Properties

        public const string DataTypeID = "e5ad4419-b414-456d-9e2a-0d11cb624637";
        public const string BundleName = "areadesignmisc";

        /// <summary>
        /// Built once on the first read of Empty and shared by every reference that fails to
        /// resolve.
        /// </summary>
        private static InnRoomGameData s_empty;
        public static InnRoomGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new InnRoomGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        // Components:

        public InnRoomComponent InnRoomComponent { get; private set; }

        //////////////////////////////////////////////////////
        // InnRoomGameData

        public AfflictionGameData RestBonus { get { return InnRoomComponent.RestBonus; } }
        public Guid RestBonusID { get { return InnRoomComponent.RestBonusID; } }
        public int DisplayName { get { return InnRoomComponent.DisplayName; } }
        public string GetDisplayName() { return InnRoomComponent.GetDisplayName(); } // can be gender specific
        public string GetDisplayName(Gender gender) { return InnRoomComponent.GetDisplayName(gender); }
        public int Cost { get { return InnRoomComponent.Cost; } }
        public string DisplayImage { get { return InnRoomComponent.DisplayImage; } }
        public ConditionalExpression VisibilityRequirements { get { return InnRoomComponent.VisibilityRequirements; } }

        #endregion // Fields And Properties

        #region Init

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // Runs after the base links. A room asset without an InnRoomComponent gets that
            // component type's shared Empty, so the property wrappers above still have a component
            // to read.
            InnRoomComponent = GetComponent(typeof(InnRoomComponent)) as InnRoomComponent;
            if (InnRoomComponent == null)
            {
                InnRoomComponent = Game.GameData.InnRoomComponent.Empty;
            }
        }

        #endregion // Init

        #region Helpers

        /// <summary>
        /// Multiplies the base cost by the inn's multiplier and rounds up to a whole amount. For
        /// example, Cost 10 with a multiplier of 1.25 gives 12.5, charged as 13; a multiplier of
        /// 0.5 on Cost 3 gives 1.5, charged as 2.
        /// </summary>
        public int GetCost(Inn inn)
        {
            return UnityEngine.Mathf.CeilToInt(inn.GetCostMultiplier() * Cost);
        }

        public bool CanSee()
        {
            // Nothing is cached: ScriptManager evaluates the stored expression on every call.
            return ScriptManager.EvaluateExpression(VisibilityRequirements);
        }

        #endregion // Helpers
    }


    [Serializable()]
    public class InnRoomGameDataReference : GameDataReference
    {
        private InnRoomGameData m_data;

        public InnRoomGameDataReference() : base()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

        public InnRoomGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }
                else
                {
                    AssignReference();
                    return m_data;
                }
            }
        } 

        public override void AssignReference()
        {
            base.AssignReference();
            // The as cast turns a missing ID and an object of another type alike into null.
            m_data = ResourceManager.GetGameDataObject(ID) as InnRoomGameData;
            
            //reset to default value if this is null
            if (m_data == null)
            {
                m_data = InnRoomGameData.Empty;

                //in game this is considered an error
                if (UnityEngine.Application.isPlaying)
                {
                    // At runtime the reference ends up holding Guid.Empty, while in the editor the
                    // original ID is kept; m_data stays the empty room either way.
                    ID = System.Guid.Empty;
                }
            }

        }

        public InnRoomComponent InnRoomComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.InnRoomComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.InnRoomComponent;
                }
            }
        }

        // InnRoomGameData:

		public AfflictionGameData RestBonus { get { return InnRoomComponent.RestBonus; } }
		/// <summary>
		/// These wrappers all read through the InnRoomComponent property, so any one of them
		/// triggers the lookup on first use.
		/// </summary>
		public Guid RestBonusID { get { return InnRoomComponent.RestBonusID; } }
		public int DisplayName { get { return InnRoomComponent.DisplayName; } }
		public string GetDisplayName() { return InnRoomComponent.GetDisplayName(); } // can be gender specific
		public string GetDisplayName(Gender gender) { return InnRoomComponent.GetDisplayName(gender); }
		public int Cost { get { return InnRoomComponent.Cost; } }
		public string DisplayImage { get { return InnRoomComponent.DisplayImage; } }
		public ConditionalExpression VisibilityRequirements { get { return InnRoomComponent.VisibilityRequirements; } }

        /// <summary>
        /// Holds the same GUID string as InnRoomGameData.DataTypeID.
        /// </summary>
        private static Guid[] s_dataTypeIDs = { new Guid("e5ad4419-b414-456d-9e2a-0d11cb624637")};
    }
}
