/*
 * Ability whose hits heal the owner by a share of the damage each hit deals, with the share taken
 * from its DrainingTouchAbilityGameData. The heal runs from the post-damage stat event, and a miss
 * or an owner without health gets nothing. Saving writes the base class's save version ahead of
 * the base data, and loading accepts only version 1.
 */
using UnityEngine;
using System;
using System.IO;
using Onyx;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Text;
using Game.UI;
using Game.GameData;

namespace Game
{
    [Serializable]
    public class DrainingTouch : GenericAbility
    {
        public static readonly Guid TypeID = new Guid("b226e420-c76e-4c32-9cd6-01311400261d");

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

        /// <summary>
        /// Cast with as, so this is null when the ability data is of another type.
        /// </summary>
        public DrainingTouchAbilityGameData DrainingTouchSpellData
        {
            get { return GenericAbilityData as DrainingTouchAbilityGameData; }
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// The base version goes first because LoadVersion1 reads that int before calling
        /// base.Load; the two methods must keep the same order.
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
        /// Only SaveVersion is accepted; any other value throws before anything is read.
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
                    throw new Exception( "Invalid version number " + version + " passed into DrainingTouch." );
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
        /// The heal is DamageAmount times DrainPercentage, so 40 damage with a DrainPercentage of
        /// 0.25 heals 10. It goes through the owner's stat adjustments, does not revive a dead
        /// owner, and is reported only as a popoff.
        /// </summary>
        protected override void HandleStatsOnPostDamageDealt( GameObject source, CombatEventArgs args )
        {
            if ( !args.Damage.IsMiss && ( OwnerHealth != null ) )
            {
                OwnerHealth.AddHealthWithStatAdjustments( args.Damage.DamageAmount * DrainingTouchSpellData.DrainPercentage, Owner, null, null, null, Health.HealBehavior.DoNotRevive, Health.ReportingBehavior.PopoffOnly );
            }
        }

        protected override bool OverrideEffectApplication
        {
            get
            {
                return true;
            }
        }
    }
}
