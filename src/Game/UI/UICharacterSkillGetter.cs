/*
 * Shows a skill value for the selected character as localized text, for the skill chosen by a
 * separate skill selector. The skill selector is subscribed before the character parent is found,
 * and a change to either selection reloads the label.
 */
namespace Game.UI
{
	using UnityEngine;
	using TMPro;
	using Game.GameData;

	[ClassTooltip("Fills the attached label with the value of the specified skill for the selected character.")]
	[RequireComponent(typeof(TextMeshPro))]
	public class UICharacterSkillGetter :  UIParentCharacterSelectorListener
	{
		TextMeshPro						m_label;
		ISelectAnObject<SkillGameData>	m_skillSelector;
		
		public override void FindParent()
		{
			// A skill change goes through ReloadCharacter, so both selections are read again
			// together.
			UIParentSelectorListener<SkillGameData>.FindAndSubscribe(ref m_skillSelector, transform, OnSelectedSkillChanged);
			base.FindParent();
		}
		
		void OnSelectedSkillChanged()
		{
			ReloadCharacter();
		}
		
		protected override void ReloadCharacter()
		{
			base.ReloadCharacter();

			CheckFindParent();

			//look for attached label
			if(m_label == null)
			{
				m_label = GetComponent<TextMeshPro>();
			}
			//get the skill value for the selected character
			if(ParentInstanceSelector != null &&
			   ParentInstanceSelector.SelectedObject != null)
			{
				m_label.text = ParentInstanceSelector.SelectedObject.CalculateSkill(m_skillSelector.SelectedObject).ToStringLocal();
			}
		}
	}
}
