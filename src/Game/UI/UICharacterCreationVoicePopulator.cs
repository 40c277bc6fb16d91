/*
 * Fills a list with one voice setter per player voice set that matches the active creation
 * character's gender, rebuilding it each time the component is enabled. Sets are sorted by display
 * name, and those whose conditionals evaluate true become clones in that order. The
 * gender-matching set with an empty chatter file is held back and added last as the default.
 */
using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI {
	public class UICharacterCreationVoicePopulator : UIPopulator {
		public List<ChatterEventType> ChatterTypeOrder = new List<ChatterEventType>();

		private CharacterCreationCharacter m_character {
			get { return UISingletonHudWindow<UICharacterCreationManager>.Instance.ActiveCharacter; }
		}

		protected override void OnyxEnable() {
			base.OnyxEnable();

			Repopulate();
		}

		private UICharacterCreationVoiceSetter ActivateClone(PlayerVoiceGameData voiceSet) {
			UICharacterCreationVoiceSetter ret = ActivateClone<UICharacterCreationVoiceSetter>();
			ret.VoiceSetStructure = voiceSet;
			ret.ChatterTypeOrder = ChatterTypeOrder;
			return ret;
		}

		private void Repopulate() {
			// The template must carry a UICharacterCreationVoiceSetter because every clone is
			// fetched as that type. Otherwise the list is left untouched and an error is logged.
			if (RootPopulatedObject.GetComponent<UICharacterCreationVoiceSetter>()) {
				ClearClones();

				List<PlayerVoiceGameData> voiceSets = new List<PlayerVoiceGameData>();
				ResourceManager.GetGameDataObjects(voiceSets);

				if (voiceSets.Count > 0) {
					voiceSets.Sort((PlayerVoiceGameData x, PlayerVoiceGameData y) => {
						return String.Compare(x.GetDisplayName(), y.GetDisplayName());
					});

					PlayerVoiceGameData defaultSet = null;

					foreach (PlayerVoiceGameData data in voiceSets) {
						// Sets without a speaker are skipped before any gender test.
						if (DataObject.IsNullOrEmpty(data.SpeakerReference)) {
							continue;
						}

						// default
						if (data.SpeakerReference.Gender.Equals(m_character.Gender.GenderComponent.Type)
							&& data.SpeakerReference.ChatterFile.Equals(Guid.Empty)) {
							// If several sets qualify as default, the last one in sorted order
							// wins and is the only one shown. The default also bypasses the
							// conditionals check.
							defaultSet = data;
							continue;
						}

						if (data.SpeakerReference.Gender.Equals(m_character.Gender.GenderComponent.Type) && ScriptManager.EvaluateExpression(data.Conditionals)) {
							UICharacterCreationVoiceSetter setter = ActivateClone(data);
							setter.name = "PlayerVoiceSet_" + data.SpeakerReference.Gender + "_" + data.GetDisplayName();
							setter.SignalValueChanged(CharacterCreationValueType.Voice);
							continue;
						}
					}

					// default
					if (defaultSet != null) {
						UICharacterCreationVoiceSetter setter = ActivateClone(defaultSet);
						setter.name = "PlayerVoiceSet_" + defaultSet.SpeakerReference.Gender + "_" + defaultSet.GetDisplayName();
						setter.SignalValueChanged(CharacterCreationValueType.Voice);
					}
				}

				// The template itself is hidden so that only the clones appear.
				RootPopulatedObject.SetActive(false);
			} else {
				Debug.LogError("Error: RootPopulatedObject on " + name + " is missing its UICharacterCreationVoiceSetter component");
			}
		}
	}
}
