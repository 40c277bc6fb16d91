/*
 * Holds a timed effect's interval settings: the Interval value and whether the effect applies only
 * while moving, both read from one IntervalRateComponent. AssignComponentLinks links that
 * component after the base links and substitutes the component type's Empty when the record has
 * none. The reference resolves its ID through ResourceManager on first access, caches the record,
 * and exposes the same two values through its component property.
 */
using System;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// This type of asset has data outside of the components, so it's named GameData to be consistent with equipment, spells, etc.  GameData
    /// is the preferred name over data components since that's the best name we had in the past for this type of serialized data.
    /// </summary>

    public class IntervalRateGameData : GameDataObject
    {
        #region Fields And Properties

        public const string DataTypeID = "79f960e0-c5b7-4ede-a67d-c857f2f22512";
        public const string BundleName = "statuseffects";

        /// <summary>
        /// A lazily built shared instance that every failed lookup falls back to.
        /// </summary>
        private static IntervalRateGameData s_empty;
        public static IntervalRateGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new IntervalRateGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        // Components:

        public IntervalRateComponent IntervalRateComponent { get; private set; }

        //////////////////////////////////////////////////////
        // IntervalRateGameData

        public float Interval { get { return IntervalRateComponent.Interval; } }
        public bool OnlyWhileMoving { get { return IntervalRateComponent.OnlyWhileMoving; } }





        #endregion // Fields And Properties

        #region Init

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // Linked after the base components. A record lacking this component gets the component
            // type's Empty, so Interval and OnlyWhileMoving still have a component to read.
            IntervalRateComponent = GetComponent(typeof(IntervalRateComponent)) as IntervalRateComponent;
            if (IntervalRateComponent == null)
            {
                IntervalRateComponent = Game.GameData.IntervalRateComponent.Empty;
            }
        }

        #endregion // Init

    }


    [Serializable()]
    public class IntervalRateGameDataReference : GameDataReference
    {
        private IntervalRateGameData m_data;

        public IntervalRateGameDataReference() : base()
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

        /// <summary>
        /// Resolves on the first read. Once AssignReference has run, m_data is never null again, so
        /// the lookup is not repeated unless AssignReference is called again.
        /// </summary>
        public IntervalRateGameData Data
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
            m_data = ResourceManager.GetGameDataObject(ID) as IntervalRateGameData;
            
            //reset to default value if this is null
            if (m_data == null)
            {
                // The empty record replaces both a missing ID and an object of another type,
                // because the as cast yields null for each.
                m_data = IntervalRateGameData.Empty;

                //in game this is considered an error
                if (UnityEngine.Application.isPlaying)
                {
                    // The ID is cleared to Guid.Empty only at runtime; in the editor the original
                    // ID is kept.
                    ID = System.Guid.Empty;
                }
            }

        }

        public IntervalRateComponent IntervalRateComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.IntervalRateComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.IntervalRateComponent;
                }
            }
        }

        // IntervalRateGameData:

		public float Interval { get { return IntervalRateComponent.Interval; } }
		/// <summary>
		/// Both mirrored values read through the IntervalRateComponent property and so trigger
		/// resolution on first use.
		/// </summary>
		public bool OnlyWhileMoving { get { return IntervalRateComponent.OnlyWhileMoving; } }

        /// <summary>
        /// Holds the same GUID string as IntervalRateGameData.DataTypeID.
        /// </summary>
        private static Guid[] s_dataTypeIDs = { new Guid("79f960e0-c5b7-4ede-a67d-c857f2f22512")};
    }
}
