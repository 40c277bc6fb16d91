/*
 * Greys out a recipe category in the crafting tree when none of its child recipes can be made at
 * the crafting manager's ForLocation, and sets its extra buttons to match. The check runs on the
 * first LateUpdate after each enable rather than in OnEnable, and again whenever the manager
 * raises OnRecipeCrafted; the subscription is dropped on destroy.
 */
using Game.GameData;
using Onyx;
using Game;
using UnityEngine;

namespace Game.UI
{
	public class UICraftingRecipeCategory : OnyxBehavior
	{
		[SerializeField]
		private UIImageButtonRevised[] m_additionalButtons;
		private UITreeListItem m_treeItem;
		private bool m_firstUpdate = true;

		protected override void OnyxAwake ()
		{
			base.OnyxAwake();
			m_treeItem = GetComponent<UITreeListItem>();      
			UISingletonHudWindow<UICraftingManager>.Instance.OnRecipeCrafted.Subscribe(OnRecipeCrafted);
		}

		protected override void OnyxEnable ()
		{
			base.OnyxEnable();
			// Defers the check to the next LateUpdate after enabling.
			m_firstUpdate = true;
		}
	    
		protected override void OnyxLateUpdate ()
		{
			base.OnyxLateUpdate();

			if (m_firstUpdate)
			{
				UpdateAppearEnabled();
				m_firstUpdate = false;
			}
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			// Unsubscribe if there is a UICraftingManager that still exists
			if (UISingletonHudWindow<UICraftingManager>.Instance != null)
			{
				OnyxEventUtility.UnsubscribeSafe<System.Action>(UISingletonHudWindow<UICraftingManager>.Instance.OnRecipeCrafted, OnRecipeCrafted);
			}
		}

		private void OnRecipeCrafted()
		{
			UpdateAppearEnabled();		
		}
		
		private void UpdateAppearEnabled()
		{
			bool isActive = false;
			//Check every child recipe
			foreach (UITreeListItem recipeItem in m_treeItem.Children)
			{
				RecipeData recipeData = recipeItem.Data as RecipeData;
				// A child without RecipeData counts as active, so one such child keeps the
				// category enabled; a category with no children is disabled.
				if (recipeData == null || recipeData.CanCreate(UISingletonHudWindow<UICraftingManager>.Instance.ForLocation))
				{
					isActive = true;
					break;
				}
			}

			//Enable or Disable the crafting list
			m_treeItem.SetVisualDisabled(!isActive);

			//Enable or Disable the create buttons for the recipes
			foreach (UIImageButtonRevised button in m_additionalButtons)
			{
				button.SetAppearEnabled(isActive);
			}
		}
	    
	}
}
