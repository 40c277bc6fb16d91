/*
 * Combines a music track name, a default combat music state and an array of custom combat states
 * for records in the "audio" bundle, each read from its own component. AssignComponentLinks sets
 * the three component properties, falling back to each component's Empty instance, and must run
 * before Track, DefaultState or CustomStates are read. A serializable reference resolves its ID to
 * this data on first access, caches it, and forwards the same values.
 */
using Onyx;
using System;

namespace Game.GameData
{
	public class DynamicCombatMusicGameData : GameDataObject
	{
		public new const string DataTypeID = "b9d4d106-7610-4f06-8175-cf93f361ed10";

		public new const string BundleName = "audio";

		private static DynamicCombatMusicGameData s_empty;

		public new static DynamicCombatMusicGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new DynamicCombatMusicGameData();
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

		public CombatMusicDynamicStates CombatMusicDynamicStates
		{
			get;
			private set;
		}

		public CombatMusicCustomDynamicStates CombatMusicCustomDynamicStates
		{
			get;
			private set;
		}

		public string Track => MusicTrackComponent.Track;

		/// <summary>
		/// Unlike the custom states, DefaultState is a single state rather than an array.
		/// </summary>
		public CombatMusicDynamicState DefaultState => CombatMusicDynamicStates.DefaultState;

		public CombatMusicCustomDynamicState[] CustomStates => CombatMusicCustomDynamicStates.CustomStates;

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			// The components are linked in order: track, then default states, then custom states.
			// Each null result is replaced separately, so one missing component does not change
			// the others.
			MusicTrackComponent = (GetComponent(typeof(MusicTrackComponent)) as MusicTrackComponent);
			if (MusicTrackComponent == null)
			{
				MusicTrackComponent = Game.GameData.MusicTrackComponent.Empty;
			}
			CombatMusicDynamicStates = (GetComponent(typeof(CombatMusicDynamicStates)) as CombatMusicDynamicStates);
			if (CombatMusicDynamicStates == null)
			{
				CombatMusicDynamicStates = Game.GameData.CombatMusicDynamicStates.Empty;
			}
			CombatMusicCustomDynamicStates = (GetComponent(typeof(CombatMusicCustomDynamicStates)) as CombatMusicCustomDynamicStates);
			if (CombatMusicCustomDynamicStates == null)
			{
				CombatMusicCustomDynamicStates = Game.GameData.CombatMusicCustomDynamicStates.Empty;
			}
		}
	}
	[Serializable]
	public class DynamicCombatMusicGameDataReference : GameDataReference
	{
		private DynamicCombatMusicGameData m_data = null;

		private static Guid[] s_dataTypeIDs = new Guid[1]
		{
			new Guid("b9d4d106-7610-4f06-8175-cf93f361ed10")
		};

		public DynamicCombatMusicGameData Data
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

		public CombatMusicDynamicStates CombatMusicDynamicStates
		{
			get
			{
				if (m_data != null)
				{
					return m_data.CombatMusicDynamicStates;
				}
				AssignReference();
				return m_data.CombatMusicDynamicStates;
			}
		}

		/// <summary>
		/// Like the other component getters, this resolves the reference only while m_data is null.
		/// Once a value is cached there is no further lookup, even if that value is the Empty
		/// fallback.
		/// </summary>
		public CombatMusicCustomDynamicStates CombatMusicCustomDynamicStates
		{
			get
			{
				if (m_data != null)
				{
					return m_data.CombatMusicCustomDynamicStates;
				}
				AssignReference();
				return m_data.CombatMusicCustomDynamicStates;
			}
		}

		public string Track => MusicTrackComponent.Track;

		public CombatMusicDynamicState DefaultState => CombatMusicDynamicStates.DefaultState;

		public CombatMusicCustomDynamicState[] CustomStates => CombatMusicCustomDynamicStates.CustomStates;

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
			m_data = (ResourceManager.GetGameDataObject(ID) as DynamicCombatMusicGameData);
			if (m_data == null)
			{
				// During play the failed ID is cleared to Guid.Empty; in the editor it is kept, so
				// the serialized value is not overwritten.
				m_data = DynamicCombatMusicGameData.Empty;
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}
	}
}
