/*
 * Holds one ability. A right-click on the separate Collider object opens an item inspection of
 * that ability for the character-creation window's target character, but only after Set has
 * supplied a non-null ability.
 */
using Game.GameData;
using UnityEngine;


namespace Game.UI
{
	public class UICharacterCreationAbilityIcon : MonoBehaviour
	{
		public UITexture Icon;
		public GameObject Collider;
		
		GenericAbilityGameData m_Ability;
		
		void Awake()
		{
			// The handler is attached to Collider's object rather than this one, so right-clicks
			// must land on Collider to open the inspection.
			UIEventListener.Get(Collider).onRightClick += OnChildRightClick;
		}
		
		void OnDestroy()
		{
			ComponentUtils.NullOutObjectReferences(this);
		}
		
		void OnChildRightClick(GameObject sender)
		{
			if (m_Ability != null)
			{
				UIItemInspectManager.Examine(m_Ability, UISingletonHudWindow<UICharacterCreationManager>.Instance.TargetCharacter, false);
			}
		}
		
		public void Set(GenericAbilityGameData ability)
		{
			m_Ability = ability;
		}
	}
}
