/*
 * Resolves a serialized ID into PlayerVoiceGameData on first access, caches it in m_data, and
 * falls back to PlayerVoiceGameData.Empty when the lookup fails. Every voice property below
 * forwards through PlayerVoiceComponent, so reading any of them triggers the same lazy resolution.
 */
using System;
using UnityEngine;
using Onyx;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	///<summary>
	///Placeholder class that generates gamedata references for player voices.
	///</summary>
	[Serializable]
	public class PlayerVoiceGameDataReference : GameDataReference
	{
		private PlayerVoiceGameData m_data;

		private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("0191298e-dc38-426f-b30a-431eefcf9a13") };

		public PlayerVoiceGameDataReference () {}

		public override Guid[] GetDataTypes () { return s_dataTypeIDs; }

		protected override GameDataObject GetGameDataObject ()
		{
			return Data;
		}

		public PlayerVoiceGameData Data
		{
			get
			{
				if (m_data != null)
					return m_data;

				AssignReference ();
				return m_data;
			}
		}

		public override void AssignReference ()
		{
			base.AssignReference ();
			// The as cast yields null both when nothing is found for ID and when the found object
			// is another type, and both cases take the fallback below.
			m_data = ResourceManager.GetGameDataObject(ID) as PlayerVoiceGameData;
			if (m_data == null)
			{
				m_data = PlayerVoiceGameData.Empty;
				if ( Application.isPlaying )
				{
					// Outside play mode the unresolved ID is kept; only at runtime is it reset to
					// Guid.Empty.
					ID = Guid.Empty;
				}
			}
		}

		public PlayerVoiceComponent PlayerVoiceComponent
		{
			get
			{
				if (m_data != null)
					return m_data.PlayerVoiceComponent;

				AssignReference();
				return m_data.PlayerVoiceComponent;
			}
		}

		public int DisplayName { get { return PlayerVoiceComponent.DisplayName;} }
		public string GetDisplayName() { return PlayerVoiceComponent.GetDisplayName(); }
		public string GetDisplayName(Gender gender) { return PlayerVoiceComponent.GetDisplayName(gender); }

		public SpeakerGameData SpeakerReference { get { return PlayerVoiceComponent.SpeakerReference; } }

		public Guid SpeakerReferenceID { get { return PlayerVoiceComponent.SpeakerReferenceID; } }

		public ConditionalExpression Conditionals { get { return PlayerVoiceComponent.Conditionals; } }

	}
}
