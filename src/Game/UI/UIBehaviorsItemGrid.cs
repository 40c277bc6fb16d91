/*
 * Lists the AI behaviors available to the current character and lets the user add new ones.
 * SetBehaviors keeps the full list but shows only behaviors that support either class filter. It
 * then makes the first shown behavior the editor's current one. OnAddButtonClicked builds a
 * default behavior, appends it and selects it. SetActiveBehavior highlights the button whose
 * behavior matches the selection.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{

    public class UIBehaviorsItemGrid : UIPopulator
    {
        private List<CustomAIBehavior> m_behaviors;
        public UIMultiSpriteImageButton AddButton;

        protected override void OnyxStart()
        {
            base.OnyxStart();
            AddButton.onClick += OnAddButtonClicked;
        }

        public void SetBehaviors(List<CustomAIBehavior> behaviors, CharacterClassGameData classFilter, CharacterClassGameData classFilter2)
        {
            m_behaviors = behaviors;
            Populate();
            CustomAIBehavior firstBehavior = null;
            for (int i = 0; i < behaviors.Count; i++)
            {
                // A behavior matching both filters still gets only one row. The first match in
                // list order becomes current, or null if nothing matches.
                if (behaviors[i].SupportedClasses.Contains(classFilter) || behaviors[i].SupportedClasses.Contains(classFilter2))
                {
                    UIBehaviorGridItem obj = ActivateClone<UIBehaviorGridItem>();
                    obj.SetBehavior(behaviors[i]);
                    if (firstBehavior == null)
                    {
                        firstBehavior = behaviors[i];
                    }
                }
            }
            UISingletonHudWindow<UIAIBehaviorEditor>.Instance.SetCurrentBehavior(firstBehavior);
        }

        public void OnAddButtonClicked(GameObject go)
        {
            CustomAIBehavior defaultBehavior = new CustomAIBehavior();
            defaultBehavior.Init();
            IHasCharacterClasses iHasClasses = UISingletonHudWindow<UIAIBehaviorEditor>.Instance.CurrentCharacterReference;
            // Classes and the default name are set only when the reference character passes this
            // check; otherwise the behavior keeps whatever Init gave it.
            if ((OnyxBehavior)iHasClasses)
            {
                foreach (var classData in iHasClasses.GetClasses())
                {
                    // Empty class slots are skipped.
                    if (!DataObject.IsNullOrEmpty(classData))
                    {
                        defaultBehavior.SupportedClasses.Add(classData);
                    }
                }

                defaultBehavior.GenerateDefaultName(GuiStringTable.GetText(IHasCharacterClassesUtility.GetClassTitleStringID(iHasClasses)));
            }

            // The behavior is added to the same list object that SetBehaviors stored, not to a
            // copy.
            m_behaviors.Add(defaultBehavior);
            // Assumes Init leaves at least one conditional action set holding at least one action
            // set. The reference character's first valid ability is used, or Attack when it has
            // none.
            if (UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ValidAbilitiesToSelectFromReferenceCharacter.Count > 0)
            {                
                defaultBehavior.ConditionalActionSets[0].ActionSets[0].SetAbility(UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ValidAbilitiesToSelectFromReferenceCharacter[0]);
            }
            else
            {                
                defaultBehavior.ConditionalActionSets[0].ActionSets[0].SetActionType(CustomAIActionType.Attack);
            }

            UIBehaviorGridItem obj = ActivateClone<UIBehaviorGridItem>();
            obj.SetBehavior(defaultBehavior);
            UISingletonHudWindow<UIAIBehaviorEditor>.Instance.SetCurrentBehavior(defaultBehavior);
        }

        public void SetActiveBehavior(CustomAIBehavior behavior)
        {
            for (int i = 0; i < ActiveChildCount; i++)
            {
                UIBehaviorGridItem obj = GetClone(i).GetComponent<UIBehaviorGridItem>();
                // Rows whose behavior equals the argument are toggled on and all other rows off,
                // so passing null clears every row.
                obj.Button.SetToggleState(obj.Behavior == behavior);
            }
        }
    }
}
