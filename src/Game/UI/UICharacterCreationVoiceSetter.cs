/*
 * Acts as one toggle in the voice list. Clicking it assigns its voice set's speaker to the
 * creation character and to the target character's stats, then plays a chatter line on that
 * target. Repeated clicks on the already-chosen voice step through ChatterTypeOrder, so each press
 * previews a different line.
 */
using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI {
	public class UICharacterCreationVoiceSetter : UICharacterCreationToggleSetter {
		[SerializeField]
		private TMPro.TextMeshPro m_voiceSetLabel;

		private int m_clickCount;

		private CharacterStatsMutable m_targetStatsMutable;
		private CharacterStats m_targetStats;
		private GameObject m_targetGameObject;

		private PlayerVoiceGameData m_voiceSetStructure;
		public PlayerVoiceGameData VoiceSetStructure {
			get { return m_voiceSetStructure; }
			set {
				m_voiceSetStructure = value;
				// The label follows the assigned set's display name as soon as the set is
				// assigned.
				m_voiceSetLabel.text = m_voiceSetStructure.GetDisplayName();
			}
		}

		private List<ChatterEventType> m_chatterTypeOrder;
		public List<ChatterEventType> ChatterTypeOrder {
			get { return m_chatterTypeOrder; }
			set { m_chatterTypeOrder = value; }
		}

		protected override bool GetIsSelected() {
			// Selected only when both the voice set's speaker and the character's speaker are
			// present and their IDs match.
			return m_voiceSetStructure != null
				&& m_voiceSetStructure.SpeakerReference != null
				&& !m_voiceSetStructure.SpeakerReference.IsEmpty()
				&& !DataObject.IsNullOrEmpty(m_character.Speaker)
				&& m_character.Speaker.ID.Equals(m_voiceSetStructure.SpeakerReference.ID);
		}

		public override void Set() {
			// The target's stats components are cached and fetched again only when the manager's
			// target character changes.
			if (m_targetGameObject == null || UISingletonHudWindow<UICharacterCreationManager>.Instance.TargetCharacter != m_targetGameObject) {
				m_targetGameObject = UISingletonHudWindow<UICharacterCreationManager>.Instance.TargetCharacter;
				m_targetStats = m_targetGameObject.GetComponent<CharacterStats>();
				m_targetStatsMutable = m_targetGameObject.GetComponent<CharacterStatsMutable>();
			}

			// we're trying to cycle between variations on the same voice set
			if (m_character.Speaker == m_voiceSetStructure.SpeakerReference) {
				++m_clickCount;
			} else {
				SetSpeaker(m_voiceSetStructure.SpeakerReference);
				m_clickCount = 0;
			}

			Owner.SignalValueChanged( CharacterCreationValueType.Voice );

			ChatterEventType chatterType = GetChatterEventType();
			ChatterManager.Instance.StartSoundSetChatter( chatterType, m_targetGameObject, true );
		}

		public override void SignalValueChanged(CharacterCreationValueType type) {
			base.SignalValueChanged(type);
		}

		private void SetSpeaker(SpeakerGameData speakerData) {
			m_character.Speaker = speakerData;

			m_targetStats.OverrideStartingSpeakerData = speakerData;
			m_targetStatsMutable.SetSpeaker( speakerData );
		}

		private ChatterEventType GetChatterEventType() {
			if( ChatterTypeOrder == null || ChatterTypeOrder.Count == 0 ) {
				return ChatterEventType.InventoryFull;
			}
			// The counter wraps: with three chatter types, the fourth click on the same voice
			// reaches 3, resets to 0 and plays the first type again. An empty or missing order
			// always falls back to InventoryFull.
			if( m_clickCount >= ChatterTypeOrder.Count ) {
				m_clickCount = 0;
			}
			return ChatterTypeOrder[m_clickCount];
		}
	}
}
