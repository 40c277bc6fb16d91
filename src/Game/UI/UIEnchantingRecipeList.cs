/*
 * Loads a sibling UITreeList with the enchanting recipes for a given item. TreeList looks up the
 * required component the first time it is read, so Reload works whenever it is called.
 */
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(UITreeList))]
    public class UIEnchantingRecipeList : Onyx.OnyxBehavior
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

        public void Reload(Item modifiableItem)
        {
            TreeList.Load(new EnchantingTreeListRecipes(modifiableItem));
        }
    }
}
