/*
 * Greys out one recipe row in the crafting tree when its recipe can't be made. It reads the
 * UITreeListItem's data as RecipeData and checks CanCreate at the crafting manager's ForLocation,
 * both on enable and whenever the manager raises OnRecipeCrafted, and unsubscribes on destroy.
 */
using Game.GameData;
using OEIFormats.FlowCharts;
using Onyx;
using Game;
using UnityEngine;

namespace Game.UI
{
    public class UICraftingRecipe : OnyxBehavior
    {
	    private UITreeListItem m_treeItem;

	    protected override void OnyxAwake ()
	    {
		    base.OnyxAwake();
		    m_treeItem = GetComponent<UITreeListItem>();
			UISingletonHudWindow<UICraftingManager>.Instance.OnRecipeCrafted.Subscribe(OnRecipeCrafted);
	    }

	    protected override void OnyxEnable ()
	    {
		    base.OnyxEnable();
			UpdateAppearEnabled();		    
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
		
	    private void UpdateAppearEnabled ()
	    {
		    RecipeData recipeData = m_treeItem.Data as RecipeData;
		    // An item whose data is not RecipeData is shown disabled as well.
		    m_treeItem.SetVisualDisabled(recipeData == null || !recipeData.CanCreate(UISingletonHudWindow<UICraftingManager>.Instance.ForLocation));
	    }


	    
	    
    }
}
