using System;

namespace Game.GameData
{
	public class SpeakerGameData : Onyx.GameDataObject
	{
		#region Private Data
		public const System.String DataTypeID = "795265b6-48a5-40ba-82a5-b8ac182e6349";
		public const System.String BundleName = "speakers";

		private static SpeakerGameData s_empty;
		#endregion

		#region Public Properties
		public static SpeakerGameData Empty
		{
			get
			{
				if (!SpeakerGameData.s_empty)
				{
					SpeakerGameData.s_empty = new SpeakerGameData();
					SpeakerGameData.s_empty.InitEmptyGameDataObject();
				}
				return SpeakerGameData.s_empty;
			}
		}

		public SpeakerComponent SpeakerComponent
		{
			get;
			private set;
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

		#region Public Methods
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			this.SpeakerComponent = GetComponent(typeof(SpeakerComponent)) as SpeakerComponent;
			if (this.SpeakerComponent == null)
				this.SpeakerComponent = Game.GameData.SpeakerComponent.Empty;
		}
		#endregion
	}
}
