/*
 * Defines the data for an interruption of waiting: an hour, prerequisite conditions and a list of
 * script calls, plus a serializable reference that resolves it by ID. WaitInterruptionData links
 * its WaitInterruptionComponent in AssignComponentLinks, using that component's Empty when none is
 * attached, and forwards all three fields to it. WaitInterruptionDataReference resolves its ID on
 * first access, caches the result in m_data, and falls back to WaitInterruptionData.Empty when the
 * lookup fails, so the fields can be read through either class without null checks.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class WaitInterruptionData : GameDataObject
    {
        /// <summary>
        /// The reference class builds its one accepted type ID from this string.
        /// </summary>
        public const string DataTypeID = "2a9b597e-22a2-48f2-b6a2-329459bd72f3";
        public const string BundleName = "areadesignmisc";
        public WaitInterruptionData() { }
        private static WaitInterruptionData s_empty = null;
        public WaitInterruptionComponent WaitInterruptionComponent {get; private set;}
        /// <summary>
        /// Built once on first read and initialized with InitEmptyGameDataObject before it is
        /// returned.
        /// </summary>
        public static WaitInterruptionData Empty 
        { 
            get
            {
                if( s_empty == null )
                {
                    s_empty = new WaitInterruptionData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            } 
        }
        /// <summary>
        /// The hour, the conditions and the script list are forwarded from the component as stored;
        /// this class neither evaluates the conditions nor runs the calls.
        /// </summary>
        public float  InterruptAtHour { get { return WaitInterruptionComponent.InterruptAtHour; } }
        public ConditionalExpression  Prerequisites { get { return WaitInterruptionComponent.Prerequisites; } }
        public List<ScriptCall> Script { get { return WaitInterruptionComponent.Script; } }
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // Base links first, then the component lookup; with no component attached,
            // WaitInterruptionComponent.Empty is used in its place.
            WaitInterruptionComponent = GetComponent(typeof(WaitInterruptionComponent)) as WaitInterruptionComponent;
            if( WaitInterruptionComponent == null )
            {
                WaitInterruptionComponent = GameData.WaitInterruptionComponent.Empty;
            }
        }
    }

    [Serializable]
    public class WaitInterruptionDataReference : GameDataReference
    {
        /// <summary>
        /// Cached lookup result, written only by AssignReference and never with null.
        /// </summary>
        private WaitInterruptionData m_data;
        private static Guid[] s_dataTypeIDs = new Guid[]
        {
           new Guid( WaitInterruptionData.DataTypeID ),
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
        /// With m_data null, AssignReference runs once; the cached object is returned on every
        /// later read.
        /// </summary>
        public WaitInterruptionData Data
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

            // An ID for an object of another data type casts to null, just like an ID that matches
            // nothing.
            m_data = ResourceManager.GetGameDataObject( ID ) as WaitInterruptionData;
            if( m_data == null )
            {
                m_data = WaitInterruptionData.Empty;
                // While the application is playing, the failed ID is cleared, so later resolutions
                // look up Guid.Empty.
                if( Application.isPlaying )
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Resolves the reference on first use, like Data, before returning the component.
        /// </summary>
        public WaitInterruptionComponent WaitInterruptionComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.WaitInterruptionComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.WaitInterruptionComponent;
                }
            }
        }
        /// <summary>
        /// All three fields read through the component getter above, so the first of them read can
        /// trigger the lookup.
        /// </summary>
        public float InterruptAtHour { get { return WaitInterruptionComponent.InterruptAtHour; } }
        public ConditionalExpression Prerequisites { get { return WaitInterruptionComponent.Prerequisites; } }
        public List<ScriptCall> Script { get { return WaitInterruptionComponent.Script; } }
    }
}
