/*
 * Moves the attacking character to an unoccupied spot near its target as an attack. On entry it
 * fixes the destination and reserves it with a phantom mover sized to the owner. At impact it
 * moves the owner's transform there once, frees the reservation and restores visibility. An
 * interrupt turns both the teleport and BecomeInvisible into no-ops, and CleanUp releases any
 * remaining reservation and visibility state.
 */
using Game.GameData;
using System;
using System.IO;
using System.Text;
using Onyx;
using UnityEngine;

namespace Game
{
	#region Type

	[Serializable]
	public class TeleportAttack : AttackBase
	{
		public static readonly Guid TypeID = new Guid( "fabd9eeb-02b3-46b9-bfcf-06c9ac6dce0c" );

		public TeleportAttack()
		{
		}

		public TeleportAttackGameData TeleportAttackData
		{
			get { return AttackData as TeleportAttackGameData; }
		}

		public override string GetAnalyticName()
		{
			return "attack_teleport";
		}

		public override bool DropsTarget
		{
			get { return true; }
		}

		/// <summary>
		/// The destination is chosen once here, so later target movement does not change where the
		/// owner lands. The flags are reset so each entry can teleport once.
		/// </summary>
		protected override void EnterImpl()
		{
			m_ownerMover = Owner.GetComponent<Mover>();
			m_ownerTransform = Owner.transform;

			m_destination = GetDestination();

			m_triggeredTeleport = false;
			m_interrupted = false;

			CreatePhantomMover();

			base.EnterImpl();
		}

		protected override void HitFrameImpl()
		{
			base.HitFrameImpl();
		}

		protected override void ImpactImpl()
		{
			Teleport();
			BecomeVisible();

			base.ImpactImpl();
		}

		protected override void InterruptImpl()
		{
			m_interrupted = true;
			base.InterruptImpl();
		}

		protected override void CleanUp()
		{
			ClearPhantomMover();
			BecomeVisible();
			base.CleanUp();
		}

		void CreatePhantomMover()
		{
			// Reserves the destination with the owner mover's radius until the teleport or
			// clean-up frees it.
			m_phantomMover = PathFindingManager.Instance.PhantomMoverManager.Allocate( m_destination, m_ownerMover.Radius );
		}

		void ClearPhantomMover()
		{
			// Nulling the field lets Teleport and CleanUp both call this without freeing the same
			// reservation twice.
			if ( m_phantomMover != null )
			{
				PathFindingManager.Instance.PhantomMoverManager.Free( m_phantomMover );
				m_phantomMover = null;
			}
		}

		public void BecomeInvisible()
		{
			// Does nothing if already invisible or interrupted. Otherwise it drops all threats on
			// the owner, hides it, makes it untargetable and makes it evade everything.
			if ( m_isCasterInvisible || m_interrupted )
			{
				return;
			}

			m_ownerAi.BreakAllThreats( false );

			m_ownerStats.SetInvisible( true );
			m_isCasterInvisible = true;

			m_ownerHealth.SetIsTargetable( false );
			m_ownerStats.EvadeEverything = true;
		}

		public void BecomeVisible()
		{
			if ( m_isCasterInvisible )
			{
				m_ownerStats.SetInvisible( false );
				m_isCasterInvisible = false;

				m_ownerHealth.SetIsTargetable( true );
				m_ownerStats.EvadeEverything = false;
			}
		}

		Vector3 GetDestination()
		{
			Vector3 destination;

			if ( CurrentTargetStyle == TargetStyle.Object )
			{
				destination = NavMeshUtility.NearestUnoccupiedLocation( TargetObject, 10.0f, m_ownerMover );
			}
			else
			{
				destination = NavMeshUtility.NearestUnoccupiedLocation( TargetLocation, 10.0f, m_ownerMover );
			}
			return destination;
		}

		public virtual void Teleport()
		{
			// The flag limits the move to once per entry, and an interrupt prevents it entirely.
			if ( m_triggeredTeleport || m_interrupted )
			{
				return;
			}

			if ( m_ownerTransform != null )
			{
				m_ownerTransform.position = m_destination;
			}

			ClearPhantomMover();

			m_triggeredTeleport = true;
		}

		#region Persistence

		[Serializable]
		private class PersistentData
		{
			//none at this time
		}

		[NonSerialized]
		private int m_loadVersion = 0;
		public const int SaveVersion = 1;

		private bool m_isCasterInvisible = false;
		private Vector3 m_destination = Vector3.zero;

		private Mover m_ownerMover;
		protected Transform m_ownerTransform;
		private GameObject m_phantomMover;

		protected bool m_triggeredTeleport = false;
		private bool m_interrupted = false;

		public override Guid GetTypeID()
		{
			return TypeID;
		}

		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		public override void Save( BinaryWriter writer )
		{
			// Writes a version int ahead of the base data; LoadVersion1 reads that int back and
			// hands it to base.Load.
			PersistentUtils.WriteInt( writer, base.GetSaveVersion() );
			base.Save( writer );
		}

		public override void SaveJson( StringBuilder writer )
		{
			base.SaveJson( writer );
		}

		public override void Load( BinaryReader reader, int version )
		{
			m_loadVersion = version;
			// Only SaveVersion 1 is accepted; any other version throws.
			switch ( m_loadVersion )
			{
				case SaveVersion:
					LoadVersion1( reader );
					break;
				default:
					throw new Exception( "Invalid version number " + version + " passed into TeleportAttack." );
			}
		}

		public override void LoadJson( Newtonsoft.Json.JsonTextReader jsonReader )
		{
		}

		void LoadVersion1( BinaryReader reader )
		{
			int v = PersistentUtils.ReadInt( reader );
			base.Load( reader, v );
		}

		#endregion
	}

	#endregion
}
