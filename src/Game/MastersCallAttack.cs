using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;

namespace Game
{
	/// <summary>
	/// An attack that calls forth allies to charge and explode at the command of his masters.
	/// </summary>
	[Serializable]
	public class MastersCallAttack : TeleportAttack
	{
		#region Save & Load

		/// <summary>
		/// GUID for this type. It must be unique to be able to save and load this object.
		/// **DO NOT CHANGE** since it would change the savefile format and break it. 
		/// </summary>
		public static readonly System.Guid TypeID = new System.Guid( "11e6fdc7-11ef-4502-830d-ed3bfe812425" );

		/// <summary>
		/// Current save version number
		/// </summary>
		public const int SaveVersion = 1;

		/// <summary>
		/// When was this loaded? Some version handling code may need this later.
		/// </summary>
	    [System.NonSerialized]
		private int m_loadVersion = 0;

	    [Serializable]
	    private class PersistentData
	    {
	    }
		#endregion

		#region Methods

		#region Save & Load

		public override System.Guid GetTypeID()
		{
			return MastersCallAttack.TypeID;
		}

		/// <summary>
		/// Returns the version number of save data saved with this GameSerializableObject
		/// </summary>
		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		/// <summary>
		/// Save this object.
		/// </summary>
		public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

			base.Save( writer );
		}

		public override void SaveJson( StringBuilder writer )
		{
			base.SaveJson( writer );
		}

		public override void Load(BinaryReader reader, int version)
		{
			// Store this so we can do version handling.
			m_loadVersion = version;

			// version = the version from the file to load from (i.e. the old one!!!)
			switch( m_loadVersion )
			{
			case 1:
				LoadVersion1( reader );
				return;

			default:
				throw new Exception( "Invalid version number " + version + " passed into MastersCallAttack." );
			}
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

        private void LoadVersion1(BinaryReader reader)
        {
            int baseVersion = PersistentUtils.ReadInt(reader);
			base.Load(reader, baseVersion);
		}

		#endregion

		public GameData.MastersCallAttackGameData MastersCallData
		{
			get
			{
				return this.AttackData as GameData.MastersCallAttackGameData;
			}
		}

		public override string GetAnalyticName()
		{
			return "attack_mastersCall";
		}
		
		protected override void ImpactImpl()
		{
			HandleBeam(Owner, TargetObject);

			base.ImpactImpl();
		}

		#endregion
	}
}
