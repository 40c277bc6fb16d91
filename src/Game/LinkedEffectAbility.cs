using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;

namespace Game
{
	/// <summary>
	/// Class for abilities that keep track of the status effects they have applied.
	/// </summary>
	[Serializable]
	public class LinkedEffectAbility : GenericAbility
	{
		#region Save & Load

		/// <summary>
		/// GUID for this type. It must be unique to be able to save and load this object.
		/// **DO NOT CHANGE** since it would change the savefile format and break it. 
		/// </summary>
		public static readonly System.Guid TypeID = new System.Guid( "18f01c06-4a22-43b8-9261-ee696f40ee2f" );

		/// <summary>
		/// Current save version number
		/// </summary>
		public const int SaveVersion = 1;

		/// <summary>
		/// When was this loaded? Some version handling code may need this later.
		/// </summary>
	    [NonSerialized]
		private int m_loadVersion = 0;

	    [Serializable]
	    private class PersistentData
	    {
	    }
		#endregion

		#region Variables


		ReadOnlyCollection<StatusEffectInstance> m_readonlyLinkedEffects;
		List<StatusEffectInstance> m_linkedEffects = new List<StatusEffectInstance>();
		#endregion

		#region Methods

		#region Save & Load

		public override System.Guid GetTypeID()
		{
			return LinkedEffectAbility.TypeID;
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

		public override void SaveJson( System.Text.StringBuilder writer )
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
				throw new Exception( "Invalid version number " + version + " passed into LinkedEffectAbility." );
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

		#region Convenience/Accessors

			public ReadOnlyCollection<StatusEffectInstance> LinkedEffects
			{
				get
				{
					if( null == m_readonlyLinkedEffects )
					{
						m_readonlyLinkedEffects = new ReadOnlyCollection<StatusEffectInstance>( m_linkedEffects );
					}
					return m_readonlyLinkedEffects;
				}
			}

			public override void HandleOnMyEffectApplied( StatusEffectInstance statusEffect )
			{
				m_linkedEffects.UniqueAdd( statusEffect );
			}

			public override void HandleOnMyEffectRemoved( StatusEffectInstance statusEffect )
			{
				m_linkedEffects.Remove( statusEffect );
			}

		#endregion

		#endregion
	}
}
