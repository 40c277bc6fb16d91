/*
 * Shows " • " and the Roman numeral of a power level for the class picked by a parent class
 * selector, optionally followed by that class's power pool name. For a live character the level
 * comes from the character itself. During character creation it comes from the progression data,
 * based only on whether the character is multiclassed and on its overall character level, and only
 * when the character has level data for the selected class.
 */
using System;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Displays the Level of the selected Class Power Pool for the selected Character.")]
    [RequireComponent(typeof(TMPro.TextMeshPro))]
    public class UIClassPowerLevelGetter : UIParentCharacterSelectorListener
    {
        [SerializeField]
        private bool m_includeName;

        private TMPro.TextMeshPro m_label;
        private ISelectAnObject<CharacterClassGameData> m_parentClassSelector;

        private void NotifySelectionChanged()
        {
            ReloadCharacter();
        }

        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();
            if (m_label == null)
            {
                m_label = GetComponent<TMPro.TextMeshPro>();
            }
            // With no class selected the label is emptied and no level lookup happens.
            if (m_parentClassSelector.SelectedObject == null)
            {
                m_label.text = string.Empty;
                return;
            }
            int powerLevel = 0;
            CharacterClassLevelData classLevelData;
            if (ParentInstanceSelector != null) 
            {
                powerLevel = ParentInstanceSelector.SelectedObject.GetClassPowerLevel (m_parentClassSelector.SelectedObject);
            }
            else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject.AllClassLevelData.TryGetValue(
                m_parentClassSelector.SelectedObject, out classLevelData))
            {
                // The retrieved class level data only gates this branch; the value itself depends
                // on multiclass status and total character level.
                powerLevel = CharacterProgressionGameData.Instance.GetClassPowerLevel(ParentCreationSelector.SelectedObject.IsMulticlassed(), ParentCreationSelector.SelectedObject.GetCharacterLevel());
            }
            // Example: a power level of 3 gives " • III", and with m_includeName a space and the
            // pool name follow.
            string str = " • " + RomanNumeral.Convert(powerLevel);
            if (m_includeName)
            {
                str += " " + m_parentClassSelector.SelectedObject.GetPowerPoolName();
            }
            m_label.text = str;
        }

        public override void FindParent()
        {
            // The lookup and subscription happen only on the first call; later calls keep the
            // selector found then.
            if (m_parentClassSelector == null)
            {
                m_parentClassSelector = UIWindowManager.FindParentISelectAnObject<CharacterClassGameData>(transform);
                m_parentClassSelector.OnSelectedObjectChanged.Subscribe(NotifySelectionChanged);
            }

            base.FindParent();
        }

        /// <summary>
        /// Unsubscribes and clears the reference, so a later FindParent would look the selector up
        /// again.
        /// </summary>
        protected override void OnyxDestroy()
        {
            if (m_parentClassSelector != null)
            {
                m_parentClassSelector.OnSelectedObjectChanged.Unsubscribe(NotifySelectionChanged);
                m_parentClassSelector = null;
            }

            base.OnyxDestroy();
        }
    }
}
