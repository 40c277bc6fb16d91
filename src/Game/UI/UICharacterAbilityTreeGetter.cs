using System;
using System.Collections.Generic;
using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	[RequireComponent(typeof(UITree))]
	public class UICharacterAbilityTreeGetter : UIParentSelectorListener<CharacterClassGameData>
	{
		public enum TreeType
		{
			MainClassActiveAbilities = 0,
			MainClassPassiveAbilities = 1,
			SubclassAbilities = 2
		}

		[Tooltip("The set of abilities to use in this tree.")]
		public TreeType Type;

		[Tooltip("Parent table for trees")]
		public UITable ParentTable;

		private UITree m_tree;

		private ISelectAnObject<CharacterCreationCharacter> m_parentCharacterSelector;

		private bool m_treesDirty;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			UISingletonHudWindow<UIAbilitySelectionManager>.Instance.OnAbilitySelected.Subscribe(OnSelectionChanged);
			UISingletonHudWindow<UIAbilitySelectionManager>.Instance.OnAbilityDeselected.Subscribe(OnSelectionChanged);
			m_parentCharacterSelector = UIWindowManager.FindParentISelectAnObject<CharacterCreationCharacter>(base.transform);
			if (m_parentCharacterSelector != null)
			{
				m_parentCharacterSelector.OnSelectedObjectChanged.Subscribe(OnSelectedCharacterChanged);
			}
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			if (UISingletonHudWindow<UIAbilitySelectionManager>.Instance != null)
			{
				UISingletonHudWindow<UIAbilitySelectionManager>.Instance.OnAbilitySelected.Unsubscribe(OnSelectionChanged);
				UISingletonHudWindow<UIAbilitySelectionManager>.Instance.OnAbilityDeselected.Unsubscribe(OnSelectionChanged);
			}
			if (m_parentCharacterSelector != null)
			{
				m_parentCharacterSelector.OnSelectedObjectChanged.Unsubscribe(OnSelectedCharacterChanged);
			}
		}

		protected override void OnyxLateUpdate()
		{
			base.OnyxLateUpdate();
			if (m_treesDirty)
			{
				ReloadTrees();
			}
		}

		private bool ShouldUseAbility(UnlockableAbility ability)
		{
			if (DataObject.IsNullOrEmpty(ability.AddAbility))
			{
				return false;
			}
			if (GameState.BackerBetaMode)
			{
				GenericAbilityGameData genericAbilityGameData = ability.AddAbility as GenericAbilityGameData;
				if (genericAbilityGameData != null && genericAbilityGameData.AbilityLevel >= 6)
				{
					return false;
				}
				PhraseGameData phraseGameData = ability.AddAbility as PhraseGameData;
				if (phraseGameData != null && phraseGameData.Level >= 6)
				{
					return false;
				}
			}
			switch (Type)
			{
			case TreeType.MainClassActiveAbilities:
			{
				GenericAbilityGameData genericAbilityGameData2 = ability.AddAbility as GenericAbilityGameData;
				return genericAbilityGameData2 != null && !genericAbilityGameData2.IsPassive && !ability.IsSubclassAbility;
			}
			case TreeType.MainClassPassiveAbilities:
			{
				GenericAbilityGameData genericAbilityGameData3 = ability.AddAbility as GenericAbilityGameData;
				bool flag = genericAbilityGameData3 == null || genericAbilityGameData3.IsPassive;
				return flag && !ability.IsSubclassAbility;
			}
			case TreeType.SubclassAbilities:
				return ability.IsSubclassAbility;
			default:
				throw new NotImplementedException();
			}
		}

		protected override void NotifySelectionChanged(CharacterClassGameData selection)
		{
			base.NotifySelectionChanged(selection);
			m_treesDirty = true;
		}

		private void ReloadTrees()
		{
			m_treesDirty = false;
			if (m_tree == null)
			{
				m_tree = GetComponent<UITree>();
			}
			m_tree.RemoveAllClones();
			m_tree.Populate();
			if (ParentSelector.SelectedObject == null)
			{
				return;
			}
			ClassProgressionTableGameData classProgressionTable = ProgressionTableManagerGameData.Instance.GetClassProgressionTable(ParentSelector.SelectedObject);
			if (classProgressionTable == null)
			{
				return;
			}
			Dictionary<ProgressionUnlockableGameData, UITreeNode> dictionary = new Dictionary<ProgressionUnlockableGameData, UITreeNode>();
			List<UnlockableAbility> list = new List<UnlockableAbility>(classProgressionTable.GetAbilities());
			bool flag = true;
			CharacterStats.CoreData coreData = null;
			if (m_parentCharacterSelector != null && m_parentCharacterSelector.SelectedObject != null)
			{
				coreData = m_parentCharacterSelector.SelectedObject.CoreData;
			}
			while (list.Count > 0 && flag)
			{
				flag = false;
				for (int i = 0; i < list.Count; i++)
				{
					UnlockableAbility unlockableAbility = list[i];
					if (!ShouldUseAbility(unlockableAbility) || !ScriptManager.EvaluateExpressionForProgressionTable(unlockableAbility.Prerequisites.VisibilityConditional, coreData))
					{
						list.RemoveAt(i--);
						continue;
					}
					if (dictionary.ContainsKey(unlockableAbility.AddAbility))
					{
						UIDebug.LogOnScreenWarning("Progression Table '" + classProgressionTable.DebugName + "' contains multiple entries for unlockable '" + unlockableAbility.AddAbility.DebugName + "'. This is not supported by the UI.", UIDebug.Department.Design, 10f);
						list.RemoveAt(i--);
						continue;
					}
					UITreeNode value = null;
					if (!DataObject.IsNullOrEmpty(unlockableAbility.Prerequisites.RequiresAbility) && !dictionary.TryGetValue(unlockableAbility.Prerequisites.RequiresAbility, out value))
					{
						continue;
					}
					list.RemoveAt(i--);
					flag = true;
					UITreeNode uITreeNode = m_tree.AddNode(value, unlockableAbility.Prerequisites.PowerLevelRequirement.MinimumPowerLevel);
					dictionary[unlockableAbility.AddAbility] = uITreeNode;
					UITreeNode component = uITreeNode;
					UICharacterCreationAbilityTreeNode component2 = component.GetComponent<UICharacterCreationAbilityTreeNode>();
					component2.ResetAbilityData();
					component2.SelectedObject = unlockableAbility;
					component2.enabled = UISingletonHudWindow<UIAbilitySelectionManager>.Instance.IsAbilityValid(unlockableAbility);
				}
			}
			foreach (UnlockableAbility item in list)
			{
				Debug.LogWarning("Progression Table '" + classProgressionTable.DebugName + "' unlockable requires an ability '" + item.Prerequisites.RequiresAbility.DebugName + "' but that ability is not granted by this table");
			}
			m_tree.Reposition();
			foreach (GameObject activeChild in m_tree.ActiveChildren)
			{
				UITreeNode component3 = activeChild.GetComponent<UITreeNode>();
				foreach (GameObject activeChild2 in component3.Lines.ActiveChildren)
				{
					UITreeLine component4 = activeChild2.GetComponent<UITreeLine>();
					UICharacterCreationAbilityTreeNode component5 = component4.Child.GetComponent<UICharacterCreationAbilityTreeNode>();
					if ((bool)component5 && component5.AlreadyHasAbility)
					{
						component4.ActiveLine.SetActive(true);
						component4.DeactiveLine.SetActive(false);
					}
				}
			}
			GetComponent<UIBoundsParent>().Reposition();
			ParentTable.Reposition();
			OnSelectionChanged(null);
		}

		private void OnSelectionChanged(UnlockableAbility ability)
		{
			foreach (GameObject activeChild in m_tree.ActiveChildren)
			{
				UICharacterCreationAbilityTreeNode component = activeChild.GetComponent<UICharacterCreationAbilityTreeNode>();
				if ((bool)component)
				{
					component.OnAbilitySelectionChanged(ability);
				}
			}
		}

		private void OnSelectedCharacterChanged()
		{
			m_treesDirty = true;
		}
	}
}
