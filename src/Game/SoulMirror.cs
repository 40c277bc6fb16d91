/*
 * Ability that may send a copy of an attack back at the attacker when its owner is missed by a
 * single-target ranged attack defended by Deflect. HandleOnDamaged filters the event through a
 * chain of early returns and then rolls against ReflectChance. Saving and loading are handed to
 * GenericAbility behind a version check. Save writes the base class's save version ahead of the
 * base data, so LoadVersion1 can read it back.
 */
using System;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
	[System.Serializable]
	public class SoulMirror : GenericAbility
	{
		public const int SaveVersion = 1;
		public readonly static Guid TypeID = new Guid("df47c8c5-7d48-4e95-bb31-3f3fad012140");
		
		// Non-initialized fields
		[System.NonSerialized]
		private int m_loadVersion;

		// Constructors
		public SoulMirror() : base()
		{
		}
		
		// Public Methods
		#region IPersistentData Members
	
		public override Guid GetTypeID()
		{
			return TypeID;
		}

		public override int GetSaveVersion()
		{
			return SaveVersion;
		}
	
		public override void Save(BinaryWriter writer)
		{					
			// This is GenericAbility's version, reached through a non-virtual base call. A
			// containing object such as Sigil writes SoulMirror's own version and type guid before
			// it calls Save.
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}
        
        public override void SaveJson(StringBuilder writer)
        {
        	// Has a base class with a SaveJson method.
        	base.SaveJson(writer);
        }

		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
		
			switch (m_loadVersion)
			{
				case SaveVersion:
					LoadVersion1(reader);
					break;

				default:
					throw new Exception("Invalid version number " + version + " passed into SoulMirror.");
			}
		}
        
        public override void LoadJson(JsonTextReader jsonReader)
        {
        }
        
        private void LoadVersion1(BinaryReader reader)
		{
			int version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);

		}
		#endregion

		// Public Properties
        public SoulMirrorAbilityGameData SoulMirrorData
        {
            get
            {
                // The as cast gives null when the ability data is of some other type.
                return GenericAbilityData as SoulMirrorAbilityGameData;
            }
        }
        
        // Public methods.
        public override void HandleOnDamaged(GameObject myObject, CombatEventArgs args)
        {
            GameObject Attacker = args.Attacker;
            if (Attacker == null)
            {
                return;
            }
            
            DamageInfo damageInfo = args.Damage;
            if (damageInfo == null)
            {
                return;
            }
            
            // Only misses qualify; hits are ignored here.
            if (!damageInfo.IsMiss)
            {
                return;
            }
            
            if (damageInfo.Attack == null)
            {
                return;
            }
            
            if (!(damageInfo.Attack is AttackRanged))
            {
                return;
            }
            
            // AttackAOE is checked after AttackRanged, so area attacks are excluded even when they
            // are also ranged.
            if (damageInfo.Attack is AttackAOE)
            {
                return;
            }
            
            AttackRanged attack = damageInfo.Attack as AttackRanged;
            
            // Can't be intercepted or reflected.
            if (attack.AttackData.DefendedBy != DefenseType.Deflect)
            {
                return;
            }

            // A new roll is made for every qualifying miss, and the clone is resolved at once
            // against the original attacker.
            if (OEIRandom.FloatValue() < SoulMirrorData.ReflectChance)
            {
                attack.CloneAndResolveImmediately(Attacker);
            }
        }
	}
}
