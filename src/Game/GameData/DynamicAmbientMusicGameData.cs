/*
 * Combines a music track name with default and custom ambient music states for records in the
 * "audio" bundle, each taken from its own component on the record. AssignComponentLinks fills all
 * three component properties, and Track, States and CustomStates forward to them, so those reads
 * need it to have run first. A serializable reference looks its ID up once, keeps the result in
 * m_data, and exposes the same three components and forwarded values.
 */
using Onyx;
using System;

namespace Game.GameData
{
	public class DynamicAmbientMusicGameData : GameDataObject
	{
		public new const string DataTypeID = "1432eaf4-5951-4830-b33c-1e8aff3da3df";

		public new const string BundleName = "audio";

		private static DynamicAmbientMusicGameData s_empty;

		public new static DynamicAmbientMusicGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new DynamicAmbientMusicGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public MusicTrackComponent MusicTrackComponent
		{
			get;
			private set;
		}

		public AmbientMusicDynamicStates AmbientMusicDynamicStates
		{
			get;
			private set;
		}

		public AmbientMusicCustomDynamicStates AmbientMusicCustomDynamicStates
		{
			get;
			private set;
		}

		public string Track => MusicTrackComponent.Track;

		public AmbientMusicDynamicStateItem[] States => AmbientMusicDynamicStates.States;

		public AmbientMusicCustomDynamicState[] CustomStates => AmbientMusicCustomDynamicStates.CustomStates;

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			// The three lookups are independent: each missing component falls back to its own
			// Empty instance without affecting the others. A record with only a track therefore
			// still gets Empty state components.
			MusicTrackComponent = (GetComponent(typeof(MusicTrackComponent)) as MusicTrackComponent);
			if (MusicTrackComponent == null)
			{
				MusicTrackComponent = Game.GameData.MusicTrackComponent.Empty;
			}
			AmbientMusicDynamicStates = (GetComponent(typeof(AmbientMusicDynamicStates)) as AmbientMusicDynamicStates);
			if (AmbientMusicDynamicStates == null)
			{
				AmbientMusicDynamicStates = Game.GameData.AmbientMusicDynamicStates.Empty;
			}
			AmbientMusicCustomDynamicStates = (GetComponent(typeof(AmbientMusicCustomDynamicStates)) as AmbientMusicCustomDynamicStates);
			if (AmbientMusicCustomDynamicStates == null)
			{
				AmbientMusicCustomDynamicStates = Game.GameData.AmbientMusicCustomDynamicStates.Empty;
			}
		}
	}
	[Serializable]
	public class DynamicAmbientMusicGameDataReference : GameDataReference
	{
		private DynamicAmbientMusicGameData m_data = null;

		private static Guid[] s_dataTypeIDs = new Guid[1]
		{
			new Guid("1432eaf4-5951-4830-b33c-1e8aff3da3df")
		};

		public DynamicAmbientMusicGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				// On a cache miss, AssignReference fills m_data and uses
				// DynamicAmbientMusicGameData.Empty if the lookup fails, so this never returns
				// null.
				AssignReference();
				return m_data;
			}
		}

		public MusicTrackComponent MusicTrackComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.MusicTrackComponent;
				}
				AssignReference();
				return m_data.MusicTrackComponent;
			}
		}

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

		public AmbientMusicCustomDynamicStates AmbientMusicCustomDynamicStates
		{
			get
			{
				if (m_data != null)
				{
					return m_data.AmbientMusicCustomDynamicStates;
				}
				AssignReference();
				return m_data.AmbientMusicCustomDynamicStates;
			}
		}

		/// <summary>
		/// These forwarders go through the component getters above, so the first read of Track,
		/// States or CustomStates also triggers the lookup.
		/// </summary>
		public string Track => MusicTrackComponent.Track;

		public AmbientMusicDynamicStateItem[] States => AmbientMusicDynamicStates.States;

		public AmbientMusicCustomDynamicState[] CustomStates => AmbientMusicCustomDynamicStates.CustomStates;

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
			// The cast rejects DynamicAmbientMusic objects and any other type, treating them like
			// a missing entry. During play the ID is then set to Guid.Empty.
			m_data = (ResourceManager.GetGameDataObject(ID) as DynamicAmbientMusicGameData);
			if (m_data == null)
			{
				m_data = DynamicAmbientMusicGameData.Empty;
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}
	}
}
