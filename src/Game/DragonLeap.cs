/*
 * Area attack that, after its base impact, drops all of the owner's threats and moves the owner
 * onto the nearest unoccupied spot around the target point. It then settles the owner on the
 * ground. Saving writes the base class's save version ahead of the base data, and loading accepts
 * only version 1.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Onyx;
using Newtonsoft.Json;

namespace Game
{
    [Serializable]
    public class DragonLeap : AttackAOE
    {
        public static readonly Guid TypeID = new Guid("fd9244b5-d374-4b15-97fd-a75fa93ca43a");

        public override Guid GetTypeID()
        {
            return TypeID;
        }

        public const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion;

        [Serializable]
        private class PersistentData
        {
            public PersistentData()
            {
            }
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// Writes the base class's version before the base data, because LoadVersion1 reads that
        /// int first and passes it to base.Load; both sides must keep this order or the stream
        /// misaligns.
        /// </summary>
        public override void Save( BinaryWriter writer )
        {
            PersistentUtils.WriteInt( writer, base.GetSaveVersion() );
            base.Save( writer );
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        /// <summary>
        /// Any version other than SaveVersion throws, so a layout this class does not know is never
        /// partly read.
        /// </summary>
        public override void Load( BinaryReader reader, int version )
        {
            m_loadVersion = version;
            switch( m_loadVersion )
            {
                case SaveVersion:
                {
                    LoadVersion1( reader );
                    break;
                }

                default:
                {
                    throw new Exception( "Invalid version number " + version + " passed into DragonLeap." );
                }
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1( BinaryReader reader )
        {
            int baseVersion = PersistentUtils.ReadInt( reader );
            base.Load( reader, baseVersion );
        }

        /// <summary>
        /// The base impact runs first, then threats are broken, and only then is the owner placed
        /// near TargetLocation using its Mover and 10.0f; MoveToGround then adjusts that new
        /// position onto the ground.
        /// </summary>
        protected override void ImpactImpl()
        {
            base.ImpactImpl();

            m_ownerAi.BreakAllThreats( false );

            Mover mover = Owner.GetComponent<Mover>();
            Owner.transform.position = NavMeshUtility.NearestUnoccupiedLocation( TargetLocation, 10.0f, mover );
            mover.MoveToGround();
        }
    }
}
