/*
 * Shows the conditional sets of one group as rows and keeps the list and the rows in step.
 * SetConditionals keeps the list by reference, repopulates, and creates one row per set. Adding,
 * removing and duplicating each change the list and then call SetConditionals again, which
 * rebuilds every row. Rows call back into RemoveConditional and DuplicateConditional from their
 * edit buttons.
 */
using Game.GameData;
using System.Collections.Generic;

namespace Game.UI
{
    public class UIBehaviorConditionalSetItemGrid : UIPopulator
    {
        private List<AIConditionalSet> m_conditionalSets;
        public UIMultiSpriteImageButton AddButton;

        protected override void OnyxStart()
        {
            base.OnyxStart();
            AddButton.onClick += OnAddButtonClicked;
        }

        public void SetConditionals(List<AIConditionalSet> conditionalSets)
        {
            m_conditionalSets = conditionalSets;
            Populate();
            // Example: with 3 sets, rows 0 and 1 show the And label and row 2, the last one, does
            // not.
            for(int i = 0; i < m_conditionalSets.Count; i++)
            {
                UIBehaviorConditionalSetGridItem item = ActivateClone<UIBehaviorConditionalSetGridItem>();

                //Do not show the And for the last item
                item.SetConditionalSet(this, m_conditionalSets[i], i != m_conditionalSets.Count - 1);
                // With a single set, the non-duplicate edit buttons are disabled, so the last
                // conditional cannot be deleted from here; duplicate stays usable.
                if (UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit)
                {
                    item.SetNonDuplicateEditButtonsEnabled(m_conditionalSets.Count > 1);
                }
            }
            AddButton.gameObject.SetActive(UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit);
        }

        public void OnAddButtonClicked(UnityEngine.GameObject go)
        {
            AIConditionalSet defaultSet = new AIConditionalSet();
            // The new set starts with default values. The picker then opens with delete-on-cancel,
            // so backing out of the picker removes the set again.
            defaultSet.InitDefault();
            m_conditionalSets.Add(defaultSet);

            UIBehaviorConditionalSetGridItem lastItem = m_clones[ActiveChildCount - 1].GetComponent<UIBehaviorConditionalSetGridItem>();
            lastItem.AndLabel.gameObject.SetActive(true);

            UIBehaviorConditionalSetGridItem obj = ActivateClone<UIBehaviorConditionalSetGridItem>();
            obj.SetConditionalSet(this, defaultSet, false);
            UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ScriptPickerWindow.Show(obj, true);

            SetConditionals(m_conditionalSets);
        }

        public void UpdateConditionalScriptSet(UIBehaviorConditionalSetGridItem source, AIConditionalSet newConditionalScriptSet)
        {
            // The row's position among the clones is used as the index into the list.
            int index = GetCloneIndex(source.gameObject);
            m_conditionalSets[index] = newConditionalScriptSet;
        }        

        public void RemoveConditional(AIConditionalSet item)
        {
            m_conditionalSets.Remove(item);
            SetConditionals(m_conditionalSets);
        }

        public void DuplicateConditional(AIConditionalSet item)
        {
            AIConditionalSet duplicate = item.Duplicate();
            m_conditionalSets.Add(duplicate);

            UIBehaviorConditionalSetGridItem obj = ActivateClone<UIBehaviorConditionalSetGridItem>();
            obj.SetConditionalSet(this, duplicate, false);
            SetConditionals(m_conditionalSets);
        }
    }
}
