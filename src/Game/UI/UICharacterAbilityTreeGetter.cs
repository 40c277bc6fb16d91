/*
 * Builds a UITree of ability nodes from the selected class's progression table, keeping only one
 * kind of ability chosen by Type. Selection changes from the class selector and from the parent
 * character selector only set a dirty flag, and OnyxLateUpdate rebuilds once when it is set, so
 * several changes in one frame cause a single rebuild. After a rebuild, and whenever the ability
 * selection manager reports a selection or deselection, every node is told about the change so it
 * can update its state. Parent nodes must exist before their children, so placement runs in
 * repeated passes.
 */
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

		/// <summary>
		/// Can be null when no parent character selector is found. In that case the visibility
		/// conditions are evaluated with null core data.
		/// </summary>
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
			// Checked first because the manager singleton may already be gone when this object is
			// destroyed.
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

		/// <summary>
		/// Abilities and phrases at level 6 or above are excluded in backer beta mode. The passive
		/// tree also accepts anything that is not a GenericAbilityGameData, such as a phrase. The
		/// subclass tree takes every subclass ability, active or passive.
		/// </summary>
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
				GenericAbilityGameData activeAbilityData = ability.AddAbility as GenericAbilityGameData;
				return activeAbilityData != null && !activeAbilityData.IsPassive && !ability.IsSubclassAbility;
			}
			case TreeType.MainClassPassiveAbilities:
			{
				GenericAbilityGameData passiveAbilityData = ability.AddAbility as GenericAbilityGameData;
				bool countsAsPassive = passiveAbilityData == null || passiveAbilityData.IsPassive;
				return countsAsPassive && !ability.IsSubclassAbility;
			}
			case TreeType.SubclassAbilities:
				return ability.IsSubclassAbility;
			default:
				// Reached only for a Type value outside the three enum members.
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
			// The flag is cleared first, so a request made during the rebuild marks the tree for
			// another rebuild in a later frame rather than being lost.
			m_treesDirty = false;
			if (m_tree == null)
			{
				m_tree = GetComponent<UITree>();
			}
			// The tree is cleared even when no class or table follows, so the tree is left empty
			// in those cases.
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
			Dictionary<ProgressionUnlockableGameData, UITreeNode> nodesByAbility = new Dictionary<ProgressionUnlockableGameData, UITreeNode>();
			List<UnlockableAbility> pendingAbilities = new List<UnlockableAbility>(classProgressionTable.GetAbilities());
			bool nodeAdded = true;
			CharacterStats.CoreData coreData = null;
			if (m_parentCharacterSelector != null && m_parentCharacterSelector.SelectedObject != null)
			{
				coreData = m_parentCharacterSelector.SelectedObject.CoreData;
			}
			// Each pass places every pending ability whose required ability already has a node,
			// and stops once a pass places nothing. For example, with the table order C (needs B),
			// B (needs A), A: the first pass places A, the second places B, and the third places
			// C. Entries whose required ability never gets a node remain in pendingAbilities.
			while (pendingAbilities.Count > 0 && nodeAdded)
			{
				nodeAdded = false;
				for (int i = 0; i < pendingAbilities.Count; i++)
				{
					UnlockableAbility unlockableAbility = pendingAbilities[i];
					if (!ShouldUseAbility(unlockableAbility) || !ScriptManager.EvaluateExpressionForProgressionTable(unlockableAbility.Prerequisites.VisibilityConditional, coreData))
					{
						// RemoveAt(i--) keeps the index on the element that moved into slot i.
						pendingAbilities.RemoveAt(i--);
						continue;
					}
					// A second entry for the same unlockable is dropped with an on-screen warning,
					// because nodesByAbility can map each unlockable to only one node.
					if (nodesByAbility.ContainsKey(unlockableAbility.AddAbility))
					{
						UIDebug.LogOnScreenWarning("Progression Table '" + classProgressionTable.DebugName + "' contains multiple entries for unlockable '" + unlockableAbility.AddAbility.DebugName + "'. This is not supported by the UI.", UIDebug.Department.Design, 10f);
						pendingAbilities.RemoveAt(i--);
						continue;
					}
					UITreeNode parentNode = null;
					if (!DataObject.IsNullOrEmpty(unlockableAbility.Prerequisites.RequiresAbility) && !nodesByAbility.TryGetValue(unlockableAbility.Prerequisites.RequiresAbility, out parentNode))
					{
						// Left pending for a later pass, once its parent may have been placed.
						continue;
					}
					pendingAbilities.RemoveAt(i--);
					nodeAdded = true;
					UITreeNode uITreeNode = m_tree.AddNode(parentNode, unlockableAbility.Prerequisites.PowerLevelRequirement.MinimumPowerLevel);
					nodesByAbility[unlockableAbility.AddAbility] = uITreeNode;
					UITreeNode node = uITreeNode;
					UICharacterCreationAbilityTreeNode abilityNode = node.GetComponent<UICharacterCreationAbilityTreeNode>();
					abilityNode.ResetAbilityData();
					abilityNode.SelectedObject = unlockableAbility;
					abilityNode.enabled = UISingletonHudWindow<UIAbilitySelectionManager>.Instance.IsAbilityValid(unlockableAbility);
				}
			}
			foreach (UnlockableAbility unplacedAbility in pendingAbilities)
			{
				// Reports entries that never got a node, either because their required ability is
				// not in this table or because it was filtered out.
				Debug.LogWarning("Progression Table '" + classProgressionTable.DebugName + "' unlockable requires an ability '" + unplacedAbility.Prerequisites.RequiresAbility.DebugName + "' but that ability is not granted by this table");
			}
			m_tree.Reposition();
			// Runs after Reposition. Lines leading to a child node that the character already has
			// are switched to their active visual.
			foreach (GameObject activeChild in m_tree.ActiveChildren)
			{
				UITreeNode treeNode = activeChild.GetComponent<UITreeNode>();
				foreach (GameObject lineObject in treeNode.Lines.ActiveChildren)
				{
					UITreeLine line = lineObject.GetComponent<UITreeLine>();
					UICharacterCreationAbilityTreeNode childAbilityNode = line.Child.GetComponent<UICharacterCreationAbilityTreeNode>();
					if ((bool)childAbilityNode && childAbilityNode.AlreadyHasAbility)
					{
						line.ActiveLine.SetActive(true);
						line.DeactiveLine.SetActive(false);
					}
				}
			}
			GetComponent<UIBoundsParent>().Reposition();
			ParentTable.Reposition();
			// A null argument lets each node refresh against no particular ability.
			OnSelectionChanged(null);
		}

		private void OnSelectionChanged(UnlockableAbility ability)
		{
			foreach (GameObject activeChild in m_tree.ActiveChildren)
			{
				UICharacterCreationAbilityTreeNode abilityNode = activeChild.GetComponent<UICharacterCreationAbilityTreeNode>();
				if ((bool)abilityNode)
				{
					abilityNode.OnAbilitySelectionChanged(ability);
				}
			}
		}

		private void OnSelectedCharacterChanged()
		{
			m_treesDirty = true;
		}
	}
}
