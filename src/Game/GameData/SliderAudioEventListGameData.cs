/*
 * Holds an audio-bundle game data object whose only payload is an array of slider audio items,
 * read through a linked component. AssignComponentLinks must run before AudioEventList is read,
 * because that property dereferences the linked component. A shared Empty instance stands in
 * wherever no real data exists.
 */
using System;

namespace Game.GameData
{
	public class SliderAudioEventListGameData : Onyx.GameDataObject
	{
		#region Private Data
		public const System.String DataTypeID = "8070ef39-6728-498b-8829-0951550c2fa1";
		public const System.String BundleName = "audio";

		private static SliderAudioEventListGameData s_empty;
		#endregion

		#region Public Properties
		public static SliderAudioEventListGameData Empty
		{
			get
			{
				// The empty instance is created and initialised on first access, then cached in
				// the static field so every caller shares it.
				if (!SliderAudioEventListGameData.s_empty)
				{
					SliderAudioEventListGameData.s_empty = new SliderAudioEventListGameData();
					SliderAudioEventListGameData.s_empty.InitEmptyGameDataObject();
				}
				return SliderAudioEventListGameData.s_empty;
			}
		}

		public SliderAudioEventList SliderAudioEventList
		{
			get;
			private set;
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

		#region Public Methods
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			this.SliderAudioEventList = GetComponent(typeof(SliderAudioEventList)) as SliderAudioEventList;
			// A missing component is replaced by the component's own Empty value, so
			// AudioEventList reads from that instead of dereferencing null.
			if (this.SliderAudioEventList == null)
				this.SliderAudioEventList = Game.GameData.SliderAudioEventList.Empty;
		}
		#endregion
	}
}
