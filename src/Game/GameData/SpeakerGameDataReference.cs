using System;

namespace Game.GameData
{
	[System.Serializable]
	public class SpeakerGameDataReference : Onyx.GameDataReference
	{
		#region Private Data
		private static Guid[] s_dataTypeIDs =
		{
			new Guid(SpeakerGameData.DataTypeID),
		};

		private SpeakerGameData m_data;
		#endregion

		#region Public Methods
		public override System.Guid[] GetDataTypes()
		{
			return SpeakerGameDataReference.s_dataTypeIDs;
		}
		#endregion

		#region System
		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return this.Data;
		}
		#endregion

		#region Public Properties
		public SpeakerGameData Data
		{
			get
			{
				if (m_data)
					return m_data;
				AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();
			this.m_data = ResourceManager.GetGameDataObject(this.ID) as SpeakerGameData;
			if (!m_data)
			{
				this.m_data = SpeakerGameData.Empty;
				if (UnityEngine.Application.isPlaying)
					this.ID = System.Guid.Empty;
			}
		}

		public SpeakerComponent SpeakerComponent
		{
			get
			{
				if (m_data)
					return m_data.SpeakerComponent;
				AssignReference();
				return m_data.SpeakerComponent;
			}
		}

		///<summary>
		///Gender of the speaker. Determines what language and DOS files to use when determining the
		///dynamic voice over of a speaker's name.
		///</summary>
		public Gender Gender
		{
			get
			{
				return this.SpeakerComponent.Gender;
			}
		}

		///<summary>
		///DOS file for random chatter lines for a speaker. This is a catch-all voice-over for anything
		///the speaker will say at random, that are tuned to the speaker's location or state.
		///</summary>
		public System.Guid ChatterFile
		{
			get
			{
				return this.SpeakerComponent.ChatterFile;
			}
		}
		public SpeakerGameData ExternalChatterVO
		{
			get
			{
				return this.SpeakerComponent.ExternalChatterVO;
			}
		}
		public System.Guid ExternalChatterVOID
		{
			get
			{
				return this.SpeakerComponent.ExternalChatterVOID;
			}
		}

		///<summary>
		///Prefix for Chatter keys, to debug source of lines quickly. Confirm will mark all Chatter in loc
		///as complete.
		///</summary>
		public System.String ChatterPrefix
		{
			get
			{
				return this.SpeakerComponent.ChatterPrefix;
			}
		}

		///<summary>
		///String Event to play when this speaker talks
		///</summary>
		public System.String WwiseChatterEventOverride
		{
			get
			{
				return this.SpeakerComponent.WwiseChatterEventOverride;
			}
		}

		///<summary>
		///String Event to play when this speaker emotes of Alert idles
		///</summary>
		public System.String WwiseChatterVoiceOverride
		{
			get
			{
				return this.SpeakerComponent.WwiseChatterVoiceOverride;
			}
		}
		#endregion
	}
}
