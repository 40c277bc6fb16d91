/*
 * Defines a visual state animation data type that stores two trigger strings, and a serializable
 * reference that resolves it by ID. The data object links its VisualStateAnimationComponent in
 * AssignComponentLinks, using the component's Empty when none is attached, and forwards Trigger
 * and InitialTrigger to it. The reference resolves its ID on first access, keeps the result in
 * m_data, and falls back to VisualStateAnimationGameData.Empty, so the forwarded triggers can be
 * read without null checks.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class VisualStateAnimationGameData : GameDataObject
    {
        /// <summary>
        /// Used by the reference class below to build the type ID it accepts.
        /// </summary>
        public const string DataTypeID = "fba49007-9aaa-42ec-ba45-8523ed272d78";
        public const string BundleName = "characters";
        public VisualStateAnimationGameData() { }
        private static VisualStateAnimationGameData s_empty = null;
        public VisualStateAnimationComponent VisualStateAnimationComponent {get; private set;}
        /// <summary>
        /// Lazily builds the single fallback instance that failed lookups share.
        /// </summary>
        public static VisualStateAnimationGameData Empty 
        { 
            get
            {
                if( s_empty == null )
                {
                    s_empty = new VisualStateAnimationGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            } 
        }
        /// <summary>
        /// Returned as stored in the component; this class does not check the strings.
        /// </summary>
        public string  Trigger { get { return VisualStateAnimationComponent.Trigger; } }
        public string  InitialTrigger { get { return VisualStateAnimationComponent.InitialTrigger; } }
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // The base class links its components first; this step then fills the animation
            // component or substitutes its Empty.
            VisualStateAnimationComponent = GetComponent(typeof(VisualStateAnimationComponent)) as VisualStateAnimationComponent;
            if( VisualStateAnimationComponent == null )
            {
                VisualStateAnimationComponent = GameData.VisualStateAnimationComponent.Empty;
            }
        }
    }

    [Serializable]
    public class VisualStateAnimationGameDataReference : GameDataReference
    {
        /// <summary>
        /// Stays null until AssignReference first runs; after that it always holds either the
        /// resolved object or Empty.
        /// </summary>
        private VisualStateAnimationGameData m_data;
        private static Guid[] s_dataTypeIDs = new Guid[]
        {
           new Guid( VisualStateAnimationGameData.DataTypeID ),
        };
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        /// <summary>
        /// Each read with m_data null calls AssignReference once; the cached result is returned
        /// after that.
        /// </summary>
        public VisualStateAnimationGameData Data
        {
            get
            {
                if( m_data != null )
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // The cast gives null when the ID finds nothing or finds a different data type, and
            // both go to the Empty fallback.
            m_data = ResourceManager.GetGameDataObject( ID ) as VisualStateAnimationGameData;
            if( m_data == null )
            {
                m_data = VisualStateAnimationGameData.Empty;
                // Clearing happens only during play; outside play mode the unresolved ID stays in
                // place.
                if( Application.isPlaying )
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Reads through the cached object and resolves it first when m_data is still null.
        /// </summary>
        public VisualStateAnimationComponent VisualStateAnimationComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.VisualStateAnimationComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.VisualStateAnimationComponent;
                }
            }
        }
        /// <summary>
        /// Both triggers go through the component getter above, so reading either can trigger the
        /// first resolution.
        /// </summary>
        public string Trigger { get { return VisualStateAnimationComponent.Trigger; } }
        public string InitialTrigger { get { return VisualStateAnimationComponent.InitialTrigger; } }
    }
}
