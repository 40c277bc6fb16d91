/*
 * This is a serializable handle that stores an ID and resolves it to a
 * SliderAudioEventListGameData on first use, caching the result.
 */
using System;

namespace Game.GameData
{
	[System.Serializable]
	public class SliderAudioEventListGameDataReference : Onyx.GameDataReference
	{
		#region Private Data
		private static Guid[] s_dataTypeIDs =
		{
			new Guid(SliderAudioEventListGameData.DataTypeID),
		};

		private SliderAudioEventListGameData m_data;
		#endregion

		#region Public Methods
		public override System.Guid[] GetDataTypes()
		{
			return SliderAudioEventListGameDataReference.s_dataTypeIDs;
		}
		#endregion

		#region System
		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return this.Data;
		}
		#endregion

		#region Public Properties
		public SliderAudioEventListGameData Data
		{
			get
			{
				// Resolution waits until the first read, so an ID set in data is not looked up
				// until something needs it.
				if (m_data)
					return m_data;
				AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			this.m_data = ResourceManager.GetGameDataObject(this.ID) as SliderAudioEventListGameData;
			// A lookup that misses, or returns another type, falls back to the shared Empty
			// object. During play the ID is also cleared, so the reference no longer names the
			// missing entry.
			if (!m_data)
			{
				this.m_data = SliderAudioEventListGameData.Empty;
				if (UnityEngine.Application.isPlaying)
					this.ID = System.Guid.Empty;
			}
		}

		public SliderAudioEventList SliderAudioEventList
		{
			get
			{
				// This goes through the same lazy resolution as Data, so it never reads the
				// component from an unresolved field.
				if (m_data)
					return m_data.SliderAudioEventList;
				AssignReference();
				return m_data.SliderAudioEventList;
			}
		}

		///<summary>
		///Audio EventList
		///</summary>
		public SliderAudioItem[] AudioEventList
		{
			get
			{
				return this.SliderAudioEventList.AudioEventList;
			}
		}
		#endregion
	}
}
