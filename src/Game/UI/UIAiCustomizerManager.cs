/*
 * The AI customizer window: each party member's behaviour settings (how its decision trees are
 * chosen), the behaviour picker and a line that describes what the pointer rests on.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIAiCustomizerManager : UISingletonHudWindow<UIAiCustomizerManager>
	{
		public UIAiCustomizerManager()
		{
			WindowType = Game.GameData.WindowType.AICustomizer;
		}

		public class PartyMemberBehaviorSettings
		{
			public AIDecisionTreeSelectionType TreeSelectionType;
			/// The custom behaviour in each of the member's behaviour slots (null for none).
			public List<CustomAIBehavior> Behaviors = new List<CustomAIBehavior>(new CustomAIBehavior[BehaviorSlots]);
		}

		public const int BehaviorSlots = 4;

		public UIBehaviorPickerWindow BehaviorPickerWindow;
		public TMP_Text ScriptTooltipLabel;

		private readonly Dictionary<CharacterStats, PartyMemberBehaviorSettings> m_settings = new Dictionary<CharacterStats, PartyMemberBehaviorSettings>();

		public PartyMemberBehaviorSettings GetOrInitializePartyMemberBehaviorSettings(CharacterStats character)
		{
			PartyMemberBehaviorSettings settings;
			if (!m_settings.TryGetValue(character, out settings))
			{
				settings = new PartyMemberBehaviorSettings { TreeSelectionType = character.GetDecisionTreeSelectionType() };
				m_settings[character] = settings;
			}
			return settings;
		}

		public void SetScriptTooltip(string text)
		{
			if (ScriptTooltipLabel)
				ScriptTooltipLabel.text = text;
		}
	}
}
