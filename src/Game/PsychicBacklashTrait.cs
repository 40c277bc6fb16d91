/*
 * A passive ability that casts itself automatically at whoever hits its owner with a will-defended
 * attack, as long as it is ready. Its save data is the base ability's data, preceded by the base
 * class's save version so that loading can pass that version back to the base Load.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
	[Serializable]
	public class PsychicBacklashTrait : GenericAbility
	{
		public static readonly Guid TypeID =
			new Guid( "89c1007f-3b01-493d-bd79-b6bb470122d8" );
		public override Guid GetTypeID()
		{
			return TypeID;
		}
		
		[NonSerialized]
		private int m_loadVersion = 0;
		public const int SaveVersion = 1;
		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		[Serializable]
		private class PersistentData 
		{
		}
		
		/// <summary>
		/// Writing the base version first lets LoadVersion1 read it back and pass it to base.Load,
		/// so the two methods must stay in step.
		/// </summary>
		public override void Save( BinaryWriter writer )
		{
			PersistentUtils.WriteInt( writer, base.GetSaveVersion() );
			
			base.Save( writer );
		}
		
		public override void SaveJson( StringBuilder writer )
		{
			base.SaveJson( writer );
		}
		
		/// <summary>
		/// Only version 1 is accepted, and any other version throws.
		/// </summary>
		public override void Load( BinaryReader reader, int version )
		{
			m_loadVersion = version;
			
			switch( m_loadVersion )
			{
			case 1:
				LoadVersion1( reader );
				break;
			default:
				throw new Exception( "Invalid version number " + version + " passed into PsychicBacklashTrait." );
			}
		}
		
		public override void LoadJson( JsonTextReader jsonReader )
		{
		}
		
		private void LoadVersion1( BinaryReader reader )
		{
			int baseVersion = PersistentUtils.ReadInt( reader );
			base.Load( reader, baseVersion );
		}

		/// <summary>
		/// All three conditions must hold. For example, a will-defended hit with a null attacker
		/// does nothing. The cast targets the attacker and passes along the attack that caused the
		/// damage.
		/// </summary>
		protected override void HandleStatsOnPostDamageApplied( GameObject source, CombatEventArgs args )
		{
			if( Ready &&
				args.Damage.DefendedBy == DefenseType.Will &&
				args.Attacker != null )
			{
				CastAutomatically( args.Attacker, args.Damage.Attack );
			}
		}

		protected override bool OverrideEffectApplication => true;
	}
}
