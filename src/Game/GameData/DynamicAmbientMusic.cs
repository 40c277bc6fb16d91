/*
 * Holds a list of ambient music state items from the "audio" bundle, read through an attached
 * AmbientMusicDynamicStates component. A serializable reference resolves an ID to this data. Its
 * type ID differs from the one in DynamicAmbientMusicGameData, and the as-cast rejects the other
 * type, so a reference of one type never resolves to an object of the other.
 */
using Onyx;
using System;

namespace Game.GameData
{
	public class DynamicAmbientMusic : GameDataObject
	{
		public new const string DataTypeID = "7632eaf4-5951-4420-b338-1e8aff3d9724";

		public new const string BundleName = "audio";

		private static DynamicAmbientMusic s_empty;

		public new static DynamicAmbientMusic Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new DynamicAmbientMusic();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public AmbientMusicDynamicStates AmbientMusicDynamicStates
		{
			get;
			private set;
		}

		public AmbientMusicDynamicStateItem[] States => AmbientMusicDynamicStates.States;

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			// An absent states component is replaced by its Empty instance, and States then reads
			// from that.
			AmbientMusicDynamicStates = (GetComponent(typeof(AmbientMusicDynamicStates)) as AmbientMusicDynamicStates);
			if (AmbientMusicDynamicStates == null)
			{
				AmbientMusicDynamicStates = Game.GameData.AmbientMusicDynamicStates.Empty;
			}
		}
	}
	[Serializable]
	public class DynamicAmbientMusicReference : GameDataReference
	{
		private DynamicAmbientMusic m_data = null;

		private static Guid[] s_dataTypeIDs = new Guid[1]
		{
			new Guid("7632eaf4-5951-4420-b338-1e8aff3d9724")
		};

		public DynamicAmbientMusic Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				AssignReference();
				return m_data;
			}
		}

		/// <summary>
		/// Resolves the reference on first access; after that it reads the component straight from
		/// the cached data.
		/// </summary>
		public AmbientMusicDynamicStates AmbientMusicDynamicStates
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AmbientMusicDynamicStates;
				}
				AssignReference();
				return m_data.AmbientMusicDynamicStates;
			}
		}

		public AmbientMusicDynamicStateItem[] States => AmbientMusicDynamicStates.States;

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();
			m_data = (ResourceManager.GetGameDataObject(ID) as DynamicAmbientMusic);
			if (m_data == null)
			{
				m_data = DynamicAmbientMusic.Empty;
				// A failed lookup during play resets ID to Guid.Empty, and Data keeps returning
				// the cached Empty instance.
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}
	}
}
