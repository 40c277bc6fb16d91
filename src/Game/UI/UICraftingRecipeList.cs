/*
 * Rebuilds the crafting recipe tree each time it is enabled from a fresh CraftingTreeListRecipes,
 * so categories are filtered again, then collapses the root's children.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UITreeList))]
	public class UICraftingRecipeList : OnyxBehavior
	{
        private UITreeList m_treeList;

        public UITreeList TreeList
        {
	        get
	        { 
		        if (m_treeList == null)
		        {
			        m_treeList = GetComponent<UITreeList>();
		        }
		        return m_treeList;		        
	        }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            
            TreeList.Load(new CraftingTreeListRecipes());
            TreeList.RootItem.ContractChildren();
        }
	}
}
